namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Named only by using aliases of the import window.
    /// </summary>
    public class Orientation
    {
    }

    public class FileNamingPattern
    {
    }
}
