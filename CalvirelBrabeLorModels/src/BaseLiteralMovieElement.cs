using System;
using System.Collections.Generic;
using System.IO;

using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// The base class to support literal based video elements, like 'graphic', 'title'
    /// </summary>
    public class BaseLiteralMovieElement : BaseTimelineItem, ILiteralMovieElement, IUndoableObject
    {
        #region Event
        /// <summary>
        /// event to update UI when performing an undo operation
        /// </summary>
        public event UndoHandler AfterUndo;
        #endregion

        #region Public Methods

        /// <summary>
        /// a base class of movie element which support text editing, like graphic, title.
        /// 
        /// <param name="graphicID">the Guid of library graphic object</param>
        /// <param name="uniqueID">a unique id for this movie element.</param>
        /// <param name="bitmap">the thumb nail</param>
        /// <param name="type">What is this instance, graphic or title?</param>
        /// <param name="fullPath">the full path of file. which is iFrame object ID. you could use it to ask IFrameQuery for the text area definition</param>
        /// <param name="name">name for the display</param>
        /// <param name="description">for tooltip</param>
        /// <param name="areas">areas where holds the definition of text area</param>
        /// </summary>
        public BaseLiteralMovieElement(Guid graphicID, Guid uniqueID, BitmapSource bitmap, LibraryName type, string fullPath, 
                                        string name, string description, List<TextArea> areas)
            : base(uniqueID, bitmap, type, fullPath, name, description)
        {
            // save original file path
            m_capturedImagePath = m_fullPath;
            // initial Undo Area saver
            m_undoAreas = new List<TextArea>(SIZE);
            // initial captured file cache
            m_capturedFiles = new List<string>();

            // initial text area
            if (areas != null)
            {
                // Only the first area is copied, so Areas holds at most one item even when several
                // are passed. When areas is null, Areas stays null and the edit and undo methods,
                // which read index 0, cannot be used.
                m_areas = new List<TextArea>();
                foreach (TextArea copy in areas)
                {
                    // A copy, so edits on this element leave the caller's area objects unchanged.
                    TextArea newArea = copy.Copy();
                    m_areas.Add(newArea);
                    // just one area for graphic and 1 or more for title
                    break;
                }
            }
        }

        #region Public Properties
        /// <summary>
        /// Indicate this graphic element support text or not
        /// </summary>
        public TextSupportType TextType
        {
            get { return m_textType; }
            set { m_textType = value; }
        }

        /// <summary>
        /// Areas holds the definition of text area, usually only one item in this collection
        /// </summary>
        public List<TextArea> Areas
        {
            get { return m_areas; }
        }

        /// <summary>
        /// The media file with captured text
        /// </summary>
        public string CapturedImagePath
        {
            get { return m_capturedImagePath; }
            // The previous captured file is queued for deletion on Release unless it is empty or
            // the original path. The first assignment queues nothing, since the constructor starts
            // the captured path at the full path.
            set 
            { 
                // check whether existed temp file
                if (!string.IsNullOrEmpty(m_capturedImagePath) && (m_capturedImagePath != m_fullPath))
                {
                    // cache existed captured file for remove on releasing
                    m_capturedFiles.Add(m_capturedImagePath);
                }

                m_capturedImagePath = value;
                NotifyPropertyChanged("CapturedImagePath");
            }
        }
        /// <summary>
        /// = true expression the text area in this element had been changed
        /// </summary>
        public bool IsTextAreaChanged
        {
            get { return m_isTextAreaChanged; }
        }
        #endregion

        /// <summary>
        /// ready to change any text property, usually could not go back once call this function.
        /// But it support undo when update any text properties.
        /// </summary>
        public virtual void BeginEditText()
        {
            // History holds at most SIZE (8) snapshots; the ninth call drops the oldest. Call this
            // before changing the area, since it snapshots the current state.
            if (m_undoAreas.Count == SIZE)
            {
                m_undoAreas.RemoveAt(0);
            }
            // cache it
            m_undoAreas.Add(m_areas[0].Copy());
        }

        /// <summary>
        /// to update text property
        /// </summary>
        /// <remarks>
        /// When updating text area properties, should call 'BeginEditText' to cache daata for undo operation.
        /// </remarks>
        /// <param name="property">which property to update</param>
        /// <param name="value">new value</param>
        public void UpdateTextArea(TextArea.Properties property, object value)
        {
            // Edits the first area in place, so the snapshot taken by BeginEditText is the only
            // way back.
            TextArea newTextArea = m_areas[0];

            switch (property)
            {
                // Each cast throws InvalidCastException when value has the wrong type, e.g. an int
                // for FontSize.
                case TextArea.Properties.Color:
                    newTextArea.Color = (SolidColorBrush)value;
                    m_isTextAreaChanged = true;
                    break;
                case TextArea.Properties.Font:
                    newTextArea.Font = (FontFamily)value;
                    m_isTextAreaChanged = true;
                    break;
                case TextArea.Properties.FontSize:
                    newTextArea.FontSize = (double)value;
                    m_isTextAreaChanged = true;
                    break;
                // Bound changes carry no value here; only the changed flag is set.
                case TextArea.Properties.TextBound:
                    m_isTextAreaChanged = true;
                    break;
            }
        }

        /// <summary>
        /// Should call this method when you save the whole movie file.
        /// 
        /// changes of this item haven't saved until call this method
        /// </summary>
        public void Save()
        {
            // Clears only the changed flag; undo history and queued captured files are kept.
            m_isTextAreaChanged = false;
        }

        /// <summary>
        /// Undo operation for special features in this element.
        /// </summary>
        public virtual void Undo()
        {
            if (m_undoAreas.Count > 0)
            {
                // The newest snapshot is copied field by field into the live area, so bindings
                // keep the same object.
                TextArea priorArea = m_undoAreas[m_undoAreas.Count - 1];

                // update current one by prior one
                TextArea current = m_areas[0];
                current.Angle = priorArea.Angle;
                current.Color = priorArea.Color;
                current.Font = priorArea.Font;
                current.FontSize = priorArea.FontSize;
                current.TextBody = priorArea.TextBody;
                current.TextBoundHeight = priorArea.TextBoundHeight;
                current.TextBoundWidth = priorArea.TextBoundWidth;
                current.TextBoundX = priorArea.TextBoundX;
                current.TextBoundY = priorArea.TextBoundY;
                current.Type = priorArea.Type;

                // Removal by reference takes out this exact snapshot.
                m_undoAreas.Remove(priorArea);

                // we should update PropertyChanged and tell GUI to re-display the state of this graphic
                m_isTextAreaChanged = true;

                // Raised after the area is restored so handlers read the restored values.
                RaiseUndoEvent();
            }
        }
        #endregion

        #region Protected Methods
        protected void RaiseUndoEvent()
        {
            if (AfterUndo != null)
            {
                AfterUndo(this);
            }
        }
        #endregion

        #region Implement IMovieElement Methods
        /// <summary>
        /// Called this function when release any object in memory
        /// </summary>
        public override void Release()
        {
            base.Release();

            // remove captured files
            foreach (string path in m_capturedFiles)
            {
                try
                {
                    // CapturedImagePath = m_fullPath when CapturedImagePath property never call
                    // so, check it for none file to be removed
                    if (string.Compare(path, m_capturedImagePath) == 0)
                    {
                        // The current captured file is skipped so the file in use is not deleted.
                        continue;
                    }

                    if (File.Exists(path))
                    {
                        // Failures such as a locked file are swallowed so one file does not stop
                        // the rest.
                        File.Delete(path);
                    }
                }
                catch (Exception)
                {
                    // any exception should ignore
                }
            }
            // Cleared so a second Release does not try these paths again.
            m_capturedFiles.Clear();
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Hold a number up edit history
        /// </summary>
        private const int SIZE = 8;
        /// <summary>
        /// Indicate this graphic element support text or not
        /// </summary>
        private TextSupportType m_textType;
        /// <summary>
        /// Areas holds the definition of text area, usually only one item in this collection
        /// </summary>
        private List<TextArea> m_areas;

        /// <summary>
        /// If user change properties in this element, like a title, this attribute would point to new file
        /// </summary>
        protected string m_capturedImagePath;
        /// <summary>
        /// Each property changed will save a new file, in order to change it back on the fly
        /// </summary>
        private List<string> m_capturedFiles;

        /// <summary>
        /// to support undo
        /// </summary>
        private List<TextArea> m_undoAreas;
        /// <summary>
        /// when perform any text change, like, color, size, un-save it. just memory changes
        /// </summary>
        private bool m_isTextAreaChanged;
        #endregion
    }
}
