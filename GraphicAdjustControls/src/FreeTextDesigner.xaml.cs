using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Calvirel.BrabeLor.Common;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.PresentationHelper;

namespace Calvirel.BrabeLor.GraphicAdjustControls
{
    /// <summary>
    /// Edits the text of the selected title or graphic in place over the preview. Focusing the
    /// text starts an edit with BeginEditText, so it can be undone, and raises BeginEditEvent with
    /// the element. The text bound follows the text as it is typed.
    /// </summary>
    public partial class FreeTextDesigner : ElementEditControl
    {
        public FreeTextDesigner()
        {
            InitializeComponent();
        }

        private ILiteralMovieElement Literal
        {
            get
            {
                return (ILiteralMovieElement)this.Item;
            }
        }

        /// <summary>
        /// The first text area of a title or graphic that has one.
        /// </summary>
        protected override object GetEditedPart(IMovieElement item)
        {
            ILiteralMovieElement literal = item as ILiteralMovieElement;
            return literal == null || literal.Areas == null || literal.Areas.Count == 0 ? null : literal.Areas[0];
        }

        /// <summary>
        /// Centres the Make My Movie title and credit texts in the frame, shrinking a text's font
        /// until it fits the width of the preview area.
        /// </summary>
        public void UpdateForMMM(ILiteralMovieElement firstTitle, ILiteralMovieElement lastCredit, Size area)
        {
            foreach (ILiteralMovieElement literal in new ILiteralMovieElement[] { firstTitle, lastCredit })
            {
                if (literal == null)
                {
                    continue;
                }
                TextArea text = literal.Areas[0];
                double fontSize = text.FontSize * area.Height / Constants.VIDEOHEIGHT;
                FormattedText formatted = new FormattedText(text.TextBody ?? string.Empty, CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight, new Typeface(text.Font.Source), fontSize, text.Color,
                    VisualTreeHelper.GetDpi(this).PixelsPerDip);
                if (formatted.Width > area.Width)
                {
                    fontSize = fontSize * area.Width / formatted.Width;
                    formatted.SetFontSize(fontSize);
                }
                literal.UpdateTextArea(TextArea.Properties.FontSize,
                    ToFrame(fontSize, area.Height, GraphicSizeConverter.PARAM_VERTICAL_REVERSE));
                SetBoundSize(literal, formatted.Width, formatted.Height, area);
                text.TextBoundX = (Constants.VIDEOWIDTH - text.TextBoundWidth) / 2;
                text.TextBoundY = (Constants.VIDEOHEIGHT - text.TextBoundHeight) / 2;
            }
        }

        /// <summary>
        /// Sets the size of the element's text bound from a size on the given area.
        /// </summary>
        private static void SetBoundSize(ILiteralMovieElement literal, double width, double height, Size area)
        {
            TextArea text = literal.Areas[0];
            text.TextBoundWidth = ToFrame(width, area.Width, GraphicSizeConverter.PARAM_HORIZONTAL_REVERSE);
            text.TextBoundHeight = ToFrame(height, area.Height, GraphicSizeConverter.PARAM_VERTICAL_REVERSE);
            literal.UpdateTextArea(TextArea.Properties.TextBound, null);
        }

        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Literal.BeginEditText();
            RaiseBeginEditEvent();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!textBox.IsKeyboardFocused)
            {
                return;
            }
            textBox.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            SetBoundSize(Literal, textBox.DesiredSize.Width, textBox.DesiredSize.Height, new Size(this.ActualWidth, this.ActualHeight));
        }
    }
}
