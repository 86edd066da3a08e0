/*
 * Builds the full paths the application reads and writes from two roots. The first is the folder
 * of the running executable, which holds shipped titles, graphics, transitions, music and
 * intro/outro media. The second is a CLIPFOLDERNAME folder under the user's documents, which holds
 * libraries, thumbnails, recordings, imported files and saved movies. Most document-side methods
 * call GetProductDocumentDirectory, which creates that root on demand, and then create their own
 * subfolder before returning. Install-side methods only combine paths and never create anything.
 * Exported movies go to the desktop, temporary captured images go to the folder supplied by
 * Constants, and generated file names come from the clock tick count or a new GUID.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Calvirel.BrabeLor.Common;

namespace Calvirel.BrabeLor.Utils
{
    /// <summary>
    /// Give the folder names
    /// </summary>
    public class Folders
    {
        #region Constants
        // sub folders
        private const string CLIPS = "Clips";
        private const string MUSICS = "Musics";
        private const string RECORD = "Records";
        private const string MOVIES = "Movies";
        private const string TRANSITIONS = "Transitions";
        private const string GRAPHICS = "Graphics";
        private const string AUDIOS = "Audios";
        private const string TITLES = "Titles";

        /// <summary>
        /// These hold the same values as in Constants. CLIPFOLDERNAME names the documents root
        /// built by GetProductDocumentDirectory.
        /// </summary>
        public const string COMPANYNAME = "Calvirel";
        public const string PRODUCTNAME = "Ralvovik Video Girl";
        public const string CLIPFOLDERNAME = "Video Girl Clips";

        /// <summary>
        /// Clip, movie and music libraries are resolved only in the documents root, and the title
        /// library only under the install folder. Graphic and transition libraries have both an
        /// install path and an AtDocument path in the documents root.
        /// </summary>
        private const string MOVIELIBRARY = "MovieLibrary.xml";
        private const string CLIPLIBRARY = "ClipLibrary.xml";
        private const string MUSICLIBRARY = "MusicLibrary.xml";
        private const string GRAPHICLIBRARY = "GraphicLibrary.xml";
        private const string TRANSITIONLIBRARY = "TransitionLibrary.xml";
        private const string TITLELIBRARY = "TitleLibrary.xml";
        private const string MEDIA = "Media";
        private const string INTRO = "Intro.avi";
        private const string OUTRO = "Outro.avi";
        private const string THUMBNAILPATH = "ThumbNail";

        // export
        private const string EXPORTFORMAT = ".avi";

        #region API
        private const int CSIDL_MYDOCUMENTS = 0X0005;
        private const int CSIDL_COMMON_APPDATA = 0X0023;
        private const int CSIDL_COMMON_DOCUMENTS = 0X002E;
        private const int CSIDL_COMMON_MUSIC = 0X0035;
        private const int CSIDL_COMMON_PICTURES = 0X0036;
        private const int CSIDL_COMMON_VIDEO = 0X0037;

        #endregion
        #endregion

        #region LibraryPath
        /// <summary>
        /// Gives the path only: apart from the documents root itself, neither the file nor any
        /// folder is created.
        /// </summary>
        public static string GetClipLibraryXMLFile()
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, CLIPLIBRARY);
            return buffer;
        }

        /// <summary>
        /// Resolves to &lt;install folder&gt;\Titles\TitleLibrary.xml, and nothing is created here.
        /// </summary>
        public static string GetTitleLibraryXMLFile()
        {
            string buffer = GetStartupDirectory();
            buffer = Path.Combine(buffer, TITLES);
            buffer = Path.Combine(buffer, TITLELIBRARY);
            return buffer;
        }

        /// <summary>
        /// Appends .bmp to the given name whatever it already ends with, so "clip1.avi" becomes
        /// ...\ThumbNail\Clips\clip1.avi.bmp. The ThumbNail\Clips folder is created first so the
        /// caller can save straight away.
        /// </summary>
        public static string CreateClipLibraryThumbNailPath(string strFileName)
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, THUMBNAILPATH);
            buffer = Path.Combine(buffer, CLIPS);
            if (!Directory.Exists(buffer))
            {
                Directory.CreateDirectory(buffer);
            }
            return Path.Combine(buffer, String.Format("{0}.bmp", strFileName));
        }

        /// <summary>
        ///  Creates path to store thumbnails for graphics in the documents folder
        /// </summary>
        public static string CreateGraphicLibraryThumbNailPath(string strFileName)
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, THUMBNAILPATH);
            buffer = Path.Combine(buffer, GRAPHICS);
            if (!Directory.Exists(buffer))
            {
                Directory.CreateDirectory(buffer);
            }
            return Path.Combine(buffer, String.Format("{0}.bmp", strFileName));
        }

        /// <summary>
        /// Creates path to store thumbnails for Transitions in the documents folder
        /// </summary>
        public static string CreateTransitionLibraryThumbNailPath(string strFileName)
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, THUMBNAILPATH);
            buffer = Path.Combine(buffer, TRANSITIONS);
            if (!Directory.Exists(buffer))
            {
                Directory.CreateDirectory(buffer);
            }
            return Path.Combine(buffer, String.Format("{0}.bmp", strFileName));
        }

        /// <summary>
        /// Creates path to store thumbnails for Music in the documents folder
        /// </summary>
        public static string CreateMusicLibraryThumbNailPath(string strFileName)
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, THUMBNAILPATH);
            buffer = Path.Combine(buffer, MUSICS);
            if (!Directory.Exists(buffer))
            {
                Directory.CreateDirectory(buffer);
            }
            return Path.Combine(buffer, String.Format("{0}.bmp", strFileName));
        }

        public static string GetMovieLibraryXMLFile()
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, MOVIELIBRARY);
            return buffer;
        }

        public static string GetMusicLibraryXMLFile()
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, MUSICLIBRARY);
            return buffer;
        }

        public static string GetGraphicLibraryXMLFile()
        {
            string buffer = GetStartupDirectory();
            buffer = Path.Combine(buffer, GRAPHICS);
            buffer = Path.Combine(buffer, GRAPHICLIBRARY);
            return buffer;
        }

        /// <summary>
        /// Uses the same file name as GetGraphicLibraryXMLFile but places it in the documents root,
        /// which gives a location separate from the install copy.
        /// </summary>
        public static string GetGraphicLibraryXMLfileAtDocument()
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, GRAPHICLIBRARY);
            return buffer;
        }

        public static string GetTransitionLibraryXMLFile()
        {
            string buffer = GetStartupDirectory();
            buffer = Path.Combine(buffer, TRANSITIONS);
            buffer = Path.Combine(buffer, TRANSITIONLIBRARY);
            return buffer;
        }

        public static string GetTransitionLibraryXMLFileAtDocument()
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, TRANSITIONLIBRARY);
            return buffer;
        }

        /// <summary>
        /// Returns exactly the same path as GetMusicLibraryXMLFile.
        /// </summary>
        public static string GetMusicLibraryXMLFileAtDocument()
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, MUSICLIBRARY);
            return buffer;
        }

        #endregion

        #region MovieLibrary
        /// <summary>
        /// Holds one XML file per movie, and the folder is created on demand.
        /// </summary>
        public static string GetMovieLibraryDirectory()
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, MOVIES);
            if ( !Directory.Exists(buffer) )
            {
                Directory.CreateDirectory(buffer);
            }
            return buffer;
        }

        /// <summary>
        /// Appends .xml to the name, so "Party" gives ...\Movies\Party.xml. The name is combined as
        /// given, so it must already be a valid file name.
        /// </summary>
        public static string GetMovieXmlFile(string name)
        {
            string buffer = GetMovieLibraryDirectory();
            return Path.Combine(buffer, String.Format("{0}.xml", name));
        }
        #endregion

        #region MediasPath
        /// <summary>
        /// Recordings, captured images and imported images all share this Records folder.
        /// </summary>
        public static string GetClipsPath()
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, RECORD);
            if ( !Directory.Exists(buffer) )
            {
                Directory.CreateDirectory(buffer);
            }
            return buffer;
        }

        /// <summary>
        /// Unlike the document-side getters, this does not create the folder. It returns null when
        /// &lt;install folder&gt;\Musics is missing, so callers must check for null.
        /// </summary>
        public static string GetMusics()
        {
            string strpath = GetStartupDirectory();
            string buffer = Path.Combine(strpath, MUSICS);
            if ( Directory.Exists(buffer) )
            {
                return buffer;
            }
            return null;
        }

        public static string GetNextRecordVideoFile()
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, RECORD);
            if ( !Directory.Exists(buffer) )
            {
                Directory.CreateDirectory(buffer);
            }
            // The file name is the current DateTime tick count plus .avi, so later recordings
            // normally get larger numbers. The file itself is not created.
            string file = Path.Combine(buffer, String.Format("{0}.avi", DateTime.Now.Ticks.ToString()) );
            return file;
        }

        public static string GetImportImageFilePath(string strfilename)
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, RECORD);
            if ( !Directory.Exists(buffer) )
            {
                Directory.CreateDirectory(buffer);
            }
            // The caller's file name is kept as given, so importing two files with the same name
            // yields the same path.
            return Path.Combine(buffer, strfilename);
        }

        public static string GetImportAudioFilePath(string strfilename)
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, AUDIOS);
            if ( !Directory.Exists(buffer) )
            {
                Directory.CreateDirectory(buffer);
            }
            return Path.Combine(buffer, strfilename);
        }
        /// <summary>
        /// Returns full path of the file. 
        /// Write it to Documents>Video Girl Clips>Records folder.
        /// </summary>
        /// <returns>A full path and filename of the image.</returns>
        public static string GetNextCaptureImageFile()
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, RECORD);
            if (!Directory.Exists(buffer))
            {
                Directory.CreateDirectory(buffer);
            }
            // Uses the same tick-based naming as recorded video, with a .jpg extension.
            string file = Path.Combine(buffer, String.Format("{0}.jpg", DateTime.Now.Ticks.ToString()));
            return file;
        }

        public static string GetNextImportVideoFile()
        {
            // Imported videos get the same Records folder and tick-based naming as recordings.
            return GetNextRecordVideoFile();
        }

        /// <summary>
        /// Returns a new path for a browsed audio file
        /// in the Documents>Video Girl Clips>Audios folder.
        /// </summary>
        /// <param name="filename">Path to original browsed file.</param>
        /// <returns>Full path with the extension of the original file.</returns>
        public static string GetNextBrowsedAudioFile(string filename)
        {
            string buffer = GetProductDocumentDirectory();
            buffer = Path.Combine(buffer, AUDIOS);
            if (!Directory.Exists(buffer))
            {
                Directory.CreateDirectory(buffer);
            }
            // Keeps the original file's extension: the tick-based .tmp name has its extension
            // swapped, so song.mp3 gives ...\Audios\<ticks>.mp3.
            string extension = Path.GetExtension(filename);
            buffer = Path.Combine(buffer, String.Format("{0}.tmp", DateTime.Now.Ticks.ToString()));
            buffer = Path.ChangeExtension(buffer, extension);

            return buffer;
        }

        public static string GetExportFilePath(string filename)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            folder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // Returns <desktop folder>\<filename> with no extension added; the file may already
            // exist.
            return Path.Combine(folder, filename);

        }

        /// <summary>
        /// Checks the same desktop path that GetExportFilePath builds.
        /// </summary>
        public static bool IsExistExportFilePath(string filename)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            folder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            folder = Path.Combine(folder, filename);
            return File.Exists(folder);

        }

        /// <summary>
        /// Returns the movie path over the Desktop
        /// and increments the file name if the movie was exported before.
        /// </summary>
        /// <returns>A full path and filename of the movie over the Desktop.</returns>
        public static string GetExportMovieFilePath(string filename)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            folder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            folder = Path.Combine(folder, filename);
            // i counts attempts, and the first try uses no suffix. Because .avi is always
            // appended, filename is expected without an extension.
            int i = 0;

            string fullPath;
            while (true)
            {
                fullPath = folder;
                if (i != 0)
                {
                    // The suffix is an underscore plus the counter padded to at least three
                    // digits. For "Trip" the loop tries Trip.avi, then Trip_001.avi, Trip_002.avi
                    // and so on; past 999 the suffix just grows, as in Trip_1000.avi.
                    fullPath += "_" + i.ToString().PadLeft(3, '0');
                }
                fullPath += EXPORTFORMAT;
                // The loop stops at the first name that is not on disk. The file is not created
                // here.
                if (!File.Exists(fullPath))
                {
                    break;
                }
                i++;
            }
            return fullPath;
        }



        /// <summary>
        /// Like the other install-side lookups, this only combines paths, so the file may not
        /// exist.
        /// </summary>
        public static string GetTransitionFilePath(string filename)
        {
            string folder = GetStartupDirectory();
            string buffer = Path.Combine(folder, TRANSITIONS);
            buffer = Path.Combine(buffer, filename);
            return buffer;
        }

        public static string GetTitleFilePath(string filename)
        {
            string folder = GetStartupDirectory();
            string buffer = Path.Combine(folder, TITLES);
            buffer = Path.Combine(buffer, filename);
            return buffer;
        }
        public static string GetGraphicFilePath(string filename)
        {
            string folder = GetStartupDirectory();
            string buffer = Path.Combine(folder, GRAPHICS);
            buffer = Path.Combine(buffer, filename);
            return buffer;
        }
        /// <summary>
        /// Fixed intro clip under &lt;install folder&gt;\Media. GetMovieOutroFilePath uses the same
        /// folder.
        /// </summary>
        public static string GetMovieIntroFilePath()
        {
            string folder = GetStartupDirectory();
            string buffer = Path.Combine(folder, MEDIA);
            buffer = Path.Combine(buffer, INTRO);
            return buffer;
        }
        public static string GetMovieOutroFilePath()
        {
            string folder = GetStartupDirectory();
            string buffer = Path.Combine(folder, MEDIA);
            buffer = Path.Combine(buffer, OUTRO);
            return buffer;
        }
        #endregion


        #region AppPaths

        /// <summary>
        /// Builds the executable path from the install folder and a fixed file name, not from the
        /// entry assembly's actual file name.
        /// </summary>
        public static string GetMainAppPath()
        {
            string strpath = GetStartupDirectory();
            return Path.Combine(strpath, "Ralvovik Video Girl.exe");
        }

        #endregion

        #region Static Functions

        /// <summary>
        /// Caches the result of GetStartupDirectory; an empty value means it has not been computed
        /// yet.
        /// </summary>
        private static string m_startupDirectory = String.Empty;

        private static string GetStartupDirectory()
        {
            if (String.IsNullOrEmpty(m_startupDirectory))
            {
                // The entry assembly's location is the running executable, so the result is the
                // folder that contains it, whatever the current working directory is.
                string path = Assembly.GetEntryAssembly().Location;
                m_startupDirectory = Path.GetDirectoryName(path);
            }
            return m_startupDirectory;
        }

        private static string GetProductDocumentDirectory()
        {
            // Personal is the user's documents folder, and the root is
            // <Documents>\<CLIPFOLDERNAME>.
            string buffer = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            buffer = Path.Combine(buffer, CLIPFOLDERNAME);
            if ( !Directory.Exists(buffer) )
            {
                DirectoryInfo info = Directory.CreateDirectory(buffer);
                // If the folder still does not exist after creation, an ApplicationException with
                // a resource message is thrown rather than returning an unusable path.
                if ( info == null || !info.Exists )
                {
                    throw new ApplicationException(Calvirel.BrabeLor.Common.Properties.Resources.MSG_CreateDocDirFail);
                }
            }
            return buffer;
        }

        /// Temporary file name for captured image.
        public static string GetTempCapturedImageFullPath()
        {
            //get file name
            string dir = Constants.GetTempImageDirectory();
            // A new GUID in "N" format (32 hex digits, no hyphens) makes the name unique without
            // checking the folder. Only the path is returned; no file is created.
            string fileName = Guid.NewGuid().ToString("N") + ".png";
            string filePath = Path.Combine(dir, fileName);
            return (filePath);
        }

        public static void DeleteTempCapturedImages()
        {
            string dir = Constants.GetTempImageDirectory();

            // Only files directly inside the temp image folder are removed; subfolders are left
            // alone.
            string[] files = Directory.GetFiles(dir);
            if (files != null)
            {
                foreach (string file in files)
                {
                    // Each delete is tried on its own, and any failure, such as a file still open
                    // elsewhere, is ignored so the remaining files are still removed.
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Check if the file is on the network drive
        /// </summary>
        public static bool IsFileOnNetwork(string filePath)
        {
            // A null or empty path is rejected with ArgumentException before any lookup.
            if (String.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("IsFileOnNetwork, empty file name");
            }

            try
            {
                // For a UNC path such as \\server\share\file.avi, the root is \\server\share,
                // which starts with the separator and gives true. A drive path gives a root like
                // C:\ and returns false.
                string dirRoot = Directory.GetDirectoryRoot(filePath);

                if (!String.IsNullOrEmpty(dirRoot))
                {
                    if (dirRoot.StartsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (IOException)
            {
                // I/O errors while resolving the root are rethrown as ArgumentException, so both
                // empty input and I/O failures reach callers as that type.
                throw new ArgumentException("IsFileOnNetwork, wrong");
            }
        }

        /// <summary>
        /// Check if the file is on the Removable drive
        /// </summary>
        public static bool IsFileOnRemovableDrive(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("IsFileOnRemovableDrive, empty file name");
            }

            try
            {
                string dirRoot = Directory.GetDirectoryRoot(filePath);

                // DriveInfo reads the drive type of the path's root. Only DriveType.Removable
                // counts, so fixed, optical and network drives all give false.
                DriveInfo di = new DriveInfo(dirRoot);
                if (di.DriveType == DriveType.Removable)
                {
                    return true;
                }
                return false;
            }
            catch (IOException)
            {
                throw new ArgumentException("IsFileOnRemovableDrive, wrong");
            }
        }
        #endregion

    }
}
