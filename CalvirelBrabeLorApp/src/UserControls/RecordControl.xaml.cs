/*
 * Toolbar control for the camera recorder that enables its capture and record buttons as the
 * recorder reports that preview or recording has started. Checking the record button starts
 * recording to a new file, plus a one minute timer that stops recording and returns to preview if
 * the target drive drops below 50 MB free. Unchecking it stops recording and restarts preview.
 * Free space is also checked before a record press takes effect and before each image capture.
 * Recorder commands go through the adapter set by the owner.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading;
using System.Timers;
using System.IO;

using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Utils;
using Calvirel.BrabeLor.Properties;

namespace Calvirel.BrabeLor.UserControls
{
    /// <summary>
    /// Interaction logic for RecordControl.xaml
    /// </summary>
    public partial class RecordControl : UserControl
    {
        /// <summary>
        /// 50 × 1024 × 1024 = 52,428,800 bytes are needed to start or keep recording; a capture
        /// needs 1,048,576 bytes.
        /// </summary>
        private const long MinFreeSpaceForRecording = 50 * 1024 * 1024;
        private const long MinFreeSpaceForCapture = 1 * 1024 * 1024;

        public delegate void LowFreeDiskSpaceHandler();

        private System.Timers.Timer m_checkDriveSpaceTimer;
        /// <summary>
        /// Drive letter of the next video file, set when the record button is pressed and read by
        /// the timer.
        /// </summary>
        private string m_drive;

        private delegate void UpdateControlStatusHandle();

        private RecorderAdapter m_adapter;

        private RecordEngine.Recorder m_recorder;
        /// <summary>
        /// Default constructor.
        /// </summary>
        public RecordControl()
        {
            InitializeComponent();
            
            // disable the two buttons.
            this.beginRecord.IsEnabled = this.beginCapture.IsEnabled = false;

            // Timer to check hard disk free space during recording.
            m_checkDriveSpaceTimer = new System.Timers.Timer(60 * 1000);
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler must pass
            // any UI work through the Dispatcher.
            m_checkDriveSpaceTimer.Elapsed += new ElapsedEventHandler(m_checkDriveSpaceTimer_Elapsed);

            // Register RecordEngine event handler.
            m_recorder = RecordEngine.Recorder.GetInstance();
            m_recorder.RecordStarted += new RecordEngine.RecordEventHandler(m_recorder_RecordStarted);
            m_recorder.PreviewStarted += new RecordEngine.PreviewEventHandler(m_recorder_PreviewStarted);
        }

        /// <summary>
        /// Dispatcher.Invoke runs the update on the control's thread and blocks the recorder's
        /// calling thread until it is done.
        /// </summary>
        void m_recorder_RecordStarted(string str)
        {
            // Call UpdateControlStatusWhenRecordStarted ASAP after First RecordStarted.
            this.Dispatcher.Invoke(new UpdateControlStatusHandle(UpdateControlStatusWhenRecordStarted), System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        void m_recorder_PreviewStarted()
        {
            // Call UpdateControlStatusWhenPreviewStarted ASAP after First PreviewStarted.
            this.Dispatcher.Invoke(new UpdateControlStatusHandle(UpdateControlStatusWhenPreviewStarted), System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Both buttons become usable only once preview is running, and again each time preview
        /// restarts.
        /// </summary>
        private void UpdateControlStatusWhenPreviewStarted()
        {
            // enable the two buttons.
            this.beginCapture.IsEnabled = this.beginRecord.IsEnabled = true;
        }

        /// <summary>
        /// Only record is enabled, so the user can uncheck it to stop; capture stays disabled while
        /// recording.
        /// </summary>
        private void UpdateControlStatusWhenRecordStarted()
        {
            // enable the record button.
            this.beginRecord.IsEnabled = true;
        }

        #region Public Properties

        public RecorderAdapter Adapter
        {
            set { m_adapter = value; }
        }

        #endregion

        void m_checkDriveSpaceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // DriveInfo accepts a bare drive letter such as "D". An error here is logged, and
                // the next tick checks again.
                DriveInfo di = new DriveInfo(m_drive);
                if (di.TotalFreeSpace < MinFreeSpaceForRecording)
                {
                    this.Dispatcher.Invoke(new LowFreeDiskSpaceHandler(OnLowFreeDiskSpaceHandler), System.Windows.Threading.DispatcherPriority.Normal, null);
                }
            }
            catch (Exception ex)
            {
                Trace.Error("RecordControl: error happened when m_checkDriveSpaceTimer_Elapsed", ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread. The timer is stopped first so further ticks do not repeat the
        /// stop while the message box is open.
        /// </summary>
        private void OnLowFreeDiskSpaceHandler()
        {
            m_checkDriveSpaceTimer.Stop();

            if (m_adapter != null)
            {
                m_adapter.StopRecord();
                m_adapter.StartPreview();
            }

            // enable capture button and recording button.
            this.beginCapture.IsEnabled = true;

            this.beginRecord.IsChecked = false;

            MessageBoxWindow.Show(Application.Current.MainWindow, string.Format(Properties.Resources.MSG_LowFreeSpaceForRecording, m_drive));
        }

        private void BeginCapture_Click(object sender, RoutedEventArgs e)
        {
            string path = Folders.GetNextCaptureImageFile();

            try
            {
                // The first character of the path is used as the drive letter, e.g. "C" for
                // "C:\...". If the space check itself throws, the error is logged and the capture
                // still goes ahead.
                string drive = path.Substring(0, 1);
                DriveInfo di = new DriveInfo(drive);
                if (di.TotalFreeSpace < MinFreeSpaceForCapture)
                {
                    MessageBoxWindow.Show(Application.Current.MainWindow, string.Format(Properties.Resources.MSG_LowFreeSpaceForCapture, drive));
                    return;
                }
            }
            catch (Exception ex)
            {
                Trace.Error("RecordControl: error happened when BeginCapture_Click.", ex);
            }

            if (m_adapter != null)
            {
                m_adapter.CaptureImage(path);
            }
        }

        /// <summary>
        /// Both buttons stay disabled until the recorder reports that recording has started. The
        /// space timer starts before recording, so every minute of it is watched.
        /// </summary>
        private void BeginRecord_Checked(object sender, RoutedEventArgs e)
        {
            // Disable capture button and recording button.
            this.beginCapture.IsEnabled = false;
            this.beginRecord.IsEnabled = false;

            string path = Folders.GetNextRecordVideoFile();
            m_checkDriveSpaceTimer.Start();

            if (m_adapter != null)
            {
                m_adapter.StartRecord(path);
            }
        }

        private void BeginRecord_Unchecked(object sender, RoutedEventArgs e)
        {
            // Acts only while recording, so unchecking the button in any other state leaves the
            // recorder as it is.
            if (m_adapter.GraphState == RecordEngine.Recorder.GraphState.Recording)
            {
                m_adapter.StopRecord();
                m_checkDriveSpaceTimer.Stop();

                m_adapter.StartPreview();

                // Disable record button until preview start.
                this.beginRecord.IsEnabled = false;
            }
        }

        /// <summary>
        /// Runs before the click toggles the button. On low space, the button is kept unchecked and
        /// the message is shown instead of starting a recording. m_drive is set here on every press
        /// and is the drive the timer later watches.
        /// </summary>
        private void beginRecord_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string path = Folders.GetNextRecordVideoFile();
            m_drive = path.Substring(0, 1);

            DriveInfo di = new DriveInfo(m_drive);
            if (di.TotalFreeSpace < MinFreeSpaceForRecording)
            {
                // enable capture button and recording button.
                this.beginCapture.IsEnabled = true;

                this.beginRecord.IsChecked = false;
                // Handled, so the press does not go on to check the box and start recording.
                e.Handled = true;

                MessageBoxWindow.Show(Application.Current.MainWindow, string.Format(Properties.Resources.MSG_LowFreeSpaceForRecording, m_drive));
            }
        }
    }
}
