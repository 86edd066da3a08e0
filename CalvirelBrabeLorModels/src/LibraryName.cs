/*
 * Names the source library held by IItem.LibraryType and UndoItem.LibraryType.
 */
namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// The library from which the graphic was taken
    /// </summary>
    public enum LibraryName 
    {
        /// <summary>
        /// Members number from 0 in order, so inserting one shifts later values; an unset field
        /// defaults to Clips, not Unknown.
        /// </summary>
        Clips,
        Photo,
        Graphics,
        Movies,
        Music,
        SFX,
        Transition,
        TLClips,
        TLPhoto,
        TLGraphics,
        TLMusic,
        TLSFX,
        TLTransition,
        ImportClip,
        ImportSound,
        ImportGraphic,
        ImportTransition,
        Title,
        TLTitle,
        Intro,
        Outro,
        Credit,
        TLCredit,
        Unknown
    }
}
