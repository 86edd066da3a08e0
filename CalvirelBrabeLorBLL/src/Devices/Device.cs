namespace Calvirel.BrabeLor.Devices
{
    /// <summary>
    /// Named only by a using alias (ImportWindow).
    /// </summary>
    public class Device
    {
    }
}
