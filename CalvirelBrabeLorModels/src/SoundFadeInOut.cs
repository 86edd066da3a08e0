/*
 * Fade choices for IVolumeMovieElement.Fade; an unset value defaults to FadeIn, not None.
 */
namespace Calvirel.BrabeLor.Models
{
    public enum SoundFadeInOut
    {
        FadeIn,
        FadeOut,
        FadeInOut,
        None
    }
}
