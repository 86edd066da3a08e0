using System;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// TransitionID names the entry in the transition library. IItem.UniqueID identifies this item
    /// in the system.
    /// </summary>
    public interface ITransition : IMovieElement
    {
        /// <summary>
        /// ID of transition as stored in transition library
        /// </summary>
        Guid TransitionID { get; }
    }
}
