/*
 * Loads the transition library from its XML file, turning each entry into a TransitionItem with a
 * path resolved through Folders, while Filename keeps the value as stored.
 */
using System;
using System.Xml.Linq;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.DAL
{
    /// <summary>
    /// The transitions shipped in the install folder; fullpath holds the picture's file name there.
    /// </summary>
    public class TransitionLibraryXML : CollectionLibraryXML
    {
        public TransitionLibraryXML()
            : base(Folders.GetTransitionLibraryXMLFile(), "transition")
        {
        }

        protected override ILibraryItem CreateItem(XElement element, Guid uniqueID, string fullPath, string name,
            TimeSpan duration, SourceType sourceType)
        {
            string path = Folders.GetTransitionFilePath(fullPath);
            TransitionItem item = new TransitionItem(uniqueID, path, name, null, TimeSpan.Zero, duration, null, sourceType, path);
            // Filename keeps the unresolved value from the XML, such as the picture's bare file
            // name, while the item's path holds the resolved one.
            item.Filename = fullPath;
            return item;
        }
    }
}
