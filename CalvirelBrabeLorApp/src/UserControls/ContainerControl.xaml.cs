using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.CustomerControls;
using Calvirel.BrabeLor.DAL;
using Calvirel.BrabeLor.Libraries;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.PresentationHelper;
using Calvirel.BrabeLor.Properties;
using Calvirel.BrabeLor.RecordEngine;
using Calvirel.BrabeLor.Utils;
using System;

namespace Calvirel.BrabeLor.UserControls
{
    public partial class ContainerControl : BaseUserControl
    {
        #region Fields

        /// <summary>
        /// Defined the libraryname of this container.
        /// </summary>
        private LibraryName m_libName;

        /// <summary>
        /// Parent window of this container.
        /// </summary>
        private Window m_parentWindow;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Intialization.
        /// </summary>
        public ContainerControl()
        {
            InitializeComponent();
            collectionManager = CollectionLibraryManager.GetInstance();
            this.PreviewKeyUp += new KeyEventHandler(LibraryItem_PreviewKeyup);
            this.SelectedItem = null;
        }

        #endregion Constructor

        #region Property

        /// <summary>
        /// Reads and writes go straight to the list view's ItemsSource, so there is no separate
        /// copy of the items.
        /// </summary>
        public override IEnumerable ListSource
        {
            set
            {
                /// call listview content.
                LibItemList.ItemsSource = value;
            }
            get
            {
                return LibItemList.ItemsSource;
            }
        }

        /// <summary>
        /// Seted by the outside,which type of the library it is.
        /// </summary>
        public virtual LibraryName LibName
        {
            set
            {
                m_libName = value;
            }
            get
            {
                return m_libName;
            }
        }

        /// <summary>
        /// Seted by the outside,parent window
        /// </summary>
        public Window ParentWindow
        {
            set
            {
                m_parentWindow = value;
            }
            get
            {
                return m_parentWindow;
            }
        }

        #endregion Property

        #region Public Methods

        #endregion Public Methods

        #region Event Delegate

        #region CreateItemEvent

        /// <summary>
        /// Tell parent window to open import window.
        /// </summary>
        public event CreateNewItemEventHandler CreateItemEvent;

        /// <summary>
        /// LibItemList CreateNewItemEvent throught this event trigger CreateItemEvent;
        /// </summary>
        private void LibItemList_CreateNewItemEvent()
        {
            // The event is raised only when something has subscribed; with no subscriber the
            // request is ignored.
            if (CreateItemEvent != null)
            {
                CreateItemEvent();
            }
        }

        #endregion CreateItemEvent

        #region SingleClickEvent

        /// <summary>
        /// Tell parent window to import the file.
        /// </summary>
        public event SingleClickEventHandler SingleClickEvent;

        private void LibItemList_SingleClickEvent(ILibraryItem item)
        {
            if (SingleClickEvent != null)
            {
                SingleClickEvent(item);
            }
        }

        /// <summary>
        /// remember last item which he pressed
        /// </summary>
        internal ILibraryItem SelectedItem = null;

        /// <summary>
        /// remember the item which is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="listviewItem"></param>
        private void LibItemList_SelectChangedEvent(object sender, object listviewItem)
        {
            // A null item or sender leaves the last selection unchanged rather than clearing it.
            if (listviewItem == null || sender == null)
            {
                return;
            }
            // A value that does not implement ILibraryItem sets SelectedItem to null.
            ILibraryItem item = listviewItem as ILibraryItem;
            this.SelectedItem = item;
        }

        #endregion SingleClickEvent

        #region Delete_CustomizedError

        /// <summary>
        /// Collection, picture and book items can always be deleted; video and virtual set items
        /// only when IsRemovable is true; any other library type never can.
        /// </summary>
        internal static bool IsValidBeDelete(ILibraryItem item)
        {
            bool result = false;
            switch (item.LibraryType)
            {
                ///delete item from collection library
                case LibraryName.Movies:
                ///delete item from picture library
                case LibraryName.Photo:
                ///delete item from book library
                case LibraryName.ImportClip:
                    result = true;
                    break;

                ///delete item from video library
                case LibraryName.Clips:
                ///delete item from virtual set library
                case LibraryName.Music:
                    if (item.IsRemovable)
                    {
                        result = true;
                    }
                    break;

                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Delete removes the selected item (see DeleteLibraryItem); a failure goes to CustomizedError.
        /// </summary>
        private void LibraryItem_PreviewKeyup(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete || this.SelectedItem == null)
            {
                return;
            }
            try
            {
                if (DeleteLibraryItem(this.SelectedItem))
                {
                    this.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                LibItemList_CustomizedError(ex);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Takes the item out of its library once the user agrees; false when IsValidBeDelete
        /// refuses it or the user says no. The trash of MainControl deletes through here too.
        /// </summary>
        internal static bool DeleteLibraryItem(ILibraryItem item)
        {
            if (!IsValidBeDelete(item))
            {
                return false;
            }
            string question = item.LibraryType == LibraryName.Movies ?
                Properties.Resources.MSG_AskRemoveMovieItem : Properties.Resources.MSG_AskRemoveLibraryItem;
            if (MessageBoxResult.Yes != MessageBoxWindow.Show(Application.Current.MainWindow, question,
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                return false;
            }
            CollectionLibraryManager.GetInstance().RemoveItem(item.UniqueID, item.LibraryType);
            return true;
        }

        public event CustomizedErrorHandler CustomizedError;

        /// <summary>
        /// Errors from the list view are passed on to the parent; with no subscriber they are
        /// dropped silently.
        /// </summary>
        private void LibItemList_CustomizedError(Exception ex)
        {
            if (CustomizedError != null)
            {
                CustomizedError(ex);
            }
        }

        #endregion Delete_CustomizedError

        #endregion Event Delegate

        private CollectionLibraryManager collectionManager;
    }
}
