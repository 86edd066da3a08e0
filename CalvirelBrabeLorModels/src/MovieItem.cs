/*
 * Library entry for a user-created movie with optional movie and director names. The main
 * constructor always passes SourceType.UserCreated, so IsRemovable is true, and it turns splitting
 * off. The shorter constructor forwards its arguments with LibraryName.Movies.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    public class MovieItem : BaseLibraryItem
    {
        public MovieItem(Guid guid, string filePath, string name, string description,
                    TimeSpan startTime, TimeSpan stopTime, BitmapSource thumbNail, 
                    LibraryName libraryName):
            base(guid, name, description, startTime, stopTime, thumbNail, libraryName, 
										SourceType.UserCreated)
        {
            // validate argument
            if (guid != Guid.Empty && string.IsNullOrEmpty(filePath))
            {
                // Thrown only for a non-empty id with an empty file path. An empty id skips this
                // check, though the base constructor rejects an empty id when the description is
                // also empty.
                throw new Exception("has some invalid arguments");
            }
            m_filePath = filePath;
            m_isSplitable = false;
        }
        public MovieItem(Guid guid, string filePath, string name, string description,
                        TimeSpan startTime, TimeSpan stopTime, BitmapSource thumbNail)
            : this(guid, filePath, name, description, startTime, stopTime, thumbNail, LibraryName.Movies)
        { }
        #region Public Properites
        public string MovieName
        {
            get { return m_movieName; }
            set { m_movieName = value; }
        }
        public string DirectorName
        {
            get { return m_directorName; }
            set { m_directorName = value; }
        }
        #endregion

        #region Private Fields
        private string m_movieName;
        private string m_directorName;
        #endregion
    }
}
