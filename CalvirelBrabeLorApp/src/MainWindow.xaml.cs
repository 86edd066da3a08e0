/*
 * Hosts the application's main window. The constructor shows a splash window on its own STA thread
 * and starts the start-up sound. It then builds the main user control into Index1 and asks the
 * splash thread to close the splash after a three second pause. A Win32 message hook blocks moving
 * the window and title-bar double clicks, and passes min/max sizing to Utils.Monitor. Once loaded,
 * the window switches to software rendering and listens for F1. On closing, it stops and disposes
 * the recorder, has the main control save the movie, stops the update service and may offer to
 * install a downloaded update.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;

using Calvirel.BrabeLor.RecordEngine;

using Calvirel.BrabeLor.Update;
using Calvirel.BrabeLor.Utils;
using Calvirel.BrabeLor.UserControls;

using System.Windows.Controls.Primitives;


namespace Calvirel.BrabeLor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// System command value for moving a window; WindowProc compares the masked wParam of
        /// WM_SYSCOMMAND against it.
        /// </summary>
        private const int SC_MOVE = 0xF010;

        private delegate void NoArgDelegate();

        /// <summary>
        /// Created and shown on the splash thread; other threads reach it only through its own
        /// Dispatcher, and it is set back to null once closed.
        /// </summary>
        private SplashWindow splash;

        /// <summary>
        /// Set by the splash thread once the splash exists, so CloseSplash never finds it unset.
        /// </summary>
        private ManualResetEvent splashCreated = new ManualResetEvent(false);

        MainControl mainControl;

        /// <summary>
        /// Runs on the splash thread. The event is set before ShowDialog because ShowDialog blocks
        /// this thread in the splash's message loop until the splash is closed.
        /// </summary>
        private void ShowSplash()
        {
            splash = new SplashWindow();
            splash.Topmost = true;
            splashCreated.Set();
            splash.ShowDialog();
        }

        /// <summary>
        /// Called from the main thread. Waiting on splashCreated guarantees splash is assigned
        /// before its Dispatcher is read, and BeginInvoke queues the close on the splash thread
        /// without blocking the caller.
        /// </summary>
        private void CloseSplash()
        {
            splashCreated.WaitOne();
            splash.Dispatcher.BeginInvoke(new NoArgDelegate(CloseSplashInternal));
        }

        /// <summary>
        /// Runs on the splash thread, so the three second sleep keeps the splash up without
        /// stalling the main window's thread. The main window is brought forward only if
        /// MainWindow_Loaded has already stored its handle; otherwise the splash simply closes.
        /// </summary>
        private void CloseSplashInternal()
        {
            Thread.Sleep(3000);

            if (splash != null)
            {
                splash.Topmost = false;
                if (m_handle != IntPtr.Zero)
                    SetForegroundWindow(m_handle);

                splash.Close();
                splash = null;
            }
        }

        [DllImport("user32.dll")]
        static extern int SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Native handle of the main window, stored in MainWindow_Loaded and read on the splash
        /// thread by CloseSplashInternal; zero until then.
        /// </summary>
        IntPtr m_handle = IntPtr.Zero;

        public MainWindow()
        {
            // WPF windows need an STA thread, so the apartment is set before Start; the splash
            // then runs its own dispatcher loop alongside this constructor.
            Thread thread = new Thread(new ThreadStart(this.ShowSplash));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();


            // start the start sound so the sound can coincide with the startup animation
            PlayStartSound();

            InitializeComponent();
            this.SourceInitialized += new EventHandler(this.MainWindow_SourceInitialized);
                 
            this.InitializeMainWindow();
           


            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MainWindow_IsVisibleChanged);

            // Called last so the splash stays up while the main control is built; the close itself
            // happens asynchronously on the splash thread.
            CloseSplash();
  
        }

        /// <summary>
        /// Detaches itself the first time the window becomes visible, so this handler does its work
        /// at most once.
        /// </summary>
        void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                mainWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(MainWindow_IsVisibleChanged);
            }
        }

        /// <summary>
        /// Stores the window handle for CloseSplashInternal, forces software rendering for this
        /// window, then finishes the main control's start-up and starts listening for F1. Any
        /// exception is logged as a warning and the window stays open.
        /// </summary>
        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                if (hwndSource != null)
                {
                    m_handle = hwndSource.Handle;

                    HwndTarget hwndTarget = hwndSource.CompositionTarget;
                    if (hwndTarget != null)
                    {
                        hwndTarget.RenderMode = RenderMode.SoftwareOnly;
                    }
                }

                this.mainControl.UpdateAfterStartupAnimation();

                this.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);
            }
            catch (Exception ex)
            {
                Trace.Warning("Main Window: Error when setting the render mode. {0}", ex);
            }
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            // SourceInitialized is the first point where the native handle exists, so the message
            // hook is installed here rather than in the constructor.
            IntPtr windowHandle = new WindowInteropHelper(this).Handle;

            HwndSource source = HwndSource.FromHwnd(windowHandle);
            if (source != null) 
                source.AddHook(WindowProc);

        }

        /// <summary>
        /// Always returns zero; only the cases that set handled stop WPF's default processing of
        /// the message.
        /// </summary>
        private static IntPtr WindowProc(
                                         IntPtr hwnd,
                                         int msg,
                                         IntPtr wParam,
                                         IntPtr lParam,
                                         ref bool handled)
        {
            switch (msg)
            {
                case 0x0024: /* WM_GETMINMAXINFO */
                    {
                        Utils.Monitor.WmGetMinMaxInfo(hwnd, lParam);
                        handled = true;
                        break;
                    }
                case 0x0112: /* WM_SYSCOMMAND WINDOWPOS SCREEN POSITION */
                    {
                        // The low four bits of wParam are used by the system, so they are masked
                        // off first; for example 0xF012 becomes 0xF010 and is treated as a move.
                        int command = wParam.ToInt32() & 0xfff0;
                        if (command == SC_MOVE)
                        {
                            // neutralize the attempt to move this window
                            handled = true;
                        }
                        break;
                    }
                case 0x00A3: /* WM_NCLBUTTONDBLCLK */
                    {
                        // ignore double click on title bar when maximize is suppressed
                        handled = true;
                        break;
                    }
            }
            return (IntPtr)0;
        }

        /// <summary>
        /// The recorder is stopped and disposed before the movie is saved, and the recorder and
        /// update steps each have their own try block, so a failure in one does not skip the rest.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // unhook the preview code
            this.PreviewKeyDown -= new KeyEventHandler(MainWindow_PreviewKeyDown);

            // First stop recording...
            try
            {
               
                Recorder recorder = Recorder.GetInstance();
                Recorder.GraphState state = recorder.GetGraphState();
                // Preview and recording each need their own stop call; any other state goes
                // straight to Dispose.
                if (state == Recorder.GraphState.PreviewGraph)
                { 
                    recorder.StopPreview(); 
                }
                else if(state == Recorder.GraphState.Recording)
                { 
                    recorder.StopRecord(); 
                }

                recorder.Dispose();
            }
            catch(Exception ex)
            {
                Trace.Warning("App closing: Error when stop recording", ex);
            }

            mainControl.SaveMovieOnClosing();

            try
            {
                SoftwareUpdate su = SoftwareUpdate.GetInstance();
                su.Stop();
                Thread.Sleep(20);
                // The install is offered only when the update has fully downloaded, and it runs on
                // a separate thread so closing goes on without waiting for it.
                if (su.State == SoftwareUpdate.DownloadState.Downloaded)
                {
                    if (MessageBoxResult.Yes == MessageBoxWindow.Show(this, Properties.Resources.MSG_AskInstallDownloadedUpadte, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                    {
                        Thread thread = new Thread(new ThreadStart(su.InstallTheUpdateFiles));
                        thread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Warning("App closing: Error when stop update", ex);
            }
        }


        /// <summary>
        /// LoadStuff failures are swallowed so the window still opens, and the control is added to
        /// Index1 whether or not loading succeeded.
        /// </summary>
        public void InitializeMainWindow()
        {
            // Try to create instance once here so it can load up after the start-up animation finish.
            mainControl = new MainControl();
            mainControl.ParentWindow = this;

            try
            {
                mainControl.LoadStuff();
            }
            catch (Exception)
            {
                // Do not exit the program.
            }

            // Push user control to main index.
            Index1.Children.Add(mainControl);
        }     
   
        /// <summary>
        /// The wave file is looked up in a Media folder beside the main executable.
        /// SoundPlayer.Play plays it asynchronously, so the constructor is not held up. A missing
        /// file or any exception just means no sound.
        /// </summary>
        private void PlayStartSound()
        {
            try
            {
                string path = Folders.GetMainAppPath();

                if (!String.IsNullOrEmpty(path))
                {
                    path = System.IO.Path.GetDirectoryName(path);
                    path = System.IO.Path.Combine(path, "Media\\StartSound.wav");

                    if (System.IO.File.Exists(path))
                    {
                        System.Media.SoundPlayer player = new System.Media.SoundPlayer(path);
                        player.Play();
                    }
                }
            }
            catch (Exception)
            {
                // Play starn sound failed.. Do nothing.
            }
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            this.mainControl.UpdateAfterStartupAnimation();

            // Make sure we can listen to short cut key after all (sound, and animation)
            this.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Trace.Warning("App have been closed.");
        }

        private delegate void FormPreviewKeyDownEventHandle(object sender, KeyEventArgs e);
        /// <summary>
        /// F1 queues the main control's help handler on the dispatcher with a null sender and the
        /// original key arguments, so help opens after this key event has finished.
        /// </summary>
        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F1:
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                               new FormPreviewKeyDownEventHandle(this.mainControl.BtnHelp_Click), null, e);
                    break;
            }
        }
    }
}
