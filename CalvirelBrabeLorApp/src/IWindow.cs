namespace Calvirel.BrabeLor
{
    /// <summary>
    /// A dialog that SubWindowStyle's OK and Cancel buttons close: true for OK, false for Cancel;
    /// the window decides whether it really closes.
    /// </summary>
    public interface IWindow
    {
        void CloseWindow(bool dialogResult);
    }
}
