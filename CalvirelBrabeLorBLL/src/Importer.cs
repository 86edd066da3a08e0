using System;
using System.IO;
using System.Threading;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Copies files into the program's folders on a worker thread and raises OnImportEvent once
    /// for each file, on that thread.
    /// </summary>
    public abstract class Importer
    {
        public enum MediaType
        {
            Video
        }

        public event ImportEventHandler OnImportEvent;

        private volatile bool m_stopped;

        public void Import(string[] sourceFiles)
        {
            m_stopped = false;
            Thread worker = new Thread(() => ImportFiles(sourceFiles));
            worker.IsBackground = true;
            worker.Start();
        }

        /// <summary>
        /// The file being copied is finished; no later file is copied and no more events come.
        /// </summary>
        public void Stop()
        {
            m_stopped = true;
        }

        /// <summary>
        /// A path for the copy of sourceFile that no file has yet.
        /// </summary>
        protected abstract string GetNextTargetFile(string sourceFile);

        private void ImportFiles(string[] sourceFiles)
        {
            int total = sourceFiles == null ? 0 : sourceFiles.Length;
            if (total == 0 || Array.Exists(sourceFiles, f => !File.Exists(f)))
            {
                RaiseImportEvent(0, total, ImportStatus.SourceFilesInvalid, null);
                return;
            }

            for (int i = 0; i < total && !m_stopped; i++)
            {
                string target;
                try
                {
                    target = GetNextTargetFile(sourceFiles[i]);
                    // The names come from the clock, so a fast copy may be given a name just taken.
                    while (File.Exists(target))
                    {
                        Thread.Sleep(1);
                        target = GetNextTargetFile(sourceFiles[i]);
                    }
                    File.Copy(sourceFiles[i], target);
                }
                catch (Exception ex)
                {
                    Trace.Error("Importer: Failed to copy a file.", ex);
                    RaiseImportEvent(i, total, ImportStatus.Error, sourceFiles[i]);
                    return;
                }
                RaiseImportEvent(i + 1, total, ImportStatus.FileImported, target);
            }
        }

        private void RaiseImportEvent(int finishedFileCount, int totalFileCount, ImportStatus status, string filePath)
        {
            ImportEventHandler handler = OnImportEvent;
            if (handler != null)
            {
                handler(this, new ImportEventArgs(finishedFileCount, totalFileCount, status, filePath));
            }
        }
    }
}
