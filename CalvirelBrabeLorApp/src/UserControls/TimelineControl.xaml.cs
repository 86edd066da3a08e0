/*
 * Hosts a timeline slider above three item containers (graphics, sounds, clips), each given its
 * own timeline library, plus three category toggles that decide which container is expanded. On
 * load the libraries are registered with the TimelineLibraryManager singleton, which later handles
 * adding and moving dropped items. A selection inside a container checks that container's category
 * and reports the item and its visible time through SelectChangedEvent. Callers on any thread set
 * the playhead through methods that marshal to the UI thread, and the slider's IsInvoked flag
 * keeps those programmatic moves from raising ValueChangedEvent.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Calvirel.BrabeLor.Utils;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Calvirel.BrabeLor.Libraries;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.CustomerControls;
using Calvirel.BrabeLor.PresentationHelper;
using Calvirel.BrabeLor.BLL;

namespace Calvirel.BrabeLor.UserControls
{
    public partial class TimeLineControl : UserControl
    {
        #region constructors

        public TimeLineControl()
        {
            // InitializeComponent must run first because it creates the three containers; each
            // container gets its own library here, before the Loaded handler hands them to the
            // manager.
            InitializeComponent();
            this.graphicsContainer.TimelineLibrary = new GraphicsTimeLineLibrary();
            this.soundsContainer.TimelineLibrary = new SoundTimeLineLibrary();
            this.clipsContainer.TimelineLibrary = new VideoTimeLineLibrary();
        }

        #endregion

        #region events
        /// <summary>
        /// Carries the Guid read from the drag data when a Movies item is dropped on the timeline.
        /// </summary>
        public delegate void BeforeLoadMovieEventHandler(Guid movieID);

        /// <summary>
        /// Occurs when before load movie  .
        /// </summary>
        public event BeforeLoadMovieEventHandler BeforeLoadMovie;

        public event TimelineSelectChangedEventHandler SelectChangedEvent;

        public event TimelineSelectChangedEventHandler UnselectChangedEvent;

        /// <summary>
        /// Raised for user-driven playhead changes: slider value changes not flagged as invoked,
        /// every thumb drag step, and drag completion.
        /// </summary>
        public event ValueChangedEventHandler ValueChangedEvent;
        #endregion

        #region members
        /// <summary>
        /// Last item selected in any container. It is kept so that checking a category later can
        /// report it again, and it is cleared when a container reports no selection or
        /// UnselectContainerByType reaches its default case.
        /// </summary>
        IMovieElement m_item = null;

        /// <summary>
        /// Copied from graphicsContainer on load and used as the collapsed margin for all three
        /// containers, while m_zeroMargin is the expanded one.
        /// </summary>
        private Thickness m_defaultContainerMargin;

        Thickness m_zeroMargin = new Thickness(0);

        /// <summary>
        /// Highlight fill while a drag the target can accept is over a container or the background.
        /// </summary>
        private Brush m_dragEnterBrush =
            new SolidColorBrush(Color.FromRgb(234, 67, 145));
        /// <summary>
        /// Normal fill of scrollViewerBG, restored after a drag leaves or drops and when the
        /// background is re-enabled.
        /// </summary>
        private Brush m_backgroundBrush =
            new SolidColorBrush(Color.FromRgb(253, 239, 245));

        private Brush m_disabledBrush =
            new SolidColorBrush(Color.FromRgb(243, 243, 243));

        public IMovieElement SelectedItem
        {
            get
            {
                return m_item;
            }
        }
        #endregion

        #region methods

        private void TimelineControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // IsInvoked is set by SetTimelineValueInternal just before it writes Value, so a
            // programmatic move is skipped here. The flag is then cleared so the next user change
            // raises the event.
            if (!timeline.IsInvoked && ValueChangedEvent != null)
            {
                ValueChangedEvent();
            }
            timeline.IsInvoked = false;
            e.Handled = true;
        }

        private void TimelineControl_MouseMove(object sender, MouseEventArgs e)
        {
            // With no button held, shows the time under the cursor and a vertical line from the
            // cursor down to the bottom of timelineGrid. While dragging with the left button, the
            // hint is hidden instead.
            if (e.LeftButton == MouseButtonState.Released)
            {
                timelineToolTipText.Visibility = Visibility.Visible;
                timelineToolTipPath.Visibility = Visibility.Visible;
                Point pt = Mouse.GetPosition(timeline);
                double pX = pt.X;
                double pY = Mouse.GetPosition(timeline).Y;
                // The same 7-unit shift is used for the converted time and for the line's X, so
                // the displayed time matches where the line is drawn.
                string strValue = SelfDefineConvert.ConvertDoubleToTimeSpan(pX - 7).ToString();
                strValue = SelfDefineConvert.FormatString(strValue, 3);
                timelineToolTipText.txtToolTip.Text = strValue;
                timelineToolTipText.UserControlToolTipX = pX + 10;
                timelineToolTipText.UserControlToolTipY = pY + 10;
                // The height is only updated while positive. For example, with ActualHeight 100
                // and pY 98 the result is 0, so the line keeps its previous height.
                if (timelineGrid.ActualHeight - pY - 2 > 0)
                {
                    timelineToolTipPath.Height = timelineGrid.ActualHeight - pY - 2;
                }
                timelineToolTipPath.UserControlToolTipX = pX - 7;
                timelineToolTipPath.UserControlToolTipY = pY + 12;
            }
            else if (timelineToolTipText.Visibility == Visibility.Visible)
            {
                // MouseLeave hides the hint but also zeroes the glow, so the glow is set back to 1
                // afterwards because the mouse is still over the control.
                TimelineControl_MouseLeave(sender, e);
                pinkGlow.Opacity = 1;
            }
            e.Handled = true;
        }

        private void TimelineControl_MouseLeave(object sender, MouseEventArgs e)
        {
            timelineToolTipText.Visibility = Visibility.Hidden;
            timelineToolTipPath.Visibility = Visibility.Hidden;
            pinkGlow.Opacity = 0;
            e.Handled = true;
        }

        private void TimelineControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The slider binds to the TimeLineControlManager singleton, and the manager's library
            // references point at the instances created in the constructor, so later drops and
            // selections share the same libraries.
            this.timeline.DataContext = TimeLineControlManager.GetInstance();
            this.m_defaultContainerMargin = this.graphicsContainer.Margin;

            TimelineLibraryManager manager = TimelineLibraryManager.GetInstance();
            manager.GraphicsLibrary = graphicsContainer.TimelineLibrary;
            manager.SoundLibrary = soundsContainer.TimelineLibrary;
            manager.ClipsLibrary = clipsContainer.TimelineLibrary;
            e.Handled = true;
        }

        private void Timeline_ThumbDragDelta(DragDeltaEventArgs e)
        {

            // When the thumb reaches the maximum, the manager is told, so it can react to the end
            // of the timeline being reached.
            if (this.timeline.Value == this.timeline.Maximum)
            {
                TimeLineControlManager.GetInstance().MaxValueChanged();
            }
            Point mousePoint = Mouse.GetPosition(this);
            // Auto-scrolls while dragging: past the control's right edge it scrolls two lines
            // right, and at or left of the left column's width it scrolls two lines left.
            if (mousePoint.X >= this.ActualWidth)
            {
                this.scrollViewer.LineRight();
                this.scrollViewer.LineRight();
            }
            else if (mousePoint.X <= this.leftColumn.Width.Value)
            {
                this.scrollViewer.LineLeft();
                this.scrollViewer.LineLeft();
            }

            Trace.Warning("timeline control drag delta {0}", e.HorizontalChange);
            // Raised on every drag step regardless of IsInvoked, so listeners follow the thumb
            // while it moves.
            if (this.ValueChangedEvent != null)
            {
                this.ValueChangedEvent();
            }
        }

        private void Timeline_ThumbDragCompleted(DragCompletedEventArgs e)
        {
            if (this.ValueChangedEvent != null)
            {
                this.ValueChangedEvent();
            }
        }

        private void Container_SelectChangedEvent(object sender, object listviewItem)
        {
            MoviesContainerControl container = sender as MoviesContainerControl;
            if (container == null)
            {
                return;
            }
            // A null item means the container cleared its selection. Listeners receive a null item
            // with zero time, and the remembered item is dropped.
            if (listviewItem == null)
            {
                SelectChangedEvent(this, null, TimeSpan.Zero);
                m_item = null;
                return;
            }
            // m_item is stored before any category is checked, because checking a category runs
            // SelectContainer, which reads m_item to report the new selection.
            m_item = listviewItem as IMovieElement;
            bool isChecked = false;
            TimeSpan visibleTime;
            // If the container's category is already checked, the selection is reported below.
            // Otherwise checking it hands reporting to the Checked path through SelectContainer,
            // so the item is reported once. A sender matching none of the three containers is
            // stored but not reported.
            if (container == clipsContainer)
            {
                if (clipsCategory.IsChecked.Value)
                {
                    isChecked = true;
                }
                else
                {
                    clipsCategory.IsChecked = true;
                }
            }
            else if (container == graphicsContainer)
            {
                if (graphicsCategory.IsChecked.Value)
                {
                    isChecked = true;
                }
                else
                {
                    graphicsCategory.IsChecked = true;
                }
            }
            else if (container == soundsContainer)
            {
                if (soundsCategory.IsChecked.Value)
                {
                    isChecked = true;
                }
                else
                {
                    soundsCategory.IsChecked = true;
                }
            }
            if (isChecked && this.SelectChangedEvent != null)
            {
                // The visible time comes from the container's own library, so each container type
                // decides the time reported for its items.
                visibleTime = container.TimelineLibrary.GetVisibleTime(m_item);
                SelectChangedEvent(this, m_item, visibleTime);
            }
        }

        private void GraphicsCategory_Checked(object sender, RoutedEventArgs e)
        {
            SelectContainer(this.graphicsContainer);
            e.Handled = true;
        }

        private void GraphicsCategory_Unchecked(object sender, RoutedEventArgs e)
        {
            UnselectContainer(this.graphicsContainer);
            e.Handled = true;
        }

        private void ClipsCategory_Checked(object sender, RoutedEventArgs e)
        {
            SelectContainer(this.clipsContainer);
            e.Handled = true;
        }

        private void ClipsCategory_UnChecked(object sender, RoutedEventArgs e)
        {
            UnselectContainer(this.clipsContainer);
            e.Handled = true;
        }

        private void SoundsCategory_Checked(object sender, RoutedEventArgs e)
        {
            SelectContainer(this.soundsContainer);
            e.Handled = true;
        }

        private void SoundsCategory_UnChecked(object sender, RoutedEventArgs e)
        {
            UnselectContainer(this.soundsContainer);
            e.Handled = true;
        }

        /// <summary>
        /// Checks the toggles in the order clips, sounds, graphics and returns the first one that
        /// is checked, or null when none is. HasValue is tested because IsChecked is nullable.
        /// </summary>
        private MoviesContainerControl SelectedContainer
        {
            get
            {
                MoviesContainerControl container;
                if (this.clipsCategory.IsChecked.HasValue && 
                    this.clipsCategory.IsChecked.Value)
                {
                    container = this.clipsContainer;
                }
                else if (this.soundsCategory.IsChecked.HasValue && this.soundsCategory.IsChecked.Value)
                {
                    container = this.soundsContainer;
                }
                else if (this.graphicsCategory.IsChecked.HasValue && this.graphicsCategory.IsChecked.Value)
                {
                    container = this.graphicsContainer;
                }
                else
                {
                    container = null;
                }
                return container;
            }
        }

        private void SelectContainer(MoviesContainerControl container)
        {
            LogZoom(container);
            // The remembered item is reported only if it belongs to this container's library. This
            // keeps an item from another container from being announced when a different category
            // is checked.
            if (this.SelectChangedEvent != null && this.m_item != null && container.TimelineLibrary.Items.Contains(m_item))
            {
                TimeSpan time = container.TimelineLibrary.GetVisibleTime(m_item);
                this.SelectChangedEvent(this, m_item, time);
            }
            // Expanding sets the margin to zero and passes the default margin to SetItemsHeight.
            // UnselectContainer applies the reverse pair, so the two must stay mirrored.
            container.Margin = m_zeroMargin;
            container.SetItemsHeight(false, m_defaultContainerMargin);
        }

        private void UnselectContainer(MoviesContainerControl container)
        {
            LogZoom(container);
            // Collapsing also clears the list selection in that container.
            container.UnselectListview();
            container.Margin = m_defaultContainerMargin;
            container.SetItemsHeight(true, m_zeroMargin);
        }

        private void LogZoom(MoviesContainerControl container)
        {
        }

        /// <summary>
        /// Clears the selection in the two containers that do not hold the given type, leaving the
        /// matching container's selection alone. TLTitle, TLCredit and any other type fall to the
        /// default case, which forgets the remembered item and unchecks all three categories.
        /// </summary>
        public void UnselectContainerByType(LibraryName itemType)
        {
            switch (itemType)
            {
                case LibraryName.TLGraphics:
                    this.clipsContainer.UnselectListview();
                    this.soundsContainer.UnselectListview();
                    break;
                case LibraryName.TLClips:
                case LibraryName.TLPhoto:
                case LibraryName.TLTransition:
                    this.graphicsContainer.UnselectListview();
                    this.soundsContainer.UnselectListview();

                    break;
                case LibraryName.TLMusic:
                case LibraryName.TLSFX:
                    this.graphicsContainer.UnselectListview();
                    this.clipsContainer.UnselectListview();
                    break;
                default:
                    this.m_item = null;
                    this.SetRadioButtons(false, false, false);
                    break;
            }
        }

        private void SetRadioButtons(bool isGraphicChecked, bool isClipChecked, bool isSoundChecked)
        {
            // Dispatcher.Invoke is synchronous, so callers off the UI thread wait until the
            // toggles are set.
            if (this.Dispatcher.CheckAccess())
            {
                SetRadioButtonCheck(isGraphicChecked, isClipChecked, isSoundChecked);
            }
            else
            {
                this.Dispatcher.Invoke(new SetRadioButtonDelegate(this.SetRadioButtonCheck),
                    isGraphicChecked, isClipChecked, isSoundChecked);
            }
        }

        private void SetRadioButtonCheck(bool isGraphicChecked, bool isClipChecked, bool isSoundChecked)
        {
            // Unchecking a toggle that was checked goes through its Unchecked handler and
            // collapses that container.
            this.graphicsCategory.IsChecked = isGraphicChecked;
            this.clipsCategory.IsChecked = isClipChecked;
            this.soundsCategory.IsChecked = isSoundChecked;
        }

        private delegate void SetRadioButtonDelegate(bool isGraphicChecked, bool isClipChecked, bool isSoundChecked);
        #endregion

        #region Value getter/setter

        /// <summary>
        /// Gets the timeline value.
        /// </summary>
        /// <value>The timeline value.</value>
        public TimeSpan TimelineValue
        {
            // Reads the slider directly, without marshaling to the UI thread the way the setters
            // do.
            get
            {
                return this.timeline.TimeValue;
            }
        }

        /// <summary>
        /// Sets the timeline value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetTimelineValue(TimeSpan value, bool isInvoked)
        {
            // Same-thread callers set the value at once. Others are marshaled synchronously
            // through the dispatcher.
            if (this.Dispatcher.CheckAccess())
            {
                SetTimelineValueInternal(value, isInvoked);
            }
            else
            {
                this.Dispatcher.Invoke(new SetValueEventHandler(this.SetTimelineValueInternal), value, isInvoked);
            }
        }

        /// <summary>
        /// Sets the timeline value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="duration">The duration of the timeline.</param>
        public void SetTimelineValue(TimeSpan value, TimeSpan duration, bool isInvoked)
        {
            // An unchanged value returns at once, before any scrolling. Off the UI thread, only
            // the value is set and the scroll adjustment below is skipped.
            if (value == this.timeline.TimeValue)
            {
                return;
            }
            if (this.Dispatcher.CheckAccess())
            {
                if (duration != TimeSpan.Zero)
                {
                    // localValue is the step from the current slider position to the new one,
                    // converted to a time of day and back to slider units.
                    double localValue = value.TotalSeconds * SelfDefineConvert.UNITSPERSECOND - timeline.Value;
                    TimeSpan downValue = SelfDefineConvert.ConvertDoubleToDateTime(localValue).TimeOfDay;
                    localValue = SelfDefineConvert.ConvertTimeSpanToDouble(downValue);
                    double durationTime = SelfDefineConvert.ConvertTimeSpanToDouble(duration);
                    // currTime is the playhead position before this call, because the new value is
                    // written only at the end.
                    double currTime = SelfDefineConvert.ConvertTimeSpanToDouble(this.timeline.TimeValue);
                    // The playhead is left of the view, so the view scrolls to it.
                    if (this.scrollViewer.HorizontalOffset > currTime)
                    {
                        this.scrollViewer.ScrollToHorizontalOffset(currTime);

                    }
                    else if (this.scrollViewer.HorizontalOffset + this.scrollViewer.ActualWidth <= currTime)
                    {
                        if (durationTime - currTime <= this.scrollViewer.ActualWidth)
                        {
                            this.scrollViewer.ScrollToHorizontalOffset(durationTime - this.scrollViewer.ActualWidth);
                        }
                        else
                        {
                            this.scrollViewer.ScrollToHorizontalOffset(currTime);
                        }
                    }
                    else
                    {
                        // The playhead is in view. The content hidden to the right is scrolled by
                        // the share of the remaining time this step covers. For example, duration
                        // 1000, offset 100, width 400, currTime 300 and step 70 give 500 × 70 /
                        // 700 = 50, so the offset becomes 150.
                        double changedValue = (durationTime - this.scrollViewer.HorizontalOffset - this.scrollViewer.ActualWidth) * localValue / (durationTime - currTime);
                        // Scrolling happens only when content extends past the right edge of the
                        // view.
                        if (durationTime > this.scrollViewer.ActualWidth + this.scrollViewer.HorizontalOffset)
                        {
                            double curValue = Math.Round(changedValue + this.scrollViewer.HorizontalOffset, MidpointRounding.AwayFromZero);
                            this.scrollViewer.ScrollToHorizontalOffset(curValue);
                        }
                    }

                }
                SetTimelineValueInternal(value, isInvoked);

            }
            else
            {
                this.Dispatcher.Invoke(new SetValueEventHandler(this.SetTimelineValueInternal), value, isInvoked);
            }
        }

        /// <summary>
        /// Gets the timeline value internal.
        /// </summary>
        /// <returns></returns>
        private TimeSpan GetTimeLineValueInternal()
        {
            return this.timeline.TimeValue;
        }

        /// <summary>
        /// Scrolls the timeline to the given offset.
        /// </summary>
        /// <param name="offset">The horizontal offset.</param>
        /// <param name="isOffset">if set to <c>true</c> [is offset].</param>
        public void SetTimeLineLocation(double offset, bool isOffset)
        {
            // When isOffset is false, nothing happens.
            if (isOffset)
            {
                this.scrollViewer.ScrollToHorizontalOffset(offset);
            }
        }
        private delegate TimeSpan GetValueEventHandler(bool isInvoked);
        private delegate void SetValueEventHandler(TimeSpan value, bool isInvoked);
        /// <summary>
        /// Sets the timeline value internal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="isInvoked">if set to <c>true</c> [is invoked].</param>
        private void SetTimelineValueInternal(TimeSpan value, bool isInvoked)
        {
            // The flag must be set before Value, because writing Value can raise the ValueChanged
            // handler, which reads the flag and then clears it.
            this.timeline.IsInvoked = isInvoked;
            // Slider units are seconds times UNITSPERSECOND, the same scale the three-argument
            // overload uses for its step.
            this.timeline.Value = value.TotalSeconds * SelfDefineConvert.UNITSPERSECOND;

            // A zero time also rewinds the view to the start.
            if (value == TimeSpan.Zero)
            {
                this.scrollViewer.ScrollToHorizontalOffset(0);
            }
        }

        /// <summary>
        /// Sets the selected item.
        /// </summary>
        /// <param name="uniqueID">The unique ID.</param>
        /// <param name="libraryName">Name of the library.</param>
        public void SetSelectedItem(Guid uniqueID, LibraryName libraryName)
        {
            // TLClips, TLPhoto, TLTransition, TLTitle and TLCredit all live in the clips
            // container. Any other library name selects nothing, although the index is still
            // looked up.
            int index = TimelineLibraryManager.GetInstance().GetIndex(uniqueID, libraryName);
            MoviesContainerControl container = null;
            switch (libraryName)
            {
                case LibraryName.TLClips:

                case LibraryName.TLPhoto:

                case LibraryName.TLTransition:
                case LibraryName.TLTitle:
                case LibraryName.TLCredit:
                    container = this.clipsContainer;
                    break;
                case LibraryName.TLGraphics:
                    container = this.graphicsContainer;
                    break;
                case LibraryName.TLMusic:
                case LibraryName.TLSFX:
                    container = this.soundsContainer;
                    break;
            }
            if (container != null)
            {
                container.SelectItem(index);
            }
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        public string MovieName
        {
            set
            {
                this.textMovieName.Text = value;
            }
            get
            {
                return this.textMovieName.Text;
            }
        }

        #endregion

        #region drag and drop methods
        protected virtual void List_DragEnter(object sender, DragEventArgs e)
        {
            // Drag data must carry "Type" and "Guid" entries, and List_Drop also needs "Offset".
            // Files from outside carry none and cannot be dropped here.
            if (!e.Data.GetDataPresent("Type"))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            // For library items, the target container's library decides the effect, and the
            // container is highlighted only when that effect is Copy. A Movies drag is always
            // accepted as Copy and highlights the whole background instead.
            LibraryName libraryName = (LibraryName)e.Data.GetData("Type");
            Guid guid = new Guid(e.Data.GetData("Guid").ToString());
            MoviesContainerControl container=sender as MoviesContainerControl;

            if (libraryName!=LibraryName.Movies)
            {
                e.Effects = container.TimelineLibrary.GetDragDropEffect(libraryName, guid, e.AllowedEffects);
                DropTargetHelper.DragEnter(Application.Current.MainWindow, e.Data, e.GetPosition(container),e.Effects);

                if (e.Effects == DragDropEffects.Copy)
                {
                    container.Background = m_dragEnterBrush;
                }
            }
            else
            {
                e.Effects = DragDropEffects.Copy;
                DropTargetHelper.DragEnter(Application.Current.MainWindow, e.Data, e.GetPosition(container), e.Effects);
                scrollViewerBG.Fill = m_dragEnterBrush;
            }
            e.Handled = true;
        }

        protected virtual void List_DragLeave(object sender, DragEventArgs e)
        {
            // The drag image is cleared before the Type check, so it is removed even for data this
            // control rejects.
            DropTargetHelper.DragLeave(e.Data);
            if (!e.Data.GetDataPresent("Type"))
            {
                return;
            }
            LibraryName libraryName = (LibraryName)e.Data.GetData("Type");
            if (libraryName != LibraryName.Movies)
            {
                MoviesContainerControl container = sender as MoviesContainerControl;
                container.Background = Brushes.Transparent;
            }
            else
            {
                scrollViewerBG.Fill = m_backgroundBrush;
            }
            e.Handled = true;
        }

        protected virtual void List_DragOver(object sender, DragEventArgs e)
        {
            // Recomputes the effect exactly as DragEnter does on each move, without touching the
            // highlight.
            if (!e.Data.GetDataPresent("Type"))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            LibraryName libraryName = (LibraryName)e.Data.GetData("Type");
            Guid guid = new Guid(e.Data.GetData("Guid").ToString());
            MoviesContainerControl container = sender as MoviesContainerControl;

            if (libraryName!= LibraryName.Movies)
            {
                e.Effects = container.TimelineLibrary.GetDragDropEffect(libraryName, guid, e.AllowedEffects);

                DropTargetHelper.DragOver(e.GetPosition(container),e.Effects);
            }
            else
            {
                e.Effects = DragDropEffects.Copy;
                DropTargetHelper.DragOver(e.GetPosition(container), e.Effects);
            }
            e.Handled = true;
        }

        protected virtual void List_Drop(object sender, DragEventArgs e)
        {
            // All three entries are read directly, including Offset, which the enter and over
            // handlers never check.
            LibraryName libraryName = (LibraryName)e.Data.GetData("Type");
            Guid guid = new Guid(e.Data.GetData("Guid").ToString());
            double offset=(double)e.Data.GetData("Offset");
            TimelineLibraryManager manager = TimelineLibraryManager.GetInstance();
            if (libraryName != LibraryName.Movies)
            {
                MoviesContainerControl container = sender as MoviesContainerControl;
                // The effect is asked for again at drop time rather than taken from the last
                // DragOver.
                e.Effects = container.TimelineLibrary.GetDragDropEffect(libraryName, guid, e.AllowedEffects);
                Point point = e.GetPosition(container);

                if (e.Effects != DragDropEffects.Move)
                {
                    DropTargetHelper.Drop(e.Data, point, e.Effects);
                }
                // A copy adds a fresh library item at the drop X. Any other effect moves the
                // existing item so that its drop point is shifted left by the Offset from the drag
                // data. For example, a drop at X 300 with Offset 40 places it at 260.
                if (e.Effects == DragDropEffects.Copy)
                {
                    container.Background = Brushes.Transparent;
               
                    ILibraryItem copy = CollectionLibraryManager.GetInstance().GetLibraryItem(libraryName, guid);
                    manager.AddItem(copy, point.X);
                }

                
                else
                {
                    manager.SwitchItem (guid,libraryName,point.X-offset,null,true );
                }

            }
            else
            {
                // A dropped movie is not added to the timeline. The background and drag image are
                // reset, and loading is left to BeforeLoadMovie listeners.
                scrollViewerBG.Fill = m_backgroundBrush;
                DropTargetHelper.DragLeave();
               
                if (this.BeforeLoadMovie != null)
                {
                    this.BeforeLoadMovie(guid);
                }
            }
            // Runs after every drop that reaches this point, so the slider's width follows the
            // manager's largest value after adding, moving or loading.
            TimeLineControlManager.GetInstance().SetTimeLineWidth(manager.GetMaxValue());
        }

        public event CreateNewItemEventHandler CreateNewMovie;

        /// <summary>
        /// Only raises CreateNewMovie; creating the movie is left to its listeners.
        /// </summary>
        private void BtnNewMovie_Click(object sender, RoutedEventArgs e)
        {
            if (this.CreateNewMovie != null)
            {
                this.CreateNewMovie();
            }
        }

        #endregion

        private void TimelineControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The glow is shown on enter and turned off by MouseLeave, and MouseMove turns it back
            // on while a left-button drag hides the hint.
            pinkGlow.Opacity = 1;
        }

        public event SliderMouseUpEventHandler SliderMouseUp;
        public delegate void SliderMouseUpEventHandler(TimeSpan currentTime);
        private void Timeline_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reports the time at release only when the sender is a TimeLine, so listeners get the
            // final position after a click or drag.
            TimeLine timeline = sender as TimeLine;
            if (timeline != null)
            {
                if (this.SliderMouseUp != null)
                {
                    this.SliderMouseUp(timeline.TimeValue);
                }
            }
        }

        private void scrollViewerBG_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the background fill in step with IsEnabled: the normal pink fill when enabled
            // and grey when disabled.
            if (this.scrollViewerBG.IsEnabled)
            {
                this.scrollViewerBG.Fill = this.m_backgroundBrush;
            }
            else
            {
                this.scrollViewerBG.Fill = this.m_disabledBrush;
            }
        }
    }
}
