/*
 * Writes a movie to its file and reads it back. Save discards the held document, builds one
 * element node per timeline element in the given order, and adds attributes according to the
 * interfaces each element implements. Load walks those nodes in file order, builds each element
 * through CreateElement and then restores the volume, graphic and text settings on it. Both share
 * the inherited m_rootElement and the file path set by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows.Media.Imaging;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.DAL
{
    /// <summary>
    /// A saved movie: the timeline elements of all tracks in track order, each with the gap before
    /// it, and the movie's title and director.
    /// </summary>
    public class MovieXML : LibraryXML
    {
        private const string ELEMENT = "element";
        private const string REFERENCEID = "referenceid";
        private const string STARTTIME = "starttime";
        private const string STOPTIME = "stoptime";
        private const string GAP = "gap";
        private const string VOLUME = "volume";
        private const string FADE = "fade";
        private const string POSITION = "position";
        private const string SIZE = "size";
        private const string TITLE = "title";
        private const string DIRECTOR = "director";

        /// <summary>
        /// Sets the inherited file path and element name that Save and Load both rely on.
        /// </summary>
        public MovieXML(string movieXmlFile)
        {
            m_libraryXmlFile = movieXmlFile;
            m_collectionElementName = ELEMENT;
        }

        public string Title { get; set; }

        public string Director { get; set; }

        /// <summary>
        /// Writes the elements with their gaps to the movie file.
        /// </summary>
        public void Save(IEnumerable<KeyValuePair<IMovieElement, TimeSpan>> elements)
        {
            // The document is rebuilt on every call, so the file ends up holding only the elements
            // passed in this time.
            m_rootElement = CreateXMLDoc();
            m_rootElement.SetAttributeValue(TITLE, GetValidString(Title));
            m_rootElement.SetAttributeValue(DIRECTOR, GetValidString(Director));
            foreach (KeyValuePair<IMovieElement, TimeSpan> pair in elements)
            {
                IMovieElement element = pair.Key;
                XElement node = new XElement(ELEMENT);
                // Load passes this name through ConvertStringToLibraryName to CreateElement, which
                // throws FormatException unless it yields one of the TL* types.
                node.SetAttributeValue(TYPE, element.LibraryType.ToString().ToLower());
                node.SetAttributeValue(UNIQUEID, element.UniqueID.ToString());
                node.SetAttributeValue(FULLPATH, GetValidString(element.FullPath));
                node.SetAttributeValue(NAME, GetValidString(element.Name));
                // The gap is the time before this element on its track; a gap of one and a half
                // seconds is written as 00:00:01.5000000.
                node.SetAttributeValue(GAP, pair.Value.ToString());
                ISplitableMovieElement splitable = element as ISplitableMovieElement;
                // A split part keeps its range in the source file; other elements only a duration.
                node.SetAttributeValue(STARTTIME, (splitable != null ? splitable.StartTime : element.ReferenceStartTime).ToString());
                // For a transition, Load takes stopTime minus startTime as its length, so a stored
                // 00:00:00 to 00:00:02 comes back as a two second transition.
                node.SetAttributeValue(STOPTIME, (splitable != null ? splitable.StopTime : element.ReferenceStopTime).ToString());
                ITransition transition = element as ITransition;
                IGraphic graphic = element as IGraphic;
                // Only transitions and graphics carry a library id; every other element stores
                // Guid.Empty here.
                node.SetAttributeValue(REFERENCEID, transition != null ? transition.TransitionID : graphic != null ? graphic.GraphicID : Guid.Empty);
                IVolumeMovieElement sound = element as IVolumeMovieElement;
                if (sound != null)
                {
                    node.SetAttributeValue(VOLUME, sound.Volume.ToString(m_formatProvider));
                    // Fade goes out as the integer value of its enum.
                    node.SetAttributeValue(FADE, ((int)sound.Fade).ToString(m_formatProvider));
                }
                if (graphic != null)
                {
                    node.SetAttributeValue(POSITION, graphic.Position.ToString(m_formatProvider));
                    node.SetAttributeValue(SIZE, graphic.Size.ToString(m_formatProvider));
                    node.SetAttributeValue(ANGLE, graphic.Angle.ToString(m_formatProvider));
                }
                ILiteralMovieElement literal = element as ILiteralMovieElement;
                if (literal != null)
                {
                    node.SetAttributeValue(TEXTTYPE, ConvertTextSupportTypeToInt(literal.TextType));
                    // The areas are stored as children of the node and read back by GetTextAreas
                    // in Load.
                    SaveTextAreas(node, literal.Areas);
                }
                m_rootElement.Add(node);
            }
            // The file is written only after all nodes are built, so an exception inside the loop
            // leaves the file as it was.
            m_rootElement.Save(m_libraryXmlFile);
        }

        /// <summary>
        /// Reads the movie file; the elements have no thumbnail. A malformed file throws
        /// FormatException.
        /// </summary>
        public List<KeyValuePair<IMovieElement, TimeSpan>> Load()
        {
            // XElement.Load throws when the file is missing or is not well-formed XML, before
            // Title, Director or any element is touched.
            m_rootElement = XElement.Load(m_libraryXmlFile);
            Title = GetValidStringValue(m_rootElement, TITLE);
            Director = GetValidStringValue(m_rootElement, DIRECTOR);
            List<KeyValuePair<IMovieElement, TimeSpan>> elements = new List<KeyValuePair<IMovieElement, TimeSpan>>();
            foreach (XElement node in m_rootElement.Elements(ELEMENT))
            {
                // Elements are made with no thumbnail; the type string, times and text areas
                // decide which concrete class CreateElement returns.
                IMovieElement element = CreateElement(ConvertStringToLibraryName(GetValidStringValue(node, TYPE)),
                    ConvertToGuid(GetValidStringValue(node, REFERENCEID)), ConvertToGuid(GetValidStringValue(node, UNIQUEID)),
                    GetValidStringValue(node, FULLPATH), GetValidTimeSpanValue(node, STARTTIME), GetValidTimeSpanValue(node, STOPTIME),
                    null, GetValidStringValue(node, NAME), GetTextAreas(node));
                IVolumeMovieElement sound = element as IVolumeMovieElement;
                if (sound != null)
                {
                    sound.Volume = GetValidVolumeValue(node, VOLUME);
                    sound.Fade = GetValidFadeValue(node, FADE);
                }
                IGraphic graphic = element as IGraphic;
                if (graphic != null)
                {
                    graphic.Position = GetValidPointValue(node, POSITION);
                    graphic.Size = GetValidSizeValue(node, SIZE);
                    graphic.Angle = GetValidDoubleValue(node, ANGLE);
                }
                ILiteralMovieElement literal = element as ILiteralMovieElement;
                if (literal != null)
                {
                    // TextType is not a CreateElement parameter, so it is set on the built
                    // element.
                    literal.TextType = ConvertIntToTextSupportType(GetValidIntValue(node, TEXTTYPE));
                }
                elements.Add(new KeyValuePair<IMovieElement, TimeSpan>(element, GetValidTimeSpanValue(node, GAP)));
            }
            return elements;
        }

        /// <summary>
        /// Makes the timeline element of a TL* type. startTime and stopTime are the range in the
        /// source file; referenceID is the library id of a graphic or transition. A title without text
        /// areas gets one blank area; a graphic without them takes no text.
        /// </summary>
        public static IMovieElement CreateElement(LibraryName type, Guid referenceID, Guid uniqueID, string fullPath,
            TimeSpan startTime, TimeSpan stopTime, BitmapSource thumbNail, string name, List<TextArea> areas)
        {
            // Example: a TLTitle loaded with no areas gets one area whose text is empty, while a
            // TLGraphics gets an empty list; the other types receive the list but are built
            // without it.
            areas = areas ?? (type == LibraryName.TLGraphics ? new List<TextArea>() : new List<TextArea> { new TextArea { TextBody = string.Empty } });
            switch (type)
            {
                case LibraryName.TLClips:
                    return new ClipElement(uniqueID, thumbNail, type, fullPath, startTime, stopTime, name, null);
                case LibraryName.TLPhoto:
                    return new PhotoElement(uniqueID, thumbNail, type, fullPath, startTime, stopTime, name, null);
                case LibraryName.TLMusic:
                case LibraryName.TLSFX:
                    return new SoundElement(uniqueID, thumbNail, type, fullPath, startTime, stopTime, name, null);
                case LibraryName.TLTransition:
                    // A transition keeps only its length, not a position in a source file.
                    return new TransitionElement(referenceID, uniqueID, thumbNail, type, stopTime - startTime, fullPath, name, null);
                case LibraryName.TLTitle:
                case LibraryName.TLCredit:
                    return new TitleElement(referenceID, uniqueID, thumbNail, type, startTime, stopTime, fullPath, name, null, areas);
                case LibraryName.TLGraphics:
                    GraphicElement graphic = new GraphicElement(referenceID, uniqueID, thumbNail, type, fullPath, name, null, areas);
                    // A graphic's constructor takes no times, so its length, stopTime minus
                    // startTime, is set afterwards.
                    graphic.ReferenceStopTime = stopTime - startTime;
                    return graphic;
            }
            // Reached for any type not handled above, such as the library type Clips or Unknown.
            throw new FormatException(string.Format("MovieXML: {0} is no timeline element type.", type));
        }
    }
}
