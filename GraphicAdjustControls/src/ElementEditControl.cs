using System.Windows;
using System.Windows.Controls;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.PresentationHelper;

namespace Calvirel.BrabeLor.GraphicAdjustControls
{
    /// <summary>
    /// Base of the editors over the preview: they show the selected timeline element, bound to
    /// the part of it they edit, and are hidden when there is none. Not abstract, since the
    /// editors use it as their XAML root.
    /// </summary>
    public class ElementEditControl : UserControl
    {
        private static readonly GraphicSizeConverter s_converter = new GraphicSizeConverter();

        private IMovieElement m_item;

        /// <summary>
        /// Raised with the element when an edit of it starts, so that it can be put on the undo
        /// list.
        /// </summary>
        public event UndoHandler BeginEditEvent;

        /// <summary>
        /// The selected timeline element.
        /// </summary>
        public IMovieElement Item
        {
            get
            {
                return m_item;
            }
            set
            {
                m_item = value;
                this.DataContext = GetEditedPart(value);
                this.Visibility = this.DataContext != null ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The part of the element that this editor edits, or null when it has none; by default
        /// the element itself.
        /// </summary>
        protected virtual object GetEditedPart(IMovieElement item)
        {
            return item;
        }

        protected void RaiseBeginEditEvent()
        {
            if (BeginEditEvent != null)
            {
                BeginEditEvent(m_item);
            }
        }

        /// <summary>
        /// Converts a distance on an area of the given extent into the video frame.
        /// </summary>
        internal static double ToFrame(double distance, double extent, string direction)
        {
            return (double)s_converter.Convert(new object[] { distance, extent }, typeof(double), direction, null);
        }
    }
}
