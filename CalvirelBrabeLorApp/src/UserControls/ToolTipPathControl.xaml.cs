/*
 * Tooltip path control whose two properties read and write the X and Y of the UserControlToolTipXY
 * element from its markup, so a caller moves the shape just by setting coordinates.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using UserControl = System.Windows.Controls.UserControl;

namespace Calvirel.BrabeLor.UserControls
{
    /// <summary>
    /// This control support to diaplay the tooltip for the whole screen.
    /// </summary>
    public partial class ToolTipPathControl : UserControl
	{
        public double UserControlToolTipX
		{
			get
			{
				return UserControlToolTipXY.X;
			}
			set
			{
				// The value is passed through unchanged, so the caller supplies the final
				// coordinate.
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

        public ToolTipPathControl()
		{
            this.InitializeComponent();
		}
	}
}
