/*
 * Checks for a newer installer and downloads it. Start runs Update on its own thread: Update
 * queries the server, compares the answer with the newest matching .exe in the update directory,
 * and reports the outcome through SoftwareUpdateEvent. DownloadSoftwareUpdate then either reuses a
 * complete local file or starts a Download that resumes from the local file's size. Progress is
 * turned into percentages for DownloadProgressChanged, and errors become DownloadFailed. The
 * server reply and the installer path are kept in static fields, so DownloadSoftwareUpdate and
 * InstallTheUpdateFiles depend on Update having run first.
 */
using System;
using System.Security.AccessControl;
using System.Net;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using Calvirel.BrabeLor.Utils;
using Calvirel.BrabeLor.Common;
using System.Windows.Forms;
using System.Security.Principal;

using Trace = Calvirel.BrabeLor.Utils.Trace;


namespace Calvirel.BrabeLor.Update
{
    /// <summary>
    /// The percentage is computed as a whole number in DownloadProgress and passed on as a double.
    /// </summary>
    public delegate void DownloadProgressHandler(object sender, double percentage);

    /// <summary>
    /// FoundInLocal means a local installer matches the server's version and size. FoundOnWeb means
    /// a download is needed. NoInternet means the query threw. ErrorWhenCheckingUpdate means the
    /// server's size could not be read.
    /// </summary>
    public enum SoftwareUpdateState
    {
        FoundInLocal,
        FoundOnWeb,
        NoUpdate,
        NoInternet,
        DownloadFailed,
        ErrorWhenCheckingUpdate,
    }

    public delegate void SoftwareUpdateEventHandler(object sender, SoftwareUpdateState state, Exception ex);

    /// <summary>
    /// Summary description for SoftwareUpdate.
    /// </summary>
    public class SoftwareUpdate
    {
        public event SoftwareUpdateEventHandler SoftwareUpdateEvent;
        public event DownloadProgressHandler DownloadProgressChanged;

        private string m_updateVersion;
        /// <summary>
        /// This field is static and is assigned on the thread started by DownloadSoftwareUpdate, so
        /// StopDownload does nothing until that thread has run.
        /// </summary>
        private static Download m_downloader;

        public enum DownloadState { Unknown = 0, Downloading = 1, Downloaded = 2, Error = 3 }
        private DownloadState m_downloadState;

        private static SoftwareUpdate m_softwareUpdate;

        /// <summary>
        /// Written by Update on the check thread and read by DownloadSoftwareUpdate. It stays null
        /// when the server sent nothing that could be parsed.
        /// </summary>
        static UpdateResponse myResponse = null;
        /// <summary>
        /// Holds the installer path that InstallTheUpdateFiles runs. Update sets it only when a
        /// local file matches the server's version, and the download path sets it otherwise.
        /// </summary>
        static string newFilePath = null;

        private Thread m_downloadThread;

        private Thread m_checkThread;

        private SoftwareUpdate()
        {
        }

        /// <summary>
        /// Created on the first call and returned on every later call; there is no locking.
        /// </summary>
        public static SoftwareUpdate GetInstance()
        {
            if (m_softwareUpdate == null)
            {
                m_softwareUpdate = new SoftwareUpdate();
            }

            return m_softwareUpdate;
        }

