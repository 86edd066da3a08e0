/*
 * Declares the callback signatures the presentation layer uses to report events: item creation,
 * selection and value changes, errors, single clicks on library items, the three stages of a thumb
 * drag, and timeline selection with its visible time.
 */
namespace Calvirel.BrabeLor.PresentationHelper
{
    using System;
    using Calvirel.BrabeLor.Models;
    using System.Windows.Controls.Primitives;
    using System.Windows.Controls;

    public delegate void CreateNewItemEventHandler();

    public delegate void SelectChangedEventHandler(object sender, object listviewItem);

    public delegate void ValueChangedEventHandler();

    public delegate void CustomizedErrorHandler(Exception ex);

    public delegate void SingleClickEventHandler(ILibraryItem item);

    public delegate void ThumbDragStartedEventHandler(DragStartedEventArgs e);

    public delegate void ThumbDragDeltaEventHandler(DragDeltaEventArgs e);

    public delegate void ThumbDragCompletedEventHandler(DragCompletedEventArgs e);

    public delegate void TimelineSelectChangedEventHandler(object sender, IMovieElement element, TimeSpan visibleTime);
}
