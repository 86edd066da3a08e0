/*
 * Exercises the undo stack and the movie timeline through their singletons, so the undo list, the
 * current movie name and event subscriptions carry over between facts. Undo must give items back
 * in last-in-first-out order, with four PropertyChanged notifications across two adds and two
 * undos. A successful save must rename the current movie, and a failed one must leave the name
 * alone. Export finishes asynchronously, so the test waits for it before checking the written
 * file's duration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.MovieEngine;
using Calvirel.BrabeLor.Utils;
using Xunit;

namespace Calvirel.BrabeLor.Tests
{
    public class TimelineTests
    {
        [Fact]
        public void UndoRevertsTheLastChangeFirstAndTheButtonFollows()
        {
            UndoLibraryManager undo = UndoLibraryManager.GetInstance();
            // Clear runs before subscribing, so any notification it raises is not counted in the
            // four expected below.
            undo.Clear();
            List<string> reverted = new List<string>();
            int notified = 0;
            // Nothing removes this handler, so it stays attached to the singleton after the test.
            undo.PropertyChanged += delegate { notified++; };
            UndoItem added = new UndoItem(UndoType.AddNew, Guid.NewGuid(), LibraryName.TLClips, null);
            UndoItem deleted = new UndoItem(UndoType.Delete, Guid.NewGuid(), LibraryName.TLMusic, null);
            undo.AddItem(added, delegate { reverted.Add("add"); });
            undo.AddItem(deleted, delegate { reverted.Add("delete"); });

            // The Delete item was added last, so it comes back first and only its revert delegate
            // has run.
            Assert.Same(deleted, undo.Undo());
            Assert.Equal(new[] { "delete" }, reverted);
            Assert.True(undo.IsUndoable);
            Assert.Same(added, undo.Undo());
            Assert.False(undo.IsUndoable);
            Assert.Equal(4, notified);
        }

        [Fact]
        public void UndoWithNothingRecordedReturnsNull()
        {
            UndoLibraryManager undo = UndoLibraryManager.GetInstance();
            // The throwing delegate shows that Clear drops the recorded revert along with the
            // item, because Undo after Clear returns null without calling it.
            undo.AddItem(new UndoItem(), delegate { throw new InvalidOperationException("forgotten change reverted"); });
            undo.Clear();

            Assert.Null(undo.Undo());
        }

        [Fact]
        public void SavedMovieBecomesTheCurrentOneAndAFailedSaveKeepsTheName()
        {
            TimelineLibraryManager timeline = TimelineLibraryManager.GetInstance();
            timeline.CurrentMovieTitle = "Beach Day";
            timeline.CurrentMovieDirector = "Ann";
            string file = Folders.GetMovieXmlFile("TimelineTests");

            // SaveMovie writes to the same path that GetMovieXmlFile gives for this name, so the
            // title attribute can be read back from it.
            Assert.True(timeline.SaveMovie("TimelineTests"));
            Assert.Equal("TimelineTests", timeline.CurrentMovieName);
            Assert.False(timeline.IsUnsaved);
            Assert.Equal("Beach Day", XElement.Load(file).Attribute("title").Value);
            File.Delete(file);

            // A name inside a nonexistent folder makes the save fail, and CurrentMovieName keeps
            // the last successful name.
            Assert.False(timeline.SaveMovie(Path.Combine("no such folder", "Other")));
            Assert.Equal("TimelineTests", timeline.CurrentMovieName);
        }

        [Fact]
        public void ExportWritesTheFileAndReportsIt()
        {
            TimelineLibraryManager timeline = TimelineLibraryManager.GetInstance();
            // The desktop that Windows always has.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            string path = Folders.GetExportMovieFilePath("TimelineTests");
            string finished = null;
            TimeSpan? duration = null;
            // ExportToFile may finish after it returns, so the finish handler sets this event and
            // the test waits up to ten seconds for it.
            ManualResetEvent done = new ManualResetEvent(false);
            timeline.ExportProgressChanged += delegate(ExportProgressEventArgs args) { duration = args.Duration; };
            timeline.ExportFinished += delegate(string name) { finished = name; done.Set(); };

            timeline.ExportToFile(path, 2);

            Assert.True(done.WaitOne(10000));
            Assert.Equal(path, finished);
            // The last progress report carries the full timeline length, and the exported file's
            // duration, as read by MediaReader, must match it too.
            Assert.Equal(timeline.GetMaxValue(), duration);
            Assert.Equal(timeline.GetMaxValue(), MediaReader.GetDuration(path));
            // After export has finished there is nothing left to cancel, so CancelExport reports
            // false.
            Assert.False(timeline.CancelExport());
            File.Delete(path);
        }
    }
}
