using System;
using System.Collections.Generic;
using System.ComponentModel;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// The changes made to the movie, last first, each with the way to revert it. IsUndoable
    /// raises PropertyChanged, so the Undo button can follow it.
    /// </summary>
    public class UndoLibraryManager : INotifyPropertyChanged
    {
        public static UndoLibraryManager GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new UndoLibraryManager();
            }
            return s_instance;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsUndoable
        {
            get { return m_items.Count > 0; }
        }

        /// <summary>
        /// Records a change; revert puts the movie back as it was before it.
        /// </summary>
        public void AddItem(UndoItem item, Action revert)
        {
            m_items.Push(new KeyValuePair<UndoItem, Action>(item, revert));
            NotifyPropertyChanged();
        }

        /// <summary>
        /// Reverts the last change and returns its record, or null when there is none.
        /// </summary>
        public UndoItem Undo()
        {
            if (m_items.Count == 0)
            {
                return null;
            }
            KeyValuePair<UndoItem, Action> last = m_items.Pop();
            last.Value();
            NotifyPropertyChanged();
            return last.Key;
        }

        /// <summary>
        /// Forgets every change, as when another movie is opened.
        /// </summary>
        public void Clear()
        {
            m_items.Clear();
            NotifyPropertyChanged();
        }

        private void NotifyPropertyChanged()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("IsUndoable"));
            }
        }

        private static UndoLibraryManager s_instance;
        private readonly Stack<KeyValuePair<UndoItem, Action>> m_items = new Stack<KeyValuePair<UndoItem, Action>>();
    }
}
