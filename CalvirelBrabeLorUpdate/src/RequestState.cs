using System;
using System.IO;
using System.Net;

namespace Calvirel.BrabeLor.Update
{
    /// <summary>
    /// Summary description for RequestState.
    /// </summary>
    public class RequestState
    {
        // This is the buffer size used when reading and writing to the file and 
        // web stream.  Its 100k currently so that we can ensure we are being "smooth".
        // Otherwise we could get into a situation where the same amount of time is eaten
        // trying to read or write to a larger buffer, meaning that progress only goes in spurts,
        // when smooth progress is what we really want to display.
        public const int BUFFER_SIZE = 1024 * 100;

        /// <summary>
        /// One buffer is reused for every read of the download.
        /// </summary>
        public byte[] DataBuffer;

        // The amount read from the web access
        public long ReceivedBytes;

        // The total amount to be read from the web access
        public long TotalBytes;

        // The file stream written to
        public FileStream ToStream;

        // The response read from
        public Stream FromStream;

        // The web request and response
        public WebRequest WebReq;
        public WebResponse WebResp;

        // Start time of the request
        public DateTime StartTime;

        /// <summary>
        /// The file stream is owned from here on; Download closes it through CleanUp or when the
        /// download ends.
        /// </summary>
        public RequestState(WebRequest req, FileStream fs)
        {
            // 1024 * 100 = 102,400 bytes.
            this.DataBuffer = new byte[BUFFER_SIZE];
            this.WebReq = req;
            this.ToStream = fs;
        }
    }
}
