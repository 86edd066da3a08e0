using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calvirel.BrabeLor.Libraries;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.PresentationHelper;

namespace Calvirel.BrabeLor.UserControls
{
    /// <summary>
    /// One track of the timeline: shows the elements of its track library, reports the selected
    /// element and lets an element be dragged (to another place on the timeline or to the trash).
    /// </summary>
    public partial class MoviesContainerControl : UserControl
    {
        private TimeLineLibrary m_timelineLibrary;

        /// <summary>
        /// Set while the selection is cleared from code, so that no SelectChangedEvent is raised.
        /// </summary>
        private bool m_isUnselecting = false;

        /// <summary>
        /// The item under the mouse when the left button went down, and the grab point inside it.
        /// </summary>
        private ListBoxItem m_dragItem;
        private Point m_dragStart;
        private double m_dragOffset;

        public MoviesContainerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with this track and the selected element, or null when the selection is cleared.
        /// </summary>
        public event SelectChangedEventHandler SelectChangedEvent;

        /// <summary>
        /// The model of this track; the track shows its Items.
        /// </summary>
        public TimeLineLibrary TimelineLibrary
        {
            get
            {
                return m_timelineLibrary;
            }
            set
            {
                m_timelineLibrary = value;
                listView.ItemsSource = value == null ? null : value.Items;
            }
        }

        /// <summary>
        /// A selected track (isUnselected false) drops its own margin and gives it to its items, an
        /// unselected one takes it back (itemMargin zero), so the items keep their place.
        /// </summary>
        public void SetItemsHeight(bool isUnselected, Thickness itemMargin)
        {
            listView.Padding = itemMargin;
        }

        public void UnselectListview()
        {
            m_isUnselecting = true;
            listView.SelectedIndex = -1;
            m_isUnselecting = false;
        }

        public void SelectItem(int index)
        {
            listView.SelectedIndex = index;
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!m_isUnselecting && SelectChangedEvent != null)
            {
                SelectChangedEvent(this, listView.SelectedItem);
            }
        }

        private void ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_dragItem = ItemsControl.ContainerFromElement(listView, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (m_dragItem != null)
            {
                m_dragStart = e.GetPosition(this);
                m_dragOffset = e.GetPosition(m_dragItem).X;
            }
        }

        /// <summary>
        /// Once the mouse has moved far enough with the button down, the element is dragged with
        /// its "Type", "Guid" and grab "Offset"; the timeline moves it, the trash deletes it.
        /// </summary>
        private void ListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (m_dragItem == null || e.LeftButton != MouseButtonState.Pressed)
            {
                m_dragItem = null;
                return;
            }
            Vector moved = e.GetPosition(this) - m_dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            IMovieElement element = m_dragItem.DataContext as IMovieElement;
            ListBoxItem source = m_dragItem;
            m_dragItem = null;
            if (element != null)
            {
                DataObject data = new DataObject();
                data.SetData("Type", element.LibraryType);
                data.SetData("Guid", element.UniqueID);
                data.SetData("Offset", m_dragOffset);
                DragDrop.DoDragDrop(source, data, DragDropEffects.Move | DragDropEffects.Link);
            }
        }
    }
}
