/*
 * Library entry for a title. It keeps the text areas it supports, given at construction, apart
 * from its own Areas list, which starts empty and can be replaced. After the base constructor's
 * checks, the constructor also requires either a description or a file path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    public class TitleItem : BaseLibraryItem
    {
         #region Constructors
        public TitleItem(Guid guid, string filePath, string name, string description, TimeSpan startTime, TimeSpan stopTime,
            BitmapSource thumbNail, LibraryName libraryName, List<TextArea> supportedAreas, SourceType sourceType, string thumbNailPath)
            :base(guid, name, description, startTime, stopTime, thumbNail, libraryName, sourceType)
        {
 	    // validate argument
            if (string.IsNullOrEmpty(description) && string.IsNullOrEmpty(filePath))
            {
                // Thrown only when both description and file path are null or empty.
                throw new Exception("has some invalid arguments");
            }

            m_filePath = filePath;
            // Areas starts as a new empty list, not as a copy of supportedAreas.
            m_areas = new List<TextArea>();
            // The caller's list reference is stored as given. SupportedAreas has no setter, but
            // the list itself can still be modified through that reference.
            m_supportedAreas = supportedAreas;
            m_thumbNailPath = thumbNailPath;
        }
        #endregion
        #region Public Properties

        public List<TextArea> Areas
        {
            get { return m_areas; }
            set { m_areas = value; }
        }
		public string ThumbNailPath
		{
		    get { return m_thumbNailPath; }
		    set { m_thumbNailPath = value; }
		}
            public List<TextArea> SupportedAreas
        {
           get { return m_supportedAreas; }
        }
        #endregion

        #region Private Fields
        private List<TextArea> m_areas;
        private List<TextArea> m_supportedAreas;
        private string m_thumbNailPath;
        #endregion
    }
}
