using System.Collections;
using System.Windows.Controls;

namespace Calvirel.BrabeLor.CustomerControls
{
    /// <summary>
    /// Base of the library panes. It has no content of its own, so a derived control can use it as
    /// its XAML root.
    /// </summary>
    public class BaseUserControl : UserControl
    {
        /// <summary>
        /// The items the pane shows.
        /// </summary>
        public virtual IEnumerable ListSource
        {
            get;
            set;
        }
    }
}
