using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.ComponentModel;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Basic class of library item
    /// </summary>
    public class BaseLibraryItem : ILibraryItem, IItem, INotifyPropertyChanged
	{
#region Constructors
        /// <summary>
        /// The constructor of all library item class.
        /// </summary>
        /// <param name="guid">the unique id for this item</param>
        /// <param name="name">the name of this item</param>
        /// <param name="description">the descritpion</param>
        /// <param name="startTime">start time</param>
        /// <param name="stopTime">stop time</param>
        /// <param name="thumbNail">the thumbnail of this item</param>
        /// <param name="libraryName">the library type</param>
        /// <param name="sourceType">the source type</param>
        public BaseLibraryItem(Guid guid, string name, string description, TimeSpan startTime, TimeSpan stopTime, BitmapSource thumbNail, LibraryName libraryName, SourceType sourceType)
        {
            // Arguments are checked only when no description is given; a non-empty description
            // skips every check below.
            if ((string.IsNullOrEmpty(description)))
            {
                // In that case an empty guid or a missing name is rejected.
                if ((guid == Guid.Empty) || string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException("Invalid arguments in creating BaseLibraryItem.");
                }
                // A zero stop time means no range and is accepted; otherwise stop must follow
                // start, so 5s..5s or 5s..3s throws.
                if ((stopTime != TimeSpan.Zero) && (stopTime <= startTime))
                {
                    throw new ArgumentException("Invalid time values when creating BaseLibraryItem.");
                }
            }

            m_id = guid;
            m_name = name;
            m_description = description;
            m_startTime = startTime;
            m_stopTime = stopTime;
            m_thumbNail = thumbNail;

            // FullPath stays empty here; subclasses set m_filePath after this constructor returns.
            libraryType = libraryName;
            m_sourceType = sourceType;
        }
#endregion

#region Public Properties
        /// <summary>
        /// Unique id
        /// </summary>
        public virtual Guid UniqueID
        {
            get { return m_id; }
        }
        /// <summary>
        /// The Name
        /// </summary>
        public virtual string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                // Only a real change raises events; Description is raised too because its built
                // text includes the name.
                if (m_name != value)
                {
                    m_name = value;
                    NotifyPropertyChanged("Name");
                    NotifyPropertyChanged("Description");
                }
            }
        }
        /// <summary>
        /// Full path
        /// </summary>
        public virtual string FullPath
        {
            get
            {
                return m_filePath;
            }
            set
            {
                m_filePath = value;
            }
        }
        /// <summary>
        /// The description
        /// </summary>
        public virtual string Description
        {
            get
            {
                // Import clips and sounds keep m_description exactly as passed in; every other
                // type rebuilds it on each read.
                switch (LibraryType)
                {
                    // for importClip and importSound, GUI gets file name from iFrame Query object
                    case LibraryName.ImportClip:
                        break;
                    case LibraryName.ImportSound:
                        break;
                    default:
                        {
                            StringBuilder builder = new StringBuilder();
                            // Two lines, e.g. start 2s and stop 7s with name "Beach" give
                            // "Duration: 00:00:05" then "Name: Beach". A zero stop time shows a
                            // negative duration.
                            builder.AppendFormat("{0}: {1}", Calvirel.BrabeLor.Models.Properties.Resources.TEXT_Duration, (StopTime - StartTime));
                            builder.AppendLine();
                            builder.AppendFormat("{0}: {1}", Calvirel.BrabeLor.Models.Properties.Resources.TEXT_Name, Name);

                            m_description = builder.ToString();
                        }
                        break;
                }
                return m_description;
            }
            // Value ignored; only raises PropertyChanged so bound controls read the getter again.
            set
            {
                NotifyPropertyChanged("Description");
            }
        }
        /// <summary>
        /// Thumbnail
        /// </summary>
        public virtual BitmapSource ThumbNail
        {
            get
            {
                return m_thumbNail;
            }
            set
            {
                m_thumbNail = value;
                NotifyPropertyChanged("ThumbNail");
            }
        }
		/// <summary>
        /// The start time
        /// </summary>
        public virtual TimeSpan StartTime
        {
            get { return m_startTime; }
        }
		/// <summary>
        /// Stop time
        /// </summary>
        public virtual TimeSpan StopTime
        {
            get { return m_stopTime; }
        }
        /// <summary>
        /// True unless a subclass clears m_isSplitable in its constructor.
        /// </summary>
        public virtual bool IsSplitSupported
        {
            get { return m_isSplitable; }
        }
        /// <summary>
        /// LibraryType
        /// </summary>
        public virtual LibraryName LibraryType
        {
            get { return libraryType; }
        }
        public SourceType SourceType
        {
            get { return m_sourceType; }
        }
        /// <summary>
        /// Installed items cannot be removed; every other SourceType value can.
        /// </summary>
        public bool IsRemovable
        {
            get 
            {
                bool ret = false;
                switch (m_sourceType)
                {
                    case SourceType.Installed:
                        ret = false;
                        break;
                    default:
                        ret = true;
                        break;
                }
                return ret; 
            }
        }
#endregion

#region Event
        /// <summary>
        /// Implement INotifyPropertyChanged interface
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
#endregion

#region Private Methods
        /// <summary>
        /// function to notify bound controls with a new property
        /// </summary>
        protected void NotifyPropertyChanged(string info)
        {
            // check event existence
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
#endregion

		#region Persistent Properties
		
        /// <summary>
        /// Uniqued id
        /// </summary>
        protected Guid m_id;
		
		#endregion
		
        #region Private Fields 
        /// <summary>
        /// Description
        /// </summary>
        protected string m_description;
        /// <summary>
        /// File path for run-time only when creating this library
        /// </summary>
        protected string m_filePath = string.Empty;
        /// <summary>
        /// Name
        /// </summary>
        protected string m_name = string.Empty;       
        /// <summary>
        /// Start time
        /// </summary>
        protected TimeSpan m_startTime = TimeSpan.Zero;
        /// <summary>
        /// stop time
        /// </summary>
        protected TimeSpan m_stopTime = TimeSpan.Zero;
        /// <summary>
        /// Thumbnail
        /// </summary>
        protected BitmapSource m_thumbNail;
        /// <summary>
        /// Library Type
        /// </summary>
        protected LibraryName libraryType;
        /// <summary>
        /// Defaults to true; graphics, movies and transitions set it to false.
        /// </summary>
        protected bool m_isSplitable = true;
        protected SourceType m_sourceType;
#endregion
    }
}
