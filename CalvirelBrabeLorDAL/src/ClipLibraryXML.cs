using System;
using System.Xml.Linq;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.DAL
{
    /// <summary>
    /// The user's clips: recorded and imported videos and captured stills.
    /// </summary>
    public class ClipLibraryXML : CollectionLibraryXML
    {
        public ClipLibraryXML()
            : base(Folders.GetClipLibraryXMLFile(), "clip")
        {
        }

        protected override ILibraryItem CreateItem(XElement element, Guid uniqueID, string fullPath, string name,
            TimeSpan duration, SourceType sourceType)
        {
            // ConvertStringToLibraryName knows no "importclip", so a video imported from the camera
            // drive reads back as a clip.
            LibraryName libraryName = ConvertStringToLibraryName(GetValidStringValue(element, TYPE));
            if (libraryName == LibraryName.Unknown)
            {
                libraryName = LibraryName.Clips;
            }
            return new ClipItem(uniqueID, fullPath, name, null, TimeSpan.Zero, duration, null, libraryName, sourceType, null);
        }
    }
}
