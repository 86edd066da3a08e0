namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Occurs when a movie is loaded and checked for validity.
    /// </summary>
    /// <param name="succeeded">Whether the load and check suceeded or not</param>
    /// <param name="movieName">name of movie</param>
    public delegate void MovieLoadEventHandler(bool succeeded, string movieName);
}