        private string CurrentVersion
        {
            get
            {
                return Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }

        private string UpdatePath
        {
            get
            {
                return Constants.GetUpdateDirectory();
            }
        }

        public DownloadState State
        {
            get { return m_downloadState; }
        }

        /// <summary>
        /// Start the thread that checks for an update
        /// </summary>
        public void Start()
        {
            m_checkThread = new Thread(new ThreadStart(this.Update));
            m_checkThread.Start();
        }

        private void Update()
        {
            try
            {
                // Any failure of the query, such as a timeout, an error status or a missing host,
                // is reported as NoInternet and ends the check. Parse itself returns null instead
                // of throwing.
                myResponse = Request.SendSoftwareUpdateRequest(CurrentVersion, null, null);
            }
            catch (Exception exc)
            {
                if (this.SoftwareUpdateEvent != null)
                {
                    this.SoftwareUpdateEvent(this, SoftwareUpdateState.NoInternet, exc);
                }
                return;
            }

            FileVersionInfo localUpdateFile = GetLocalLatestUpdateFile();
            if (myResponse == null || myResponse.Version == null || myResponse.Version.Length == 0 || myResponse.Url == null || myResponse.Url.Length == 0)
            {
                // FileVersion is known to be non-empty here, because GetLocalLatestUpdateFile
                // skips files without one. Trailing spaces are trimmed before the comparison.
                if (localUpdateFile != null && CompareVersions(this.CurrentVersion, localUpdateFile.FileVersion.TrimEnd(' ')) < 0)
                {
                    //do nothing
                }
                else
                {
                    if (this.SoftwareUpdateEvent != null)
                    {
                        this.SoftwareUpdateEvent(this, SoftwareUpdateState.NoUpdate, null);
                    }

                    return;
                }
            }
            else
            {
                // When the local file and the server agree on the version, the sizes decide. For
                // example, a server size of 5,000,000 against a local size of 3,200,000 gives
                // FoundOnWeb, and the download later resumes from 3,200,000.
                if (localUpdateFile != null && CompareVersions(myResponse.Version, localUpdateFile.FileVersion.TrimEnd(' ')) == 0)
                {
                    //now, check whether the local file is fully downloaded
                    newFilePath = localUpdateFile.FileName;
                    long currentFileSize = GetUpdateFileSize(myResponse.Url);
                    FileInfo localUpdateFileInfo = new FileInfo(newFilePath);
                    long localSize = localUpdateFileInfo.Length;
                    // GetUpdateFileSize returns 0 on any error and -1 when no length was sent, and
                    // both cases lead to ErrorWhenCheckingUpdate.
                    if (currentFileSize > 0)
                    {
                        if (localSize == currentFileSize)
                        {
                            if (this.SoftwareUpdateEvent != null)
                            {
                                this.SoftwareUpdateEvent(this, SoftwareUpdateState.FoundInLocal, null);
                            }

                            return;
                        }
                        else
                        {
                            if (this.SoftwareUpdateEvent != null)
                            {
                                this.SoftwareUpdateEvent(this, SoftwareUpdateState.FoundOnWeb, null);
                            }

                            return;
                        }
                    }
                    else if (this.SoftwareUpdateEvent != null)
                    {
                        // without the server's size the local file cannot be told complete
                        this.SoftwareUpdateEvent(this, SoftwareUpdateState.ErrorWhenCheckingUpdate, null);
                    }
                }
                else
                {
                    // Also reached when the local file is newer than the server's version, because
                    // any mismatch of versions counts as FoundOnWeb.
                    if (this.SoftwareUpdateEvent != null)
                    {
                        this.SoftwareUpdateEvent(this, SoftwareUpdateState.FoundOnWeb, null);
                    }
                }
            }
        }

        /// <summary>
        /// Requires myResponse from a finished Update; a null reply makes the next line throw.
        /// </summary>
        public void DownloadSoftwareUpdate()
        {
            long localFileSize = 0;
            string filePath = Path.Combine(UpdatePath, string.Format("setup{0}.exe", myResponse.Version));//a fake name
                
            if (File.Exists(filePath))
            {
                FileVersionInfo localUpdateFile = FileVersionInfo.GetVersionInfo(filePath);
                if (!string.IsNullOrEmpty(localUpdateFile.FileVersion))
                {
                    // A file here whose version is older than the server's leaves localFileSize at
                    // 0, so Download opens it with FileMode.Create and overwrites it.
                    if (CompareVersions(myResponse.Version, localUpdateFile.FileVersion.TrimEnd(' ')) <= 0)
                    {
                        newFilePath = localUpdateFile.FileName;
                        FileInfo localUpdateFileInfo = new FileInfo(newFilePath);

                        localFileSize = localUpdateFileInfo.Length;
                        // An empty file is deleted, and the offset of 0 makes the download start
                        // over.
                        if (localFileSize == 0)
                        {
                            File.Delete(localUpdateFile.FileName);
                        }

                        //check whether the remote file size is greater than the local one.
                        long currentFileSize = GetUpdateFileSize(myResponse.Url);
                        // Sizes that match skip the download. Otherwise localFileSize is passed on
                        // as the resume offset, and Download requests a byte range from that point
                        // and appends to the file.
                        if (currentFileSize > 0 && currentFileSize == localFileSize)
                        {
                            if (this.SoftwareUpdateEvent != null)
                            {
                                this.SoftwareUpdateEvent(this, SoftwareUpdateState.FoundInLocal, null);
                            }
                            return;
                        }
                    }
                }
            }

            m_updateVersion = myResponse.Version;
            // This thread only builds and starts a Download, which reads the data on a thread of
            // its own.
            m_downloadThread = new Thread(new ParameterizedThreadStart(DownloadFile));

            DownloadParameter param = new DownloadParameter();
            param.LocalFileSize = localFileSize;
            param.Response = myResponse;

            m_downloadThread.Start(param);
        }

        public void Stop()
        {
            try
            {
                StopDownload();
            }
            catch (Exception exc)
            {
                Trace.Warning("error when stop download the software.", exc);
            }
        }

        /// <summary>
        /// Runs the downloaded installer
        /// </summary>
        public void InstallTheUpdateFiles()
        {
            try
            {
                // If no installer path was ever set, or the start fails, the error is only logged.
                Process.Start(newFilePath);
            }
            catch(Exception exc)
            {
                Trace.Warning("error when run the installer.", exc);
            }
        }


        /// <summary>
        /// The thread function
        /// </summary>
        private void DownloadFile(object downloadParameter)
        {
            DownloadParameter param = (DownloadParameter)downloadParameter;
            UpdateResponse response = param.Response;

            // The path is computed again from Response.Version, so it matches the path that
            // DownloadSoftwareUpdate checked.
            newFilePath = Path.Combine(UpdatePath, string.Format("setup{0}.exe", response.Version));//a fake name
            
            // false leaves the connection limit unchanged, and LocalFileSize becomes the offset of
            // the range request.
            m_downloader = new Download(response.Url, newFilePath, false, param.LocalFileSize);
            m_downloader.DownloadProgress += new DownloadProgressEventHandler(DownloadProgress);
            m_downloader.DownloadError += new DownloadErrorEventHandler(DownloadError);
            m_downloader.Start();
        }

        private bool IsAdminUser()
        {
            bool isAdmin = false;
            try
            {
                // Any failure to read the identity counts as not being an administrator.
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch
            {
                isAdmin = false;
            }

            return isAdmin;
        }
        private FileVersionInfo GetLocalLatestUpdateFile()
        {
            // Directory.GetFiles throws if the update directory does not exist, and nothing in
            // this method catches it.
            string[] localUpdateFiles = Directory.GetFiles(UpdatePath, "*.exe");
            if (localUpdateFiles == null || localUpdateFiles.Length == 0)
            {
                return null;
            }

            string company = Application.CompanyName;
            string product = Application.ProductName;

            // When the application reports no names, the product attribute of this executing
            // assembly is used instead.
            if (company == null || product == null)
            {
                GetCMSAssemblyAttributes(out company, out product);
            }

            FileVersionInfo latestUpdateFile = null;
            foreach (string file in localUpdateFiles)
            {
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(file);
                if (string.IsNullOrEmpty(fileVersionInfo.ProductName) || string.IsNullOrEmpty(fileVersionInfo.FileVersion))
                    continue;
                if (String.Compare(fileVersionInfo.ProductName.TrimEnd(' '), product, true) == 0)
                {
                    if (latestUpdateFile == null)
                    {
                        latestUpdateFile = fileVersionInfo;
                    }
                    else if (!string.IsNullOrEmpty(fileVersionInfo.FileVersion)
                        && CompareVersions(fileVersionInfo.FileVersion.TrimEnd(' '), latestUpdateFile.FileVersion.TrimEnd(' ')) > 0)
                    {
                        latestUpdateFile = fileVersionInfo;
                    }
                }
            }

            return latestUpdateFile;
        }

        /// <summary>
        /// Orders versions by their numbers, so 1.10 comes after 1.9; texts that are no version keep the text order.
        /// </summary>
        private static int CompareVersions(string version1, string version2)
        {
            Version v1, v2;
            if (Version.TryParse(version1, out v1) && Version.TryParse(version2, out v2))
            {
                return v1.CompareTo(v2);
            }
            return String.Compare(version1, version2, true);
        }

        private long GetUpdateFileSize(string url)
        {
            WebRequest webReq = WebRequest.Create(url);
            // A separate request with a 5-second timeout. Only its Content-Length is read, and the
            // body is discarded when the response is disposed.
            webReq.Timeout = 5000;
            try
            {
                using (WebResponse webRes = webReq.GetResponse())
                {
                    if (webRes != null)
                        return webRes.ContentLength;
                }
            }
            catch (Exception)
            { }
            return 0;
        }

        private void GetCMSAssemblyAttributes(out string company, out string product)
        {
            // Both values start empty and keep that value when the assembly has no matching
            // attribute.
            company = product = string.Empty;

            Assembly a = Assembly.GetExecutingAssembly();
            object[] attrs = a.GetCustomAttributes(false);

            if (attrs == null)
            {
                return;
            }

            foreach (object attr in attrs)
            {
                if (attr is AssemblyCompanyAttribute)
                {
                    company = (attr as AssemblyCompanyAttribute).Company;
                }
                else if (attr is AssemblyProductAttribute)
                {
                    product = (attr as AssemblyProductAttribute).Product;
                }
            }
        }

        private void DownloadProgress(object sender, long receivedBytes, long totalBytes, double rate)
        {
            // Integer division truncates the result. For example, 3,276,800 of 5,000,000 gives 65.
            // The totals already include the offset of a resumed download.
            int percentage = (int)(receivedBytes * 100 / totalBytes);
            
            // Downloaded is set only by reaching 100 percent. This handler runs on the Download's
            // reading threads.
            m_downloadState = percentage >= 100 ? DownloadState.Downloaded : DownloadState.Downloading;

            if (this.DownloadProgressChanged != null)
            {
                this.DownloadProgressChanged(this, percentage);
            }
        }

        private void DownloadError(object sender, Exception ex)
        {
            // Download.Stop aborts the download thread unless the error is being raised on that
            // same thread, in which case it does nothing.
            m_downloader.Stop();

            m_downloadState = DownloadState.Error;

            if (this.SoftwareUpdateEvent != null)
            {
                this.SoftwareUpdateEvent(this, SoftwareUpdateState.DownloadFailed, ex);
            }
        }

        private void StopDownload()
        {
            if (m_downloader != null)
            {
                m_downloader.Stop();
            }
        }
    }
}
