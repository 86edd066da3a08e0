using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.Libraries
{
    /// <summary>
    /// One timeline track. Items play in list order; each item's Width is its Duration in pixels
    /// and its Margin.Left the gap in pixels after the item before it (always 0 on the clips track).
    /// </summary>
    public abstract class TimeLineLibrary
    {
        /// <summary>
        /// The TL* name a library item becomes on the timeline.
        /// </summary>
        public static readonly Dictionary<LibraryName, LibraryName> TimelineNames = new Dictionary<LibraryName, LibraryName>
        {
            { LibraryName.Clips, LibraryName.TLClips }, { LibraryName.ImportClip, LibraryName.TLClips },
            { LibraryName.Photo, LibraryName.TLPhoto }, { LibraryName.Transition, LibraryName.TLTransition },
            { LibraryName.Title, LibraryName.TLTitle }, { LibraryName.Credit, LibraryName.TLCredit },
            { LibraryName.Graphics, LibraryName.TLGraphics },
            { LibraryName.Music, LibraryName.TLMusic }, { LibraryName.SFX, LibraryName.TLSFX },
        };

        protected TimeLineLibrary(bool hasGaps, params LibraryName[] types)
        {
            m_hasGaps = hasGaps;
            m_types = types;
        }

        public ObservableCollection<IMovieElement> Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// Whether elements of this TL* name belong to this track.
        /// </summary>
        public bool IsTrackOf(LibraryName timelineName)
        {
            return m_types.Contains(timelineName);
        }

        public IMovieElement Find(Guid uniqueID)
        {
            return m_items.FirstOrDefault(item => item.UniqueID == uniqueID);
        }

        /// <summary>
        /// Move for an element of this track, Copy for a library item this track takes, else None.
        /// </summary>
        public DragDropEffects GetDragDropEffect(LibraryName libraryName, Guid uniqueID, DragDropEffects allowedEffects)
        {
            LibraryName timelineName;
            if (Find(uniqueID) != null)
            {
                return allowedEffects & DragDropEffects.Move;
            }
            if (TimelineNames.TryGetValue(libraryName, out timelineName) && IsTrackOf(timelineName))
            {
                return allowedEffects & DragDropEffects.Copy;
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// The timeline position where the element starts; the track's end for an element not on it.
        /// </summary>
        public TimeSpan GetVisibleTime(IMovieElement element)
        {
            TimeSpan time = TimeSpan.Zero;
            foreach (IMovieElement item in m_items)
            {
                time += GetGap(item);
                if (item == element)
                {
                    break;
                }
                time += item.Duration;
            }
            return time;
        }

        /// <summary>
        /// The end of the last element.
        /// </summary>
        public TimeSpan GetStopTime()
        {
            return m_items.Count == 0 ? TimeSpan.Zero : GetVisibleTime(m_items[m_items.Count - 1]) + m_items[m_items.Count - 1].Duration;
        }

        /// <summary>
        /// The element playing at the position, or null.
        /// </summary>
        public IMovieElement GetItemAt(TimeSpan position)
        {
            return m_items.FirstOrDefault(item => GetVisibleTime(item) <= position && position < GetVisibleTime(item) + item.Duration);
        }

        /// <summary>
        /// Puts the element at pixel x (before the element whose middle lies past x). On a track with
        /// gaps it starts at x and the next element keeps its place unless they would overlap.
        /// </summary>
        public void Insert(IMovieElement element, double x)
        {
            element.Width = SelfDefineConvert.ConvertTimeSpanToDouble(element.Duration);
            double end = 0;
            int index = 0;
            for (; index < m_items.Count; index++)
            {
                IMovieElement item = m_items[index];
                if (x < end + item.Margin.Left + item.Width / 2)
                {
                    break;
                }
                end += item.Margin.Left + item.Width;
            }
            double gap = m_hasGaps ? Math.Max(0, x - end) : 0;
            if (m_hasGaps && index < m_items.Count)
            {
                SetGap(m_items[index], Math.Max(0, m_items[index].Margin.Left - gap - element.Width));
            }
            SetGap(element, gap);
            m_items.Insert(index, element);
        }

        /// <summary>
        /// Takes the element out; the elements after it keep their places.
        /// </summary>
        public void Remove(IMovieElement element)
        {
            int index = m_items.IndexOf(element);
            if (m_hasGaps && index + 1 < m_items.Count)
            {
                SetGap(m_items[index + 1], m_items[index + 1].Margin.Left + element.Margin.Left + element.Width);
            }
            m_items.Remove(element);
        }

        /// <summary>
        /// Puts the element right after another, with no gap.
        /// </summary>
        public void InsertAfter(IMovieElement element, IMovieElement before)
        {
            element.Width = SelfDefineConvert.ConvertTimeSpanToDouble(element.Duration);
            SetGap(element, 0);
            m_items.Insert(m_items.IndexOf(before) + 1, element);
        }

        /// <summary>
        /// Multiplies the pixel widths and gaps after a zoom.
        /// </summary>
        public void UpdateItemsWidth(double ratio)
        {
            foreach (IMovieElement item in m_items)
            {
                item.Width *= ratio;
                SetGap(item, item.Margin.Left * ratio);
            }
        }

        /// <summary>
        /// The elements with their gaps in time, which neither zoom nor later edits change.
        /// </summary>
        public List<KeyValuePair<IMovieElement, TimeSpan>> GetState()
        {
            return m_items.Select(item => new KeyValuePair<IMovieElement, TimeSpan>(item, GetGap(item))).ToList();
        }

        /// <summary>
        /// Replaces the track's elements by the given ones with their gaps.
        /// </summary>
        public void SetState(IEnumerable<KeyValuePair<IMovieElement, TimeSpan>> state)
        {
            m_items.Clear();
            foreach (KeyValuePair<IMovieElement, TimeSpan> pair in state)
            {
                pair.Key.Width = SelfDefineConvert.ConvertTimeSpanToDouble(pair.Key.Duration);
                SetGap(pair.Key, SelfDefineConvert.ConvertTimeSpanToDouble(pair.Value));
                m_items.Add(pair.Key);
            }
        }

        /// <summary>
        /// Margin.Left over Width is the gap over Duration at every zoom, so the gap in time does not
        /// depend on the scale of the moment (it changes before the pixels follow).
        /// </summary>
        private static TimeSpan GetGap(IMovieElement item)
        {
            return TimeSpan.FromTicks((long)Math.Round(item.Duration.Ticks * item.Margin.Left / item.Width));
        }

        private static void SetGap(IMovieElement item, double left)
        {
            Thickness margin = item.Margin;
            margin.Left = left;
            item.Margin = margin;
        }

        private readonly ObservableCollection<IMovieElement> m_items = new ObservableCollection<IMovieElement>();
        private readonly bool m_hasGaps;
        private readonly LibraryName[] m_types;
    }
}
