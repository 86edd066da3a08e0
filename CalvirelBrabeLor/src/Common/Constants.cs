/*
 * Provides shared names and settings, and builds per-user data folders under the roaming
 * application data folder. Each public folder getter calls GetProductDataDirectory, which creates
 * the company and product folders as needed. The getter then appends its own subfolder and creates
 * that too, so callers can write into the returned path at once. The log and temp-image getters
 * let creation errors propagate, while the update getter swallows them.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Calvirel.BrabeLor.Common
{
    public class Constants
    {
        #region Constants
        public const string COMPANYNAME = "Calvirel";
        public const string PRODUCTNAME = "Ralvovik Video Girl";
        public const string CLIPFOLDERNAME = "Video Girl Clips";

        private const string LOG = "Log";
        private const string UPDATE = "Updates";
        private const string TEMPIMAGE = "TempImages";
        public const string HELPURL = "http://www.productsite.example/videogirl";


        public const int VIDEOWIDTH = 320;
        public const int VIDEOHEIGHT = 240;
        #endregion

        #region Directory Function
        /// <summary>
        /// Returns &lt;AppData&gt;\&lt;COMPANYNAME&gt;\&lt;PRODUCTNAME&gt;\Log. Nothing is cached,
        /// so each call checks the folders again and recreates them if needed.
        /// </summary>
        public static string GetLogDirectory()
        {
            string buffer = GetProductDataDirectory();
            buffer = Path.Combine(buffer, LOG);

            if ( !Directory.Exists(buffer) )
            {
                Directory.CreateDirectory(buffer);
            }

            return buffer;
        }

        public static string GetTempImageDirectory()
        {
            string buffer = GetProductDataDirectory();
            buffer = Path.Combine(buffer, TEMPIMAGE);

            if ( !Directory.Exists(buffer) )
            {
                Directory.CreateDirectory(buffer);
            }

            return buffer;
        }

        /// <summary>
        /// Creates an update directory to download update files.
        /// </summary>
        public static string GetUpdateDirectory()
        {
            string buffer = GetProductDataDirectory();
            buffer = Path.Combine(buffer, UPDATE);
            // Any exception from the existence check or the creation is discarded, so the path is
            // returned even when the folder could not be made. Callers must cope with a missing
            // folder themselves.
            try
            {
                if (!Directory.Exists(buffer))
                    Directory.CreateDirectory(buffer);
            }
            catch (Exception) { }
            return buffer;
        }

        /// <summary>
        /// Builds the two-level data root in one place. Every folder getter in this class goes
        /// through it, and each level is created only when absent.
        /// </summary>
        private static string GetProductDataDirectory()
        {
            // ApplicationData is the per-user roaming folder. The result looks like
            // <AppData>\Calvirel\Ralvovik Video Girl.
            string buffer = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            buffer = Path.Combine(buffer, COMPANYNAME);
            if ( !Directory.Exists(buffer) )
            {
                Directory.CreateDirectory(buffer);
            }
            buffer = Path.Combine(buffer, Constants.PRODUCTNAME);
            if ( !Directory.Exists(buffer) )
            {
                DirectoryInfo info = Directory.CreateDirectory(buffer);
                if ( info == null )
                {
                    throw new ApplicationException(Properties.Resources.MSG_CreateDataDirFail);
                }
            }
            return buffer;
        }
        #endregion
    }
}
