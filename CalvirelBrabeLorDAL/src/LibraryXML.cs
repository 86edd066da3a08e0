/*
 * Reads and writes library data held as LINQ to XML elements, turning attribute strings into typed
 * values and back. The strict GetValid* readers throw FormatException when an attribute is missing
 * or cannot be parsed, while the optional reader and the enum converters fall back to defaults.
 * Doubles and ints are parsed and written with the fixed en-US culture set in the constructor, so
 * text areas written by SaveTextAreas read back through GetTextAreas whatever the machine's
 * locale. The root element's version attribute comes from the entry assembly, and IsUpdateNeeded
 * compares a stored version against that assembly version. LibraryItemsCount and IsItemExists
 * query the tree in m_rootElement for elements named by m_collectionElementName.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Globalization;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace Calvirel.BrabeLor.DAL
{    
    public class LibraryXML
    {
        // root element attribute names
        protected const string ROOT = "root";
        protected const string VERSION = "version";
        // library item attribute names
        protected const string FULLPATH = "fullpath";
        protected const string NAME = "name";
        protected const string DESCRIPTION = "description";
        protected const string THUMBNAIL = "thumbnail";
        protected const string DURATION = "duration";
        protected const string UNIQUEID = "uniqueid";
        protected const string SOURCETYPE = "sourcetype";
        /// <summary>
        /// The attribute read and written for a text area's kind; GetTextAreas and SaveTextAreas
        /// both use this name rather than TEXTTYPE.
        /// </summary>
        protected const string TYPE = "type";
        protected const string THUMBNAILPATH = "thumbnailpath";
        // text area attribute names
        protected const string MAXWIDTH = "maxwidth";
        protected const string UPDATE = "update";
        protected const string TEXTAREA = "textarea";
        protected const string ANGLE = "angle";
        protected const string COLOR = "color";
        protected const string FONTFAMILY = "fontfamily";
        protected const string TEXTBODY = "textbody";
        protected const string FONTSIZE = "fontsize";
        protected const string TEXTBOUNDX = "textboundx";
        protected const string TEXTBOUNDY = "textboundy";
        protected const string TEXTBOUNDHEIGHT = "textboundheight";
        protected const string TEXTBOUNDWIDTH = "textboundwidth";
        protected const string TEXTTYPE = "texttype";
        /// <summary>
        /// Tree queried by LibraryItemsCount and IsItemExists. LibraryItemsCount returns 0 while it
        /// is null, but IsItemExists dereferences it directly, so it must be set before that call.
        /// </summary>
        protected XElement m_rootElement;
        protected XElement m_clipelement;
        /// <summary>
        /// Element name that counts as one library item; both queries match it at any depth below
        /// the root.
        /// </summary>
        protected string m_collectionElementName;
        /// <summary>
        /// Cache for PresentVersionKey. It stays empty until a lookup succeeds, so each get retries
        /// the lookup until then.
        /// </summary>
        protected string m_presentVersionKey = string.Empty;
        protected string m_libraryXmlFile;
        /// <summary>
        /// Culture used for every double, int, byte and fade conversion in both directions, so a
        /// value such as 1.5 is always written and read with a dot.
        /// </summary>
        protected IFormatProvider m_formatProvider;

        public LibraryXML()
        {
            // Fixing en-US here keeps files portable: on a machine whose culture uses a comma for
            // decimals, "1.5" would otherwise fail to parse or be misread.
            m_formatProvider = CultureInfo.GetCultureInfo("en-US");
        }

        protected string PresentVersionKey
        {
            get 
            {
                // The lookup runs only while the cache is empty; once a version string is stored
                // it is returned without touching the assembly again.
                if (string.IsNullOrEmpty(m_presentVersionKey))
                { 
                    try
                    {
                        // GetEntryAssembly can return null when there is no managed entry point,
                        // in which case the key stays empty.
                        Assembly app = Assembly.GetEntryAssembly();
                        if (app != null)
                        { 
                            AssemblyName name = app.GetName();
                            if (name != null)
                            {
                                m_presentVersionKey = name.Version.ToString();
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // Any failure is only logged; the getter then returns the empty string,
                        // and CreateXMLDoc writes that as the version attribute.
                        Trace.Warning("Library DAL: Failed to get the present version. ", ex);
                    }
                }

                return m_presentVersionKey;
            }
        }

        /// <summary>
        /// Unlike PresentVersionKey this is not cached, and it returns null rather than an empty
        /// string when no version can be found.
        /// </summary>
        protected Version AssemblyVersion
        {
            get
            {
                try
                {
                    Assembly app = Assembly.GetEntryAssembly();
                    if (app != null)
                    {
                        AssemblyName name = app.GetName();
                        if (name != null)
                        {
                            return name.Version;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.Warning("Library DAL: Failed to get the present version. ", ex);
                }

                return null;
            }
        }

        protected virtual bool IsUpdateNeeded(string version)
        {
            // An empty version, as written when PresentVersionKey was empty, is treated as up to
            // date.
            if (string.IsNullOrEmpty(version))
            {
                return false;
            }

            try
            {
                // The Version constructor throws on text such as "abc" or "1"; that is caught
                // below and yields false. Components left out count as lower, so stored "1.2" is
                // older than assembly 1.2.0.0.
                Version preVersion = new Version(version);
                Version curVersion = this.AssemblyVersion;
                if (preVersion != null && curVersion != null)
                {
                    return (curVersion > preVersion);
                }
                else
                {
                    Trace.Warning("Library DAL: Compare version, either v1 or v2 is null. ");
                }
            }
            catch (Exception ex)
            {
                Trace.Warning("Library DAL: Error comparing version to check if update is needed. ", ex);
            }

            return false;
        }

        /// <summary>
        /// Maps null to the empty string so callers can write the result into an attribute without
        /// a null check.
        /// </summary>
        protected string GetValidString(object value)
        {
            string retVal = string.Empty;
            if (value != null)
            {
                retVal = value.ToString();
            }
            return retVal;
        }

        /// <summary>
        /// Only a FormatException is turned into Guid.Empty, so callers cannot tell malformed text
        /// from a real empty Guid; other exception types reach the caller.
        /// </summary>
        protected Guid ConvertToGuid(string value)
        {
            Guid guid = Guid.Empty;
            try
            {
                guid = new Guid(value);
            }
            catch (FormatException)
            {
                guid = Guid.Empty;
            }

            return guid;
        }

        /// <summary>
        /// Unlike the other readers, an attribute that is present but empty is accepted here and
        /// returned as the empty string; only a missing attribute throws.
        /// </summary>
        protected string GetValidStringValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null)
            {
                throw new FormatException(string.Format("LibraryXML: Getting string value. Invalid xml format, missing attribute {0}", attributeName));
            }

            return attribute.Value;
        }

        protected TimeSpan GetValidTimeSpanValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                throw new FormatException(string.Format("LibraryXML: Getting timespan value. Invalid xml format, missing attribute {0}", attributeName));
            }

            TimeSpan timeSpan;
            // Parsed with the thread's current culture, not m_formatProvider.
            if (!TimeSpan.TryParse(attribute.Value, out timeSpan))
            {
                throw new FormatException(string.Format("LibraryXML: Getting timespan value. Failed to convert {0} {1} to timespan", attributeName, attribute.Value));
            }

            return timeSpan;
        }

        protected DateTime GetValidDateTimeValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                throw new FormatException(string.Format("LibraryXML: Getting datetime value. Invalid xml format, missing attribute {0}", attributeName));
            }

            DateTime dt; 
            // Also parsed with the thread's current culture, so the accepted date layout follows
            // the machine's regional settings.
            if (!DateTime.TryParse(attribute.Value, out dt))
            {
                throw new FormatException(string.Format("LibraryXML: Getting datetime value. Failed to convert {0} {1} to datetime", attributeName, attribute.Value));
            }

            return dt;
        }

        protected bool GetValidBoolValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                throw new FormatException(string.Format("LibraryXML: Getting bool value. Invalid xml format, missing attribute {0}", attributeName));
            }

            bool b = false;
            // bool.TryParse accepts "true" and "false" in any case, with surrounding spaces; "1"
            // or "yes" throw.
            if (!bool.TryParse(attribute.Value, out b))
            {
                throw new FormatException(string.Format("LibraryXML: Getting bool value. Failed to convert {0} {1} to bool", attributeName, attribute.Value));
            }

            return b;
        }

        protected double GetValidDoubleValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                throw new FormatException(string.Format("LibraryXML: Getting double value. Invalid xml format, missing attribute {0}", attributeName));
            }

            double d = 0;
            // NumberStyles.Any with en-US allows signs, thousands separators, exponents and a
            // currency symbol, so "$1,234.5" reads as 1234.5.
            if (!double.TryParse(attribute.Value, NumberStyles.Any, m_formatProvider, out d))
            {
                throw new FormatException(string.Format("LibraryXML: Getting double value. Failed to convert {0} {1} to double", attributeName, attribute.Value));
            }

            return d;
        }

        /// <summary>
        /// Lenient twin of GetValidDoubleValue: a missing, empty or unparsable attribute all give 0
        /// instead of an exception, so a stored 0 and an absent value look the same.
        /// </summary>
        protected double GetOptionalValidDoubleValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                return 0;
            }

            double d = 0;
            if (!double.TryParse(attribute.Value, NumberStyles.Any, m_formatProvider, out d))
            {
                return 0;
            }

            return d;
        }

        protected int GetValidIntValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                throw new FormatException(string.Format("LibraryXML: Getting int value. Invalid xml format, missing attribute {0}", attributeName));
            }

            int i = 0;
            // With NumberStyles.Any a fractional part is accepted only if it is all zeros: "1,000"
            // gives 1000, "3.0" gives 3, but "3.5" fails and throws.
            if (!int.TryParse(attribute.Value, NumberStyles.Any, m_formatProvider, out i))
            {
                throw new FormatException(string.Format("LibraryXML: Getting int value. Failed to convert {0} {1} to int", attributeName, attribute.Value));
            }

            return i;
        }

        protected Size GetValidSizeValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                throw new FormatException(string.Format("LibraryXML: Getting size value. Invalid xml format, missing attribute {0}", attributeName));
            }

            Size size = Size.Empty;
            try
            {
                // Size.Parse expects "width,height" such as "640,480" or the word "Empty"; a
                // negative dimension or bad text throws, and every such failure is rethrown as
                // FormatException.
                size = Size.Parse(attribute.Value);
            }
            catch (Exception)
            {
                throw new FormatException(string.Format("LibraryXML: Getting size value. Failed to convert {0} {1} to size", attributeName, attribute.Value));
            }

            return size;
        }

        protected Point GetValidPointValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                throw new FormatException(string.Format("LibraryXML: Getting point value. Invalid xml format, missing attribute {0}", attributeName));
            }

            Point p = new Point();
            try
            {
                // Point.Parse expects "x,y" such as "10,20"; any parse failure is rethrown as
                // FormatException.
                p = Point.Parse(attribute.Value);
            }
            catch (Exception)
            {
                throw new FormatException(string.Format("LibraryXML: Getting point value. Failed to convert {0} {1} to point", attributeName, attribute.Value));
            }

            return p;
        }

        protected byte GetValidVolumeValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                throw new FormatException(string.Format("LibraryXML: Getting volume value. Invalid xml format, missing attribute {0}", attributeName));
            }

            byte volume = 0;
            // The range is that of a byte: "0" to "255" parse, while "256" or "-1" fail and throw
            // FormatException.
            if (!byte.TryParse(attribute.Value, NumberStyles.Any, m_formatProvider, out volume))
            {
                throw new FormatException(string.Format("LibraryXML: Getting volume value. Failed to convert {0} {1} to byte", attributeName, attribute.Value));
            }

            return volume;
        }

        protected SoundFadeInOut GetValidFadeValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                throw new FormatException(string.Format("LibraryXML: Getting fade value. Invalid xml format, missing attribute {0}", attributeName));
            }

            SoundFadeInOut fade = SoundFadeInOut.None;

            int fadeValue = 0;
            // The text must be an integer; it is then cast to SoundFadeInOut.
            if (!int.TryParse(attribute.Value, NumberStyles.Any, m_formatProvider ,out fadeValue))
            {
                throw new FormatException(string.Format("LibraryXML: Getting fade value. Failed to convert {0} {1} to SoundFadeInOut", attributeName, attribute.Value));
            }

            try
            {
                // The cast accepts any int, so a number that matches no SoundFadeInOut member is
                // returned as that raw value, not as None.
                fade = (SoundFadeInOut)fadeValue;
            }
            catch (Exception)
            {
                throw new FormatException(string.Format("LibraryXML: Converting fade value. Failed to convert {0} {1} to SoundFadeInOut", attributeName, attribute.Value));
            }

            return fade;
        }

        protected SolidColorBrush GetValidColorBrushValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                throw new FormatException(string.Format("LibraryXML: Getting color brush value. Invalid xml format, missing attribute {0}", attributeName));
            }

            Color color = Colors.Black;
            try
            {
                // ColorConverter accepts named colors such as "Red" and hex forms such as
                // "#FF0000" or "#80FF0000"; only FormatException is rewrapped, other exception
                // types reach the caller.
                color = (Color)ColorConverter.ConvertFromString(attribute.Value);                
            }
            catch (FormatException)
            {
                throw new FormatException(string.Format("LibraryXML: Getting color brush value. Failed to convert {0} {1} to color", attributeName, attribute.Value));
            }

            return new SolidColorBrush(color);
        }

        protected FontFamily GetValidFontFamilyValue(XElement node, string attributeName)
        {
            XAttribute attribute = node.Attribute(attributeName);
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
            {
                throw new FormatException(string.Format("LibraryXML: Getting font famliy value. Invalid xml format, missing attribute {0}", attributeName));
            }

            FontFamily ff = null;
            try
            {
                // The empty-value check above means the constructor never receives null or an
                // empty name here; an unknown family name is not checked at this point.
                ff = new FontFamily(attribute.Value);
            }
            catch (ArgumentNullException)
            {                
                throw new FormatException(string.Format("LibraryXML: Getting font famliy value. Failed to convert {0} {1} to font famliy", attributeName, attribute.Value));
            }

            // if we failed to convert the given font to FontFamily,
            // just return a default constructed font family
            if (null != ff)
            {
                return ff;
            }
            else
            {
                return new FontFamily();
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the element has no textarea children; the list is
        /// created only on the first child. Any textarea missing a required attribute aborts the
        /// whole read with FormatException.
        /// </summary>
        protected List<TextArea> GetTextAreas(XElement element)
        {
            List<TextArea> retVal = null;
            IEnumerable<XElement> textElements = element.Elements(TEXTAREA);
            if (textElements != null)
            {
                foreach (XElement xe in textElements)
                {
                    if (retVal == null)
                    {
                        retVal = new List<TextArea>();
                    }
                    TextArea ta = new TextArea();
                    ta.Angle = this.GetValidDoubleValue(xe, ANGLE);
                    ta.Color = this.GetValidColorBrushValue(xe, COLOR);
                    ta.Font = this.GetValidFontFamilyValue(xe, FONTFAMILY);
                    ta.FontSize = this.GetValidDoubleValue(xe, FONTSIZE);
                    ta.TextBody = this.GetValidStringValue(xe, TEXTBODY);
                    ta.TextBoundX = this.GetValidDoubleValue(xe, TEXTBOUNDX);
                    ta.TextBoundY = this.GetValidDoubleValue(xe, TEXTBOUNDY);
                    ta.TextBoundWidth = this.GetValidDoubleValue(xe, TEXTBOUNDWIDTH);
                    ta.TextBoundHeight = this.GetValidDoubleValue(xe, TEXTBOUNDHEIGHT);
                    // The kind is read from the "type" attribute and mapped case-insensitively, so
                    // "Title" and "title" both give TextAreaType.Title.
                    ta.Type = this.ConvertStringToTextAreaType(this.GetValidStringValue(xe, TYPE));
                    // maxwidth is optional and reads as 0 when absent, which keeps text areas
                    // stored without it loadable.
                    ta.TextMaxWidth = this.GetOptionalValidDoubleValue(xe, MAXWIDTH);
                    retVal.Add(ta);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Appends one textarea child per item without removing children already present, so
        /// calling it twice on the same element duplicates them. areas must not be null, as foreach
        /// would throw.
        /// </summary>
        protected void SaveTextAreas(XElement element, List<TextArea> areas)
        {
            foreach (TextArea ta in areas)
            {
                XElement item = new XElement(TEXTAREA);                
                item.SetAttributeValue(ANGLE, ta.Angle.ToString(m_formatProvider));
                // Color.ToString gives "#AARRGGBB", e.g. "#FFFF0000" for opaque red, which
                // ColorConverter parses back in GetTextAreas.
                item.SetAttributeValue(COLOR, ta.Color.Color.ToString(m_formatProvider));
                item.SetAttributeValue(FONTFAMILY, ta.Font.Source.ToString(m_formatProvider));
                item.SetAttributeValue(TEXTBODY, ta.TextBody.ToString(m_formatProvider));
                item.SetAttributeValue(FONTSIZE, ta.FontSize.ToString(m_formatProvider));
                item.SetAttributeValue(TEXTBOUNDHEIGHT, ta.TextBoundHeight.ToString(m_formatProvider));
                item.SetAttributeValue(TEXTBOUNDWIDTH, ta.TextBoundWidth.ToString(m_formatProvider));
                item.SetAttributeValue(TEXTBOUNDX, ta.TextBoundX.ToString(m_formatProvider));
                item.SetAttributeValue(TEXTBOUNDY, ta.TextBoundY.ToString(m_formatProvider));
                // The enum name, e.g. "Title", is written; ConvertStringToTextAreaType lowercases
                // it on reading, so it maps back to the same member.
                item.SetAttributeValue(TYPE, ta.Type.ToString());
                // Always written, even when 0, so a saved area round-trips through the optional
                // reader unchanged.
                item.SetAttributeValue(MAXWIDTH, ta.TextMaxWidth.ToString(m_formatProvider));

                element.Add(item);
            }
        }

        /// <summary>
        /// Null or empty input and any text other than "title" or "director", ignoring case, give
        /// TextAreaType.Unknown.
        /// </summary>
        protected TextAreaType ConvertStringToTextAreaType(string v)
        {
            TextAreaType type = TextAreaType.Unknown;
            if (string.IsNullOrEmpty(v))
            {
                return type;
            }

            switch (v.ToLower())
            {
                case "title":
                    type = TextAreaType.Title;
                    break;
                case "director":
                    type = TextAreaType.Director;
                    break;
            }

            return type;
        }

        /// <summary>
        /// The cast passes any int through unchanged, including values that match no
        /// TextSupportType member; the NotSupported default is returned only if an exception
        /// occurs.
        /// </summary>
        protected TextSupportType ConvertIntToTextSupportType(int v)
        {
            TextSupportType type = TextSupportType.NotSupported;
            try
            {
                type = (TextSupportType)v;
            }
            catch (Exception)
            {
            }

            return type;
        }

        protected int ConvertTextSupportTypeToInt(TextSupportType type)
        {
            int i = 0;
            try
            {
                i = (int)type;
            }
            catch (Exception)
            {
            }

            return i;
        }

        /// <summary>
        /// As with the other int-to-enum converters, the int is cast as is, so an undefined number
        /// yields that raw SourceType value rather than UserCreated.
        /// </summary>
        protected SourceType ConvertIntToSourceType(int v)
        {
            SourceType type = SourceType.UserCreated;
            try
            {
                type = (SourceType)v;
            }
            catch (Exception)
            {
            }

            return type;
        }

        protected int ConvertSourceTypeToInt(SourceType type)
        {
            int i =0;
            try
            {
                i = (int)type;
            }
            catch (Exception)
            {
            }

            return i;
        }

        /// <summary>
        /// The int is cast straight to GraphicLocation; Stationary is returned only if the cast
        /// throws.
        /// </summary>
        protected GraphicLocation ConvertIntToGraphicLocation(int l)
        {
            GraphicLocation location = GraphicLocation.Stationary;
            try
            {
                location = (GraphicLocation)l;
            }
            catch
            {
            }

            return location;
        }

        protected int ConvertGraphicLocationToInt(GraphicLocation type)
        {
            int i = 0;
            try
            {
                i = (int)type;
            }
            catch
            {
            }

            return i;
        }

        /// <summary>
        /// v must not be null, because ToLower is called on it. Matching ignores case, and any
        /// unknown name gives LibraryName.Unknown. The stored names are "credit" and "tlcredit"
        /// (singular), as are the enum members Credit and TLCredit.
        /// </summary>
        protected LibraryName ConvertStringToLibraryName(string v)
        {
            LibraryName libName = LibraryName.Unknown;
            switch (v.ToLower())
            {
                case "clips":
                    libName = LibraryName.Clips;
                    break;

                case "graphics":
                    libName = LibraryName.Graphics;
                    break;

                case "movies":
                    libName = LibraryName.Movies;
                    break;

                case "music":
                    libName = LibraryName.Music;
                    break;

                // The photo library is matched by the singular "photo", while most other names
                // here are plural; each "tl" name maps to its TL-prefixed member.
                case "photo":
                    libName = LibraryName.Photo;
                    break;

                case "sfx":
                    libName = LibraryName.SFX;
                    break;

                case "tlclips":
                    libName = LibraryName.TLClips;
                    break;

                case "tlgraphics":
                    libName = LibraryName.TLGraphics;
                    break;

                case "tlmusic":
                    libName = LibraryName.TLMusic;
                    break;

                case "tlphoto":
                    libName = LibraryName.TLPhoto;
                    break;

                case "tlsfx":
                    libName = LibraryName.TLSFX;
                    break;

                case "tltransition":
                    libName = LibraryName.TLTransition;
                    break;

                case "transition":
                    libName = LibraryName.Transition;
                    break;

                case "title":
                    libName = LibraryName.Title;
                    break;

                case "tltitle":
                    libName = LibraryName.TLTitle;
                    break;

                case "credit":
                    libName = LibraryName.Credit;
                    break;

                case "tlcredit":
                    libName = LibraryName.TLCredit;
                    break;
            }

            return libName;
        }

        /// <summary>
        /// Builds a fresh, childless root element tagged with the current version string; it does
        /// not assign m_rootElement, so callers store or attach the result themselves.
        /// </summary>
        protected XElement CreateXMLDoc()
        {
            return new XElement(ROOT, new XAttribute(VERSION, PresentVersionKey));
        }

        public int LibraryItemsCount
        {
            get
            {
                if (this.m_rootElement == null)
                {
                    return 0;
                }

                int count = 0;
                try
                {
                    // Descendants searches every depth, so item elements nested inside other
                    // elements are counted too.
                    var v = from n in this.m_rootElement.Descendants(m_collectionElementName) select n;
                    count = v.Count();
                }
                catch (Exception ex)
                {
                    Trace.Error("LibarryXML: Error when getting the item count from the library.", ex);
                    // The error is logged and then rethrown unchanged, so callers still see the
                    // original exception.
                    throw;
                }

                return count;
            }
        }

        /// <summary>
        /// Compares the uniqueid attribute of each item element with guid, ignoring case, so "ABC"
        /// matches "abc". Count enumerates every item, so any item lacking uniqueid throws
        /// FormatException even when an earlier item already matched.
        /// </summary>
        public bool IsItemExists(string guid)
        {
            var v = from n in this.m_rootElement.Descendants(m_collectionElementName) 
                    where string.Compare(this.GetValidStringValue(n, UNIQUEID), guid, true) == 0 
                    select n;
            return v.Count() > 0;
        }
    }
}
