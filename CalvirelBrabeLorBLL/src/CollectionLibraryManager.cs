using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Calvirel.BrabeLor.DAL;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.MovieEngine;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.BLL
{
    public delegate void LibraryInitializedEventHandler();

    /// <summary>
    /// The media libraries: one live collection of items for each library, kept in step with its
    /// library file. Photo and ImportClip items belong to the clips library, Credit items to the
    /// titles library.
    /// </summary>
    public class CollectionLibraryManager
    {
        /// <summary>
        /// How long a captured still lasts.
        /// </summary>
        private static readonly TimeSpan STILLDURATION = TimeSpan.FromSeconds(5);

        private const string MSG_UNREADABLEFILE = "This file cannot be read. Please choose another video or sound file.";

        private static CollectionLibraryManager m_instance;

        private Dictionary<LibraryName, ObservableCollection<ILibraryItem>> m_items = new Dictionary<LibraryName, ObservableCollection<ILibraryItem>>();

        private Dictionary<LibraryName, CollectionLibraryXML> m_libraries = new Dictionary<LibraryName, CollectionLibraryXML>();

        /// <summary>
        /// Raised once the clips library has been read.
        /// </summary>
        public event LibraryInitializedEventHandler OnClipLibraryInitialized;

        public static CollectionLibraryManager GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new CollectionLibraryManager();
            }
            return m_instance;
        }

        /// <summary>
        /// The live collection of a library's items, filled by InitilizeLibrary.
        /// </summary>
        public ObservableCollection<ILibraryItem> GetLibraryItems(LibraryName libraryName)
        {
            LibraryName key = GetLibraryKey(libraryName);
            ObservableCollection<ILibraryItem> items;
            if (!m_items.TryGetValue(key, out items))
            {
                items = new ObservableCollection<ILibraryItem>();
                m_items[key] = items;
            }
            return items;
        }

        public bool IsLibraryInitialized(LibraryName libraryName)
        {
            return m_libraries.ContainsKey(GetLibraryKey(libraryName));
        }

        /// <summary>
        /// Reads the library file into the library's collection; a library read before, or one
        /// that has no file, is left as it is.
        /// </summary>
        public void InitilizeLibrary(LibraryName libraryName)
        {
            LibraryName key = GetLibraryKey(libraryName);
            if (m_libraries.ContainsKey(key))
            {
                return;
            }

            CollectionLibraryXML library = CreateLibraryXML(key);
            if (library == null)
            {
                return;
            }

            try
            {
                library.Load();
                ObservableCollection<ILibraryItem> items = GetLibraryItems(key);
                foreach (ILibraryItem item in library.GetItems())
                {
                    item.ThumbNail = MediaReader.GetThumbNail(item.FullPath);
                    items.Add(item);
                }
                m_libraries[key] = library;
            }
            catch (Exception ex)
            {
                Trace.Error("Collection library manager: Failed to read the library.", ex);
                return;
            }

            if (key == LibraryName.Clips && OnClipLibraryInitialized != null)
            {
                OnClipLibraryInitialized();
            }
        }

        /// <summary>
        /// The item of that id in that library, or null.
        /// </summary>
        public ILibraryItem GetLibraryItem(LibraryName libraryName, Guid uniqueID)
        {
            return GetLibraryItems(libraryName).FirstOrDefault(i => i.UniqueID == uniqueID);
        }

        /// <summary>
        /// Makes a library item of the file and adds it to the library. Returns null for a missing,
        /// empty or unreadable file, or a library that takes no files; a clip or a sound chosen from
        /// disk whose media cannot be read throws ApplicationException with a message for the user.
        /// </summary>
        public ILibraryItem AddItem(string filePath, LibraryName libraryName, SourceType sourceType)
        {
            InitilizeLibrary(libraryName);
            CollectionLibraryXML library;
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath) || !m_libraries.TryGetValue(GetLibraryKey(libraryName), out library))
            {
                Trace.Warning("Collection library manager: The file {0} is not taken into the {1} library.", filePath, libraryName);
                return null;
            }

            ILibraryItem item = CreateItem(filePath, libraryName, sourceType);
            if (item != null)
            {
                library.AddItem(item);
                GetLibraryItems(libraryName).Add(item);
            }
            return item;
        }

        public void MoveItemToFinal(Guid uniqueID, LibraryName libraryName)
        {
            ObservableCollection<ILibraryItem> items = GetLibraryItems(libraryName);
            ILibraryItem item = GetLibraryItem(libraryName, uniqueID);
            if (item != null)
            {
                items.Move(items.IndexOf(item), items.Count - 1);
                m_libraries[GetLibraryKey(libraryName)].MoveItemToFinal(uniqueID);
            }
        }

        /// <summary>
        /// Takes a removable item out of its library; its media file stays, since saved movies may
        /// use it.
        /// </summary>
        public void RemoveItem(Guid uniqueID, LibraryName libraryName)
        {
            ILibraryItem item = GetLibraryItem(libraryName, uniqueID);
            if (item != null && item.IsRemovable)
            {
                GetLibraryItems(libraryName).Remove(item);
                m_libraries[GetLibraryKey(libraryName)].RemoveItem(uniqueID);
            }
        }

        private ILibraryItem CreateItem(string filePath, LibraryName libraryName, SourceType sourceType)
        {
            Guid id = Guid.NewGuid();
            string name = Path.GetFileNameWithoutExtension(filePath);
            BitmapSource thumbNail = MediaReader.GetThumbNail(filePath);
            switch (libraryName)
            {
                case LibraryName.Movies:
                    // A movie is added right after the timeline was saved to it.
                    return new MovieItem(id, filePath, name, null, TimeSpan.Zero, TimelineLibraryManager.GetInstance().GetMaxValue(), thumbNail);
                case LibraryName.Photo:
                    return new ClipItem(id, filePath, name, null, TimeSpan.Zero, STILLDURATION, thumbNail, libraryName, sourceType, null);
                case LibraryName.Clips:
                case LibraryName.ImportClip:
                case LibraryName.Music:
                    break;
                default:
                    return null;
            }

            // A clip or a sound the user chose from disk is copied in, and only that file is answered
            // with a message when it cannot be read; files the importer brought in are copies already.
            bool isChosenFile = libraryName != LibraryName.ImportClip &&
                (sourceType == SourceType.ImportedFromHardDisk || sourceType == SourceType.ImportedFromRemovableDevice);
            TimeSpan duration = TimeSpan.Zero;
            try
            {
                duration = MediaReader.GetDuration(filePath);
            }
            catch (Exception ex)
            {
                Trace.Error("Collection library manager: Failed to read the media of a file.", ex);
                if (isChosenFile)
                {
                    throw new ApplicationException(MSG_UNREADABLEFILE, ex);
                }
            }
            if (duration <= TimeSpan.Zero)
            {
                return null;
            }

            if (isChosenFile)
            {
                string copy = libraryName == LibraryName.Music ? Folders.GetNextBrowsedAudioFile(filePath) : Folders.GetNextImportVideoFile();
                File.Copy(filePath, copy);
                filePath = copy;
            }

            if (libraryName == LibraryName.Music)
            {
                return new MusicItem(id, filePath, name, null, TimeSpan.Zero, duration, thumbNail, libraryName, sourceType);
            }
            return new ClipItem(id, filePath, name, null, TimeSpan.Zero, duration, thumbNail, libraryName, sourceType, null);
        }

        private static CollectionLibraryXML CreateLibraryXML(LibraryName key)
        {
            switch (key)
            {
                case LibraryName.Clips:
                    return new ClipLibraryXML();
                case LibraryName.Music:
                    return new MusicLibraryXML();
                case LibraryName.Graphics:
                    return new GraphicLibraryXML();
                case LibraryName.Transition:
                    return new TransitionLibraryXML();
                case LibraryName.Title:
                    return new TitleLibraryXML();
                case LibraryName.Movies:
                    return MovieLibraryDAL.GetInstance();
                default:
                    return null;
            }
        }

        private static LibraryName GetLibraryKey(LibraryName libraryName)
        {
            switch (libraryName)
            {
                case LibraryName.Photo:
                case LibraryName.ImportClip:
                    return LibraryName.Clips;
                case LibraryName.Credit:
                    return LibraryName.Title;
                default:
                    return libraryName;
            }
        }
    }
}
