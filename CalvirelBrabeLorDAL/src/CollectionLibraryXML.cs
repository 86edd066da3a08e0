using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.DAL
{
    /// <summary>
    /// A library file holding one element per library item under its root. Every change is saved
    /// at once.
    /// </summary>
    public abstract class CollectionLibraryXML : LibraryXML
    {
        protected CollectionLibraryXML(string libraryXmlFile, string collectionElementName)
        {
            m_libraryXmlFile = libraryXmlFile;
            m_collectionElementName = collectionElementName;
        }

        /// <summary>
        /// Reads the file, or starts an empty document when there is none yet. A file stamped by
        /// an older version is stamped with the present one and saved again.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(m_libraryXmlFile))
            {
                m_rootElement = CreateXMLDoc();
                return;
            }

            m_rootElement = XElement.Load(m_libraryXmlFile);
            XAttribute version = m_rootElement.Attribute(VERSION);
            if (IsUpdateNeeded(version == null ? null : version.Value))
            {
                m_rootElement.SetAttributeValue(VERSION, PresentVersionKey);
                try
                {
                    Save();
                }
                catch (Exception ex)
                {
                    // The shipped libraries may lie in a folder that cannot be written.
                    Trace.Warning("Library DAL: Failed to save the updated library. ", ex);
                }
            }
        }

        /// <summary>
        /// The items in file order; an element that does not read is left out.
        /// </summary>
        public List<ILibraryItem> GetItems()
        {
            List<ILibraryItem> items = new List<ILibraryItem>();
            foreach (XElement element in m_rootElement.Elements(m_collectionElementName))
            {
                try
                {
                    items.Add(CreateItem(element, ConvertToGuid(GetValidStringValue(element, UNIQUEID)),
                        GetValidStringValue(element, FULLPATH), GetValidStringValue(element, NAME),
                        GetValidTimeSpanValue(element, DURATION), ConvertIntToSourceType(GetValidIntValue(element, SOURCETYPE))));
                }
                catch (Exception ex)
                {
                    Trace.Warning("Library DAL: Skipped an item that cannot be read. ", ex);
                }
            }
            return items;
        }

        public void AddItem(ILibraryItem item)
        {
            m_rootElement.Add(new XElement(m_collectionElementName,
                new XAttribute(UNIQUEID, item.UniqueID.ToString("B")),
                new XAttribute(NAME, GetValidString(item.Name)),
                new XAttribute(FULLPATH, GetValidString(item.FullPath)),
                new XAttribute(DURATION, (item.StopTime - item.StartTime).ToString()),
                new XAttribute(SOURCETYPE, ConvertSourceTypeToInt(item.SourceType).ToString(m_formatProvider)),
                new XAttribute(TYPE, item.LibraryType.ToString())));
            Save();
        }

        public void RemoveItem(Guid uniqueID)
        {
            XElement element = FindElement(uniqueID);
            if (element != null)
            {
                element.Remove();
                Save();
            }
        }

        public void MoveItemToFinal(Guid uniqueID)
        {
            XElement element = FindElement(uniqueID);
            if (element != null)
            {
                element.Remove();
                m_rootElement.Add(element);
                Save();
            }
        }

        /// <summary>
        /// Builds the item of one element from the values every item has; fullPath is as stored.
        /// </summary>
        protected abstract ILibraryItem CreateItem(XElement element, Guid uniqueID, string fullPath, string name,
            TimeSpan duration, SourceType sourceType);

        private XElement FindElement(Guid uniqueID)
        {
            return m_rootElement.Elements(m_collectionElementName).FirstOrDefault(
                n => ConvertToGuid(GetValidStringValue(n, UNIQUEID)) == uniqueID);
        }

        private void Save()
        {
            m_rootElement.Save(m_libraryXmlFile);
        }
    }
}
