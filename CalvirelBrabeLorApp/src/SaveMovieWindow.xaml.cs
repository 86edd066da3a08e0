/*
 * Dialog that saves the current timeline as a new movie under a typed name. On OK, CloseWindow
 * rejects blank or already used names. SaveMovie then writes the timeline and registers the
 * movie's XML file in the Movies library. The window stays open after any rejection or failure so
 * the user can try again; cancel closes without saving.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.DAL;
using Calvirel.BrabeLor.Libraries;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor
{
    /// <summary>
    /// Interaction logic for SaveMovieWindow.xaml
    /// </summary>
    public partial class SaveMovieWindow : Window, IWindow
    {
        #region Private Members

        private MovieLibraryDAL m_movieLibraryDAL;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SaveMovieWindow()
        {
            InitializeComponent();

            m_movieLibraryDAL = MovieLibraryDAL.GetInstance();

            this.textBox1.BackgroundText = Properties.Resources.TEXT_SaveMovieTitle;
        }

        #endregion

        #region IWindow implementation

        /// <summary>
        /// Close the message window and set the dialog result.
        /// </summary>
        /// <param name="dialogresult">True for OK and false for CANCEL.</param>
        public void CloseWindow(bool dialogresult)
        {
            if (dialogresult)
            {
                // make sure it is not empty
                string movieTitle = this.textBox1.Text;
                // The null check comes first so Trim is never called on null; a name of only
                // spaces such as "   " trims to empty and is rejected. The untrimmed text is what
                // gets checked and saved.
                if (string.IsNullOrEmpty(movieTitle) || string.IsNullOrEmpty(movieTitle.Trim()))
                {
                    MessageBoxWindow.Show(this, Properties.Resources.MSG_NewMovieEmptyName);
                    return;
                }

                // make sure it does not exist
                if (this.m_movieLibraryDAL.IsMovieExists(movieTitle))
                {
                    MessageBoxWindow.Show(this, string.Format(Properties.Resources.MSG_NewMovieNameExist, movieTitle));
                    return;
                }

                // save the movie
                if(!SaveMovie(movieTitle))
                {
                    // Returning here keeps the dialog open; SaveMovie has already shown the user a
                    // failure message.
                    return;
                }
            }

            this.DialogResult = dialogresult;
            this.Close();
        }

        /// <summary>
        /// Returns true only when the timeline saved and the library returned a new item. Every
        /// failing path, including an exception, shows the same save-failed message, and only
        /// success shows the saved message.
        /// </summary>
        private bool SaveMovie(string movieName)
        {
            TimelineLibraryManager timelinelibrary = TimelineLibraryManager.GetInstance();
            CollectionLibraryManager movielibrary = CollectionLibraryManager.GetInstance();

            bool retval = false;

            try
            {
                if (timelinelibrary.SaveMovie(movieName) == true)
                {
                    string path = Folders.GetMovieXmlFile(movieName);

                    // init if not initialised
                    if (!movielibrary.IsLibraryInitialized(LibraryName.Movies))
                    {
                        // The Movies library is initialized on first use so AddItem has a library
                        // to add to.
                        movielibrary.InitilizeLibrary(LibraryName.Movies);
                    }

                    ILibraryItem item = movielibrary.AddItem(path, LibraryName.Movies, SourceType.UserCreated);

                    if (item != null)
                    {
                        MessageBoxWindow.Show(this, Properties.Resources.MSG_NewMovieSaved);
                        retval = true;
                    }
                    else
                    {
                        MessageBoxWindow.Show(this, Properties.Resources.MSG_MovieSaveFailed);
                    }
                }
                else
                {
                    MessageBoxWindow.Show(this, Properties.Resources.MSG_MovieSaveFailed);
                }
            }
            catch (Exception ex)
            {
                Trace.Error("SaveMovieWindow: Failed to save movie. ", ex);
                MessageBoxWindow.Show(this, Properties.Resources.MSG_MovieSaveFailed);
                retval = false;
            }

            return retval;
        }

        #endregion
    }
}
