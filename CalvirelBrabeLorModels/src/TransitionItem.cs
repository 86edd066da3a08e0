/*
 * Library entry for a transition. The type is fixed to LibraryName.Transition, splitting is turned
 * off, and the file path and thumbnail path given at construction are stored. Filename is a
 * separate auto-property that the constructor leaves unset.
 */
namespace Calvirel.BrabeLor.Models
{
    using System;
    using System.Windows.Media.Imaging;
    public class TransitionItem :BaseLibraryItem
    {
        public TransitionItem(Guid guid, string filePath, string name, string description,
            TimeSpan startTime, TimeSpan stopTime, BitmapSource thumbNail, SourceType sourceType, string thumbnailPath)
            : base(guid, name, description, startTime, stopTime, thumbNail, LibraryName.Transition, sourceType)
        {
            m_isSplitable = false;
            this.m_filePath = filePath;
            m_thumbnailpath = thumbnailPath;
        }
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
        
        private string m_thumbnailpath = string.Empty; 
    }
}
