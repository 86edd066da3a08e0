/*
 * Dialog that asks for a movie title and a director name, with hint text shown in both boxes.
 * CloseWindow copies the typed text into MovieTitle and DirectorName only when confirmed, so
 * callers should read those properties after a true DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.DAL;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor
{
    /// <summary>
    /// Interaction logic for MakeMyMovieTitle.xaml
    /// </summary>
    public partial class MakeMyMovieTitle : Window, IWindow
    {
        #region Private Members

        /// <summary>
        /// These stay empty strings unless CloseWindow is called with true, so a cancelled dialog
        /// yields empty values rather than null.
        /// </summary>
        private string m_movieTitle = string.Empty;
        private string m_directorName = string.Empty;

        private MovieLibraryDAL m_movieLibraryDAL;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MakeMyMovieTitle()
        {
            InitializeComponent();

            m_movieLibraryDAL = MovieLibraryDAL.GetInstance();

            this.textBoxTitle.BackgroundText = Properties.Resources.TEXT_MMMTitle;
            this.textBoxName.BackgroundText = Properties.Resources.TEXT_MMMName;
        }

        #endregion

        #region Public Properties

        public string MovieTitle
        {
            get { return m_movieTitle; }
        }

        public string DirectorName
        {
            get { return m_directorName; }
        }

        #endregion

        #region IWindow implementation

        /// <summary>
        /// Close the message window and set the dialog result.
        /// </summary>
        /// <param name="dialogresult">True for OK and false for CANCEL.</param>
        public void CloseWindow(bool dialogresult)
        {
            // Copied before DialogResult is set, because setting DialogResult on a modal window
            // closes it.
            if (dialogresult)
            {
                m_movieTitle = this.textBoxTitle.Text;
                m_directorName = this.textBoxName.Text;
            }

            this.DialogResult = dialogresult;
            this.Close();
        }
        #endregion
    }
}
