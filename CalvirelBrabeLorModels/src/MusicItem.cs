/*
 * Music library entry: the base receives all arguments but filePath, which is stored in inherited
 * m_filePath.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    public class MusicItem : BaseLibraryItem
    {
        public MusicItem(Guid guid,
            string filePath,
            string name,
            string description,
            TimeSpan startTime,
            TimeSpan stopTime,
            BitmapSource thumbNail,
            LibraryName libraryName,
            SourceType sourceType)
            : base(guid, name, description, startTime, stopTime, thumbNail, libraryName, sourceType)
        {
            // Assigned only after the base constructor returns, so base construction sees it
            // unset.
            m_filePath = filePath;
        }
    }

}
