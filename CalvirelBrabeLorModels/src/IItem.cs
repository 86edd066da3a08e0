using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Extends INotifyPropertyChanged so implementations can report changes to Name, ThumbNail and
    /// Description to bound views. UniqueID, FullPath and LibraryType have no setter here.
    /// </summary>
    public interface IItem : INotifyPropertyChanged
    {
        string Name
        {
            get;set;
        }

        /// <summary>
        /// Unique ID identifies an item in the system
        /// </summary>
        Guid UniqueID
        { get; }

        string FullPath { get; }

        BitmapSource ThumbNail { get; set; }

        string Description { get; set; }

        LibraryName LibraryType { get; }
    }

    /// <summary>
    /// Represents an item in the library (the item that is presented on the library window).
    /// </summary>
    public interface ILibraryItem : IItem
    {
        /// <summary>
        /// StartTime and StopTime are read-only on library items. Among timeline elements, only
        /// ISplitableMovieElement exposes setters for them.
        /// </summary>
        TimeSpan StartTime { get; }

        TimeSpan StopTime { get; }

        /// <summary>
        /// Determines whether the item may be split or not
        /// </summary>
        bool IsSplitSupported { get; }
        
        /// <summary>
        /// Determines whether an item may be removed from the library
        /// </summary>
        bool IsRemovable { get; }

        /// <summary>
        /// source of the library item
        /// </summary>
        SourceType SourceType { get; }
    }
}
