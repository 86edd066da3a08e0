using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;

using Calvirel.BrabeLor.Models.Properties;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// This base class is for splitted item on time line.
    /// </summary>
    public class BaseTimelineItem : IMovieElement, IItem, INotifyPropertyChanged
    {
        #region Constructors
        /// <summary>
        /// The constructor
        /// </summary>
        public BaseTimelineItem(Guid uniqueID, BitmapSource bitmap, LibraryName type, string fullPath, string name, string description)
        {
            // The description argument is not stored here; Description is always rebuilt from the
            // name and Duration.
            m_guid = uniqueID;
            m_bitmapSource = bitmap;
            m_fullPath = fullPath;
            m_name = name;
            m_libraryType = type;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Name of this item
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set 
            {
                // Only a real change raises events; Description is raised too because its text
                // begins with the name.
                if (value != m_name)
                {
                    m_name = value;
                    NotifyPropertyChanged("Name");
                    NotifyPropertyChanged("Description");
                }
            }
        }
        /// <summary>
        /// Unique ID
        /// </summary>
        public Guid UniqueID
        {
            get { return m_guid; }
        }

		/// <summary>
        /// ThumbNail
        /// </summary>
        public BitmapSource ThumbNail
        {
            get { return m_bitmapSource; }
            // Raises ThumbNail on every set, even when the same bitmap is assigned again.
            set 
            { 
                m_bitmapSource = value;
                NotifyPropertyChanged("ThumbNail");
            }
        }

        /// <summary>
        /// Start point in reference video file
        /// </summary>
        public virtual TimeSpan ReferenceStartTime
        { 
            get { return m_referenceStartTime; }
            set 
            { 
                // Assigning Description only raises its PropertyChanged, so the tooltip re-reads
                // the new Duration.
                if (m_referenceStartTime != value)
                {
                    m_referenceStartTime = value;
                    Description = "";
                }
            }
        }

        /// <summary>
        /// Stop position in reference video file
        /// </summary>
        public virtual TimeSpan ReferenceStopTime
        { 
            get { return m_referenceStopTime; }
            set
            {
                if (m_referenceStopTime != value)
                {
                    m_referenceStopTime = value;
                    Description = "";
                }
            }
        }

        /// <summary>
        /// Duration
        /// </summary>
        public virtual TimeSpan Duration
        { 
            // Derived, not stored: start 00:00:02 and stop 00:00:07 give 00:00:05. It is negative
            // when stop is earlier than start.
            get { return m_referenceStopTime - m_referenceStartTime; }
        }
 
        /// <summary>
        /// Full path
        /// </summary>
        public string FullPath
        {
            get { return m_fullPath; }
        }
        
        /// <summary>
        /// Library type
        /// </summary>
        public LibraryName LibraryType
        {
            get { return m_libraryType; }
        }
        
        /// <summary>
        /// Width of this split-item in time-line
        /// </summary>
        public double Width
        {
            get { return m_width; }
            set 
            { 
                // Exact double comparison, so even a tiny change raises Width.
                if (m_width != value)
                {
                    m_width = value;
                    NotifyPropertyChanged("Width");
                }
            }
        }

        /// <summary>
        /// Margin of this spit-item in time-line
        /// </summary>
        public Thickness Margin
        {
            get { return m_margin; }
            set 
            {
                if (m_margin != value)
                {
                    m_margin = value;
                    NotifyPropertyChanged("Margin");
                }
            }
        }

        /// <summary>
        /// The description of this item
        /// </summary>
        public string Description
        {
            get
            {
                // Builds the name, a line break, then the localized duration label and value, e.g.
                // "Beach" then "Duration: 00:00:05".
                StringBuilder builder = new StringBuilder(m_name);
                builder.AppendLine();
                // the duration of split-element
                builder.AppendFormat("{0}: {1}", Resources.TEXT_Duration, Duration);

                return builder.ToString(); 
            }
            // The assigned value is ignored; this setter exists only to raise PropertyChanged for
            // Description.
            set
            {
                NotifyPropertyChanged("Description");
            }
        }
        /// <summary>
        /// Plain field with no change notification, so bound controls do not see updates.
        /// </summary>
        public bool IsEnabled
        {
            get { return m_isEnabled; }
            set { m_isEnabled = value; }
        }
		#endregion
		
		#region Public Methods
        /// <summary>
        /// Empty hook; subclasses that own temporary files override it and call this first.
        /// </summary>
        public virtual void Release()
        { }
        #endregion
		
		#region Implement INotifyPropertyChanged
        /// <summary>
        /// To notify bound controls about changed properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
		
		#region Private Method
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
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
		#region Properties
        /// <summary>
        /// the private variable of margin
        /// </summary>
        private Thickness m_margin = new Thickness();

        /// <summary>
        /// the reference video starting time of this item
        /// </summary>
        protected TimeSpan m_referenceStartTime = TimeSpan.Zero;
        /// <summary>
        /// the reference video stopping time of this item
        /// </summary>
        protected TimeSpan m_referenceStopTime = TimeSpan.Zero;
        /// <summary>
        /// enable flag
        /// </summary>
        protected bool m_isEnabled = true;
        #endregion

        #region Private Variables
        /// <summary>
        /// thumb nail in time-line
        /// </summary>
        private BitmapSource m_bitmapSource;
        /// <summary>
        /// the descriptin of this item
        /// </summary>
        private string m_description;
        /// <summary>
        /// the movie file path where this item speaks about
        /// it could be a video frame or ...
        /// </summary>
        protected string m_fullPath;
        /// <summary>
        /// name of this item. 
        /// it might be a stuff name or photo name or graphic name
        /// MOST IMPORTANT: a NON-EMPTY value
        /// </summary>
        private string m_name;
        /// <summary>
        /// the width of this item on the time line
        /// THIS VALUE DECIDE THE DURATION OF THIS ELEMENT
        /// </summary>
        private double m_width;

        /// <summary>
        /// the id of original library item.
        /// </summary>
        protected Guid m_guid;

        /// <summary>
        /// the type of libraty item.
        /// </summary>
        protected LibraryName m_libraryType;
        #endregion
    }
}
