/*
 * Library entry for a clip that adds a file path and a thumbnail path to the base library item.
 * The base constructor runs its checks first, and those checks only apply when the description is
 * empty; this constructor then requires a description or a file path.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    public class ClipItem : BaseLibraryItem
    {
        public ClipItem(Guid guid, string filePath, string name, string description, TimeSpan startTime,
                                TimeSpan stopTime, BitmapSource thumbNail, LibraryName libraryName, SourceType sourceType,
                                string thumbNailPath)
            : base(guid, name, description, startTime, stopTime, thumbNail, libraryName, sourceType)
        {
            // validate argument
            if (string.IsNullOrEmpty(description) && string.IsNullOrEmpty(filePath))
            {
                // Thrown only when both description and file path are null or empty.
                throw new Exception("has some invalid arguments");
            }

            m_filePath = filePath;
            m_thumbnailpath = thumbNailPath;
        }
        public string ThumbNailPath
        {
            get { return m_thumbnailpath; }
            set { m_thumbnailpath = value; }
        }

        private string m_thumbnailpath;
    }
}
