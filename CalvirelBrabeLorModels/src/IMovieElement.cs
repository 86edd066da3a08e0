using System;
using System.Windows;
using System.Collections.Generic;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Width and Margin are WPF layout values. UndoType has UpdateWidth and UpdateMarginLeft
    /// entries for recording changes to them.
    /// </summary>
    public interface IMovieElement : IItem
    {
        TimeSpan ReferenceStartTime
        {
            set;
            get;
        }

        TimeSpan ReferenceStopTime
        {
            get;
            set;
        }

        TimeSpan Duration { get; }

        double Width
        {
            get;
            set;
        }

        Thickness Margin
        {
            get;
            set;
        }

        void Release();

        bool IsEnabled { get; set; }
    }

    /// <summary>
    /// Represents an item that may be split in the movie (in timeline)
    /// </summary>
    public interface ISplitableMovieElement : IMovieElement
    {
        /// <summary>
        /// Adds setters to StartTime and StopTime, which are read-only on ILibraryItem.
        /// ILibraryItem.IsSplitSupported reports whether a library source may be split.
        /// </summary>
        TimeSpan StartTime
        {
            get;
            set;
        }

        TimeSpan StopTime
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Represents a volume supporting movie element item
    /// </summary>
    public interface IVolumeMovieElement : IMovieElement
    {
        /// <summary>
        /// gets / sets the absolute amount of volume to heard during the animation
        /// </summary>
        byte Volume
        {
            // Volume is a byte, so it holds only 0 to 255.
            get;
            set;
        }

        /// <summary>
        /// gets / sets the volume fading of the volume support in/out/fadeInOut
        /// </summary>
        SoundFadeInOut Fade { get; set; }
    }

    /// <summary>
    /// Represents a literal that is contained within the movie
    /// </summary>
    public interface ILiteralMovieElement : IMovieElement, IUndoableObject
    {
        /// <summary>
        /// gets / sets the text support type of the literal
        /// </summary>
        TextSupportType TextType { get; set; }

        string CapturedImagePath { get; set; }

        /// <summary>
        /// There is no setter, so callers cannot replace the list itself. They can still add,
        /// remove or edit the TextArea entries it contains.
        /// </summary>
        List<TextArea> Areas { get; }

        void BeginEditText();

        /// <summary>
        /// The value is untyped. TextArea's own property types indicate the expected type, for
        /// example a double for FontSize or a SolidColorBrush for Color.
        /// </summary>
        void UpdateTextArea(TextArea.Properties property, object value);

        /// <summary>
        /// Indicates whether there are any updated text areas
        /// </summary>
        bool IsTextAreaChanged { get; }

        void Save();
    }
}
