/*
 * Dialog that asks how to export: the constructor fills its texts from localized resources, the OK
 * and Cancel handlers set DialogResult (which closes a window shown with ShowDialog), and the
 * caller then reads SelectedSize.
 */
using System.Windows;

namespace Calvirel.BrabeLor
{
    /// <summary>
    /// Interaction logic for ExportOptionsWindow.xaml
    /// </summary>
    public partial class ExportOptionsWindow : Window
    {
        public ExportOptionsWindow()
        {
            this.InitializeComponent();

            this.description.Text = Properties.Resources.TEXT_ExportDescription;
            this.radioButtonOriginalSize.Content = Properties.Resources.TEXT_ExportOriginalSize;
            this.radioButtonSmallSize.Content = Properties.Resources.TEXT_ExportSmallSize;

        }
        /// <summary>
        /// 1: Original Size, 2: Small Size
        /// </summary>
        public int SelectedSize
        {
            get
            {
                // IsChecked is a nullable bool, so an unchecked or indeterminate original-size
                // button falls through to 2, the small size.
                if (this.radioButtonOriginalSize.IsChecked == true)
                {
                    return 1; 
                }
                else
                {
                    return 2;
                }
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
