using System;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Records one change to the movie so it can be reversed. Type says how ChangedValue should be
    /// read, and UniqueID with LibraryType locate the element the change applies to.
    /// </summary>
    public class UndoItem
    {
        UndoType undoType;
        Guid uniqueID;
        LibraryName libraryType;
        /// <summary>
        /// Kept as object because what it holds depends on the UndoType, so readers must cast it to
        /// the matching type.
        /// </summary>
        object changedValue;

        /// <summary>
        /// Type of action that changed the movie
        /// </summary>
        public UndoType Type
        {
            get { return undoType; }
            set { undoType = value; }
        }

        /// <summary>
        /// Unique ID of the element
        /// In case of graphic it is the graphic ID inside the graphics library
        /// </summary>
        public Guid UniqueID
        {
            get { return uniqueID; }
            set { uniqueID = value; }
        }

        /// <summary>
        /// From which library the object was taken
        /// </summary>
        public LibraryName LibraryType
        {
            get { return libraryType; }
            set { libraryType = value; }
        }

        /// <summary>
        /// Changed value (Width, Margin, etc)
        /// </summary>
        public object ChangedValue
        {
            get { return changedValue; }
            set { changedValue = value; }
        }
        
        /// <summary>
        /// Leaves every field at its type default, so Type reads as AddNew and LibraryType as Clips
        /// until they are set.
        /// </summary>
        public UndoItem()
        { }

        public UndoItem(UndoType undoType, Guid uniqueID, LibraryName libraryType, object changedValue)
        {
            this.undoType = undoType;
            this.uniqueID = uniqueID;
            this.libraryType = libraryType;
            this.changedValue = changedValue;
        }
    }

    public enum UndoType
    {
        AddNew,
        ReplaceTransition,
        Switch,
        Delete,
        Split,
        UpdateWidth,
        UpdateValue,
        UpdateMarginLeft,
        UpdateTextArea,
        UpdateGraphic,
    }
   
}
