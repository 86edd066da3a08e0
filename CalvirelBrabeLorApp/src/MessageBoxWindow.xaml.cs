/*
 * Modal message dialog whose static Show methods can be called from any thread. Each one checks
 * the owner's dispatcher and either shows the dialog directly or marshals the call through
 * Dispatcher.Invoke with a matching private delegate. The worker builds a fresh window, sets its
 * text and button layout and runs ShowDialog. It then turns the bool? DialogResult, set by the
 * Confirm and close handlers, into a MessageBoxResult. Any exception is logged, and the caller
 * gets the result that was assigned before the try.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

using Calvirel.BrabeLor.Utils;
using System.Windows.Interop;
using Calvirel.BrabeLor.Properties;

namespace Calvirel.BrabeLor
{
    /// <summary>
    /// Interaction logic for MessageBoxWindow.xaml
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        public MessageBoxWindow()
		{
			this.InitializeComponent();

		}

		private delegate MessageBoxResult ShowTextWithOptionsDelegate(Window owner, string text, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);

		private delegate MessageBoxResult ShowTextDelegate(Window owner, string text);

		public static MessageBoxResult Show(Window owner, string text, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
		{
			// Returned unchanged if showing fails, including for a null owner, whose Dispatcher
			// access throws inside the try.
			MessageBoxResult result = MessageBoxResult.No;

			try
			{
				if (owner.Dispatcher.CheckAccess())
				{
					result = ShowTextWithOptions(owner, text, button, icon, defaultResult);
				}
				else
				{
					// Invoke blocks until the UI thread has run the dialog, so the result comes
					// back boxed as object and can be cast back.
					result = (MessageBoxResult)owner.Dispatcher.Invoke(new ShowTextWithOptionsDelegate(ShowTextWithOptions), owner, text, button, icon, defaultResult);
				}
			}
			catch (Exception ex)
			{
				Trace.Error("Message box window: Error when trying to show the message with options. {0}", ex);
			}

			return result;
		}

		private static MessageBoxResult ShowTextWithOptions(Window owner, string text, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
		{
			MessageBoxWindow messageBoxtxt = new MessageBoxWindow();

			messageBoxtxt.Owner = owner;
			// Auto sizing lets the text row grow with the message.
			messageBoxtxt.GridText.Height = new GridLength(messageBoxtxt.Height, GridUnitType.Auto);
			messageBoxtxt.MessageBoxText.Text = text;
			// Only YesNo shows the cancel button; OK and every other button set keep just the
			// confirm button.
			switch (button)
			{
				case MessageBoxButton.OK:
					messageBoxtxt.cancelButton.Visibility = Visibility.Collapsed;
					break;
				case MessageBoxButton.YesNo:
					messageBoxtxt.cancelButton.Visibility = Visibility.Visible;
					break;
				default:
					messageBoxtxt.cancelButton.Visibility = Visibility.Collapsed;
					break;
			}

			bool? dialogResult;

		    dialogResult = messageBoxtxt.ShowDialog();

			// Confirm gives Yes; cancel, or closing the window so DialogResult stays null or
			// false, gives No.
			if (dialogResult.HasValue && dialogResult.Value)
			{
				return MessageBoxResult.Yes;
			}
			else
			{
				return MessageBoxResult.No;
			}
		}

		public static MessageBoxResult Show(Window owner, string text)
		{
			MessageBoxResult result = MessageBoxResult.No;

			try
			{
				if (owner.Dispatcher.CheckAccess())
				{
					result = ShowText(owner, text);
				}
				else
				{
					result = (MessageBoxResult)owner.Dispatcher.Invoke(new ShowTextDelegate(ShowText), owner, text);
				}
			}
			catch (Exception ex)
			{
				Trace.Error("Message box window: Error when trying to show the message. {0}", ex);
			}
			return result;
		}

		private static MessageBoxResult ShowText(Window owner, string text)
		{
			MessageBoxWindow messageBoxtxt = new MessageBoxWindow();
			// The dialog is owned by the application's main window; the owner argument only
			// selects the dispatcher in Show.
			messageBoxtxt.Owner = Application.Current.MainWindow;
			messageBoxtxt.GridText.Height = new GridLength(messageBoxtxt.Height, GridUnitType.Auto);
			messageBoxtxt.cancelButton.Visibility = Visibility.Collapsed;
			messageBoxtxt.MessageBoxText.Text = text;
			bool? dialogResult = messageBoxtxt.ShowDialog();
			if (dialogResult.HasValue && dialogResult.Value)
			{
				// Unlike the options overload, this one answers OK or Cancel.
				return MessageBoxResult.OK;
			}
			else
			{
				return MessageBoxResult.Cancel;
			}
		}

		/// <summary>
		///  Click cancel button, close the dialog.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event argument</param>
		private void close_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		private void Comfirm_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}
    }
}
