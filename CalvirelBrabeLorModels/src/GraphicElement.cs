/*
 * Timeline element for a graphic that adds a position, a size and an angle to the text editing of
 * its base, and undoes both kinds of edit newest first. Each BeginEditGraphic or BeginEditText
 * call pushes a behavior marker, and BeginEditGraphic also pushes a snapshot of position, size and
 * angle. Undo pops the newest marker and either passes the call to the base text undo or restores
 * the newest snapshot. Each history list holds at most eight entries, dropping the oldest when
 * full.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.Models
{
    public class GraphicElement : BaseLiteralMovieElement, IGraphic
    {
        #region Constructors
        public GraphicElement(Guid graphicID, Guid uniqueID, BitmapSource bitmap, LibraryName type, string fullPath, string name, 
                                string description, List<TextArea> areas)
            : base(graphicID, uniqueID, bitmap, type, fullPath, name, description, areas)
        {
            m_graphicID = graphicID;
            // update graphic file convert to indicate a the position in image coordinate system.
            int width = 0;
            int height = 0;
            // Width and height are filled by reference from the image at fullPath and then passed
            // to GetCenterPosition. Its outputs become the starting position, and the size starts
            // as the same width and height.
            Images.GetImageSize(fullPath, ref width, ref height);

            int centerX = 0;
            int centerY = 0;
            Images.GetCenterPosition(width, height, ref centerX, ref centerY);
            m_position = new Point(centerX, centerY);
            m_size = new Size(width, height);

            m_angle = 0;
            m_behaviors = new List<EditBehavior>(8);
            m_parameters = new List<GraphicParameters>(8);
            
        }
        #endregion

        #region Public Methods

        #region Implements IGraphic

        public Guid GraphicID
        {
            get { return m_graphicID; }
        }
        
        public Point Position
        {
            get { return m_position; }
            set 
            { 
                m_position = value;
                NotifyPropertyChanged("Position");
            }
        }

        public Size Size
        {
            get { return m_size; }
            set 
            {
                m_size = value;
                NotifyPropertyChanged("Size");
            }
        }
        
        public double Angle
        {
            get { return m_angle; }
            set 
            { 
                m_angle = value;
                NotifyPropertyChanged("Angle");
            }
        }
        
        public void BeginEditGraphic()
        {
            // When eight snapshots are already held, the oldest is dropped, so at most eight
            // graphic edits can be undone.
            if (m_parameters.Count == 8)
            {
                m_parameters.RemoveAt(0);
            }

            GraphicParameters current = new GraphicParameters();
            current.Position = Position;
            current.Size = Size;
            current.Angle = Angle;

            m_parameters.Add(current);


            // indicate next undo operation to be a graphic behavior
            if (m_behaviors.Count == 8)
            {
                // The marker list is trimmed by its own count of eight, separately from the
                // snapshot list and from the base text history.
                m_behaviors.RemoveAt(0);
            }
            m_behaviors.Add(EditBehavior.Graphic);
           
        }
        
        public override void BeginEditText()
        {
            // The base method copies the current text area first; the Text marker then sends the
            // matching Undo to the base text undo.
            base.BeginEditText();
            if (m_behaviors.Count == 8)
            {
                m_behaviors.RemoveAt(0);
            }
            m_behaviors.Add(EditBehavior.Text);
        }

        public override void Undo()
        {
            if (m_behaviors.Count > 0)
            {
                EditBehavior behavior = m_behaviors[m_behaviors.Count - 1];
                // The marker is removed before branching, so it is used up even when no snapshot
                // is left to restore.
                m_behaviors.RemoveAt(m_behaviors.Count - 1);
                if (behavior == EditBehavior.Text)
                {
                    base.Undo();
                }
                // or empty behavior
                else if ((behavior == EditBehavior.Graphic) && (m_parameters.Count > 0))
                {
                    GraphicParameters parameters = m_parameters[m_parameters.Count - 1];
                    // The values are set through the properties, so Position, Size and Angle
                    // change notifications fire before the undo event.
                    Position = parameters.Position;
                    Size     = parameters.Size;
                    Angle    = parameters.Angle;
                    m_parameters.RemoveAt(m_parameters.Count - 1);

                    // Fires AfterUndo for the graphic path; on the text path, base.Undo raises it.
                    RaiseUndoEvent();
                }
		    }
        }
        #endregion
        #endregion

        #region Private Fields
        /// <summary>
        /// Marker kinds pushed onto m_behaviors. Graphic is zero, so it is also this enum's default
        /// value.
        /// </summary>
        private enum EditBehavior
        {
            Graphic = 0, // this is an edit behavior to graphic-self
            Text // this is an edit behavior to text-3 value
        }
        /// <summary>
        /// Snapshot taken by BeginEditGraphic. As a struct, it is stored in the list by value.
        /// </summary>
        private struct GraphicParameters
        {
            public Point Position;
            public Size  Size;
            public double Angle;
        }
        private Guid m_graphicID;
        private Point m_position;        
        private Size m_size;
        private double m_angle;
        private List<EditBehavior> m_behaviors;
        private List<GraphicParameters> m_parameters;
        #endregion
    }
}
