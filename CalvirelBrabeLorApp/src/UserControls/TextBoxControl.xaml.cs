/*
 * A text box that draws placeholder text in its background while it is empty and unfocused, and
 * that rejects typed input containing any entry of invalidCharacters. Focus changes, and text
 * changes made while unfocused, call UpdateBackground, which picks between the placeholder brush
 * and plain white.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace Calvirel.BrabeLor.UserControls
{
	/// <summary>
	/// Interaction logic for TextBoxControl.xaml
	/// </summary>
	public partial class TextBoxControl : UserControl
	{
		public TextBoxControl()
		{
			InitializeComponent();
            this.Loaded += TextBoxControl_Loaded;
		}

        private void TextBoxControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateBackground();
        }
        /// <summary>
        /// The default is an empty string, which draws an empty placeholder.
        /// </summary>
        public static readonly DependencyProperty BackgroundTextProperty = 
            DependencyProperty.Register(
                "BackgroundText", 
                typeof(string), 
                typeof(TextBoxControl), 
                new PropertyMetadata(string.Empty));

        public string BackgroundText
        {
            get
            {
                return (string)GetValue(BackgroundTextProperty);
            }
            set
            {
                // Skips SetValue when the value is unchanged.
                if (BackgroundText != value)
                {
                    SetValue(BackgroundTextProperty, value);
                }
            }
        }

        public string Text
        {
            get
            {
                return textBox.Text;
            }
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // While the box has focus the placeholder stays hidden.
            if (!textBox.IsKeyboardFocused)
            {
                UpdateBackground();
            }
        }

        /// <summary>
        /// Built on the first empty render and then reused. It keeps the BackgroundText read at
        /// that moment, so later changes to BackgroundText are not shown.
        /// </summary>
        VisualBrush m_backgroundBrush = null;
        private void UpdateBackground()
        {
            if (string.IsNullOrEmpty(textBox.Text))
            {
                if (m_backgroundBrush == null)
                {
                    m_backgroundBrush = new VisualBrush();

                    m_backgroundBrush.TileMode = TileMode.None;
                    // With no tiling or stretching, the text is drawn once at its natural size.
                    m_backgroundBrush.Stretch = Stretch.None;

                    TextBlock backgroundText = new TextBlock();
                    backgroundText.Text = this.BackgroundText;
                    backgroundText.FontSize = 20;
                    backgroundText.FontFamily = new FontFamily("Y2K Neophyte");
                    backgroundText.Foreground = new SolidColorBrush(Color.FromRgb(234, 67, 145));

                    m_backgroundBrush.Visual = backgroundText;
                }

                textBox.Background = m_backgroundBrush;
            }
            else
            {
                // Any text replaces the placeholder with a white background.
                textBox.Background = Brushes.White;
            }
        }

        /// <summary>
        /// These are the characters Windows does not allow in file names.
        /// </summary>
        string[] invalidCharacters = new string[] {"/", "\\", ":", "*", "?", "<", ">", "|", "\""};
        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string str = e.Text;
            foreach(string character in invalidCharacters)
            {
                // One forbidden character rejects the whole input; setting Handled keeps it out of
                // the text box.
                if (str.Contains(character))
                {
                    e.Handled = true;
                    break;
                }
            }
        }

        private void textBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateBackground();
        }

        private void textBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus hides the placeholder without checking the text; LostKeyboardFocus brings it
            // back if the box is still empty.
            textBox.Background = Brushes.White;
        }



	}
}
