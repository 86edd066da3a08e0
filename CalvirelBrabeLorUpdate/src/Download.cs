using System;
using System.Threading;
using System.IO;
using System.Net;
using Calvirel.BrabeLor.Utils;

using ThreadingTimer = System.Threading.Timer;

namespace Calvirel.BrabeLor.Update
{
    /// <summary>
    /// Download handler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="receivedBytes"></param>
    /// <param name="totalBytes"></param>
    public delegate void DownloadProgressEventHandler(object sender, long receivedBytes, long totalBytes, double rate);
    public delegate void DownloadErrorEventHandler(object sender, Exception ex);

    /// <summary>
    /// Summary description for Download.
    /// </summary>
    public class Download
    {
        public event DownloadProgressEventHandler DownloadProgress;
        public event DownloadErrorEventHandler DownloadError;

        private string m_downloadUrl;
        private string m_destFile;
        private Thread m_thread;
        private ManualResetEvent m_done;
        private bool m_setConnectionLimit;
        private long m_localFileSize;

        /// <summary>
        /// Without a local size the download starts at byte zero and overwrites the destination
        /// file.
        /// </summary>
        public Download(string downloadUrl, string destFile, bool setConnectionLimit)
        {
            m_downloadUrl = downloadUrl;
            m_destFile = destFile;
            m_setConnectionLimit = setConnectionLimit;
            m_done = new ManualResetEvent(false);
        }

        /// <summary>
        /// A positive localFileSize resumes: the request asks for bytes from that offset, the file
        /// is appended to, and progress counts include the bytes already on disk.
        /// </summary>
        public Download(string downloadUrl, string destFile, bool setConnectionLimit, long localFileSize)
        {
            m_downloadUrl = downloadUrl;
            m_destFile = destFile;
            m_setConnectionLimit = setConnectionLimit;
            m_done = new ManualResetEvent(false);
            m_localFileSize = localFileSize;
        }

        public string DownloadUrl
        {
            get
            {
                return m_downloadUrl;
            }
        }

        public string DestinationFile
        {
            get
            {
                return m_destFile;
            }
        }

        /// <summary>
        /// Starts the download on its own thread.
        /// </summary>
        public void Start()
        {
            m_thread = new Thread(new ThreadStart(DownloadFile));
            m_thread.Start();
        }

        /// <summary>
        /// Stops the download.
        /// </summary>
        public void Stop()
        {
            try
            {
                // Calls from the download thread itself do nothing here, so a DownloadError
                // handler calling Stop on that thread does not abort itself.
                if (m_thread != null && m_thread.IsAlive && m_thread != Thread.CurrentThread)
                {
                    m_thread.Abort();
                    // With m_thread cleared, RaiseDownloadError and the read callback no longer
                    // raise DownloadError for this download.
                    m_thread = null;
                    // Releases the WaitOne in DownloadFile in case the abort did not reach it.
                    m_done.Set();
                }
            }
            catch (Exception exc)
            {
                Trace.Warning("Download - Error in stopping the download thread, url={0}, error={1}", m_downloadUrl, exc.Message);
            }
        }

        /// <summary>
        /// Closes the streams of the request
        /// </summary>
        /// <param name="requestState"></param>
        private void CleanUp(RequestState requestState)
        {
            // Close failures are swallowed so error reporting always reaches m_done.Set.
            if (requestState != null)
            {
                try
                {
                    if (requestState.FromStream != null)
                    {
                        requestState.FromStream.Close();
                    }
                }
                catch (Exception) { }

                try
                {
                    if (requestState.ToStream != null)
                    {
                        requestState.ToStream.Close();
                    }
                }
                catch (Exception) { }
            }
        }

        private void RaiseDownloadError(RequestState requestState, Exception ex)
        {
            // Streams are closed before handlers run, so the destination file is no longer held
            // open by this download.
            CleanUp(requestState);

            // Copied to a local so a concurrent Stop clearing the field cannot change it between
            // the check and the call.
            Thread thread = m_thread;
            if (DownloadError != null && thread != null && thread.IsAlive)
            {
                DownloadError(this, ex);
            }

            // Always set, even when no event is raised, so DownloadFile's WaitOne returns.
            m_done.Set();
        }

