using System;

namespace Calvirel.BrabeLor.BLL
{
    public delegate void ImportEventHandler(object sender, ImportEventArgs e);

    public enum ImportStatus
    {
        /// <summary>
        /// One more file was copied; FilePath is its copy.
        /// </summary>
        FileImported,
        /// <summary>
        /// No file was given or a given file is missing; nothing was copied.
        /// </summary>
        SourceFilesInvalid,
        /// <summary>
        /// Copying FilePath failed; the import ends there.
        /// </summary>
        Error
    }

    public class ImportEventArgs : EventArgs
    {
        public ImportEventArgs(int finishedFileCount, int totalFileCount, ImportStatus status, string filePath)
        {
            FinishedFileCount = finishedFileCount;
            TotalFileCount = totalFileCount;
            Status = status;
            FilePath = filePath;
        }

        public int FinishedFileCount { get; private set; }

        public int TotalFileCount { get; private set; }

        public ImportStatus Status { get; private set; }

        public string FilePath { get; private set; }
    }
}
