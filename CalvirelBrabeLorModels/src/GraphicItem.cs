using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Class of a Graph element in library.
    /// </summary>
    public class GraphicItem : BaseLibraryItem
    {
        #region Constructors
        /// <summary>
        /// The constructor
        /// </summary>
        public GraphicItem(Guid guid, string filePath, string name, string description,
            TimeSpan startTime, TimeSpan stopTime, BitmapSource thumbNail, SourceType sourceType, string thumbnailpath)
            : base(guid, name, description, startTime, stopTime, thumbNail, LibraryName.Graphics, sourceType)
        {
            // Graphics cannot be split on the timeline, so IsSplitSupported returns false.
            m_isSplitable = false;
            // Set after the base constructor, which leaves the path empty.
            m_filePath = filePath;
            m_thumbnailpath = thumbnailpath;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Whether or not the graphic contain text.
        /// </summary>
        public TextSupportType TextType
        {
            get { return m_textType; }
            set { m_textType = value; }
        }
        /// <summary>
        /// Areas in this graphic installed with text.
        /// </summary>
        public List<TextArea> SupportedAreas
        {
            // Returns the list itself, so callers share it and can change it; it stays null until
            // assigned.
            get { return m_textAreas; }
            set { m_textAreas = value; }
        }
        /// <summary>
        /// Stored apart from FullPath; nothing here keeps the two values in step.
        /// </summary>
        public string Filename
        {
            get;
            set;
        }
        public string ThumbnailPath
        {
            get { return m_thumbnailpath; }
            set { m_thumbnailpath = value; }
        }
        public GraphicLocation Location
        {
            get;
            set;
        }
        public int Size
        {
            get;
            set;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Whether or not the graphic contain text.
        /// </summary>
        private TextSupportType m_textType;
        /// <summary>
        /// Areas in this graphic installed with text.
        /// </summary>
        private List<TextArea> m_textAreas;
        private string m_thumbnailpath = string.Empty;
        #endregion
    }
}
