/*
 * Plays the current timeline movie in a preview control and lets the user export it or go back. On
 * load it hooks the preview and the playback buttons to the shared PlaybackManager and starts
 * playback; state events then switch the Play/Pause button. Save stops playback and, after an
 * export options dialog, opens a modal ProgressWindow. Return or Escape stops playback,
 * unsubscribes and closes the dialog with a false result.
 */
using System.Windows;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Utils;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.UserControls;
using Calvirel.BrabeLor.CustomerControls;
using System.Windows.Input;
using Calvirel.BrabeLor.Properties;
using System.Windows.Controls;
using VisibilitySetting = Calvirel.BrabeLor.Utils.VisibilitySetting;

namespace Calvirel.BrabeLor
{
	/// <summary>
	/// Description for ViewWindow.
	/// </summary>
	public partial class ViewWindow : Window
	{
        private TimelineLibraryManager m_timelineManager;
        private PlaybackManager m_playbackManager;

		public ViewWindow()
		{
			// 
			// Required to initialize variables
			//
			InitializeComponent();

            // Both managers are shared instances, fetched once for the window's lifetime.
            m_timelineManager = TimelineLibraryManager.GetInstance();
            m_playbackManager = PlaybackManager.GetInstance();
			
		}

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.textMovieName.Text = m_timelineManager.CurrentMovieName;

            // Set before Resume; the Started state clears it again.
            previewControl.ShouldStopUpdate = true;//stop playend event
            m_playbackManager.PlaybackStateChanged += OnPlaybackManager_PlaybackStateChanged;
            m_playbackManager.VideoStreamUpdated += new VideoStreamUpdatedHandler(previewControl.UpdateVideoStream);
            m_playbackManager.PlaybackFinished += OnPlaybackFinished;
            // Handlers are attached before Resume, so the first state change reaches them.
            m_playbackManager.Resume();            
        }

        void OnPlaybackManager_PlaybackStateChanged(object sender, PlaybackState newState)
        {
            switch (newState)
            {
                case PlaybackState.Started:
                    playbackControl.EnterPlayState(true);
                    previewControl.ShouldStopUpdate = false;    //restore playend event
                    break;

                case PlaybackState.Paused:
                // Paused and Stopped both show the Play button; other states leave the buttons as
                // they are.
                case PlaybackState.Stopped:
                    playbackControl.EnterPlayState(false);
                    break;

                default:
                    break;
            }                      
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape reuses the Return handler, which ignores its arguments.
                ButtonReturn_Click(null, null);
            }
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Playback is stopped before the options dialog, so it is not running during the
            // export.
            m_playbackManager.Stop();
            ExportOptionsWindow exportOptionsWindow = new ExportOptionsWindow();
            exportOptionsWindow.Owner = Application.Current.MainWindow;

            bool? result = exportOptionsWindow.ShowDialog();
            // Only a true result continues; any other result exports nothing.
            if (result.HasValue == true && result.Value == true)
            {
                // SelectedSize becomes the export option passed to ProgressWindow.
                int exportFileOption = exportOptionsWindow.SelectedSize;

                ProgressWindow progressWindow = new ProgressWindow(exportFileOption);
                progressWindow.Owner = this;
                progressWindow.ShowDialog();
            }
        }

        private void ButtonReturn_Click(object sender, RoutedEventArgs e)
        {
            m_playbackManager.Stop();

            m_playbackManager.PlaybackStateChanged -= OnPlaybackManager_PlaybackStateChanged;
            m_playbackManager.PlaybackFinished -= OnPlaybackFinished;
            m_playbackManager.VideoStreamUpdated -= previewControl.UpdateVideoStream;

            // Setting DialogResult closes the window; this works only for a window opened with
            // ShowDialog.
            this.DialogResult = false;
        }

        private void OnPlaybackFinished(object sender, string name)
        {
            playbackControl.EnterPlayState(false);
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes again for closes that do not go through Return, so the shared manager
            // stops calling into this window.
            m_playbackManager.PlaybackStateChanged -= OnPlaybackManager_PlaybackStateChanged;
            m_playbackManager.VideoStreamUpdated -= previewControl.UpdateVideoStream;
            m_playbackManager.PlaybackFinished -= OnPlaybackFinished;
        }
    }
}
