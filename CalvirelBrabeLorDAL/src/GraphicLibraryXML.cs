/*
 * Reads the graphic library into GraphicItems: the base class's GetItems calls CreateItem once per
 * stored element, and an exception thrown here makes GetItems skip that element.
 */
using System;
using System.Xml.Linq;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.DAL
{
    /// <summary>
    /// The graphics shipped in the install folder; fullpath holds the image's file name there.
    /// </summary>
    public class GraphicLibraryXML : CollectionLibraryXML
    {
        public GraphicLibraryXML()
            : base(Folders.GetGraphicLibraryXMLFile(), "graphic")
        {
        }

        protected override ILibraryItem CreateItem(XElement element, Guid uniqueID, string fullPath, string name,
            TimeSpan duration, SourceType sourceType)
        {
            string path = Folders.GetGraphicFilePath(fullPath);
            GraphicItem item = new GraphicItem(uniqueID, path, name, null, TimeSpan.Zero, duration, null, sourceType, path);
            // Filename keeps the bare stored name, while the item's path is the one
            // Folders.GetGraphicFilePath built from it, which is also passed as the item's last
            // constructor argument.
            item.Filename = fullPath;
            item.TextType = ConvertIntToTextSupportType(GetValidIntValue(element, TEXTTYPE));
            item.SupportedAreas = GetTextAreas(element);
            return item;
        }
    }
}
