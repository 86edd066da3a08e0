/*
 * Exports the current timeline movie to a file and shows its progress as a countdown bar. On load
 * it subscribes to the timeline manager's progress and finish events, then starts ExportToFile
 * with a path built from the movie name. Each progress event becomes a whole-number percentage
 * that is applied on the UI thread. The finish event closes the window and reports the exported
 * file name. CloseWindow lets the user cancel a running export after confirming, and
 * Window_Unloaded removes the handlers from the shared manager.
 */
using System;
using System.Timers;
using System.Drawing.Imaging;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;


using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;
using Calvirel.BrabeLor.Properties;
using Calvirel.BrabeLor.UserControls;
using System.IO;
using System.Windows.Interop;

namespace Calvirel.BrabeLor
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>

    public partial class ProgressWindow : Window, IWindow
    {
        
    #region public function
        public ProgressWindow()
        {

         InitializeComponent();

         // Starts full; UpdateProgressInternal subtracts the percentage from Maximum.
         progressControl.Value = progressControl.Maximum;
        }
        /// <summary>
        /// The option is passed unchanged to ExportToFile; the parameterless constructor leaves it
        /// at 1.
        /// </summary>
        public ProgressWindow(int exportFileOption) : this()
        {
           m_exportFileOption = exportFileOption;
        }
    #endregion
    #region private function
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers are attached before ExportToFile is called, so no early progress or finish
            // event is missed.
            m_timelineManager = TimelineLibraryManager.GetInstance();
            m_timelineManager.ExportProgressChanged += TimelineManager_OnExportProgressChanged;            
            m_timelineManager.ExportFinished += TimelineManager_OnExportFinished;

            string movieName = string.Empty;
            // A null or empty movie name falls back to UNTITLED for the output path.
            if (!string.IsNullOrEmpty(m_timelineManager.CurrentMovieName))
            {
                movieName = m_timelineManager.CurrentMovieName;
            }
            else
            {
                movieName = UNTITLED;
            }

            string exportMovieFilePath = Folders.GetExportMovieFilePath(movieName);
            m_timelineManager.ExportToFile(exportMovieFilePath, m_exportFileOption);
        }
        
        /// <summary>
        /// Close Window
        /// </summary>
        public void CloseWindow(bool dialogresult)
        {
            // A true argument returns at once; only false starts the cancel flow.
            if (dialogresult)
            {
                return;
            }

            // The default button is No, so the export goes on unless the user confirms.
            MessageBoxResult result = MessageBoxWindow.Show(this, Properties.Resources.MSG_AskCancelExport, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

            if (result == MessageBoxResult.No)
            {
                return;
            }
            
            bool successfully = TimelineLibraryManager.GetInstance().CancelExport();

            if (successfully)
            {
                // When called off the UI thread, Close is queued with BeginInvoke and runs later.
                if (this.Dispatcher.CheckAccess())
                {
                    Close();
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new CloseWindowDelegate(Close));
                }
            }
            else
            {
                // If the manager reports that the cancel failed, the window stays open and the
                // export continues.
                MessageBoxWindow.Show(this, Properties.Resources.MSG_FailCancelExport);
            }
        }

        public void UpdateProgress(double percentage)
        {
            // Off the UI thread, Invoke calls UpdateProgress again on the control's thread, where
            // it takes the direct path.
            if (progressControl.CheckAccess())
            {
                UpdateProgressInternal(percentage);
                return;
            }

            progressControl.Dispatcher.Invoke(new UpdateProgressDelegate(UpdateProgress), percentage);
        }

        private void UpdateProgressInternal(double percentage)
        {
            // With Maximum 100 and 25 percent, the value is 75; results outside Minimum..Maximum
            // are dropped.
            double value = progressControl.Maximum - percentage;

            if (value >= progressControl.Minimum && value <= progressControl.Maximum)
            {
                progressControl.Value = value;
            }
        }

        #endregion
    #region public event handler

        protected delegate void CloseWindowDelegate();
        protected delegate void MessageBoxDelegate(string text);
        protected delegate void UpdateProgressDelegate(double percentage);

        private void TimelineManager_OnExportProgressChanged(ExportProgressEventArgs args)
        {
            TimeSpan progress = args.CurrentPosition;
            TimeSpan duration = args.Duration;
            // Tick counts are long, so the division is done on integers before the result becomes
            // a double: 30 s of 120 s gives 25, and 119 s of 120 s gives 99. A zero Duration
            // throws DivideByZeroException.
            double percentage = progress.Ticks * 100 / duration.Ticks;
            UpdateProgress(percentage);
        }

        private void TimelineManager_OnExportFinished(string name)
        {
            // The window is closed first and the result message follows.
            if (this.Dispatcher.CheckAccess())
            {
                Close();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new CloseWindowDelegate(Close));
            }

            string movieName = string.Empty;
            try
            {
                // If GetFileName throws, movieName stays empty and the fallback text is shown
                // instead.
                movieName = System.IO.Path.GetFileName(name);
            }
            catch (Exception ex)
            {
                Trace.Warning("Progress Window: Failed to get export file name. Error: {0}", ex.ToString());
            }

            string messageBoxText = string.Empty;
            if (movieName != string.Empty)
            {
                messageBoxText = string.Format(Properties.Resources.MSG_MovieExported, movieName);
            }
            else
            {
                messageBoxText = Properties.Resources.MSG_FailGetExportFileName;
            }

            MessageBoxWindow.Show(this, messageBoxText);
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // The manager is a shared instance; without these removals it would keep calling
            // handlers on this closed window.
            m_timelineManager.ExportProgressChanged -= TimelineManager_OnExportProgressChanged;
            m_timelineManager.ExportFinished -= TimelineManager_OnExportFinished;
        }

        protected const string UNTITLED = "Untitled";
        #endregion
    #region private field
        private TimelineLibraryManager m_timelineManager;
        private int m_exportFileOption = 1;
    #endregion
    }

}
