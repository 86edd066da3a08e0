using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Calvirel.BrabeLor.DAL;
using Calvirel.BrabeLor.Libraries;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.MovieEngine;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// The movie on the timeline: its three tracks, the edits made to them (each recorded for
    /// undo), saving, loading, Make My Movie and export.
    /// </summary>
    public class TimelineLibraryManager
    {
        /// <summary>
        /// The length of an element whose library item has none, such as a photo or a graphic.
        /// </summary>
        public static readonly TimeSpan DEFAULTDURATION = TimeSpan.FromSeconds(5);

        public static TimelineLibraryManager GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new TimelineLibraryManager();
            }
            return s_instance;
        }

        #region Events
        public event TimelineChangedEventHandler TimelineChanged;
        public event MovieLoadEventHandler MovieLoaded;
        public event NoValidClipsEventHandler OnNoValidClips;
        public event ExportProgressEventHandler ExportProgressChanged;
        public event ExportFinishedEventHandler ExportFinished;
        #endregion

        #region Properties
        /// <summary>
        /// The track models; TimelineControl hands over the ones its tracks show.
        /// </summary>
        public TimeLineLibrary GraphicsLibrary { get; set; }
        public TimeLineLibrary ClipsLibrary { get; set; }
        public TimeLineLibrary SoundLibrary { get; set; }

        /// <summary>
        /// Null or empty while the movie is untitled.
        /// </summary>
        public string CurrentMovieName { get; private set; }
        public string CurrentMovieTitle { get; set; }
        public string CurrentMovieDirector { get; set; }

        public bool IsUnsaved { get; private set; }

        public bool IsTimelineEmpty
        {
            get { return Tracks.All(track => track.Items.Count == 0); }
        }

        private IEnumerable<TimeLineLibrary> Tracks
        {
            get { return new TimeLineLibrary[] { ClipsLibrary, GraphicsLibrary, SoundLibrary }; }
        }
        #endregion

        #region Editing
        /// <summary>
        /// The length of the movie: the end of the longest track.
        /// </summary>
        public TimeSpan GetMaxValue()
        {
            return Tracks.Max(track => track.GetStopTime());
        }

        /// <summary>
        /// Rescales the elements after a zoom; both ratios are new over old.
        /// </summary>
        public void UpdateItemsWidth(double widthRatio, double unitRatio)
        {
            foreach (TimeLineLibrary track in Tracks)
            {
                track.UpdateItemsWidth(widthRatio * unitRatio);
            }
        }

        /// <summary>
        /// Puts a new element made from the library item at pixel x of its track.
        /// </summary>
        public void AddItem(ILibraryItem item, double x)
        {
            if (item == null)
            {
                return;
            }
            LibraryName type = TimeLineLibrary.TimelineNames[item.LibraryType];
            TitleItem title = item as TitleItem;
            GraphicItem graphic = item as GraphicItem;
            IMovieElement element = MovieXML.CreateElement(type, item.UniqueID, Guid.NewGuid(), item.FullPath, item.StartTime,
                item.StopTime > item.StartTime ? item.StopTime : item.StartTime + DEFAULTDURATION,
                item.ThumbNail ?? MediaReader.GetThumbNail(item.FullPath), item.Name,
                title != null ? title.SupportedAreas : graphic != null ? graphic.SupportedAreas : null);
            TimeLineLibrary track = Tracks.First(t => t.IsTrackOf(type));
            Change(UndoType.AddNew, element, track, true, delegate { track.Insert(element, x); }, null);
        }

        /// <summary>
        /// Moves an element of the timeline to pixel x of its track, or before target when one is
        /// given; isRecorded says whether undo records the move.
        /// </summary>
        public void SwitchItem(Guid uniqueID, LibraryName libraryName, double x, IMovieElement target, bool isRecorded)
        {
            TimeLineLibrary track = GetTrack(uniqueID);
            if (track == null)
            {
                return;
            }
            IMovieElement element = track.Find(uniqueID);
            if (target != null)
            {
                x = SelfDefineConvert.ConvertTimeSpanToDouble(track.GetVisibleTime(target));
            }
            Change(UndoType.Switch, element, track, isRecorded, delegate
            {
                track.Remove(element);
                track.Insert(element, x);
            }, null);
        }

        public void RemoveItem(Guid uniqueID, LibraryName libraryType)
        {
            TimeLineLibrary track = GetTrack(uniqueID);
            if (track != null)
            {
                IMovieElement element = track.Find(uniqueID);
                Change(UndoType.Delete, element, track, true, delegate { track.Remove(element); }, null);
            }
        }

        /// <summary>
        /// The index of the element in its track, or -1.
        /// </summary>
        public int GetIndex(Guid uniqueID, LibraryName libraryName)
        {
            TimeLineLibrary track = GetTrack(uniqueID);
            return track == null ? -1 : track.Items.IndexOf(track.Find(uniqueID));
        }

        public bool CanSplitAt(TimeSpan position)
        {
            TimeLineLibrary track;
            return GetSplitable(position, out track) != null;
        }

        /// <summary>
        /// Splits the clip (else the sound) under the cursor: the original keeps the part before
        /// the position and the returned new element holds the rest. Null when nothing splits there.
        /// </summary>
        public IMovieElement SplitItem(TimeSpan position)
        {
            TimeLineLibrary track;
            ISplitableMovieElement element = GetSplitable(position, out track);
            if (element == null)
            {
                return null;
            }
            TimeSpan offset = position - track.GetVisibleTime(element);
            TimeSpan stopTime = element.StopTime;
            TimeSpan referenceStopTime = element.ReferenceStopTime;
            IMovieElement part = MovieXML.CreateElement(element.LibraryType, Guid.Empty, Guid.NewGuid(), element.FullPath,
                element.StartTime + offset, stopTime, element.ThumbNail, element.Name, null);
            IVolumeMovieElement sound = element as IVolumeMovieElement;
            if (sound != null)
            {
                ((IVolumeMovieElement)part).Volume = sound.Volume;
                ((IVolumeMovieElement)part).Fade = sound.Fade;
            }
            Change(UndoType.Split, element, track, true, delegate
            {
                element.StopTime = element.StartTime + offset;
                element.ReferenceStopTime = element.ReferenceStartTime + offset;
                element.Width = SelfDefineConvert.ConvertTimeSpanToDouble(element.Duration);
                track.InsertAfter(part, element);
            }, delegate
            {
                element.StopTime = stopTime;
                element.ReferenceStopTime = referenceStopTime;
            });
            return part;
        }

        /// <summary>
        /// Records a change already made on the element against its old value: undo sets a property
        /// (Volume, Fade) back to it, and lets the element undo its own last edit for a name that is
        /// no property of it ("TextArea" after BeginEditText, else a graphic edit).
        /// </summary>
        public void SynchronizeItem(IMovieElement item, string propertyName, object oldValue)
        {
            PropertyInfo property = item.GetType().GetProperty(propertyName);
            UndoType type = property != null ? UndoType.UpdateValue : propertyName == "TextArea" ? UndoType.UpdateTextArea : UndoType.UpdateGraphic;
            IsUnsaved = true;
            UndoLibraryManager.GetInstance().AddItem(new UndoItem(type, item.UniqueID, item.LibraryType, oldValue), delegate
            {
                if (property != null)
                {
                    property.SetValue(item, oldValue, null);
                }
                else
                {
                    ((IUndoableObject)item).Undo();
                }
                IsUnsaved = true;
            });
        }
        #endregion

        #region Movie
        /// <summary>
        /// Writes the movie to Folders.GetMovieXmlFile(name), which becomes the current name.
        /// </summary>
        public bool SaveMovie(string name)
        {
            try
            {
                MovieXML movie = new MovieXML(Folders.GetMovieXmlFile(name));
                movie.Title = CurrentMovieTitle;
                movie.Director = CurrentMovieDirector;
                movie.Save(Tracks.SelectMany(track => track.GetState()));
                CurrentMovieName = name;
                IsUnsaved = false;
                return true;
            }
            catch (Exception ex)
            {
                Trace.Error("Timeline manager: Failed to save movie {0}. {1}", name, ex);
                return false;
            }
        }

        /// <summary>
        /// Opens a saved movie and raises MovieLoaded. Clips, photos and sounds whose file is gone
        /// are left out; OnNoValidClips follows when no clip is left.
        /// </summary>
        public void LoadMovie(string movieName)
        {
            MovieXML movie = new MovieXML(Folders.GetMovieXmlFile(movieName));
            List<KeyValuePair<IMovieElement, TimeSpan>> elements;
            try
            {
                elements = movie.Load();
            }
            catch (Exception ex)
            {
                Trace.Error("Timeline manager: Failed to load movie {0}. {1}", movieName, ex);
                if (MovieLoaded != null)
                {
                    MovieLoaded(false, movieName);
                }
                return;
            }
            CreateEmptyMovie();
            foreach (KeyValuePair<IMovieElement, TimeSpan> pair in elements)
            {
                pair.Key.ThumbNail = MediaReader.GetThumbNail(pair.Key.FullPath);
            }
            foreach (TimeLineLibrary track in Tracks)
            {
                track.SetState(elements.Where(pair => track.IsTrackOf(pair.Key.LibraryType) &&
                    (!(pair.Key is ISplitableMovieElement) || File.Exists(pair.Key.FullPath))));
            }
            CurrentMovieName = movieName;
            CurrentMovieTitle = movie.Title;
            CurrentMovieDirector = movie.Director;
            if (MovieLoaded != null)
            {
                MovieLoaded(true, movieName);
            }
            if (elements.Count > 0 && ClipsLibrary.Items.Count == 0 && OnNoValidClips != null)
            {
                OnNoValidClips();
            }
        }

        /// <summary>
        /// Starts a new untitled movie with empty tracks and nothing to undo.
        /// </summary>
        public void CreateEmptyMovie()
        {
            Release();
            foreach (TimeLineLibrary track in Tracks)
            {
                track.Items.Clear();
            }
            UndoLibraryManager.GetInstance().Clear();
            CurrentMovieName = null;
            CurrentMovieTitle = null;
            CurrentMovieDirector = null;
            IsUnsaved = false;
        }

        /// <summary>
        /// Make My Movie: frames the clips with the first title of the Titles library at the start
        /// and its first credit at the end (unless they are there already). False for an empty
        /// clips track.
        /// </summary>
        public bool CreateMyMovie()
        {
            if (ClipsLibrary.Items.Count == 0)
            {
                return false;
            }
            CollectionLibraryManager collection = CollectionLibraryManager.GetInstance();
            collection.InitilizeLibrary(LibraryName.Title);
            IEnumerable<ILibraryItem> titles = collection.GetLibraryItems(LibraryName.Title);
            if (GetFirstTitleElement() == null)
            {
                AddItem(titles.FirstOrDefault(item => item.LibraryType == LibraryName.Title), 0);
            }
            if (GetLastCreditElement() == null)
            {
                AddItem(titles.FirstOrDefault(item => item.LibraryType == LibraryName.Credit), double.MaxValue);
            }
            // The caller writes the new title and director next, also into a title and credit already there.
            IsUnsaved = true;
            return true;
        }

        /// <summary>
        /// The title opening the clips track, or null.
        /// </summary>
        public ILiteralMovieElement GetFirstTitleElement()
        {
            IMovieElement first = ClipsLibrary.Items.FirstOrDefault();
            return first != null && first.LibraryType == LibraryName.TLTitle ? first as ILiteralMovieElement : null;
        }

        /// <summary>
        /// The credit closing the clips track, or null.
        /// </summary>
        public ILiteralMovieElement GetLastCreditElement()
        {
            IMovieElement last = ClipsLibrary.Items.LastOrDefault();
            return last != null && last.LibraryType == LibraryName.TLCredit ? last as ILiteralMovieElement : null;
        }

        /// <summary>
        /// Lets every element free the files it holds.
        /// </summary>
        public void Release()
        {
            foreach (IMovieElement element in Tracks.SelectMany(track => track.Items))
            {
                element.Release();
            }
        }
        #endregion

        #region Export
        /// <summary>
        /// Starts rendering the movie to the file and returns at once; ExportProgressChanged and
        /// ExportFinished follow from the rendering thread. Option 1 is the original size, 2 small.
        /// </summary>
        public void ExportToFile(string filePath, int exportFileOption)
        {
            m_renderer = new MovieRenderer(CurrentMovieName, GetMaxValue());
            m_renderer.ExportProgressChanged += delegate(ExportProgressEventArgs args)
            {
                if (ExportProgressChanged != null)
                {
                    ExportProgressChanged(args);
                }
            };
            m_renderer.ExportFinished += delegate(string name)
            {
                if (ExportFinished != null)
                {
                    ExportFinished(name);
                }
            };
            m_renderer.Start(filePath, exportFileOption);
        }

        /// <summary>
        /// Stops the running export; false when none runs.
        /// </summary>
        public bool CancelExport()
        {
            return m_renderer != null && m_renderer.Cancel();
        }
        #endregion

        #region Private Methods
        private TimelineLibraryManager()
        {
            GraphicsLibrary = new GraphicsTimeLineLibrary();
            ClipsLibrary = new VideoTimeLineLibrary();
            SoundLibrary = new SoundTimeLineLibrary();
        }

        private TimeLineLibrary GetTrack(Guid uniqueID)
        {
            return Tracks.FirstOrDefault(track => track.Find(uniqueID) != null);
        }

        private ISplitableMovieElement GetSplitable(TimeSpan position, out TimeLineLibrary track)
        {
            foreach (TimeLineLibrary candidate in new TimeLineLibrary[] { ClipsLibrary, SoundLibrary })
            {
                track = candidate;
                ISplitableMovieElement element = track.GetItemAt(position) as ISplitableMovieElement;
                if (element != null && position > track.GetVisibleTime(element))
                {
                    return element;
                }
            }
            track = null;
            return null;
        }

        /// <summary>
        /// Makes a change to a track and, when isRecorded, records it for undo, which runs revert and
        /// puts back the track as it was; raises TimelineChanged at the element either way.
        /// </summary>
        private void Change(UndoType type, IMovieElement element, TimeLineLibrary track, bool isRecorded, Action change, Action revert)
        {
            List<KeyValuePair<IMovieElement, TimeSpan>> state = track.GetState();
            TimeSpan before = track.GetVisibleTime(element);
            change();
            TimeSpan after = track.Items.Contains(element) ? track.GetVisibleTime(element) : before;
            IsUnsaved = true;
            if (isRecorded)
            {
                UndoLibraryManager.GetInstance().AddItem(new UndoItem(type, element.UniqueID, element.LibraryType, state), delegate
                {
                    if (revert != null)
                    {
                        revert();
                    }
                    track.SetState(state);
                    IsUnsaved = true;
                    OnTimelineChanged(track.Items.Contains(element) ? track.GetVisibleTime(element) : after);
                });
            }
            OnTimelineChanged(after);
        }

        private void OnTimelineChanged(TimeSpan position)
        {
            if (TimelineChanged != null)
            {
                TimelineChanged(position);
            }
        }
        #endregion

        private static TimelineLibraryManager s_instance;
        private MovieRenderer m_renderer;
    }
}
