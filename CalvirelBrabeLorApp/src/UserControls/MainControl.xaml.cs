/*
 * Code-behind for the editor's main screen, connecting the timeline, the media libraries, playback
 * preview, webcam capture, USB video import and software-update prompts to their manager
 * singletons. LoadStuff must run first: it fetches the managers, subscribes the handlers and fills
 * the library lists, and UpdateAfterStartupAnimation then starts the update check and the
 * storage-device search. Handlers that managers, timers or devices can raise from other threads
 * test Dispatcher.CheckAccess and marshal through the private delegates. Loading, creating,
 * closing and making a movie share one save-before-leaving prompt pattern, and TestInstallUpdate
 * runs after modal dialogs close to offer an update that has already been downloaded. Capture mode
 * is switched by btnCapture, with EnableControlsForCapture and the record-control add/remove pair
 * turning the editing controls off and back on.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.CustomerControls;
using Calvirel.BrabeLor.Devices;
using Calvirel.BrabeLor.Libraries;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.PresentationHelper;
using Calvirel.BrabeLor.Properties;
using Calvirel.BrabeLor.RecordEngine;
using Calvirel.BrabeLor.Update;
using Calvirel.BrabeLor.Utils;
using Microsoft.Win32;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

namespace Calvirel.BrabeLor.UserControls
{
    public partial class MainControl : UserControl
    {
        #region findHardware & importVideo

        // There is a wait time between USB arrival message and the device getting ready.
        // During this span of time no access should occur or write illegal sector error may be reported.
        // To read configuration from app.config
        private double m_usbTimerTick = 1.0;

        /// <summary>
        /// Used with Dispatcher.BeginInvoke so that DoImport, which opens a modal ImportWindow,
        /// runs on the UI thread when a USB drive is processed from another thread.
        /// </summary>
        private delegate void DoImportHandler(string[] videoFiles);
        #endregion

        #region Delegates
        /// <summary>
        /// Typed delegates for Dispatcher.Invoke and BeginInvoke, which take a Delegate plus an
        /// argument array; each one matches the signature of the method it wraps, so the call can
        /// run on the UI thread. Invoke waits for the result and BeginInvoke only queues the call.
        /// </summary>
        private delegate MessageBoxResult AskYesNoMessageHandler(string message);
        private delegate int CountOfOwnedWindowsDelegate();
        private delegate void DisplayOptionsDelegate(IMovieElement item);
        private delegate TimeSpan GetTimeLinePresentValueEventHandler();
        private delegate void InitilizeLibraryEventHandler(LibraryName libraryType);
        private delegate void LoadMovieDelegate(string movieName);
        private delegate void NoArgDelegate();
        private delegate void ResetCurrentTimeEventHandler(TimeSpan currentTime);
        private delegate void ResetTimeLineValueEventHandler(TimeSpan position, TimeSpan duration, bool isinvoked);
        private delegate void UpdateDownloadProgressHandler(double percentage);
        private delegate void UpdateTextBoxDelegate(string text);
        #endregion

        #region VariablesDefinition

        /// <summary>
        /// File-type filters taken from the resources and assigned to the OpenFileDialog in
        /// ClipsLibrary_CreateItemEvent and SoundsLibrary_CreateItemEvent.
        /// </summary>
        private string ClipImportFileFilter = Properties.Resources.TEXT_ImportClipFileFilter;
        private string AudioImportFileFilter = Properties.Resources.TEXT_ImportAudioFileFilter;

        /// <summary>
        /// The three managers are singletons fetched in LoadStuff and stay null until it runs, so
        /// no handler that uses them may fire before then.
        /// </summary>
        private CollectionLibraryManager collectionManager = null;
        private TimelineLibraryManager timelineManager = null;
        private PlaybackManager playbackManager = null;

        /// <summary>
        /// Created and subscribed in LoadStuff. Its device search starts only in
        /// UpdateAfterStartupAnimation.
        /// </summary>
        private DeviceDetector m_deviceDetector = null;
        /// <summary>
        /// Fetched in LoadStuff. TestInstallUpdate returns early while it is still null.
        /// </summary>
        private SoftwareUpdate m_softwareUpdate = null;

        /// <summary>
        /// Scratch values for the zoom handlers: the cursor position before and after the zoom, and
        /// the scroll viewer's horizontal offset. They are overwritten on every zoom click and
        /// carry nothing between clicks.
        /// </summary>
        private double offsetLast = 0;
        private double oldLocalSize = 0;
        private double newLocalSize = 0;

        /// <summary>
        /// Built in LoadStuff over the four option panels. Many handlers call SaveChanges on it to
        /// commit pending option edits before playback, selection or save steps that could
        /// otherwise lose them.
        /// </summary>
        private OptionsController m_optionsController = null;
        /// <summary>
        /// Created lazily on the first capture toggle and then reused. Release, StopRecord and
        /// StopPreview are called on it only when it is not null.
        /// </summary>
        private RecorderAdapter m_recorderAdapter = null;
        private Recorder m_recorder = null;

        /// <summary>
        /// Set by HandleStartPreviewFailed, which already restores the edit layout itself.
        /// BtnCapture_Unchecked reads it to skip its own teardown, and BtnCapture_Checked clears it
        /// at each new capture attempt.
        /// </summary>
        private bool m_PreviewFailed = false;

        /// <summary>
        /// Owner of every message box and dialog this control opens, and the window whose
        /// OwnedWindows CountOfOwnedWindows counts. It must be assigned before any of these run.
        /// </summary>
        private Window m_parentWindow = null;

        #endregion

        /// <summary>
        /// Only builds the XAML tree. Managers and event wiring are set up later by LoadStuff.
        /// </summary>
        public MainControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by the hosting window. It is read, not created, here.
        /// </summary>
        public Window ParentWindow
        {
            get
            {
                return m_parentWindow;
            }
            set
            {
                m_parentWindow = value;
            }
        }

        /// <summary>
        /// Zooms out and then scrolls so that the cursor keeps its screen position where possible.
        /// The three branches cover a cursor left of the visible area, right of it, or inside it.
        /// </summary>
        private void BtnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Cursor position before the zoom, in the same units as the scroll offset it is
            // compared with below.
            oldLocalSize = SelfDefineConvert.ConvertTimeSpanToDouble(timelineControl.TimelineValue);

            // zoom out to enlarge the timeline control items
            UpdateTimelineItemsWidth(btnZoomOut, btnZoomIn, false);
            
            // Read after the items have been resized, so the same time now maps to a new position.
            newLocalSize = SelfDefineConvert.ConvertTimeSpanToDouble(timelineControl.TimelineValue);
            offsetLast = timelineControl.scrollViewer.HorizontalOffset;
            // The cursor was scrolled off to the left. The first call passes a negative distance,
            // for example old 50 and offset 100 give -50, and the second passes the new cursor
            // position.
            if (oldLocalSize < offsetLast)
            {
                timelineControl.SetTimeLineLocation((oldLocalSize - offsetLast), true);
                timelineControl.SetTimeLineLocation(newLocalSize, true);
            }
            else if ((timelineControl.scrollViewer.ActualWidth + offsetLast) < oldLocalSize)
            {
                // The cursor was past the right edge. For example, old 900, offset 100 and width
                // 500 give an overshoot of 300. offsetLast then becomes 400, which is old minus
                // width, and the final call passes new - 500.
                timelineControl.SetTimeLineLocation((oldLocalSize - offsetLast - timelineControl.scrollViewer.ActualWidth), true);
                offsetLast += oldLocalSize - offsetLast - timelineControl.scrollViewer.ActualWidth;
                timelineControl.SetTimeLineLocation(newLocalSize - oldLocalSize + offsetLast, true);
            }
            else
            {
                // The cursor was visible. Passing new - old + offset keeps its distance from the
                // left edge: old 300, offset 100 and new 600 give 400, and 600 - 400 equals the
                // earlier 300 - 100 = 200.
                timelineControl.SetTimeLineLocation(newLocalSize - oldLocalSize + offsetLast, true);
            }

            // Marks the click as handled so it does not bubble further once the zoom and scroll
            // are done.
            e.Handled = true;
        }

        /// <summary>
        /// Same scroll-preserving steps as BtnZoomOut_Click, but it passes isReduce true and swaps
        /// the roles of the two zoom buttons.
        /// </summary>
        private void BtnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            oldLocalSize = SelfDefineConvert.ConvertTimeSpanToDouble(timelineControl.TimelineValue);

            // zoom in to shrink the timeline control items
            UpdateTimelineItemsWidth(btnZoomIn, btnZoomOut, true);

            // New cursor position after the items have shrunk, used to compute the scroll target
            // below.
            newLocalSize = SelfDefineConvert.ConvertTimeSpanToDouble(timelineControl.TimelineValue);
            offsetLast = timelineControl.scrollViewer.HorizontalOffset;
            // Same three cases as in BtnZoomOut_Click: cursor left of the view, right of it, or
            // inside it.
            if (oldLocalSize < offsetLast)
            {
                timelineControl.SetTimeLineLocation((oldLocalSize - offsetLast), true);
                timelineControl.SetTimeLineLocation(newLocalSize, true);
            }
            else if ((timelineControl.scrollViewer.ActualWidth + offsetLast) < oldLocalSize)
            {
                timelineControl.SetTimeLineLocation((oldLocalSize - offsetLast - timelineControl.scrollViewer.ActualWidth), true);
                offsetLast += oldLocalSize - offsetLast - timelineControl.scrollViewer.ActualWidth;
                timelineControl.SetTimeLineLocation(newLocalSize - oldLocalSize + offsetLast, true);
            }
            else
            {
                // Keeps the cursor at its earlier distance from the viewport's left edge, using
                // the same arithmetic as in BtnZoomOut_Click.
                timelineControl.SetTimeLineLocation(newLocalSize - oldLocalSize + offsetLast, true);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Update time line items' width.
        /// </summary>
        /// <param name="disableButton"></param>
        /// <param name="enableButton"></param>
        /// <param name="isReduce"></param>
        private void UpdateTimelineItemsWidth(Button disableButton, Button enableButton, bool isReduce)
        {
            // Width and unit are captured before CanChangeUnit so that the two ratios below
            // compare the scale before and after that call. For example, a width of 100 becoming
            // 200 gives a width factor of 2.
            double widthBefore = Scale.GetScaleWidth();
            double unitBefore = Scale.CurrentUnit;
            bool change = Scale.CanChangeUnit(isReduce);

            // Update the tick frequency for time duration less than 10 seconds.
            TimeLineControlManager.GetInstance().SetTickFrequency(timelineManager.GetMaxValue());

            // Items are rescaled by the width ratio and the inverted unit ratio. A unit going from
            // 2 to 1 gives 2 / 1 = 2.
            timelineManager.UpdateItemsWidth(
                    Scale.GetScaleWidth() / widthBefore, unitBefore / Scale.CurrentUnit);

            // When the scale reports that it cannot change further, the button that was pressed is
            // disabled. The opposite button is always re-enabled, because a step back is then
            // possible.
            if (!change)
            {
                //we reach the min or max unit then disable the corresponding Zoom button
                disableButton.IsEnabled = false;
            }
            //we can change unit then enable the another zoom button
            enableButton.IsEnabled = true;
        }

        /// <summary>
        /// Splitting runs on mouse-up after playback is stopped, so the split uses a still
        /// position. The split button is disabled only when SplitItem returns an element; later
        /// cursor moves re-evaluate it through CanSplitAt.
        /// </summary>
        private void BtnSplit_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            playbackControl.EnterPlayState(false);
            playbackManager.Stop();
            IMovieElement result = timelineManager.SplitItem(timelineControl.TimelineValue);
            if (result != null)
            {
                // The part of the item before splitting position will be kept as original item.
                // The part of the item after splitting position will be kept as a new item.
                btnSplit.IsEnabled = false;
            }
        }

        /// <summary>
        /// The control itself accepts no drop (the effect is None), but it still forwards enter,
        /// over, leave and drop to DropTargetHelper. DragEnter is given the parent window and
        /// positions relative to it, while the other overrides use positions relative to this
        /// control.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            DropTargetHelper.DragEnter(ParentWindow,
                e.Data, e.GetPosition(ParentWindow), DragDropEffects.None);
            e.Handled = true;
            base.OnDragEnter(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            DropTargetHelper.DragOver(e.GetPosition(this), DragDropEffects.None);
            e.Handled = true;
            base.OnDragOver(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            DropTargetHelper.DragLeave(e.Data);
            e.Handled = true;
            base.OnDragLeave(e);
        }

        /// <summary>
        /// Every drag override sets Handled before calling the base method, so outer elements do
        /// not act on the same drag.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            DropTargetHelper.Drop(e.Data, e.GetPosition(this), DragDropEffects.None);
            e.Handled = true;
            base.OnDrop(e);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        /// <summary>
        /// One-time setup called by the host. It must run before UpdateAfterStartupAnimation and
        /// before any handler that touches the managers, because the detector, the managers and the
        /// update object are all created here.
        /// </summary>
        public void LoadStuff()
        {
            // Log housekeeping runs first, before the setup below writes its own trace entries.
            Trace.RemoveRedundantLogs();

            // Set busy image background.
            try
            {
                // The busy image is loaded from the entry assembly's folder. Any failure, such as
                // a missing file, is only logged and leaves busyImg without a source.
                Uri unclearUri = new Uri(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "busy.jpg"));
                BitmapImage unclearImage = new BitmapImage();
                unclearImage.BeginInit();
                unclearImage.UriSource = unclearUri;
                unclearImage.EndInit();
                busyImg.Source = unclearImage;
            }
            catch (Exception ex)
            {
                Trace.Error("MainControl:  Loading the busy.jpg failed.",ex);
            }
            // to initialize the timerlist to monitor the driver
            m_deviceDetector = new DeviceDetector();
            // Only subscriptions are made here. The detector begins searching for devices in
            // UpdateAfterStartupAnimation.
            m_deviceDetector.OnWebCamArrived += m_deviceDetector_OnWebCamArrived;
            m_deviceDetector.OnWebCamRemoved += m_deviceDetector_OnWebCamRemoved;
            m_deviceDetector.OnFindMultipleUSBStorageDevicesHandler += DeviceDetector_OnFindMultipleUSBStorageDevicesHandler;
            m_deviceDetector.OnUSBArrived += DeviceDetector_OnUSBArrived;
            m_deviceDetector.OnUSBRemoved += DeviceDetector_OnUSBRemoved;

            // An arriving drive first goes through a per-drive wait timer
            // (DeviceDetector_OnArrivedNeedWait) before it is accessed.
            m_deviceDetector.OnArrivedNeedWait += new USBDeviceEventHandler(DeviceDetector_OnArrivedNeedWait); 


            #region initialize managers
            // Manager events are hooked up before the libraries are initialized and before any
            // movie is loaded, so their first notifications are received.
            timelineManager = TimelineLibraryManager.GetInstance();
            timelineManager.MovieLoaded += TimelineManager_OnMovieLoaded;
            timelineManager.TimelineChanged += TimelineManager_TimelineChanged;
            timelineManager.OnNoValidClips += TimelineManager_NoValidClipsHandle;
            playbackManager = PlaybackManager.GetInstance();
            // Playback events are attached through a helper because PreviewMovieInViewWindow
            // detaches and ViewWindow_Unloaded re-attaches the same set.
            AttachPlaybackManagerEvents(playbackManager);
            timelineControl.BeforeLoadMovie += TimelineControl_BeforeLoadMovie;
            timelineControl.CreateNewMovie += TimelineControl_CreateMovieEvent;
            timelineControl.SliderMouseUp += TimelineControl_SliderMouseUp;
            // The options controller drives the graphic, sound, adjust and free-text panels
            // together, through its Item property.
            m_optionsController = new OptionsController(graphicOptionsControl, soundOptionsControl, adjustBox, freeTextDesigner);
            m_recorder = Recorder.GetInstance();
            m_recorder.StartPreviewFailed += MainWindow_StartPreviewFailed;
            m_recorder.PreviewStopped += MainWindow_OnPreviewStopped;
            m_recorder.RecordFinished += MainWindow_OnRecordFinished;
            m_recorder.RecordStarted += MainWindow_OnRecordStarted;
            // Live frames from the recorder go straight to the recording preview control, separate
            // from the playback preview.
            m_recorder.VideoStreamUpdated += previewControlForRecording.UpdateVideoStream;
            m_recorder.CaptureImageFinished += Recorder_OnCaptureImageFinished;

            collectionManager = CollectionLibraryManager.GetInstance();
            // Subscribed before the clip library is initialized, so the handler also catches an
            // initialization that completes during the InitilizeLibrary call.
            collectionManager.OnClipLibraryInitialized += collectionManager_OnClipLibraryInitialized;

            // First initialize the clip library and disable the record button
            clipsLibrary.ListSource = collectionManager.GetLibraryItems(clipsLibrary.LibName);
            // Each container gets its manager collection assigned as ListSource, and then that
            // library is initialized. The same pair repeats for all five libraries.
            collectionManager.InitilizeLibrary(LibraryName.Clips);

            soundsLibrary.ListSource = collectionManager.GetLibraryItems(soundsLibrary.LibName);
            collectionManager.InitilizeLibrary(LibraryName.Music);

            graphicsLibrary.ListSource = collectionManager.GetLibraryItems(graphicsLibrary.LibName);
            collectionManager.InitilizeLibrary(LibraryName.Graphics);

            transtionsLibrary.ListSource = collectionManager.GetLibraryItems(transtionsLibrary.LibName);
            collectionManager.InitilizeLibrary(LibraryName.Transition);

            moviesLibrary.ListSource = collectionManager.GetLibraryItems(moviesLibrary.LibName);
            collectionManager.InitilizeLibrary(LibraryName.Movies);
            // Binds the undo button's IsEnabled to UndoLibraryManager.IsUndoable.
            SetUndoButtonBinding();
            #endregion

            // Playback stays disabled until a movie, a timeline change or a library item gives it
            // something to play.
            playbackControl.SetEnabled(false);
            playbackControl.PlaybackButtonClicked += playbackControl_PlaybackButtonClicked;

            // Optional wait in seconds before a new USB drive is accessed. A missing value, or one
            // that does not parse in the current culture, keeps the default of 1.0. For example,
            // "2.5" gives a timer interval of 2500 ms.
            String waitTimeSpan = ConfigurationManager.AppSettings["USBWaitTimeSpan"];
            double waitTime = 0;
            if (!string.IsNullOrEmpty(waitTimeSpan) && double.TryParse(waitTimeSpan, out waitTime))
            {
                m_usbTimerTick = waitTime;
            }

            GetVersion();

            #region initialize software update
            // Only subscribes here. Checking starts in UpdateAfterStartupAnimation.
            m_softwareUpdate = SoftwareUpdate.GetInstance();
            m_softwareUpdate.DownloadProgressChanged += m_softwareUpdate_DownloadProgressChanged;
            m_softwareUpdate.SoftwareUpdateEvent += m_softwareUpdate_SoftwareUpdateEvent;
            #endregion
        }

        /// <summary>
        /// Commits pending option edits as soon as any playback button is pressed, before playback
        /// can stop and discard them.
        /// </summary>
        void playbackControl_PlaybackButtonClicked(object sender, PlaybackControl.PlaybackButton button)
        {
            if (m_optionsController != null)
            {
                // In some scenario, the playback will be stopped immediately.
                // Then the value on option panel won't be saved.
                // So we should save the value right after playing button is clicked.
                m_optionsController.SaveChanges();
            }
        }

        /// <summary>
        /// Reads the entry assembly's version, guarding against a null assembly, name or version.
        /// The label is set only when a non-empty version string results.
        /// </summary>
        private void GetVersion()
        {
            string strVersion = string.Empty;
            // local assembly version
            Assembly currentAssembly = Assembly.GetEntryAssembly();
            if (currentAssembly != null)
            {
                AssemblyName assemblyName = currentAssembly.GetName();
                if (assemblyName != null && assemblyName.Version != null)
                {
                    strVersion = assemblyName.Version.ToString();
                }
            }

            if (!string.IsNullOrEmpty(strVersion))
            {
                textBlockVersion.Text = string.Format("v{0}", strVersion);
            }
        }

        /// <summary>
        /// Queued through BeginInvoke by the local-update branch, so shutdown happens after the
        /// current handler has returned.
        /// </summary>
        private void CloseApp()
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Reacts to the update checker's result. Only the two "found" states ask the user
        /// anything; failure, no connection and no update are only logged.
        /// </summary>
        private void m_softwareUpdate_SoftwareUpdateEvent(object sender, SoftwareUpdateState state, Exception ex)
        {
            switch (state)
            {
                case SoftwareUpdateState.DownloadFailed:
                    // fail to download
                    Trace.Error("Software update download failed.", ex);
                    break;
                case SoftwareUpdateState.FoundInLocal:
                    // there's latest update, but this is a local package
                    {
                        Trace.Information("Software update found in local.");

                        // A local package is offered for install at once. On Yes, the installer
                        // starts on its own thread and shutdown is queued after it.
                        if (MessageBoxResult.Yes == AskYesNoMessage(Properties.Resources.MSG_AskInstallDownloadedUpadte))
                        {
                            Thread installUpdateThread = new Thread(new ThreadStart(m_softwareUpdate.InstallTheUpdateFiles));
                            installUpdateThread.Start();
                            this.Dispatcher.BeginInvoke(new NoArgDelegate(CloseApp), null);
                        }
                    }
                    break;
                case SoftwareUpdateState.FoundOnWeb:
                    // there's latest update
                    {
                        Trace.Information("Software update found in web.");

                        // Popup windows must be called from UI thread
                        // Only new package from web will need explicit asking action result from user.
                        if (this.Dispatcher.CheckAccess())
                        {
                            if (MessageBoxResult.Yes == AskYesNoMessage(Properties.Resources.MSG_AskDownloadSoftwareUpdate))
                            {
                                // Only a web package needs the user's explicit consent. Download
                                // progress and completion then arrive through
                                // DownloadProgressChanged.
                                m_softwareUpdate.DownloadSoftwareUpdate();
                            }
                        }
                        else
                        {
                            if (MessageBoxResult.Yes == (MessageBoxResult)this.Dispatcher.Invoke
                                (new AskYesNoMessageHandler(AskYesNoMessage), Properties.Resources.MSG_AskDownloadSoftwareUpdate))
                            {
                                m_softwareUpdate.DownloadSoftwareUpdate();
                            }
                        }
                    }
                    break;
                case SoftwareUpdateState.NoInternet:
                    // fail to check latest package
                    Trace.Information("No internet connection found.");
                    break;
                case SoftwareUpdateState.NoUpdate:
                    // there's no latest update
                    Trace.Information("No software update found.");
                    break;
            }
        }

        /// <summary>
        /// Marshals each progress value to the progress bar. At exactly 100, it offers the install
        /// only when the parent window owns no other windows, so the prompt does not open over a
        /// dialog. Otherwise the later TestInstallUpdate calls that follow each dialog make the
        /// offer.
        /// </summary>
        private void m_softwareUpdate_DownloadProgressChanged(object sender, double percentage)
        {

            Trace.Warning("Software Update: {0} downloaded.", percentage);

            if (this.Dispatcher.CheckAccess())
            {
                UpdateDownloadProgress(percentage);
            }
            else
            {
                this.Dispatcher.Invoke(new UpdateDownloadProgressHandler(UpdateDownloadProgress), percentage);
            }

            if (percentage == 100)
            {
                // The count is read on the UI thread through a blocking Invoke. The object result
                // is unboxed only after the int check.
                object count = this.Dispatcher.Invoke(new CountOfOwnedWindowsDelegate(CountOfOwnedWindows), null);
                if (count is int)
                {
                    int intCount = (int)count;
                    if (intCount == 0)
                    {
                        // On the UI thread: the offer may open the save dialog for the movie.
                        this.Dispatcher.Invoke(new NoArgDelegate(TestInstallUpdate), null);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the bar the first time progress arrives and then only updates its value.
        /// </summary>
        private void UpdateDownloadProgress(double percentage)
        {
            textBlockDownloadProgress.Text = Properties.Resources.TEXT_SoftwareUpdate;
            progressBarUpdate.Value = percentage;

            if (progressBarUpdate.Visibility != Visibility.Visible)
            {
                progressBarUpdate.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Uses ParentWindow, so it needs the host to have set that property.
        /// </summary>
        private int CountOfOwnedWindows()
        {
            return this.ParentWindow.OwnedWindows.Count;
        }

        /// <summary>
        /// Every yes/no prompt defaults to Yes and is owned by ParentWindow.
        /// </summary>
        private MessageBoxResult AskYesNoMessage(string message)
        {
            return MessageBoxWindow.Show(this.ParentWindow, message, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
        }

        /// <summary>
        /// Runs before the timeline loads another movie. An untitled, non-empty timeline gets a
        /// save-as offer, and the load proceeds whatever the answer. A named, unsaved movie gets a
        /// save-over offer, and the load is skipped when that save fails. TestInstallUpdate runs
        /// only on paths that reach the end.
        /// </summary>
        private void TimelineControl_BeforeLoadMovie(Guid movieID)
        {
            if (string.IsNullOrEmpty(timelineManager.CurrentMovieName))// current is untitled
            {
                if (!timelineManager.IsTimelineEmpty)
                {
                    // Playback is stopped before the prompt so the preview does not keep running
                    // behind the dialog.
                    playbackManager.Stop();
                    if (MessageBoxResult.Yes == MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_AskSaveCurrentMovie,
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                    {
                        // save untitled movie
                        SaveMovieWindow saveDialog = new SaveMovieWindow();
                        saveDialog.Owner = this.ParentWindow;
                        saveDialog.ShowDialog();
                    }
                }
                // preview selected one.
                LoadMovieByID(movieID);
            }
            else
            {
                if (timelineManager.IsUnsaved)
                {
                    if (MessageBoxResult.Yes == MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_AskSaveCurrentMovie,
                        MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.Yes))
                    {
                        // save over; SaveCurrentMovie shows a failure itself, and then the
                        // unsaved movie stays instead of being replaced
                        if (!SaveCurrentMovie())
                        {
                            // A failed save-over leaves the current movie in place.
                            // TestInstallUpdate is also skipped on this path.
                            return;
                        }
                    }
                }
                // preview selected one.
                LoadMovieByID(movieID);
            }

            TestInstallUpdate();
        }

        /// <summary>
        /// Resolves the id in the Movies library and loads by the item's name. An unknown id does
        /// nothing. The load result arrives through TimelineManager_OnMovieLoaded.
        /// </summary>
        private void LoadMovieByID(Guid movieID)
        {
            ILibraryItem item = CollectionLibraryManager.GetInstance().GetLibraryItem(LibraryName.Movies, movieID);
            if (item != null)
            {
                timelineManager.LoadMovie(item.Name);
            }
        }
        #region monitoring devices
        #region wait time for driver ready
        /// <summary>
        /// Starts or restarts a one-shot wait per drive letter. A second arrival of the same drive
        /// within the wait resets the countdown: with a 1 s wait, arrivals at 0 s and 0.6 s make it
        /// fire at 1.6 s. Events without a drive letter are ignored.
        /// </summary>
        void DeviceDetector_OnArrivedNeedWait(object sender, USBDeviceEventArgs arg)
        {
            if (arg == null || String.IsNullOrEmpty(arg.DriveLetter))
            {
                return;
            }
            Trace.Information("Main Window: USB arrival detected, now wait {0} seconds", m_usbTimerTick);
            // The dictionary is created on the first arrival. Entries are never removed, so a
            // drive that comes back later reuses its existing timer.
            if(m_timerDict == null)
            {
                m_timerDict = new Dictionary<string, Timer>();
            }
            if (m_timerDict.ContainsKey(arg.DriveLetter))
            {
                // it means the device has arrived before and the timer has started
                Timer timer = m_timerDict[arg.DriveLetter];
                if (timer != null)
                {
                    // retimer
                    timer.Stop();
                    timer.Start();
                }
            }
            else
            {
                // first time it arrives
                Timer timer = new Timer();
                // m_usbTimerTick is in seconds, while Timer.Interval is in milliseconds.
                timer.Interval = m_usbTimerTick * 1000 /*milliseconds*/;
                timer.Elapsed += USBWaitTimer_Elapsed;
                m_timerDict.Add(arg.DriveLetter, timer);
                timer.Start();
            }
        }

        /// <summary>
        /// Maps each drive letter to its wait timer. It is read by the elapsed handler and by the
        /// removal handler.
        /// </summary>
        private Dictionary<string, Timer> m_timerDict = null;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so this runs off the UI
        /// thread. It finds the drive whose timer fired and asks the detector to access it.
        /// </summary>
        void USBWaitTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Trace.Information("Main Window: Try to access the USB device after wait {0} seconds", m_usbTimerTick);

            Timer timer = sender as Timer;
            if (timer == null)
            {
                return;
            }
            // Timers auto-reset by default, so stopping here makes each arrival produce a single
            // access attempt.
            timer.Stop();

            // Now that the driver is ready, access the storage content
            if (m_timerDict != null && m_timerDict.ContainsValue(timer))
            {
                // The map runs from drive to timer, so the drive is found by scanning for the
                // entry that holds this timer. The loop stops at the first match.
                foreach (string drive in m_timerDict.Keys)
                {
                    Timer storedTimer = m_timerDict[drive];
                    if (storedTimer == timer)
                    {
                        Trace.Information("Main Window: Try to access the USB device at drive {0}", drive);
                        m_deviceDetector.TryAccessDrive(drive);
                        break;
                    }
                }
            }
        }
        #endregion wait time for driver ready

        /// <summary>
        /// When camera is removed:
        /// disable capture tab radio button,
        /// switch to the Edit radio button
        /// remove RecordControl from toolbar.
        /// </summary>
        private void m_deviceDetector_OnWebCamRemoved()
        {
            // In capture mode, editing is restored first, the edit tab is checked, and a recording
            // frame overlay is removed if one is present. The capture button is then disabled in
            // every case, and the user is told.
            if (btnCapture.IsChecked != null && (bool)btnCapture.IsChecked)
            {
                EnableControlsForCapture(true);
                // fix bug 14939
                btnEdit.IsChecked = true;
                foreach (UIElement element in upperGrid.Children)
                {
                    if (element is RecordFrameControl)
                    {
                        // The break leaves the loop right after Remove, so enumeration does not
                        // continue over the changed collection.
                        upperGrid.Children.Remove(element);
                        break;
                    }
                }
            }
            btnCapture.IsEnabled = false;
            MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_WebCamRemoved);
        }

        /// <summary>
        /// When camera is plugged in:
        /// Able use the webcam.
        /// </summary>
        private void m_deviceDetector_OnWebCamArrived()
        {
            // Re-enables capture when a camera appears. It does not switch into capture mode.
            if (!btnCapture.IsEnabled)
            {
                btnCapture.IsEnabled = true;
            }
        }

        private void DeviceDetector_OnFindMultipleUSBStorageDevicesHandler()
        {
            MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_FindMultipleUSBStorageDevices);
        }

        /// <summary>
        /// Stops the pending wait timer for a removed drive so no access is attempted on a drive
        /// that has gone. The dictionary entry remains for a later arrival.
        /// </summary>
        private void DeviceDetector_OnUSBRemoved(object sender, USBDeviceEventArgs args)
        {
            if(args == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(args.DriveLetter))
            {
                return;
            }
            // remove the timer
            if(m_timerDict != null && m_timerDict.ContainsKey(args.DriveLetter))
            {
                Timer timer = m_timerDict[args.DriveLetter];
                if(timer != null)
                {
                    Trace.Information("Main Window: USB device {0} is removed, stop the associated timer.", args.DriveLetter);
                    timer.Stop();
                }
            }
        }

        /// <summary>
        /// Import device files.
        /// </summary>
        /// <param name="args"></param>
        private void DeviceDetector_OnUSBArrived(object sender, USBDeviceEventArgs args)
        {
            // Recursively collects .avi files from the drive's root and hands them to the import
            // dialog. When listing fails or finds nothing, the user is told there is no video.
            Trace.Information("Main Window: USB drive {0} is Video Girl storage. Import videos now.", args.DriveLetter);


            // Ensure that drive is still here and driver is ready.
            // It is possible that the drive is already removed before this.

            #region import video day 1
            // Fetch all the videos from the drive
            string[] videoFiles = null;
            // Listing can throw if the drive has gone or is not ready. The error is logged and
            // videoFiles stays null, which leads to the no-video message below.
            try
            {
                videoFiles = Directory.GetFiles(args.DriveLetter, "*.avi", SearchOption.AllDirectories);
            }
            catch (Exception e)
            {
                Trace.Error("Main Window: Failed to get video files from drive {0}, {1} ",
                    args.DriveLetter, e.ToString());
            }
            if (videoFiles != null && videoFiles.Length > 0)
            {
                if (this.Dispatcher.CheckAccess())
                {
                    DoImport(videoFiles);
                }
                else
                {
                    // BeginInvoke queues the import without blocking the calling thread while the
                    // modal ImportWindow is open.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoImportHandler(DoImport), videoFiles);
                }
            }
            else // No video can be get.
            {
                MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_NoVideoInDevice);
            } 
            #endregion
        }

        /// <summary>
        /// Opens the modal import dialog for the video files. After it closes, a downloaded update
        /// is offered.
        /// </summary>
        private void DoImport(string[] videoFiles)
        {
            ImportWindow importWin = new ImportWindow();
            importWin.MediaType = Importer.MediaType.Video;
            importWin.SourceFiles = videoFiles;
            importWin.Owner = this.ParentWindow;
            importWin.ShowDialog();
            TestInstallUpdate();
        }
        #endregion

        // Automatically update current tab's library list.
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Invoke a save action when move from one library to another.
            // This can be triggered by selecting tab item or clicking item in the library.
            if (m_optionsController != null)
            {
                // Pending option edits are committed before the tab, and so the options panel,
                // changes.
                m_optionsController.SaveChanges();
            }
            // Original e.OriginalSource would be the item inside tab control if the item is not selected.
            if (e.OriginalSource is TabControl)
            {
                TabControl tabControl = sender as TabControl;
                TabItem item = tabControl.SelectedValue as TabItem;
                ContainerControl newContainer = item.Content as ContainerControl;
                if (newContainer != null)
                {
                    HighLightTheTimeLineTrackByLibName(newContainer.LibName);
                    // Containers are filled lazily on first view. Libraries not yet initialized
                    // are initialized through a queued dispatcher call, so the tab switch finishes
                    // first.
                    if (newContainer.ListSource == null)
                    {
                        newContainer.ListSource = collectionManager.GetLibraryItems(newContainer.LibName);
                      
                        if (!collectionManager.IsLibraryInitialized(newContainer.LibName))
                        {
                            Dispatcher.BeginInvoke(DispatcherPriority.Render, new InitilizeLibraryEventHandler(
                                collectionManager.InitilizeLibrary), newContainer.LibName);
                        }
                    }
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Attach and Detach subscribe and remove exactly the same four handlers. They must stay in
        /// step, or a handler would be added twice or left behind.
        /// </summary>
        private void AttachPlaybackManagerEvents(PlaybackManager manager)
        {
            manager.PlaybackProgressChanged += PlaybackManager_OnPlaybackProgressChanged;
            manager.PlaybackFinished += PlaybackManager_PlaybackFinished;
            manager.PlaybackStateChanged += PlaybackManager_PlaybackStateChanged;
            manager.VideoStreamUpdated += previewControl.UpdateVideoStream;
        }

        private void DetachPlaybackManagerEvents(PlaybackManager manager)
        {
            manager.PlaybackProgressChanged -= PlaybackManager_OnPlaybackProgressChanged;
            manager.PlaybackFinished -= PlaybackManager_PlaybackFinished;
            manager.PlaybackStateChanged -= PlaybackManager_PlaybackStateChanged;
            manager.VideoStreamUpdated -= previewControl.UpdateVideoStream;
        }

        /// <summary>
        /// Progress always goes through BeginInvoke. A single item updates the time text, and a
        /// movie moves the timeline cursor with isinvoked set to true.
        /// </summary>
        private void PlaybackManager_OnPlaybackProgressChanged(object sender, PlaybackProgressEventArgs args)
        {
            switch (playbackManager.Type)
            {
                case PlaybackManager.PlaybackType.Item:
                    {
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ResetCurrentTimeEventHandler(SetCurrentTimeToTxt), args.CurrentPosition);
                    }
                    break;
                case PlaybackManager.PlaybackType.MovieOrMyMovie:
                    {
                        // Movie is playing
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ResetTimeLineValueEventHandler(timelineControl.SetTimelineValue),
                                                    args.CurrentPosition, args.Duration, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// A finished event from a playback that is no longer the manager's current one is ignored,
        /// so a stale finish cannot reset the new playback's UI. A sender that is not an IPlayback
        /// is still processed.
        /// </summary>
        private void PlaybackManager_PlaybackFinished(object sender,string name)
        {
            Trace.Warning("Main control: playback manager, playback finished {0}, {1}", sender.ToString(), name);

            IPlayback playback = sender as IPlayback;
            if (playback != null)
            {
                // The manager is currently working on other stuff.
                // So when this finished event is called, we should skip it to aoivd any confusions.
                if (playback != playbackManager.CurrentPlayback)
                {
                    return;
                }
            }

            this.playbackControl.EnterPlayState(false);
            switch (playbackManager.Type)
            {
                case PlaybackManager.PlaybackType.Item:
                    {
                        // Item is playing
                    }
                    break;
                case PlaybackManager.PlaybackType.MovieOrMyMovie:
                    {
                        // Movie is playing
                        timelineControl.SetTimelineValue(TimeSpan.Zero, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Format index 0 is passed with the TimeSpan's default "hh:mm:ss" text.
        /// </summary>
        private void SetCurrentTimeToTxt(TimeSpan currentTime)
        {
            currentPlayTime.Text = SelfDefineConvert.FormatString(currentTime.ToString(), 0);
        }

        /// <summary>
        /// Any timeline change resizes the track to the longest element, moves the cursor, updates
        /// the play button state and re-seeks the stopped preview to the new position.
        /// </summary>
        void TimelineManager_TimelineChanged(TimeSpan position)
        {
            TimeLineControlManager.GetInstance().SetTimeLineWidth(timelineManager.GetMaxValue());
            timelineControl.SetTimelineValue(position, false);
            playbackControl.SetEnabled(!timelineManager.IsTimelineEmpty);
            fieldName.Text = playbackManager.Name;
            playbackManager.Stop();
            playbackManager.GoTimelineAndStop(position);
        }

        void TimelineManager_NoValidClipsHandle()
        {
           // Shown when the timeline manager reports no valid clips.
           MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_NoValidClips);
        }

        /// <summary>
        /// Start puts the play button into its playing state and shows the name. A movie start also
        /// clears the selection and the option panel. Pause and Stop are filtered for stale
        /// playbacks in the same way as PlaybackFinished.
        /// </summary>
        private void PlaybackManager_PlaybackStateChanged(object sender,PlaybackState newState)
        {
            switch (newState)
            {
                case PlaybackState.Started:
                    playbackControl.EnterPlayState(true);
                    SetPlaybackName(playbackManager.Name);

                    if (playbackManager.Type == PlaybackManager.PlaybackType.MovieOrMyMovie)
                    {
                        // LibraryName.Unknown is the value passed when starting a movie. The same
                        // call is made when capture starts.
                        timelineControl.UnselectContainerByType(LibraryName.Unknown);
                        // no need to display options when preview movie
                        DisplayOptions(null);
                    }
                    break;
                case PlaybackState.Paused:
                case PlaybackState.Stopped:
                    {
                        IPlayback playback = sender as IPlayback;
                        if (playback != null)
                        {
                            Trace.Information("Main control: playback pauses/stops, {0}", playback.Name);
                            // The manager is currently working on other stuff.
                            // So when this finished event is called, we should skip it to aoivd any confusions.
                            if (playback != playbackManager.CurrentPlayback)
                            {
                                return;
                            }
                        }
                        this.playbackControl.EnterPlayState(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Uses a blocking Invoke off the UI thread, so the caller continues only after the options
        /// panel has switched items.
        /// </summary>
        private void DisplayOptions(IMovieElement item)
        {
            if (this.Dispatcher.CheckAccess())
            {
                DisplayOptionsMethod(item);
            }
            else
            {
                this.Dispatcher.Invoke(new DisplayOptionsDelegate(DisplayOptionsMethod), item);
            }
        }

        private void DisplayOptionsMethod(IMovieElement item)
        {
                m_optionsController.Item = item;
        }

        /// <summary>
        /// Checks the field's own dispatcher and, off its thread, waits for the text update with
        /// Invoke.
        /// </summary>
        private void SetPlaybackName(string name)
        {
            if (this.fieldName.Dispatcher.CheckAccess())
            {
                SetPlaybackNameMethod(name);
                return;
            }

            this.fieldName.Dispatcher.Invoke(new UpdateTextBoxDelegate(SetPlaybackNameMethod), name);
        }

        private void SetPlaybackNameMethod(string name)
        {
            this.fieldName.Text = name;
        }

        /// <summary>
        /// Clicking in a library clears the option panel and the split button, because library
        /// items have no timeline position. The play time is cleared only when the click landed on
        /// an IItem.
        /// </summary>
        private void Library_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Related to bug 14755, when item selection changed, the P_In and P_Out value on timeline control should be updated.
            m_optionsController.Item = null;
            btnSplit.IsEnabled = false;
            FrameworkElement originalSource = e.OriginalSource as FrameworkElement;
            if (originalSource != null)
            {
                IItem item = originalSource.DataContext as IItem;
                if (item != null)
                {
                    // Don't update the current play time, just show the name of clip.
                    fieldName.Text = playbackManager.Name;
                    currentPlayTime.Text = null;
                }
            }
        }

        /// <summary>
        /// Result of a load started by LoadMovieByID. On success, the cursor and preview reset to
        /// zero and playback is enabled. On failure, only a message is shown and the timeline is
        /// left as the manager left it.
        /// </summary>
        private void TimelineManager_OnMovieLoaded(bool succeeded, string movieName)
        {
            if (succeeded)
            {
                timelineControl.MovieName = movieName;
                currentPlayTime.Text = null;
                timelineControl.SetTimelineValue(TimeSpan.Zero, false);
                playbackManager.GoTimelineAndStop(TimeSpan.Zero);
                playbackControl.SetEnabled(true);
            }
            else
            {
                MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_MovieLoadFailed);
            }
        }

        /// <summary>
        /// The trash highlights only when GetEffectForDeleteItem returns Link, which is the effect
        /// that marks a deletable drag.
        /// </summary>
        private void BtnTrash_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = btnTrash.GetEffectForDeleteItem(e);
            if (e.Effects == DragDropEffects.Link)
            {
                btnTrash.IsDragEnter = true;
            }
            e.Handled = true;
        }

        private void BtnTrash_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = btnTrash.GetEffectForDeleteItem(e);
            e.Handled = true;
        }

        private void BtnTrash_DragLeave(object sender, DragEventArgs e)
        {
            btnTrash.IsDragEnter = false;
            e.Handled = true;
        }

        /// <summary>
        /// Deletes the dragged element. The drag data must carry "Type" and "Guid", the same keys
        /// the library drop reads. IsDropped is true only for the duration of DeleteItem.
        /// </summary>
        private void BtnTrash_Drop(object sender, DragEventArgs e)
        {
            btnTrash.IsDragEnter = false;
            btnTrash.IsDropped = true;
            LibraryName libType = (LibraryName)e.Data.GetData("Type");
            Guid selectedUniqueID = (Guid)e.Data.GetData("Guid");
            DeleteItem(libType, selectedUniqueID);
            btnTrash.IsDropped = false;
            e.Handled = true;
        }

        /// <summary>
        /// Deletes a dragged or selected item: a timeline element leaves the timeline, a library
        /// item leaves its library where ContainerControl allows it and the user agrees.
        /// </summary>
        private void DeleteItem(LibraryName libType, Guid id)
        {
            // Timeline elements carry the TL* names the library items become on the timeline.
            if (TimeLineLibrary.TimelineNames.ContainsValue(libType))
            {
                playbackManager.Stop();
                timelineManager.RemoveItem(id, libType);
                // Update the timeline width after the removing
                TimeLineControlManager.GetInstance().SetTimeLineWidth(timelineManager.GetMaxValue());
                UpdateItemOptionsControl(id, libType);
                return;
            }
            // The library item is deleted through ContainerControl's static DeleteLibraryItem. An
            // ApplicationException shows its own message, and any other exception shows a generic
            // one. A missing item does nothing.
            try
            {
                ILibraryItem item = collectionManager.GetLibraryItem(libType, id);
                if (item != null)
                {
                    ContainerControl.DeleteLibraryItem(item);
                }
            }
            catch (Exception ex)
            {
                Trace.Error("Main Control: Failed to delete a library item.", ex);
                MessageBoxWindow.Show(this.ParentWindow, ex is ApplicationException ? ex.Message : Properties.Resources.MSG_DeleteMovie);
            }
        }

        /// <summary>
        /// Both parameters are ignored. The options panel is simply emptied.
        /// </summary>
        private void UpdateItemOptionsControl(Guid uniqueID, LibraryName libraryName)
        {
            m_optionsController.Item = null;
        }

        #region button clicked events
        /// <summary>
        /// Setting Handled on preview mouse-down cancels the toggle. The button stays checked if it
        /// is already on, and stays off when the camera or microphone is missing, with a message
        /// for each missing device.
        /// </summary>
        private void BtnCapture_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((bool)btnCapture.IsChecked)
            {
                e.Handled = true;
            }
            else if (!m_recorder.IsVideoCaptureDeviceExist())
            {
                e.Handled = true;
                MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_NoCamera);
            }
            else if (!m_recorder.IsAudioCaptureDeviceExist())
            {
                e.Handled = true;
                MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_NoMicrophone);
            }
        }

        /// <summary>
        /// Enters capture mode: it pauses playback, swaps in the recording preview, disables
        /// editing, selects tab index 1, starts the camera preview and adds the record control. A
        /// preview failure comes back through StartPreviewFailed.
        /// </summary>
        private void BtnCapture_Checked(object sender, RoutedEventArgs e)
        {
            m_PreviewFailed = false;

            playbackManager.Pause();

            playbackControl.Visibility = Visibility.Hidden;
            previewControl.Visibility = Visibility.Hidden;
            previewControlForRecording.Visibility = Visibility.Visible;
            timelineControl.UnselectContainerByType(LibraryName.Unknown);
            m_optionsController.Item = null;

            EnableControlsForCapture(false);
            // The edit button is enabled so the user can leave capture mode. beginRecord_Checked
            // disables it while recording.
            if (!btnEdit.IsEnabled)
            {
                btnEdit.IsEnabled = true;
            }
            currentPlayTime.Text = fieldName.Text = null;
            tabControl.SelectedIndex = 1;
            if (this.m_recorderAdapter == null)
            {
                this.m_recorderAdapter = new RecorderAdapter();
            }
            m_recorderAdapter.StartPreview();
            // To add RecordControl to upperGrid and centralAddGrid.
            AddRecordControl();
        }

        private void beginRecord_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// While recording starts, the edit button is locked and the busy image covers the preview.
        /// HandleRecordStarted swaps the preview back in.
        /// </summary>
        private void beginRecord_Checked(object sender, RoutedEventArgs e)
        {
            btnEdit.IsEnabled = false;
            previewControlForRecording.Visibility = Visibility.Hidden;
            busyImg.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Turns the editing UI off for capture and back on afterwards. On re-enable, zoom and
        /// split are recomputed from the current state rather than all set to true.
        /// </summary>
        private void EnableControlsForCapture(bool bEnable)
        {
            // Disable these parts while camera is reading or recording.
            timelineControl.IsEnabled = bEnable;
            if (!bEnable)
            {
                btnZoomIn.IsEnabled = btnZoomOut.IsEnabled = bEnable;
            }
            // Enable when it's finished.
            else
            {
                // Only enable specific button when the Scale is not the max or min value.
                if (Scale.CanZoomIn)
                {
                    btnZoomIn.IsEnabled = true;
                }
                if (Scale.CanZoomOut)
                {
                    btnZoomOut.IsEnabled = true;
                }
            }
            if (bEnable)
            {
                TimeSpan position = timelineControl.TimelineValue;
                // Split depends on whether the cursor sits at a splittable point.
                btnSplit.IsEnabled = timelineManager.CanSplitAt(position);
            }
            else
            {
                btnSplit.IsEnabled = bEnable;
            }
            btnSave.IsEnabled = btnTrash.IsEnabled = btnExport.IsEnabled = bEnable;
            movieTabButton.IsEnabled = clipsTabButton.IsEnabled =
            graphicsTabButton.IsEnabled = transitionTabButton.IsEnabled = soundsTabButton.IsEnabled = bEnable;
            btnView.IsEnabled = btnMakeMyMovie.IsEnabled = bEnable;

            // To use for browse
            clipsLibrary.IsEnabled = bEnable;

            // Setting IsEnabled locally replaces the undo button's binding, so re-enabling rebinds
            // it instead of setting true.
            if (!bEnable)// grey the undo button.
            {
                btnUndo.IsEnabled = false;
            }
            else
            {
                SetUndoButtonBinding();
            }
        }

        /// <summary>
        /// Binds to the undo manager singleton's IsUndoable, so the button follows the undo stack
        /// without explicit updates.
        /// </summary>
        private void SetUndoButtonBinding()
        {
            Binding binding = new Binding();
            binding.Path = new PropertyPath("IsUndoable");
            binding.Source = UndoLibraryManager.GetInstance();
            btnUndo.SetBinding(IsEnabledProperty, binding);
        }

        /// <summary>
        /// Leaves capture mode. It returns early when the preview failed, because
        /// HandleStartPreviewFailed has already restored the layout. ShouldStopUpdate starts as
        /// true and is set back to false in the record-stop and never-started cases.
        /// </summary>
        private void BtnCapture_Unchecked(object sender, RoutedEventArgs e)
        {
            if (m_PreviewFailed)
            {
                return;
            }
            previewControlForRecording.Visibility = Visibility.Hidden;
            busyImg.Visibility = Visibility.Hidden;
            previewControl.Visibility = Visibility.Visible;
            previewControlForRecording.ShouldStopUpdate = true;
            if (this.m_recorderAdapter == null)
            {
                this.m_recorderAdapter = new RecorderAdapter();
            }
            // In a record graph, an active recording is stopped through StopRecord and the preview
            // updates are kept going; otherwise the preview is stopped.
            if (m_recorder.GetGraphState() == Recorder.GraphState.RecordGraph)
            {
                if (m_recorder.GetWebCamStatus() == Recorder.WebCamStatus.Recording)
                {
                    m_recorderAdapter.StopRecord();
                    // Shouldn't stop preview when stop recording.
                    previewControlForRecording.ShouldStopUpdate = false;
                }
                else
                {
                    m_recorderAdapter.StopPreview();
                }
            }
            else
            {
                // Stop preview as soon as possible when it hasn't started.
                // So PreviewControlForRecording's Update stop function can be better triggered.
                if (m_recorder.GetGraphState() == Recorder.GraphState.None)
                {
                    previewControlForRecording.ShouldStopUpdate = false;
                }
                m_recorderAdapter.StopPreview();
            }
            RemoveRecordControl();

            playbackControl.Visibility = Visibility.Visible;
            EnableControlsForCapture(true);
            e.Handled = true;
        }
        #endregion

        #region find control & add/remove

        /// <summary>
        /// Adds the record panel at row 1, column 1 of upperGrid and hooks its begin-record toggle.
        /// RemoveRecordControl undoes both steps.
        /// </summary>
        private void AddRecordControl()
        {
            RecordControl recordControl = new RecordControl();
            recordControl.beginRecord.Checked += beginRecord_Checked;
            recordControl.beginRecord.Unchecked += beginRecord_Unchecked;
            Grid.SetColumn(recordControl, 1);
            Grid.SetRow(recordControl, 1);
            recordControl.Margin = new Thickness(110, 0, 30, 0);
            recordControl.Adapter = this.m_recorderAdapter;
            upperGrid.Children.Add(recordControl);
        }

        /// <summary>
        /// Removes the first RecordControl found after unhooking its handlers. The break leaves the
        /// enumeration right after the change.
        /// </summary>
        private void RemoveRecordControl()
        {
            foreach (UIElement element in upperGrid.Children)
            {
                if (element is RecordControl)
                {
                    RecordControl control = element as RecordControl;
                    control.beginRecord.Unchecked -= beginRecord_Unchecked;
                    control.beginRecord.Checked -= beginRecord_Checked;
                    upperGrid.Children.Remove(element);
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Offers to save the current movie, asks for a title and director, builds the generated
        /// movie, writes the title and name into its first title and last credit text areas, and
        /// previews it. Cancelling the title dialog or a failed CreateMyMovie ends it quietly.
        /// </summary>
        private void BtnMakeMyMovie_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            playbackManager.Pause();
            if (string.IsNullOrEmpty(timelineManager.CurrentMovieName))// current is untitled
            {
                // An untitled, empty timeline has nothing to save and goes straight to the title
                // dialog.
                if (!timelineManager.IsTimelineEmpty)
                {
                    // save untitled movie
                    SaveUntitledMovie();
                }
            }
            else if (timelineManager.IsUnsaved)
            {
                if (MessageBoxResult.Yes == MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_AskSaveCurrentMovie,
                        MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.Yes))
                {
                    // save over
                    if (!SaveCurrentMovie())
                    {
                        // A failed save-over stops here, before the title dialog.
                        return;
                    }
                }
            }
            string strTitle = string.Empty;
            string strName = string.Empty;

            MakeMyMovieTitle makeTitle = new MakeMyMovieTitle();
            makeTitle.Owner = this.ParentWindow;

            bool? res = makeTitle.ShowDialog();
            if (res == null || !res.Value)
            {
                return;
            }

            strTitle = makeTitle.MovieTitle;
            strName = makeTitle.DirectorName;
            try
            {
                // Failures of CreateMyMovie return silently. Exceptions below are logged and
                // reported as a failed creation.
                if (!timelineManager.CreateMyMovie())
                {
                    return;
                }

                timelineManager.CurrentMovieDirector = strName;
                timelineManager.CurrentMovieTitle = strTitle;

                ILiteralMovieElement firstTitleItem = timelineManager.GetFirstTitleElement();
                ILiteralMovieElement lastCreditItem = timelineManager.GetLastCreditElement();
                if (firstTitleItem != null)
                {
                    // Only the first text area of each element is filled. Missing title or credit
                    // elements are skipped.
                    firstTitleItem.Areas[0].TextBody = strTitle;
                }
                if (lastCreditItem != null)
                {
                    lastCreditItem.Areas[0].TextBody = strName;
                }

                // Get the size of child control
                Size size = new Size(previewRect.ActualWidth - previewControl.Margin.Left - previewControl.Margin.Right,
                   previewRect.ActualHeight - previewControl.Margin.Top - previewControl.Margin.Bottom);
                // The active area of mmm is the whole area.
                freeTextDesigner.UpdateForMMM(firstTitleItem, lastCreditItem, size);
                timelineControl.MovieName = timelineManager.CurrentMovieName;
                currentPlayTime.Text = null;
                playbackControl.SetEnabled(true);
                playbackManager.GoTimelineAndStop(TimeSpan.Zero);
                // preview magic movie
                PreviewMovieInViewWindow();
            }
            catch (Exception ex)
            {
                Trace.Error("MainWindow: Failed to create magic movie. ",ex);
                MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_CreateMagicMovieFailed);
            }
        }

        /// <summary>
        /// Blocks the view button on an empty timeline: it shows a message, and Handled stops the
        /// click.
        /// </summary>
        private void BtnView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (timelineManager.IsTimelineEmpty)
            {
                MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_EmptyTimeline);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Stops playback, commits option edits, rewinds to zero, and then opens the modal view
        /// window.
        /// </summary>
        private void BtnView_Click(object sender, RoutedEventArgs e)
        {
            playbackManager.Stop();
            if (m_optionsController != null)
            {
                m_optionsController.SaveChanges();
            }

            playbackManager.GoTimelineAndStop(TimeSpan.Zero);

            PreviewMovieInViewWindow();
            e.Handled = true;
        }

        /// <summary>
        /// Playback events are detached while the view window plays the movie, so this control's
        /// timeline and buttons do not react. They are re-attached on Unloaded. An install offer
        /// follows once the dialog closes.
        /// </summary>
        private void PreviewMovieInViewWindow()
        {
            ViewWindow view = new ViewWindow();
            view.Owner = this.ParentWindow;
            view.Unloaded += ViewWindow_Unloaded;
            DetachPlaybackManagerEvents(playbackManager);
            view.ShowDialog();

            TestInstallUpdate();
        }

        /// <summary>
        /// Restores the playback subscriptions and re-seeks the preview to the timeline cursor the
        /// user left.
        /// </summary>
        void ViewWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            AttachPlaybackManagerEvents(playbackManager);
            playbackManager.GoTimelineAndStop(timelineControl.TimelineValue);
            e.Handled = true;
        }

        /// <summary>
        /// Saves the movie, offering first to save an empty timeline. An untitled movie opens the
        /// save-as dialog. For a named, unsaved movie, a No answer to the prompt saves over it and
        /// a Yes answer opens save-as. An already saved movie only shows a confirmation.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            playbackManager.Pause();
            if (timelineManager.IsTimelineEmpty)
            {
                // Unlike the other prompts, this one is owned by the application's main window.
                if (MessageBoxResult.Yes != MessageBoxWindow.Show(Application.Current.MainWindow, Properties.Resources.MSG_AskSaveEmptyTimeline,
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                {
                    // Do nothing for timeline is empty
                    return;
                }
            }
            if (string.IsNullOrEmpty(timelineManager.CurrentMovieName))// current is untitled
            {
                // save untitled movie
                SaveMovieWindow saveDialog = new SaveMovieWindow();
                saveDialog.Owner = this.ParentWindow;
                saveDialog.ShowDialog();
                // The movie name is refreshed from the manager whatever the dialog returned.
                timelineControl.MovieName = timelineManager.CurrentMovieName;
            }
            else
            {
                if (timelineManager.IsUnsaved)
                {
                    if (MessageBoxResult.No == MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_AskSaveMovieOver,
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                    {
                        // save over
                        SaveCurrentMovie();
                        playbackManager.GoTimelineAndStop(timelineControl.TimelineValue);
                    }
                    else
                    {
                        SaveMovieWindow save = new SaveMovieWindow();
                        save.Owner = ParentWindow;
                        // A nullable bool prints "True" only when it holds true, so the name is
                        // updated only after a confirmed save-as.
                        if (save.ShowDialog().ToString() == "True")
                        {
                            timelineControl.MovieName = timelineManager.CurrentMovieName;
                        }
                    }
                }
                else
                {
                    MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_MovieSaved);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Saves over the current name and returns true only on success. It shows its own success
        /// or failure message. Preview updates pause during the save and always resume in finally,
        /// even after an exception.
        /// </summary>
        private bool SaveCurrentMovie()
        {
            bool succeed = false;
            try
            {
                m_optionsController.SaveChanges();
                previewControl.ShouldStopUpdate = true;
                if (timelineManager.SaveMovie(timelineManager.CurrentMovieName))
                {
                    MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_MovieSaved);
                    succeed = true;
                }
                else
                {
                    MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_MovieSaveFailed);
                }
            }
            catch (Exception ex)
            {
                Trace.Error("MainWindow: Save movie failed.", ex);
                MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_MovieSaveFailed);
                succeed = false;
            }
            finally
            {
                previewControl.ShouldStopUpdate = false;
            }

            return succeed;
        }

        /// <summary>
        /// Opens the help page with the shell's default handler for web addresses.
        /// </summary>
        public void BtnHelp_Click(Object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.moviehelp.example/videogirl");
            e.Handled = true;
        }

        /// <summary>
        /// Applies one undo step and then resyncs the UI. An undone add clears the options panel,
        /// structural changes reselect the affected element, and a value change reloads the options
        /// from the selected element. Null from Undo means nothing was undone.
        /// </summary>
        private void BtnUndo_Click(object sender, RoutedEventArgs e)
        {
            playbackManager.Stop();
            UndoItem undoItem = UndoLibraryManager.GetInstance().Undo();
            if (undoItem != null)
            {
                switch (undoItem.Type)
                {
                    case UndoType.AddNew:
                        UpdateItemOptionsControl(undoItem.UniqueID, undoItem.LibraryType);
                        break;
                    case UndoType.Delete:
                    case UndoType.Split:
                    case UndoType.Switch:
                    case UndoType.UpdateWidth:
                    case UndoType.UpdateMarginLeft:
                        timelineControl.SetSelectedItem(undoItem.UniqueID, undoItem.LibraryType);
                        break;
                    case UndoType.UpdateValue:
                        m_optionsController.Item = timelineControl.SelectedItem;
                        break;
                }
            }
        }

        /// <summary>
        /// After the cursor moves, playback is stopped, the labels are refreshed, the split
        /// availability is re-checked, the options controller learns the new position, and the
        /// preview is seeked there.
        /// </summary>
        private void TimelineControl_ValueChangedEvent()
        {
            playbackManager.Stop();
            playbackControl.SetEnabled(!timelineManager.IsTimelineEmpty);
            currentPlayTime.Text = null;
            fieldName.Text = playbackManager.Name;
            TimeSpan position = timelineControl.TimelineValue;
            btnSplit.IsEnabled = timelineManager.CanSplitAt(position);
            m_optionsController.MoveTimelineCursor(position);
            playbackManager.GoTimelineAndStop(position);
        }

        /// <summary>
        /// Keys are ignored on an empty timeline. Space is swallowed so it does not trigger
        /// anything else, and Delete removes the selected element through DeleteItem.
        /// </summary>
        private void TimelineControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (timelineManager.IsTimelineEmpty)
            {
                return;
            }
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            if (e.Key == Key.Delete)
            {
                IItem item = timelineControl.SelectedItem;
                if (item != null)
                {
                    DeleteItem(item.LibraryType, item.UniqueID);
                }
            }
        }

        /// <summary>
        /// A null item clears the options panel. Otherwise, pending edits are saved before Item
        /// switches, so they go to the previous element, and then the cursor and preview move to
        /// the element's visible time.
        /// </summary>
        private void TimelineControl_SelectChangedEvent(object sender, IMovieElement item, TimeSpan visibleTime)
        {
            currentPlayTime.Text = null;
            if (item == null)
            {
                m_optionsController.Item = null;
            }
            else
            {
                playbackManager.Stop();
                m_optionsController.SaveChanges();


                timelineControl.SetTimelineValue(visibleTime, true);
                m_optionsController.Item = item;
                playbackManager.GoTimelineAndStop(visibleTime);
            }
        }

        /// <summary>
        /// Queued playback tasks are cleared between stopping and seeking, so only the seek to the
        /// released slider position runs.
        /// </summary>
        private void TimelineControl_SliderMouseUp(TimeSpan currentTime)
        {
            playbackManager.Stop();
            playbackManager.ClearAllTask();
            playbackManager.GoTimelineAndStop(currentTime);
        }
        #region RecorderHandlers
        private delegate void AddFileFromCameraHandler(string filename);

        /// <summary>
        /// Recorder callbacks can arrive on other threads, so each one is queued onto the UI thread
        /// with BeginInvoke when needed.
        /// </summary>
        private void Recorder_OnCaptureImageFinished(string saveFileName)
        {
            if (this.Dispatcher.CheckAccess())
            {
                HandleCapturedImage(saveFileName);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new AddFileFromCameraHandler(HandleCapturedImage), saveFileName);
            }
        }

        /// <summary>
        /// A captured still joins the Photo library as user-created. Tab index 1 is selected only
        /// when the add returns an item.
        /// </summary>
        private void HandleCapturedImage(string filename)
        {
            ILibraryItem item = collectionManager.AddItem(filename, LibraryName.Photo, SourceType.UserCreated);
            // Change tho the clip tab.
            if (item != null)
            {
                tabControl.SelectedIndex = 1;
            }
        }
        private delegate void StartPreviewFailed();

        private void MainWindow_StartPreviewFailed()
        {
            if (this.Dispatcher.CheckAccess())
            {
                HandleStartPreviewFailed();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new StartPreviewFailed(HandleStartPreviewFailed), null);
            }
        }
        /// <summary>
        /// Runs on the recorder's calling thread without marshaling and only clears the stop-update
        /// flag.
        /// </summary>
        private void MainWindow_OnPreviewStopped()
        {
            previewControlForRecording.ShouldStopUpdate = false;
        }

        private void MainWindow_OnRecordFinished(string filename)
        {
            if (this.Dispatcher.CheckAccess())
            {
                HandleRecordedClip(filename);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new AddFileFromCameraHandler(HandleRecordedClip), filename);
            }
        }

        /// <summary>
        /// Removes the recording frame, adds the clip to the Clips library when a file name came
        /// back, and re-enables the edit button on both paths.
        /// </summary>
        private void HandleRecordedClip(string filename)
        {
            // RecordFrameControl will be removed 5 secease later.
            // Now just remove it immediately.
            foreach (UIElement element in upperGrid.Children)
            {
                if (element is RecordFrameControl)
                {
                    upperGrid.Children.Remove(element);
                    break;
                }
            }
            if (string.IsNullOrEmpty(filename))
            {
                btnEdit.IsEnabled = true;
                return;
            }
            ILibraryItem item = collectionManager.AddItem(filename, LibraryName.Clips, SourceType.UserCreated);
            // Change tho the clip tab.
            if (item != null)
            {
                tabControl.SelectedIndex = 1;
            }
            btnEdit.IsEnabled = true;
        }
        private void MainWindow_OnRecordStarted(string filename)
        {
            if (this.Dispatcher.CheckAccess())
            {
                HandleRecordStarted(filename);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new AddFileFromCameraHandler(HandleRecordStarted), filename);
            }
        }

        /// <summary>
        /// Replaces the busy image with the live preview and overlays a recording frame at row 0,
        /// column 1, with z-index 5 so it draws above lower siblings.
        /// </summary>
        private void HandleRecordStarted(string filename)
        {
            busyImg.Visibility = Visibility.Hidden;
            previewControlForRecording.Visibility = Visibility.Visible;
            RecordFrameControl frame = new RecordFrameControl();
            frame.Margin = new Thickness(5);
            Grid.SetRow(frame, 0);
            Grid.SetColumn(frame, 1);
            Panel.SetZIndex(frame, 5);
            upperGrid.Children.Add(frame);
        }

        /// <summary>
        /// Restores the edit layout after the camera preview could not start. Setting
        /// m_PreviewFailed first makes BtnCapture_Unchecked skip its own teardown.
        /// </summary>
        private void HandleStartPreviewFailed()
        {
            m_PreviewFailed = true;
            previewControlForRecording.Visibility = Visibility.Hidden;
            previewControl.Visibility = Visibility.Visible;
            btnEdit.IsChecked = true;
            EnableControlsForCapture(true);
            RemoveRecordControl();
            playbackControl.Visibility = Visibility.Visible;
            MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_StartPreviewFailed);

        }
        #endregion
        #region import files
        /// <summary>
        /// Asks whether to save the untitled movie and opens the save-as dialog on Yes. It does not
        /// report whether a save happened, so callers continue either way. Preview updates resume
        /// in finally.
        /// </summary>
        private void SaveUntitledMovie()
        {
            try
            {
                m_optionsController.SaveChanges();
                previewControl.ShouldStopUpdate = true;
                // Show the message box to save
                if (MessageBoxResult.Yes == MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_AskSaveUntitledMovie,
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                {
                    SaveMovieWindow saveDialog = new SaveMovieWindow();
                    saveDialog.Owner = this.ParentWindow;
                    saveDialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Trace.Error("MainWindow: Save untitled movie failed.",ex);
                MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_MovieSaveFailed);
            }
            finally
            {
                previewControl.ShouldStopUpdate = false;
            }
        }
        #endregion
        /// <summary>
        /// Creates an empty movie after offering to save the current one. A failed save-over
        /// cancels the new movie. Timeline resources are released before the prompts.
        /// </summary>
        private void TimelineControl_CreateMovieEvent()
        {
            playbackManager.Stop();
            // To release the file loked by movie control and timeline control.
            timelineManager.Release();
            if (string.IsNullOrEmpty(timelineManager.CurrentMovieName))// current is untitled
            {
                if (!timelineManager.IsTimelineEmpty)
                {
                    // save untitled movie
                    SaveUntitledMovie();
                }
            }
            else if (timelineManager.IsUnsaved)
            {
                if (MessageBoxResult.Yes == MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_AskSaveCurrentMovie,
                    MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.Yes))
                {
                    // save over; SaveCurrentMovie shows a failure itself, and then the
                    // unsaved movie stays instead of being replaced
                    if (!SaveCurrentMovie())
                    {
                        return;
                    }
                }
            }
            // The empty movie starts with playback disabled and no option item, with the cursor
            // and preview at zero.
            playbackControl.SetEnabled(false);
            m_optionsController.Item = null;
            timelineManager.CreateEmptyMovie();

            timelineControl.MovieName = timelineManager.CurrentMovieName;
            timelineControl.SetTimelineValue(TimeSpan.Zero, true);
            currentPlayTime.Text = null;
            playbackManager.GoTimelineAndStop(TimeSpan.Zero);
        }

        /// <summary>
        /// Imports one audio file into the Music library. Network files are refused, and the source
        /// type depends on whether the file is on a removable drive.
        /// </summary>
        private void SoundsLibrary_CreateItemEvent()
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.CheckFileExists = true;
                dialog.Filter = AudioImportFileFilter;
                dialog.Multiselect = false;
                // if selected okay, show next step
                if ((bool)dialog.ShowDialog())
                {
                    string strFileName = dialog.FileName;

                    // Avoid import video clip from network file
                    if (Folders.IsFileOnNetwork(strFileName))
                    {
                        MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_ImportClipFromNetwork);
                        return;
                    }

                    bool isFileOnRemovableDrive = Folders.IsFileOnRemovableDrive(strFileName);

                    CollectionLibraryManager.GetInstance().AddItem(strFileName, LibraryName.Music,
                        isFileOnRemovableDrive ? SourceType.ImportedFromRemovableDevice : SourceType.ImportedFromHardDisk);
                }
            }
            catch (ApplicationException appExce)
            {
                Trace.Error("Main Control: Failed to import sound.", appExce);
                MessageBoxWindow.Show(this.ParentWindow, appExce.Message);
            }
            catch (Exception ex)
            {
                Trace.Error("Main Control: Failed to import sound.",ex);
                MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_FailImportSound);
            }
        }

        /// <summary>
        /// Same steps as the sound import, but for the Clips library with the clip filter and
        /// message.
        /// </summary>
        private void ClipsLibrary_CreateItemEvent()
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.CheckFileExists = true;
                dialog.Filter = ClipImportFileFilter;
                dialog.Multiselect = false;
                // if selected okay, show next step
                if ((bool)dialog.ShowDialog())
                {
                    string strFileName = dialog.FileName;

                    // Avoid import video clip from network file
                    if (Folders.IsFileOnNetwork(strFileName))
                    {
                        MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_ImportClipFromNetwork);
                        return;
                    }

                    bool isFileOnRemovableDrive = Folders.IsFileOnRemovableDrive(strFileName);

                    CollectionLibraryManager.GetInstance().AddItem(strFileName, LibraryName.Clips,
                        isFileOnRemovableDrive ? SourceType.ImportedFromRemovableDevice : SourceType.ImportedFromHardDisk);
                }
            }
            catch (ApplicationException appExce)
            {
                Trace.Error("Main Control: Failed to import clip.", appExce);
                MessageBoxWindow.Show(this.ParentWindow, appExce.Message);
            }
            catch (Exception ex)
            {
                Trace.Error("Main Control: Failed to import clip.", ex);
                MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_FailImportVideo);
            }
        }

        /// <summary>
        /// Called by the host after the startup animation. It needs LoadStuff to have created the
        /// update and detector objects.
        /// </summary>
        public void UpdateAfterStartupAnimation()
        {
            // to start updating
            m_softwareUpdate.Start();
            // to find driver after controls icon appear
            // Or when controling icon is removed, view control part will lost response for a while
            m_deviceDetector.FindOurStorageDevices();
        }

        /// <summary>
        /// Checks the timeline track that matches the library. Clips and transitions share the
        /// clips track, and any other library unchecks all three tracks.
        /// </summary>
        private void HighLightTheTimeLineTrackByLibName(LibraryName libName)
        {
            switch (libName)
            {
                case LibraryName.Clips:
                case LibraryName.Transition:
                    timelineControl.clipsCategory.IsChecked = true;
                    break;
                case LibraryName.Graphics:
                    timelineControl.graphicsCategory.IsChecked = true;
                    break;
                case LibraryName.Music:
                    timelineControl.soundsCategory.IsChecked = true;
                    break;
                default:
                    timelineControl.clipsCategory.IsChecked = timelineControl.graphicsCategory.IsChecked
                        = timelineControl.soundsCategory.IsChecked = false;
                    break;
            }
        }

        /// <summary>
        /// Once the clip library is ready and both a camera and a microphone exist, checking the
        /// capture button raises Checked and so enters capture mode through BtnCapture_Checked.
        /// </summary>
        private void collectionManager_OnClipLibraryInitialized()
        {
            if (m_recorder.IsVideoCaptureDeviceExist() && m_recorder.IsAudioCaptureDeviceExist())
            {
                btnCapture.IsChecked = true;
            }
        }
        
        /// <summary>
        /// Called when the app closes and before an update install. It stops playback once,
        /// releases the movie, the recorder adapter and the timeline, and then offers the same
        /// saves as the other save prompts. A failed save-over does not stop the close.
        /// </summary>
        public void SaveMovieOnClosing()
        {
            // Stop once (where release is called inside), 
            //because some exception could be thrown if it invokes twice.
            playbackManager.Stop();
            playbackManager.ReleaseMovie();
            if (m_recorderAdapter != null)
            {
                m_recorderAdapter.Release();
            }
            timelineManager.Release();
            if (string.IsNullOrEmpty(timelineManager.CurrentMovieName))// current is untitled
            {
                if (!timelineManager.IsTimelineEmpty)
                {
                    // save untitled movie
                    SaveUntitledMovie();
                }
            }
            else
            {
                if (timelineManager.IsUnsaved)
                {
                    if (MessageBoxResult.Yes == MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_AskSaveCurrentMovie,
                        MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.Yes))
                    {
                        SaveCurrentMovie();
                    }
                }
            }
        }

        /// <summary>
        /// A single click on a library item enables the controls and plays that item.
        /// </summary>
        private void Library_SingleClickEvent(ILibraryItem item)
        {
            playbackControl.SetEnabled(true);
            playbackManager.Play(item);
        }

        /// <summary>
        /// Exports the timeline. An empty timeline only shows a message. Otherwise it stops
        /// playback, commits option edits, and asks for export options, with the dialog owned by
        /// the main window. Only after OK does it run the modal progress window with the chosen
        /// size and then offer an update install.
        /// </summary>
        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            if (timelineManager.IsTimelineEmpty)
            {
                MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_EmptyTimeline);
                e.Handled = true;
                return;
            }
            playbackManager.Stop();
            if (m_optionsController != null)
            {
                m_optionsController.SaveChanges();
            }
            ExportOptionsWindow export = new ExportOptionsWindow();
            export.Owner = Application.Current.MainWindow;
            bool? res = export.ShowDialog();
            if (res != null && (bool)res)
            {
                ProgressWindow progress = new ProgressWindow(export.SelectedSize);
                progress.Owner = this.ParentWindow;
                progress.ShowDialog();
                TestInstallUpdate();
            }
        }

        /// <summary>
        /// Only the listed library and timeline types may be moved by dragging, and only if the
        /// source allows Move. For example, Copy|Move allowed gives Move, and Copy alone gives
        /// None. Any other type gives None.
        /// </summary>
        private DragDropEffects GetDragDropEffectsExtension(LibraryName libraryName, DragDropEffects allowedEffects)
        {
            DragDropEffects effects = DragDropEffects.None;
            switch (libraryName)
            {
                case LibraryName.Clips:
                case LibraryName.Transition:
                case LibraryName.Graphics:
                case LibraryName.TLPhoto:
                case LibraryName.TLClips:
                case LibraryName.TLGraphics:
                case LibraryName.TLMusic:
                    effects = allowedEffects & DragDropEffects.Move;
                    break;
            }
            return effects;
        }


        /// <summary>
        /// Drags with no "Type" entry, such as files from outside the app, get None and are not
        /// passed to DropTargetHelper.
        /// </summary>
        private void clipsLibrary_DragEnter(object sender, DragEventArgs e)
        {
            ContainerControl container = sender as ContainerControl;
            // Files from outside carry no "Type" and cannot be dropped here.
            object type = e.Data.GetData("Type");
            e.Effects = type is LibraryName ? GetDragDropEffectsExtension((LibraryName)type, e.AllowedEffects) : DragDropEffects.None;
            if (e.Effects != DragDropEffects.None)
            {
                DropTargetHelper.DragEnter(Application.Current.MainWindow, e.Data, e.GetPosition(container), e.Effects);
            }
            e.Handled = true;
        }

        private void clipsLibrary_DragLeave(object sender, DragEventArgs e)
        {
            DropTargetHelper.DragLeave(e.Data);
            e.Handled = true;
        }

        private void clipsLibrary_DragOver(object sender, DragEventArgs e)
        {
            ContainerControl container = sender as ContainerControl;
            object type = e.Data.GetData("Type");
            e.Effects = type is LibraryName ? GetDragDropEffectsExtension((LibraryName)type, e.AllowedEffects) : DragDropEffects.None;
            if (e.Effects != DragDropEffects.None)
            {
                DropTargetHelper.DragOver(e.GetPosition(container), e.Effects);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves a dragged library item within its library. The "Guid" data is read through its
        /// text form and parsed into a Guid, and MoveItemToFinal runs only when the effect allows a
        /// move.
        /// </summary>
        private void clipsLibrary_Drop(object sender, DragEventArgs e)
        {
            Guid id = new Guid(e.Data.GetData("Guid").ToString());
            LibraryName libName = (LibraryName)e.Data.GetData("Type");
            ContainerControl container = sender as ContainerControl;
            e.Effects = GetDragDropEffectsExtension(libName, e.AllowedEffects);
            if (e.Effects != DragDropEffects.None)
            {
                Point dragPoint = e.GetPosition(container);
                DropTargetHelper.Drop(e.Data, dragPoint, e.Effects);

                // To enable move in clip library
                CollectionLibraryManager manager = CollectionLibraryManager.GetInstance();
                manager.MoveItemToFinal(id, libName);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Offers to install an update that has finished downloading. On Yes, it stops any
        /// recording or preview, saves and releases the movie, starts the installer on its own
        /// thread, and shuts down on the UI thread. Errors are only logged as warnings.
        /// </summary>
        private void TestInstallUpdate()
        {
            if (m_softwareUpdate == null)
            {
                return;
            }

            try
            {
                if (m_softwareUpdate.State == SoftwareUpdate.DownloadState.Downloaded)
                {
                    if (MessageBoxResult.Yes == MessageBoxWindow.Show(this.ParentWindow, Properties.Resources.MSG_AskInstallDownloadedUpadte,
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                    {
                        // 1. Stop grab preview if graph is running.
                        if (m_recorderAdapter != null)
                        {
                            if (m_recorderAdapter.GraphState == Recorder.GraphState.RecordGraph)
                            {
                                m_recorderAdapter.StopRecord();
                            }
                            else if (m_recorderAdapter.GraphState == Recorder.GraphState.PreviewGraph)
                            {
                                m_recorderAdapter.StopPreview();
                            }
                        }

                        // 2. Save current movie and 3. Release movie in memory
                        SaveMovieOnClosing();

                        // 4. to run cmd
                        Thread installUpdateThread = new Thread(new ThreadStart(m_softwareUpdate.InstallTheUpdateFiles));
                        installUpdateThread.Start();
                        // 5. Shut down application.
                        if (this.Dispatcher.CheckAccess())
                        {
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            // Shutdown must be executed in UI thread.
                            this.Dispatcher.Invoke(new NoArgDelegate(Application.Current.Shutdown), null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Warning("Test install update: Error ", ex);
            }
        }

        /// <summary>
        /// Only ApplicationException messages are shown. Other exceptions from the movies library
        /// pass without a message.
        /// </summary>
        private void moviesLibrary_CustomizedError(Exception ex)
        {
            if (ex is ApplicationException)
            {
                MessageBoxWindow.Show(this.ParentWindow, ex.Message);
            }
        }

        /// <summary>
        /// Read-only views of the playback control's play and pause availability for the host
        /// window.
        /// </summary>
        public bool IsPlaybackControlPlayEnabled
        {
            get
            {
                return this.playbackControl.IsPlayEnabled;
            }
        }

        public bool IsPlaybackControlPauseEnabled
        {
            get
            {
                return this.playbackControl.IsPauseEnabled;
            }
        }
    }
}
