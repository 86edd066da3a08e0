using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.PresentationHelper;

namespace Calvirel.BrabeLor.GraphicAdjustControls
{
    /// <summary>
    /// A frame over the preview around the selected graphic: drag it to move the graphic, its
    /// corner to size it and its top handle to rotate it. Each drag starts with BeginEditGraphic,
    /// so it can be undone, and raises BeginEditEvent with the element.
    /// </summary>
    public partial class GraphicAdjustBox : ElementEditControl
    {
        public GraphicAdjustBox()
        {
            InitializeComponent();
        }

        private IGraphic Graphic
        {
            get
            {
                return (IGraphic)this.DataContext;
            }
        }

        protected override object GetEditedPart(IMovieElement item)
        {
            return item as IGraphic;
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            Graphic.BeginEditGraphic();
            RaiseBeginEditEvent();
        }

        private void Move_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The change is in the rotated frame of the box.
            Point change = new RotateTransform(Graphic.Angle).Transform(new Point(e.HorizontalChange, e.VerticalChange));
            Point position = Graphic.Position;
            Graphic.Position = new Point(
                position.X + ToFrame(change.X, this.ActualWidth, GraphicSizeConverter.PARAM_HORIZONTAL_REVERSE),
                position.Y + ToFrame(change.Y, this.ActualHeight, GraphicSizeConverter.PARAM_VERTICAL_REVERSE));
        }

        private void Size_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Size size = Graphic.Size;
            Graphic.Size = new Size(
                Math.Max(1, size.Width + ToFrame(e.HorizontalChange, this.ActualWidth, GraphicSizeConverter.PARAM_HORIZONTAL_REVERSE)),
                Math.Max(1, size.Height + ToFrame(e.VerticalChange, this.ActualHeight, GraphicSizeConverter.PARAM_VERTICAL_REVERSE)));
        }

        private void Rotate_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The handle sits above the centre, so pointing straight up is 0 degrees.
            Point centre = box.TranslatePoint(new Point(box.ActualWidth / 2, box.ActualHeight / 2), canvas);
            Vector pointer = Mouse.GetPosition(canvas) - centre;
            Graphic.Angle = Math.Atan2(pointer.Y, pointer.X) * 180 / Math.PI + 90;
        }
    }
}
