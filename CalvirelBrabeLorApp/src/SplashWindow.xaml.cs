using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SplashWindow()
        {
            // Only loads the XAML; the window is shown and closed from MainWindow on its own
            // thread.
            InitializeComponent();
        }
    }
}
