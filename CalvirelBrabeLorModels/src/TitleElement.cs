using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Calvirel.BrabeLor.Utils;


namespace Calvirel.BrabeLor.Models
{
    public class TitleElement : BaseLiteralMovieElement
    {
        /// <summary>
        /// the element with Title
        /// </summary>
        /// <param name="graphicID">the unique id of text frame</param>
        /// <param name="uniqueID">the unique id of movie element</param>
        /// <param name="bitmap">thumb nail</param>
        /// <param name="startTime">start position of the original video file</param>
        /// <param name="stopTime">end position of the original video file</param>
        /// <param name="fullPath">full path of original image</param>
        /// <param name="name">name for the UI display</param>
        /// <param name="description">for the tooltip</param>
        /// <param name="areas">where holds the definition of text area.</param>
        public TitleElement(Guid graphicID, Guid uniqueID, BitmapSource bitmap, LibraryName type, TimeSpan startTime, 
                            TimeSpan stopTime,string fullPath, string name,
                            string description, List<TextArea> areas)
             : base(graphicID, uniqueID, bitmap, type, fullPath, name, description, areas)
        {
            // Reference range is rebased to zero, so Duration equals stop minus start; e.g. 10s to
            // 14s becomes 0 to 4s. The source times are not kept, and both setters raise
            // Description.
            ReferenceStartTime = TimeSpan.Zero;
            ReferenceStopTime = stopTime - startTime;
        }
    }
}
