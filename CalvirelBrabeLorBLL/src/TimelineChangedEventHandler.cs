using System;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Handles TimelineLibraryManager.TimelineChanged; position is where the change took place.
    /// </summary>
    public delegate void TimelineChangedEventHandler(TimeSpan position);
}
