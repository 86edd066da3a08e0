/*
 * Loads the title library from its XML file, turning each entry into a TitleItem with a path
 * resolved through Folders and with a library name and text areas read from its element.
 */
using System;
using System.Xml.Linq;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.DAL
{
    /// <summary>
    /// The titles and credits shipped in the install folder, with their text areas.
    /// </summary>
    public class TitleLibraryXML : CollectionLibraryXML
    {
        public TitleLibraryXML()
            : base(Folders.GetTitleLibraryXMLFile(), "title")
        {
        }

        protected override ILibraryItem CreateItem(XElement element, Guid uniqueID, string fullPath, string name,
            TimeSpan duration, SourceType sourceType)
        {
            string path = Folders.GetTitleFilePath(fullPath);
            // The element's TYPE value is converted into the item's library name, and the resolved
            // path is passed again as the last argument.
            return new TitleItem(uniqueID, path, name, null, TimeSpan.Zero, duration, null,
                ConvertStringToLibraryName(GetValidStringValue(element, TYPE)), GetTextAreas(element), sourceType, path);
        }
    }
}
