/*
 * Declares a placed graphic: read-only ID, settable size, position and angle, and a call to begin
 * editing.
 */
using System;
using System.Windows;

namespace Calvirel.BrabeLor.Models
{
    public enum GraphicLocation { Stationary, Random }

    public interface IGraphic
    {
        Guid GraphicID { get; }

        Size Size { get; set; }
        
        Point Position { get; set; }
        
        double Angle { get; set; }
        
        void BeginEditGraphic();
    }
}
