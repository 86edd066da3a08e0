namespace Calvirel.BrabeLor.Update
{
    /// <summary>
    /// Parameters passed to the download thread.
    /// </summary>
    public struct DownloadParameter
    {
        /// <summary>
        /// Bytes already on disk; zero starts a fresh download.
        /// </summary>
        public long LocalFileSize;
        public UpdateResponse Response;
    }
}
