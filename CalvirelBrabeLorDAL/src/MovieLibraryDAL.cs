using System;
using System.Linq;
using System.Xml.Linq;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.DAL
{
    /// <summary>
    /// The saved movies; fullpath is the movie's own file.
    /// </summary>
    public class MovieLibraryDAL : CollectionLibraryXML
    {
        private static MovieLibraryDAL m_instance;

        private MovieLibraryDAL()
            : base(Folders.GetMovieLibraryXMLFile(), "movie")
        {
        }

        public static MovieLibraryDAL GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new MovieLibraryDAL();
            }
            return m_instance;
        }

        /// <summary>
        /// True when the library holds a movie of that name, in any case, since the names are file
        /// names.
        /// </summary>
        public bool IsMovieExists(string movieTitle)
        {
            if (m_rootElement == null)
            {
                Load();
            }
            return m_rootElement.Elements(m_collectionElementName).Any(
                n => string.Compare(GetValidStringValue(n, NAME), movieTitle, true) == 0);
        }

        protected override ILibraryItem CreateItem(XElement element, Guid uniqueID, string fullPath, string name,
            TimeSpan duration, SourceType sourceType)
        {
            return new MovieItem(uniqueID, fullPath, name, null, TimeSpan.Zero, duration, null);
        }
    }
}
