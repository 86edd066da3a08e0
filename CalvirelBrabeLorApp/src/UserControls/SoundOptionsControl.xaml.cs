/*
 * Editor panel for the volume and fade of one timeline element. Setting Item loads the element's
 * values into the slider and the two checkboxes on the UI thread, or hides the panel when the item
 * is null. User edits flow back the other way. A finished slider drag writes the new volume, and a
 * checkbox change combines both boxes into one SoundFadeInOut value. Each write is passed to
 * TimelineLibraryManager.SynchronizeItem with the property name and the previous value. The
 * isMouseTrigger flag is set by a mouse press on a checkbox and cleared after each change, so
 * programmatic loads are not reported as edits.
 */
using System.Windows;
using System.Windows.Controls;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.CustomerControls;
using Calvirel.BrabeLor.Models;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace Calvirel.BrabeLor.UserControls
{
    /// <summary>
    ///  Interaction logic for SoundOptionsControl.xaml
    /// </summary>
    public partial class SoundOptionsControl : UserControl
	{
        public IVolumeMovieElement Item
		{
			get
			{
                return this.item;
			}
			set
			{
				this.item = value;
				// Each assignment reloads the controls, even when the same element is assigned
				// again.
				LoadItem();
			}
		}

		/// <summary>
		/// Volume captured at drag start and reported as the old value when the drag ends; it stays
		/// 100 until the first drag.
		/// </summary>
		private byte oldVolume = 100;

		private IVolumeMovieElement item;

		public SoundOptionsControl()
		{
            this.InitializeComponent();
		}

		private delegate void LoadItemDelegate();

		private void LoadItem()
		{
			if (this.Dispatcher.CheckAccess())
			{
				this.LoadItemInternal();
			}
			else
			{
				// Invoke runs the load synchronously on the UI thread, so the controls reflect the
				// item by the time the setter returns.
				this.Dispatcher.Invoke(new LoadItemDelegate(this.LoadItemInternal));
			}

		}

		private void LoadItemInternal()
		{
                // A press that toggled nothing must not make these changes look like the user's.
                isMouseTrigger = false;
				if (this.item != null)
				{
                    this.Visibility = Visibility.Visible;
					this.sliderSoundVolume.Value = this.item.Volume;
                    // Each fade value maps to a pair of checkbox states, e.g. FadeInOut checks
                    // both; an unlisted value leaves the boxes as they were.
                    switch (item.Fade)
                    {
                        case SoundFadeInOut.FadeIn:
					        checkboxSoundFadeIn.IsChecked = true;
					        checkboxSoundFadeOut.IsChecked = false;
                            break;
                        case SoundFadeInOut.FadeInOut:
					        checkboxSoundFadeIn.IsChecked = true;
					        checkboxSoundFadeOut.IsChecked = true;
                            break;
                        case SoundFadeInOut.FadeOut:
					        checkboxSoundFadeIn.IsChecked = false;
					        checkboxSoundFadeOut.IsChecked = true;
                            break;
                        case SoundFadeInOut.None:
					        checkboxSoundFadeIn.IsChecked = false;
					        checkboxSoundFadeOut.IsChecked = false;
                            break;
                        default:
                            break;
                    }
                }
				else
				{
                    this.Visibility = Visibility.Collapsed;
				}
		}


		private void sliderSoundVolume_ScrollDragStart(DragStartedEventArgs e)
		{
			// The cast to byte drops the fraction, e.g. 72.8 becomes 72.
			oldVolume = (byte)sliderSoundVolume.Value;
		}

		/// <summary>
		/// Binding Volume property to slider.
		/// </summary>
		/// <param name="e">e</param>
		private void SliderSoundVolume_ScrollDragCompleted(DragCompletedEventArgs e)
		{
            byte currentValue = (byte)sliderSoundVolume.Value;
            // The truncated values are compared, so a drag that stays within one whole number, say
            // from 72.1 to 72.9, reports nothing.
            if (this.item != null && this.item.Volume != currentValue)
            {
                this.item.Volume = currentValue;
                // The item already holds the new volume; oldVolume from drag start is passed as
                // the previous value.
                TimelineLibraryManager.GetInstance().SynchronizeItem(this.item, "Volume", oldVolume);
            }
		}


		private void SoundFadeIn_Checked(object sender, RoutedEventArgs e)
		{
			if (this.item != null)
			{
                // Only a change started by a mouse press is written back; programmatic changes
                // from LoadItemInternal are ignored.
                if (this.isMouseTrigger)
                {
                    // Captured before the change so SynchronizeItem receives the previous fade.
                    SoundFadeInOut oldValue = this.item.Fade;
                    // The result depends on the other box, e.g. with fade-out already checked,
                    // checking fade-in turns FadeOut into FadeInOut.
                    if (this.checkboxSoundFadeOut.IsChecked.Value)
                    {
                        this.item.Fade = SoundFadeInOut.FadeInOut;
                    }
                    else
                    {
                        this.item.Fade = SoundFadeInOut.FadeIn;
                    }
                    TimelineLibraryManager.GetInstance().SynchronizeItem(this.item, "Fade", oldValue);
                }
			}
            // Cleared even when nothing was written, so a later programmatic change is not
            // mistaken for a click.
            isMouseTrigger = false;
		}

		private void SoundFadeIn_UnChecked(object sender, RoutedEventArgs e)
		{
			if (this.item != null)
			{
                if (this.isMouseTrigger)
                {
                    SoundFadeInOut oldValue = this.item.Fade;
                    // Unchecking fade-in keeps whatever fade-out says: FadeInOut becomes FadeOut,
                    // and FadeIn becomes None.
                    if (this.checkboxSoundFadeOut.IsChecked.Value)
                    {
                        this.item.Fade = SoundFadeInOut.FadeOut;
                    }
                    else
                    {
                        this.item.Fade = SoundFadeInOut.None;
                    }
                    TimelineLibraryManager.GetInstance().SynchronizeItem(this.item, "Fade", oldValue);
                }
			}
            isMouseTrigger = false;
		}

		private void SoundFadeOut_Checked(object sender, RoutedEventArgs e)
		{
			if (this.item != null)
			{
                if (this.isMouseTrigger)
                {
                    SoundFadeInOut oldValue = this.item.Fade;
                    if (this.checkboxSoundFadeIn.IsChecked.Value)
                    {
                        this.item.Fade = SoundFadeInOut.FadeInOut;
                    }
                    else
                    {
                        this.item.Fade = SoundFadeInOut.FadeOut;
                    }
                    TimelineLibraryManager.GetInstance().SynchronizeItem(this.item, "Fade", oldValue);
                }
			}
            isMouseTrigger = false;
		}

		private void SoundFadeOut_UnChecked(object sender, RoutedEventArgs e)
		{
			if (this.item != null)
			{
                if (this.isMouseTrigger)
                {
                    SoundFadeInOut oldValue = this.item.Fade;
                    // Mirror of the fade-in case: FadeInOut becomes FadeIn, and FadeOut becomes
                    // None.
                    if (this.checkboxSoundFadeIn.IsChecked.Value)
                    {
                        this.item.Fade = SoundFadeInOut.FadeIn;
                    }
                    else
                    {
                        this.item.Fade = SoundFadeInOut.None;
                    }
                    TimelineLibraryManager.GetInstance().SynchronizeItem(this.item, "Fade", oldValue);
                }
			}
            isMouseTrigger = false;
		}

        private bool isMouseTrigger = false;
        /// <summary>
        /// PreviewMouseDown tunnels before the checkbox toggles on the click, so the flag is
        /// already true when Checked or Unchecked fires.
        /// </summary>
        private void Checkbox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            isMouseTrigger = true;
        }
	}
}
