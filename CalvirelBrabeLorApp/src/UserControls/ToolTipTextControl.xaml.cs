/*
 * Text counterpart of the tooltip path control, built on the same pattern: UserControlToolTipX and
 * UserControlToolTipY forward to the X and Y of the UserControlToolTipXY element declared in its
 * markup, so callers position the text by coordinates alone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using UserControl = System.Windows.Controls.UserControl;

namespace Calvirel.BrabeLor.UserControls
{
 	/// <summary>
    /// This control support to diaplay the tooltip for the whole screen,bettwen the path and text.
   /// </summary>
    public partial class ToolTipTextControl : UserControl
	{
        public double UserControlToolTipX
        {
            get
            {
                return UserControlToolTipXY.X;
            }
            set
            {
                UserControlToolTipXY.X = value;
            }
        }

        public double UserControlToolTipY
        {
            get
            {
                return UserControlToolTipXY.Y;
            }
            set
            {
                UserControlToolTipXY.Y = value;
            }
        }
        /// <summary>
        /// InitializeComponent must run first, because it creates UserControlToolTipXY, which both
        /// properties dereference.
        /// </summary>
        public ToolTipTextControl()
		{
            this.InitializeComponent();
		}
	}
}