        /// <summary>
        ///  Download a file
        /// </summary>
        private void DownloadFile()
        {
            RequestState requestState = null;

            try
            {
                // The event stays set after a finished run, so it must be cleared before waiting
                // again.
                m_done.Reset();
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(m_downloadUrl);

                if (m_localFileSize > 0)
                {
                    // When resuming, the response's ContentLength counts only the remaining bytes.
                    webRequest.AddRange(m_localFileSize);
                }

                // 30000 ms, that is 30 seconds.
                webRequest.Timeout = 30000;

                if (m_setConnectionLimit)
                {
                    if (webRequest.ServicePoint != null)
                    {
                        // The limit is set on the ServicePoint, which requests to the same host
                        // share.
                        webRequest.ServicePoint.ConnectionLimit = 30;
                    }
                }

                // Create truncates an existing file before any response arrives; Append keeps the
                // bytes a resume relies on.
                FileStream fs = new FileStream(m_destFile, m_localFileSize > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write);
                requestState = new RequestState(webRequest, fs);

                // Up to three repeated requests, one second apart, when the length is unknown
                // (-1): four GetResponse calls and three seconds of sleep at most.
                int retryTime = 3;

                // NOTE: Don't ever use the asynchronous version of GetResponse here look for 
                // a synchronous version or a completely asynchronous system using BeginGetRequestStream.  If
                // you use the asynchronous version internally they use an auto reset event 
                // that they set when the request comes in.  This means that when the app 
                // exits it will go into a bad state and cause sporadic crashes on exit if a 
                // request was issued.
                WebResponse webResponse = webRequest.GetResponse();
                while (webResponse.ContentLength < 0)
                {
                    if (retryTime == 0)
                        break;
                    webResponse = webRequest.GetResponse();
                    if (webResponse.ContentLength > 0)
                        break;
                    retryTime--;
                    Thread.Sleep(1 * 1000);
                }

                // Zero or unknown length is refused, because completion is judged by comparing
                // ReceivedBytes with TotalBytes.
                if (webResponse.ContentLength <= 0)
                {
                    Trace.Information("Download - Total number of bytes invalid, quit. {0}, url={1}", webResponse.ContentLength, requestState.WebReq.RequestUri);
                    webResponse.Close();
                    RaiseDownloadError(requestState, new Exception("the server sent no file length"));
                    return;
                }

                requestState.TotalBytes = webResponse.ContentLength;
                requestState.StartTime = DateTime.Now;
                Trace.Information("Download - Total number of bytes is {0}, url={1}", requestState.TotalBytes, requestState.WebReq.RequestUri);

                // Get the response stream
                Stream responseStream = webResponse.GetResponseStream();
                // Stored so CleanUp can close it and the read callback can find it.
                requestState.FromStream = responseStream;

                // Now begin the first streaming request back
                responseStream.BeginRead(
                    requestState.DataBuffer,
                    0,
                    RequestState.BUFFER_SIZE,
                    new AsyncCallback(ReadCallBack),
                    requestState);

                // Wait for the download complete. It's necessary because of the asynchrounous 
                // Web requst calling. The client might terminate before downloading finish if
                // we return here without the waiting.
                m_done.WaitOne();
            }
            catch (ThreadAbortException exc)
            {
                // Stop aborts this thread while it waits; the abort is raised again when this
                // handler ends.
                RaiseDownloadError(requestState, exc);
            }
            catch (Exception exc)
            {
                RaiseDownloadError(requestState, exc);
            }
        }

        /// <summary>
        /// Async reading callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void ReadCallBack(IAsyncResult asyncResult)
        {
            RequestState requestState = (RequestState)asyncResult.AsyncState;
            Stream responseStream = requestState.FromStream;

            try
            {
                if (responseStream == null)
                {
                    return;
                }

                // EndRead rethrows any failure of the read, which the outer catch handles.
                int bytesRead = responseStream.EndRead(asyncResult);

                // Read the bytes
                if (bytesRead > 0)
                {
                    try
                    {
                        // Write the bytes we just read from the web request, and try to read the next set asynchronously
                        requestState.ToStream.Write(requestState.DataBuffer, 0, bytesRead);
                        // Flushing each chunk keeps the file length on disk equal to the bytes
                        // received, which a later resume uses as its offset.
                        requestState.ToStream.Flush();
                        requestState.ReceivedBytes += bytesRead;
                        TimeSpan tc = DateTime.Now - requestState.StartTime;
                        double rate = 0;
                        // Rate is in KB per second and stays 0 for the first 2 seconds; e.g.
                        // 3,145,728 bytes after 4 s gives 3072 KB / 4 = 768.
                        if (tc.TotalSeconds > 2) // wait 2 seconds, so the rate is accurate than from few seconds.
                            rate = Convert.ToDouble(requestState.ReceivedBytes) / 1024 / tc.TotalSeconds;
                        if (requestState.ReceivedBytes == requestState.TotalBytes)
                        {
                            // File ends. Now close the file
                            requestState.ToStream.Close();
                            requestState.ToStream = null;
                        }

                        if (this.DownloadProgress != null)
                        {
                            // Adds the resumed offset so progress covers the whole file; e.g.
                            // 400,000 on disk plus 100,000 of 600,000 received reports 500,000 of
                            // 1,000,000.
                            this.DownloadProgress(this, requestState.ReceivedBytes + m_localFileSize, requestState.TotalBytes + m_localFileSize, rate);
                        }
                    }
                    catch (Exception exc1)
                    {
                        RaiseDownloadError(requestState, exc1);
                        return;
                    }

                    // The next read starts only after this chunk is written, so the single
                    // DataBuffer is never filled while being written out.
                    responseStream.BeginRead(requestState.DataBuffer, 0, RequestState.BUFFER_SIZE, new AsyncCallback(ReadCallBack), requestState);
                }
                else
                {
                    // A zero-byte read means the server has closed the stream.
                    responseStream.Close();

                    if (requestState.ToStream != null)
                    {
                        requestState.ToStream.Close();
                        requestState.ToStream = null;
                    }

                    // A stream that ends early is an error even though the file holds the partial
                    // bytes.
                    if (requestState.ReceivedBytes < requestState.TotalBytes)
                    {
                        Exception exception = new Exception("cannot receive the whole file, show internet access problem");
                        RaiseDownloadError(requestState, exception);
                    }
                    else
                    {
                        // Indicate that everything is done!
                        m_done.Set();
                    }
                }
            }
            catch (Exception exc)
            {
                // NOTE: its very very important to make sure that if NOTHING else happens we set the event that 
                // says the read is done.  Otherwise the app will hang indefinetly at the end b/c the caller will think
                // we are still downloading
                Thread thread = m_thread;
                // After Stop has cleared m_thread no event is raised; Stop has already set m_done
                // in that case.
                if (thread != null && thread.IsAlive)
                {
                    RaiseDownloadError(requestState, exc);
                }
            }
        }
    }
}
