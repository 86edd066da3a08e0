using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.CustomerControls
{
    /// <summary>
    /// The trash: library and timeline items dropped on it are deleted by the parent.
    /// </summary>
    public class TrashButton : Button
    {
        private bool m_isDragEnter;

        public TrashButton()
        {
            this.Content = "Trash";
        }

        /// <summary>
        /// Link for an item that may be deleted: any timeline item, or an item of a library that
        /// holds the user's own items; None for anything else.
        /// </summary>
        public DragDropEffects GetEffectForDeleteItem(DragEventArgs e)
        {
            object type = e.Data.GetData("Type");
            if (!(type is LibraryName) || (e.AllowedEffects & DragDropEffects.Link) == 0)
            {
                return DragDropEffects.None;
            }
            switch ((LibraryName)type)
            {
                case LibraryName.Movies:
                case LibraryName.Photo:
                case LibraryName.ImportClip:
                case LibraryName.Clips:
                case LibraryName.Music:
                case LibraryName.TLClips:
                case LibraryName.TLPhoto:
                case LibraryName.TLGraphics:
                case LibraryName.TLMusic:
                case LibraryName.TLSFX:
                case LibraryName.TLTransition:
                case LibraryName.TLTitle:
                case LibraryName.TLCredit:
                    return DragDropEffects.Link;
                default:
                    return DragDropEffects.None;
            }
        }

        /// <summary>
        /// Highlights the trash while a deletable item is over it.
        /// </summary>
        public bool IsDragEnter
        {
            get
            {
                return m_isDragEnter;
            }
            set
            {
                m_isDragEnter = value;
                if (value)
                {
                    this.Background = Brushes.Pink;
                }
                else
                {
                    this.ClearValue(BackgroundProperty);
                }
            }
        }

        /// <summary>
        /// True while a drop on the trash is being processed.
        /// </summary>
        public bool IsDropped
        {
            get;
            set;
        }
    }
}
