/*
 * Declares an Undo call plus an AfterUndo event that passes the sender.
 */
namespace Calvirel.BrabeLor.Models
{
    public delegate void UndoHandler(object sender);

    public interface IUndoableObject
    {
        void Undo();

        event UndoHandler AfterUndo;
    }
}
