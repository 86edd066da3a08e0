/*
 * Reaches LibraryXML's inherited readers through a nested subclass and checks them against small
 * XML fragments. The checks cover typed attribute parsing, the mapping of stored library names to
 * LibraryName members, and the version check. xUnit creates a new instance of the class for each
 * fact, so the shared Reader holds no state from one test to the next.
 */
using System;
using System.Xml.Linq;
using Calvirel.BrabeLor.DAL;
using Calvirel.BrabeLor.Models;
using Xunit;

namespace Calvirel.BrabeLor.Tests
{
    public class LibraryXMLTests
    {
        /// <summary>
        /// Each one-line wrapper passes straight through to the inherited member and fixes the
        /// attribute name it reads.
        /// </summary>
        private class Reader : LibraryXML
        {
            public double Double(XElement node) { return GetValidDoubleValue(node, "d"); }
            public double OptionalDouble(XElement node) { return GetOptionalValidDoubleValue(node, "d"); }
            public TimeSpan Duration(XElement node) { return GetValidTimeSpanValue(node, DURATION); }
            public LibraryName Library(string name) { return ConvertStringToLibraryName(name); }
            public bool UpdateNeeded(string version) { return IsUpdateNeeded(version); }
        }

        private readonly Reader m_reader = new Reader();

        [Fact]
        public void TypedReadersRefuseMissingOrBadValues()
        {
            Assert.Equal(1.5, m_reader.Double(XElement.Parse("<a d=\"1.5\"/>")));
            Assert.Equal(TimeSpan.FromSeconds(90), m_reader.Duration(XElement.Parse("<a duration=\"00:01:30\"/>")));
            // A missing attribute, unparsable text and an empty duration all raise FormatException
            // in the strict readers.
            Assert.Throws<FormatException>(() => m_reader.Double(XElement.Parse("<a/>")));
            Assert.Throws<FormatException>(() => m_reader.Double(XElement.Parse("<a d=\"x\"/>")));
            Assert.Throws<FormatException>(() => m_reader.Duration(XElement.Parse("<a duration=\"\"/>")));
            // The optional reader turns the text that the strict reader rejects above into 0
            // instead of throwing.
            Assert.Equal(0, m_reader.OptionalDouble(XElement.Parse("<a d=\"x\"/>")));
        }

        [Fact]
        public void StoredLibraryNamesMapToTheirMembers()
        {
            Assert.Equal(LibraryName.Credit, m_reader.Library("credit"));
            Assert.Equal(LibraryName.TLCredit, m_reader.Library("TLCredit"));
            Assert.Equal(LibraryName.TLSFX, m_reader.Library("tlsfx"));
            // A name with no matching member falls back to Unknown rather than throwing.
            Assert.Equal(LibraryName.Unknown, m_reader.Library("intro"));
        }

        [Fact]
        public void UnstampedOrUnreadableVersionNeedsNoUpdate()
        {
            Assert.False(m_reader.UpdateNeeded(""));
            Assert.False(m_reader.UpdateNeeded("not a version"));
        }
    }
}
