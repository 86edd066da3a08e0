/*
 * Shows a countdown progress bar while an importer processes a set of source files, and adds each
 * file it reports to the import-clip library. The caller sets MediaType, which creates and hooks
 * up the importer, and SourceFiles before the window loads. Window_Loaded then calls Start, which
 * hands the files to the importer. Importer events are brought onto the UI thread and passed to
 * UpdateProgress. UpdateProgress moves the bar, reports failures, and closes the window once every
 * file is done.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using Calvirel.BrabeLor.BLL;
using Trace = Calvirel.BrabeLor.Utils.Trace;
using Folders = Calvirel.BrabeLor.Utils.Folders;
using Device = Calvirel.BrabeLor.Devices.Device;
using VideoDeviceSetting = Calvirel.BrabeLor.Utils.VideoDeviceSetting;
using RecordEngine = Calvirel.BrabeLor.RecordEngine;
using Calvirel.BrabeLor.Utils;
using Orientation = Calvirel.BrabeLor.Models.Orientation;
using FileNamingPattern = Calvirel.BrabeLor.Models.FileNamingPattern;
using Calvirel.BrabeLor.Libraries;
using Calvirel.BrabeLor.Properties;
using System.Windows.Threading;
using Calvirel.BrabeLor.UserControls;

namespace Calvirel.BrabeLor
{
    /// <summary>
    /// Description for ImportWindow.
    /// </summary>
    public partial class ImportWindow : Window
    {
        /// <summary>
        /// Has the same signature as UpdateProgress, so the event data can be passed through the
        /// dispatcher to the control's thread.
        /// </summary>
        private delegate void UpdateProgressDelegate(int finishedCount, int totalCount, ImportStatus status, string filePath);

        Importer m_importer;
        string[] m_sourceFiles;
        
        public ImportWindow()
        {
            // 
            // Required to initialize variables
            //
            InitializeComponent();
            // The bar counts down: it starts full and shrinks as files finish.
            progressControl.Value = progressControl.Maximum;
        }
        public Importer.MediaType MediaType
        {
            set
            {
                // Only the first assignment creates an importer; later values are ignored, so the
                // media type cannot change once set.
                if (m_importer == null)
                {
                    m_importer = ImporterFactory.Create(value);
                    m_importer.OnImportEvent += new ImportEventHandler(Importer_OnImportEvent);
                }
            }
        }

        public string[] SourceFiles
        {
            set
            {
                m_sourceFiles = value;
            }
        }

        private void Importer_OnImportEvent(object sender, ImportEventArgs e)
        {

            // Events may arrive on a worker thread; Invoke runs UpdateProgress on the control's
            // thread and blocks the caller until it returns.
            if (progressControl.Dispatcher.CheckAccess())
            {
                UpdateProgress(e.FinishedFileCount, e.TotalFileCount, e.Status, e.FilePath);
            }
            else
            {
                UpdateProgressDelegate del = new UpdateProgressDelegate(UpdateProgress);
                progressControl.Dispatcher.Invoke(del, e.FinishedFileCount, e.TotalFileCount, e.Status, e.FilePath);
            }
        }

        private void UpdateProgress(int finishedCount, int totalCount, ImportStatus status, string filePath)
        {
            try
            {
                Trace.Information(string.Format("{0} of {1} imported", finishedCount, totalCount));

                // Either failure status ends the import: a message is shown and the window closes
                // without touching the bar or the library.
                if (status == ImportStatus.SourceFilesInvalid)
                {
                    MessageBoxWindow.Show(this, Properties.Resources.MSG_ImportSourceNotFound);
                    this.Close();
                    return;
                }
                else if (status == ImportStatus.Error)
                {
                    MessageBoxWindow.Show(this, Properties.Resources.MSG_ImportError);
                    this.Close();
                    return;
                }

                // The first event with a new total resizes the bar and refills it; for example, a
                // total of 5 sets both Maximum and Value to 5.
                if (progressControl.Maximum != totalCount)
                {
                    progressControl.Maximum = totalCount;
                    progressControl.Value = totalCount;
                }

                // Every event that is not a failure adds its file path to the library, before the
                // bar moves.
                CollectionLibraryManager.GetInstance().AddItem(filePath, Models.LibraryName.ImportClip, Models.SourceType.ImportedFromRemovableDevice);

                // The shown value is Maximum minus the finished count: with 2 of 5 done, the bar
                // shows 3. Counts outside Minimum..Maximum leave the bar unchanged.
                if (finishedCount >= progressControl.Minimum && finishedCount <= progressControl.Maximum)
                {
                    progressControl.Value = progressControl.Maximum - finishedCount;
                }

                // The event that reaches the total both records its file and closes the window.
                if (finishedCount >= totalCount)
                {
                    this.Close();
                }
            }
            catch (Exception e)
            {
                Trace.Error("Import window: Failed to update the progress.", e);
            }
        }

        /// <summary>
        /// Start import call
        /// </summary>
        private void Start()
        {
            // If MediaType or SourceFiles was not set before loading, Start does nothing and the
            // window stays open.
            if (m_importer == null)
            {
                return;
            }

            if (m_sourceFiles == null)
            {
                return;
            }

            try
            {
                m_importer.Import(m_sourceFiles);
            }
            catch (Exception e)
            {
                // Exceptions thrown by Import are logged and shown to the user; the window is left
                // open.
                Trace.Error("Import window: Error when import files, {0}", e.ToString());
                MessageBoxWindow.Show(this, Properties.Resources.MSG_ImportError);
            }
        }

        /// <summary>
        /// Forwards to the importer created by the MediaType setter.
        /// </summary>
        public void Stop()
        {
            m_importer.Stop();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Trace.Information("Import window: Import started.");
            Start();
        }

    }
}
