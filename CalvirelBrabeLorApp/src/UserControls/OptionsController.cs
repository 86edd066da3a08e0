using System;
using System.Linq;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.GraphicAdjustControls;
using Calvirel.BrabeLor.Libraries;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.UserControls
{
    /// <summary>
    /// Drives the option panels for the selected timeline element: the sound panel for a clip or a
    /// sound, the text panel for a graphic or a title, and over the preview the adjust box of a
    /// graphic and the text designer, which show while the cursor is over the element. Every edit
    /// started in them is put on the undo list.
    /// </summary>
    public class OptionsController
    {
        private GraphicOptionsControl m_graphicOptions;
        private SoundOptionsControl m_soundOptions;
        private GraphicAdjustBox m_adjustBox;
        private FreeTextDesigner m_freeTextDesigner;
        private IMovieElement m_item;

        public OptionsController(GraphicOptionsControl graphicOptions, SoundOptionsControl soundOptions,
            GraphicAdjustBox adjustBox, FreeTextDesigner freeTextDesigner)
        {
            m_graphicOptions = graphicOptions;
            m_soundOptions = soundOptions;
            m_adjustBox = adjustBox;
            m_freeTextDesigner = freeTextDesigner;
            m_graphicOptions.BeginEditEvent += TextEdit_Begin;
            m_freeTextDesigner.BeginEditEvent += TextEdit_Begin;
            m_adjustBox.BeginEditEvent += GraphicEdit_Begin;
            this.Item = null;
        }

        /// <summary>
        /// The selected element, or null to hide every panel. The cursor stands on the element
        /// when it is selected.
        /// </summary>
        public IMovieElement Item
        {
            set
            {
                m_item = value;
                m_soundOptions.Item = value as IVolumeMovieElement;
                m_graphicOptions.Item = value as ILiteralMovieElement;
                m_adjustBox.Item = value;
                m_freeTextDesigner.Item = value;
            }
        }

        /// <summary>
        /// Writes the edits the panels still hold into the element.
        /// </summary>
        public void SaveChanges()
        {
            m_graphicOptions.SaveChanges();
        }

        /// <summary>
        /// The editors over the preview show only while the preview shows the element.
        /// </summary>
        public void MoveTimelineCursor(TimeSpan position)
        {
            if (m_item == null)
            {
                return;
            }
            TimelineLibraryManager manager = TimelineLibraryManager.GetInstance();
            TimeLineLibrary track = new TimeLineLibrary[] { manager.GraphicsLibrary, manager.ClipsLibrary, manager.SoundLibrary }
                .FirstOrDefault(t => t.Items.Contains(m_item));
            IMovieElement shown = null;
            if (track != null)
            {
                TimeSpan start = track.GetVisibleTime(m_item);
                if (start <= position && position < start + m_item.Duration)
                {
                    shown = m_item;
                }
            }
            m_adjustBox.Item = shown;
            m_freeTextDesigner.Item = shown;
        }

        /// <summary>
        /// The edit is recorded against the element; its undo calls the element's own Undo, which
        /// restores the snapshot taken by BeginEditText (or BeginEditGraphic below).
        /// </summary>
        private void TextEdit_Begin(object sender)
        {
            TimelineLibraryManager.GetInstance().SynchronizeItem((IMovieElement)sender, "TextArea", null);
        }

        private void GraphicEdit_Begin(object sender)
        {
            TimelineLibraryManager.GetInstance().SynchronizeItem((IMovieElement)sender, "Graphic", null);
        }
    }
}
