/*
 * Loads the music library from its XML file through the shared collection loader, turning each
 * parsed entry into a MusicItem of the Music library.
 */
using System;
using System.Xml.Linq;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.DAL
{
    /// <summary>
    /// The user's sounds.
    /// </summary>
    public class MusicLibraryXML : CollectionLibraryXML
    {
        public MusicLibraryXML()
            : base(Folders.GetMusicLibraryXMLFile(), "music")
        {
        }

        protected override ILibraryItem CreateItem(XElement element, Guid uniqueID, string fullPath, string name,
            TimeSpan duration, SourceType sourceType)
        {
            // The element itself is not read, and the start offset is always zero.
            return new MusicItem(uniqueID, fullPath, name, null, TimeSpan.Zero, duration, null, LibraryName.Music, sourceType);
        }
    }
}
