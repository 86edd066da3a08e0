/*
 * A bar of playback buttons that forwards each press to the shared PlaybackManager. It raises
 * PlaybackButtonClicked first, so listeners see the click before the manager acts. The manager is
 * fetched in UserControl_Loaded, so every handler that uses it needs the control to have loaded.
 * Holding Forward or Backward runs fast forward or fast backward until the mouse is released, and
 * clicking steps once and pauses. Play and Pause share one slot: EnterPlayState shows one and
 * hides the other, and IsPlayEnabled and IsPauseEnabled read that state back.
 */
using Calvirel.BrabeLor.BLL;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Calvirel.BrabeLor.Utils;
using System.Windows.Threading;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.UserControls
{
    /// <summary>
    /// Interaction logic for PlaybackControl.xaml
    /// </summary>
    public partial class PlaybackControl : UserControl
    {
        /// <summary>
        /// Used to pass bool state updates onto the control's dispatcher.
        /// </summary>
        private delegate void UpdateButtonStateDelegate(bool b);

        public enum PlaybackButton
        {
            Play,
            Pause,
            Forward,            
            Backward,
            ReturnToStart
        }

        /// <summary>
        /// Raised with the pressed button before the manager is called.
        /// </summary>
        public delegate void ButtonClickEventHandler(object sender, PlaybackButton button);
        public event ButtonClickEventHandler PlaybackButtonClicked;
        private PlaybackManager m_playbackManager;

        public PlaybackControl()
        {
            InitializeComponent();

            // Preview (tunnelling) handlers are used because Button handles the left mouse-down
            // itself, so bubbling handlers for it would not be reached.
            btnForward.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(btnForward_PreviewMouseLeftButtonDown);
            btnForward.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(btnForward_PreviewMouseLeftButtonUp);

            btnBackward.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(btnBackward_PreviewMouseLeftButtonDown);
            btnBackward.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(btnBackward_PreviewMouseLeftButtonUp);
        }

        private void btnBackward_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the button ends the fast backward started on press.
            m_playbackManager.StopFastBackward();
        }

        private void btnBackward_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_playbackManager.FastBackward();
        }

        private void btnForward_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Trace.Warning("ff button up");
            m_playbackManager.StopFastForward();
        }

        private void btnForward_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Trace.Warning("ff button down");
            m_playbackManager.FastForward();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The handlers below dereference this field; it is null until Loaded runs.
            m_playbackManager = PlaybackManager.GetInstance();            
        }

        public void EnterPlayState(bool isPlay)
        {
            // Always goes through Invoke, which blocks the caller until the UI thread has swapped
            // the buttons.
            this.Dispatcher.Invoke(new UpdateButtonStateDelegate(EnterPlayStateInternal),
                                                                                  DispatcherPriority.Normal,
                                                                                  isPlay);                        
        }

        private void EnterPlayStateInternal(bool isPlay)
        {
            // Play and Pause are swapped, never shown together: while playing, Pause is shown;
            // otherwise, Play is shown.
            if (isPlay)
            {
                btnPlay.Visibility = Visibility.Collapsed;
                btnPause.Visibility = Visibility.Visible;
            }
            else
            {
                btnPlay.Visibility = Visibility.Visible;
                btnPause.Visibility = Visibility.Collapsed;
            }
        }

        public void SetEnabled(bool isEnabled)
        {
            // Runs directly on the UI thread; otherwise Invoke sends the call there and waits for
            // it.
            if (Dispatcher.CheckAccess())
            {
                SetEnabledInternal(isEnabled);
                return;
            }

            Dispatcher.Invoke(new UpdateButtonStateDelegate(SetEnabledInternal), isEnabled);
        }

        private void SetEnabledInternal(bool isEnabled)
        {
            // Disables the whole control, including every button.
            this.IsEnabled = isEnabled;
        }

        private void BtnReturnToStart_Click(object sender, RoutedEventArgs e)
        {
            if (PlaybackButtonClicked != null)
            {
                PlaybackButtonClicked(this, PlaybackButton.ReturnToStart);
            }

            // Rewind runs after listeners are notified; Handled stops the Click from bubbling
            // further.
            m_playbackManager.Rewind();
            e.Handled = true;
            
        }

        private void BtnForward_Click(object sender, RoutedEventArgs e)
        {
            Trace.Warning("ff button click");
            e.Handled = true;
            if (PlaybackButtonClicked != null)
            {
                PlaybackButtonClicked(this, PlaybackButton.Forward);
            }

            // A click steps one position and leaves playback paused.
            m_playbackManager.GoForward();
            m_playbackManager.Pause();
        }

        private void BtnBackward_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (PlaybackButtonClicked != null)
            {
                PlaybackButtonClicked(this, PlaybackButton.Backward);
            }

            m_playbackManager.GoBackward();
            
            m_playbackManager.Pause();
        }

        public void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (PlaybackButtonClicked != null)
            {
                PlaybackButtonClicked(this, PlaybackButton.Play);
            }

            // Play resumes from the current position instead of restarting.
            m_playbackManager.Resume();
        }

        public void BtnPause_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (PlaybackButtonClicked != null)
            {
                PlaybackButtonClicked(this, PlaybackButton.Pause);
            }

            m_playbackManager.Pause();
        }

        public bool IsPlayEnabled
        {
            get
            {
                // True only when the button is both enabled and currently shown; the hidden one of
                // the pair always reports false.
                if (btnPlay.IsEnabled && btnPlay.Visibility == Visibility.Visible)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsPauseEnabled
        {
            get
            {
                if (btnPause.IsEnabled && btnPause.Visibility == Visibility.Visible)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
