namespace Calvirel.BrabeLor.Utils
{
    /// <summary>
    /// Named only by using aliases of the import and view windows.
    /// </summary>
    public class VideoDeviceSetting
    {
    }

    public class VisibilitySetting
    {
    }
}
