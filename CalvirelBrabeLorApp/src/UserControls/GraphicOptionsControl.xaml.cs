using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.UserControls
{
    /// <summary>
    /// Text colour, font and size of the selected graphic or title. Each change is written into the
    /// element's first text area after BeginEditText and BeginEditEvent, so it can be undone.
    /// </summary>
    public partial class GraphicOptionsControl : UserControl
    {
        private ILiteralMovieElement m_item;

        /// <summary>
        /// Raised with the element when an edit of it starts, so that it can be put on the undo list.
        /// </summary>
        public event UndoHandler BeginEditEvent;

        /// <summary>
        /// Set while the controls are filled from the item, so that filling them writes nothing back.
        /// </summary>
        private bool m_isLoading = false;

        /// <summary>
        /// Set when the user moves the size slider, cleared when the size is written.
        /// </summary>
        private bool m_isSizeChanged = false;

        public GraphicOptionsControl()
        {
            InitializeComponent();
            fontBox.ItemsSource = Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList();
        }

        /// <summary>
        /// The element whose text is edited; null, or an element without a text area, hides the panel.
        /// </summary>
        public ILiteralMovieElement Item
        {
            get
            {
                return m_item;
            }
            set
            {
                if (m_item != null)
                {
                    m_item.AfterUndo -= Item_AfterUndo;
                }
                // An element without a text area is treated as none.
                m_item = value != null && value.Areas != null && value.Areas.Count > 0 ? value : null;
                if (m_item == null)
                {
                    this.Visibility = Visibility.Collapsed;
                    return;
                }
                // An undone edit shows in the controls at once.
                m_item.AfterUndo += Item_AfterUndo;
                TextArea area = m_item.Areas[0];
                m_isLoading = true;
                m_isSizeChanged = false;
                // A font that is not installed leaves no font selected.
                fontBox.SelectedIndex = fontBox.Items.IndexOf(area.Font);
                fontSizeSlider.Value = area.FontSize;
                m_isLoading = false;
                this.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Writes a size the user set on the slider (by mouse or keyboard) and not yet written into
        /// the item.
        /// </summary>
        public void SaveChanges()
        {
            if (m_isSizeChanged)
            {
                m_isSizeChanged = false;
                UpdateTextArea(TextArea.Properties.FontSize, fontSizeSlider.Value);
            }
        }

        private void UpdateTextArea(TextArea.Properties property, object value)
        {
            if (m_item == null || m_isLoading)
            {
                return;
            }
            m_item.BeginEditText();
            if (BeginEditEvent != null)
            {
                BeginEditEvent(m_item);
            }
            m_item.UpdateTextArea(property, value);
        }

        private void Item_AfterUndo(object sender)
        {
            this.Item = m_item;
        }

        private void FontBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (fontBox.SelectedItem != null)
            {
                UpdateTextArea(TextArea.Properties.Font, fontBox.SelectedItem);
            }
        }

        private void FontSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_isSizeChanged = !m_isLoading;
        }

        private void FontSizeSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A drag or a click on the slider ends here, with the slider at its new value.
            SaveChanges();
        }

        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateTextArea(TextArea.Properties.Color, ((Button)sender).Background as SolidColorBrush);
        }
    }
}
