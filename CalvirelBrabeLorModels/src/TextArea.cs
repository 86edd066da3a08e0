using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Represents a single text area in a literal element
    /// </summary>
    public class TextArea : INotifyPropertyChanged
    {
        /// <summary>
        /// The text-box default size width and height
        /// </summary>
        private const int SIZE = 8;

        /// <summary>
        /// Represents the event handler that is called on new text data
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises a NotifyPropertyChanged event
        /// </summary>
        /// <param name="info">The parameter that was changed</param>
        protected void NotifyPropertyChanged(string info)
        {
            // if we have any delegate attached, call it
            if (PropertyChanged != null)
            {
                // The name is passed as a string, so it must match the public property name
                // exactly or WPF bindings will not refresh.
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// TextMaxWidth counts characters, while the TextBound fields hold a position and a size.
        /// </summary>
        private double m_textMaxWidth;
        private double m_textBoundX;
        private double m_textBoundY;
        private double m_textBoundWidth;
        private double m_textBoundHeight;
        
        private double m_fontSize;
        private FontFamily m_font;
        private string m_textbody;
        private double m_angle;

        private TextAreaType m_type;

        /// <summary>
        /// Brushes.Black is a frozen shared brush, so it cannot be modified in place and must be
        /// replaced through the Color setter.
        /// </summary>
        private SolidColorBrush m_color = Brushes.Black;
        
        /// <summary>
        /// Initializes a new instance of the TextArea class
        /// </summary>
        public TextArea()
        {
            // Initializes fields to there default values
            m_angle = 0;            
            // The font is looked up by family name. If no font of that name is installed, WPF
            // falls back to a default font when rendering.
            m_font = new FontFamily("Y2K Neophyte");
            // FontSize starts at 10. TextBoundWidth, TextBoundHeight and TextMaxWidth stay at 0,
            // TextBody at null, and Type at Title, because none of them is set here.
            m_fontSize = 10;
            m_textBoundX = 0;
            m_textBoundY = 0;
        }
        
        /// <summary>
        /// Gets - sets the maximal width of the text (in char)
        /// </summary>
        public double TextMaxWidth
        {
            // Unlike the other properties except Type, setting this raises no PropertyChanged, so
            // bound views do not see the change.
            get { return m_textMaxWidth; }
            set { m_textMaxWidth = value; }
        }

        /// <summary>
        /// Gets - sets the relative x coordinate of the text-box in main literal panel
        /// </summary>
        public double TextBoundX
        {
            get { return m_textBoundX; }
            set
            {
                // The setters notify even when the new value equals the old one, so assigning the
                // same value still reaches listeners.
                m_textBoundX = value;
                NotifyPropertyChanged("TextBoundX");
            }
        }

        /// <summary>
        /// Gets - sets the relative y coordinate of the text-box in main literal panel
        /// </summary>
        public double TextBoundY
        {
            get { return m_textBoundY; }
            set
            {
                m_textBoundY = value;
                NotifyPropertyChanged("TextBoundY");
            }
        }

        /// <summary>
        /// Gets - sets the absolute width of the text-box
        /// </summary>
        public double TextBoundWidth
        {
            get { return m_textBoundWidth; }
            set
            {
                m_textBoundWidth = value;
                NotifyPropertyChanged("TextBoundWidth");
            }
        }

        /// <summary>
        /// Gets - sets the absolute height of the text-box
        /// </summary>
        public double TextBoundHeight
        {
            get { return m_textBoundHeight; }
            set
            {
                m_textBoundHeight = value;
                NotifyPropertyChanged("TextBoundHeight");
            }
        }

        /// <summary>
        /// Gets - sets the size of the displayed font
        /// </summary>
        public double FontSize
        {
            get { return m_fontSize; }
            set
            {
                m_fontSize = value;

                NotifyPropertyChanged("FontSize");
            }
        }

        /// <summary>
        /// Gets - sets the font that is going to be displayed
        /// </summary>
        public FontFamily Font
        {
            get { return m_font; }
            set
            {
                m_font = value;

                NotifyPropertyChanged("Font");
            }
        }

        /// <summary>
        /// Gets - sets the text that is going to be displayed
        /// </summary>
        public string TextBody
        {
            get { return m_textbody; }
            set
            {
                m_textbody = value;

                NotifyPropertyChanged("TextBody");
            }
        }

        /// <summary>
        /// Gets - sets the color of the displayed text
        /// </summary>
        public SolidColorBrush Color
        {
            get { return m_color; }
            set
            {
                m_color = value;

                NotifyPropertyChanged("Color");
            }
        }

        /// <summary>
        /// Gets - sets the rotation angle of the text-block in main literal panel
        /// </summary>
        public double Angle
        {
            get { return m_angle; }
            set
            {
                // The angle is stored as given with no wrap into 0 to 360, so 370 and 10 are kept
                // as different values.
                m_angle = value;
                
                NotifyPropertyChanged("Angle");
            }
        }        
        
        /// <summary>
        /// Gets - sets the type of the text block (title , director's name, etc)
        /// </summary>
        public TextAreaType Type
        {
            // Like TextMaxWidth, this setter raises no PropertyChanged.
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// Returns a copy of the instance
        /// </summary>
        /// <returns>Returns a copy of the instance</returns>
        public TextArea Copy()
        {
            // Each assignment goes through a setter, but the new instance has no handlers attached
            // yet, so the copy notifies no one.
            TextArea textArea = new TextArea();
            textArea.Angle = this.Angle;
            // The copy shares the Color brush and the FontFamily object with the source. Only the
            // numbers, the enum and the string reference are duplicated.
            textArea.Color = this.Color;            
            textArea.Font = this.Font;
            textArea.FontSize = this.FontSize;
            textArea.TextBody = this.TextBody;
            textArea.TextBoundHeight = this.TextBoundHeight;
            textArea.TextBoundWidth = this.TextBoundWidth;
            textArea.TextBoundX = this.TextBoundX;
            textArea.TextBoundY = this.TextBoundY;
            textArea.Type = this.Type;
            textArea.TextMaxWidth = this.TextMaxWidth;
            
            return textArea;
        }

        #region Properties enum
        /// <summary>
        /// TextBound, TextBoundXY and Unknown have no property of the same name on this class.
        /// TextMaxWidth and Type have no member in this enum.
        /// </summary>
        public enum Properties
        {
            Unknown,
            Angle,
            Font,
            FontSize,
            TextBound,
            TextBoundX,
            TextBoundY,
            TextBoundXY,
            TextBoundWidth,
            TextBoundHeight,
            TextBody,
            Color,
        }
        #endregion
        
        /// <summary>
        /// Determine whether a property is valid or not
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public static bool IsValidProperty(Properties property)
        {
            return true;
        }

    }
}
