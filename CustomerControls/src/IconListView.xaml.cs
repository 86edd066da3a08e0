/*
 * Icon list of library items that turns each left press into either a click or a drag. A press
 * records the item and point, a release raises the click, and a move past the system drag distance
 * starts a drag instead. Selection changes and the new-item button are forwarded as events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.PresentationHelper;

namespace Calvirel.BrabeLor.CustomerControls
{
    /// <summary>
    /// Icon view of library items. A click on an item raises SingleClickEvent; dragging an item
    /// starts a drag with "Type", "Guid" and "Offset" (0) that allows Copy, Move and Link. Errors
    /// of the drop targets come back out of the drag and are reported through CustomizedError.
    /// </summary>
    public partial class IconListView : ListView
    {
        /// <summary>
        /// The item under the last left press, or null. A release or a drag start clears it, so
        /// each press gives at most one click or one drag.
        /// </summary>
        private ILibraryItem m_pressedItem;

        /// <summary>
        /// Relative to this control, so it can be compared with later move positions for the drag
        /// threshold.
        /// </summary>
        private Point m_pressedPoint;

        public event CustomizedErrorHandler CustomizedError;

        public event SingleClickEventHandler SingleClickEvent;

        public event CreateNewItemEventHandler CreateNewItemEvent;

        public event SelectChangedEventHandler SelectChangedEvent;

        public IconListView()
        {
            InitializeComponent();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectChangedEvent != null)
            {
                // Raised after the base handling, so SelectedItem already holds the new selection.
                SelectChangedEvent(this, this.SelectedItem);
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            // The pressed item is found through the DataContext of the element hit, so a press on
            // anything that is not bound to a library item gives null.
            m_pressedItem = source == null ? null : source.DataContext as ILibraryItem;
            m_pressedPoint = e.GetPosition(this);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            ILibraryItem item = m_pressedItem;
            m_pressedItem = null;
            if (item != null && SingleClickEvent != null)
            {
                SingleClickEvent(item);
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            Vector moved = e.GetPosition(this) - m_pressedPoint;
            // The move is ignored only while both axes stay under the system's minimum drag
            // distances; going past either one starts the drag.
            if (m_pressedItem == null || e.LeftButton != MouseButtonState.Pressed
                || (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance))
            {
                return;
            }
            ILibraryItem item = m_pressedItem;
            // Cleared before the drag, so the release that ends it raises no click.
            m_pressedItem = null;
            DataObject data = new DataObject();
            data.SetData("Type", item.LibraryType);
            data.SetData("Guid", item.UniqueID);
            data.SetData("Offset", 0.0);
            try
            {
                // Blocks until the item is dropped or the drag is cancelled.
                DragDrop.DoDragDrop(this, data, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
            }
            catch (Exception ex)
            {
                if (CustomizedError != null)
                {
                    CustomizedError(ex);
                }
            }
        }

        private void NewItem_Click(object sender, RoutedEventArgs e)
        {
            if (CreateNewItemEvent != null)
            {
                CreateNewItemEvent();
            }
        }
    }
}
