/*
 * Tests the video library against the program's real folders. Import runs a video importer over
 * the given files and gathers its events. It stops gathering at the first event that is not
 * FileImported, or once the finished count reaches the total. The tests check that camera files
 * are copied into the clips folder, that a missing source file stops the import before anything is
 * copied, and that a saved movie is found by its name regardless of case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.DAL;
using Calvirel.BrabeLor.Utils;
using Xunit;

namespace Calvirel.BrabeLor.Tests
{
    public class LibraryTests
    {
        private static List<ImportEventArgs> Import(params string[] files)
        {
            List<ImportEventArgs> events = new List<ImportEventArgs>();
            // Lets the test block until the importer raises its last event.
            ManualResetEventSlim done = new ManualResetEventSlim();
            Importer importer = ImporterFactory.Create(Importer.MediaType.Video);
            importer.OnImportEvent += (sender, e) =>
            {
                events.Add(e);
                // With two files, the FileImported event that reports 2 of 2 ends the wait. Any
                // other status ends it at once.
                if (e.Status != ImportStatus.FileImported || e.FinishedFileCount >= e.TotalFileCount)
                {
                    done.Set();
                }
            };
            importer.Import(files);
            // After ten seconds the test fails instead of hanging.
            Assert.True(done.Wait(10000));
            return events;
        }

        private static string TempFile(string text)
        {
            // GetTempFileName creates an empty file with a unique name. The text written into it
            // lets the copies be matched to their sources.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void CameraVideosAreCopiedIntoTheRecordsFolderOneEventEach()
        {
            List<ImportEventArgs> events = Import(TempFile("first"), TempFile("second"));

            Assert.Equal(2, events.Count);
            Assert.All(events, e => Assert.Equal(ImportStatus.FileImported, e.Status));
            // The counts 1 then 2 show one event per file, in order.
            Assert.Equal(new[] { 1, 2 }, events.ConvertAll(e => e.FinishedFileCount));
            Assert.Equal(Folders.GetClipsPath(), Path.GetDirectoryName(events[0].FilePath));
            Assert.Equal("first", File.ReadAllText(events[0].FilePath));
            Assert.Equal("second", File.ReadAllText(events[1].FilePath));
        }

        [Fact]
        public void AMissingSourceFileStopsTheImportBeforeAnyCopy()
        {
            // The clips folder is shared, so the test compares file counts rather than expecting
            // the folder to be empty.
            int before = Directory.GetFiles(Folders.GetClipsPath()).Length;
            // The second path is a fresh GUID name that is never created.
            List<ImportEventArgs> events = Import(TempFile("here"), Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));

            Assert.Single(events);
            Assert.Equal(ImportStatus.SourceFilesInvalid, events[0].Status);
            // An unchanged count shows the readable first file was not copied either.
            Assert.Equal(before, Directory.GetFiles(Folders.GetClipsPath()).Length);
        }

        [Fact]
        public void ASavedMovieIsFoundByItsNameInAnyCase()
        {
            // Overwrites the library file with a single movie named "Party".
            File.WriteAllText(Folders.GetMovieLibraryXMLFile(),
                "<root version=\"1.0\"><movie uniqueid=\"{3C1F7A52-8E0B-4B8E-9D2A-6F4E1B7C9A03}\" name=\"Party\" " +
                "fullpath=\"Party.xml\" duration=\"00:00:00\" sourcetype=\"5\" type=\"Movies\" /></root>");

            // The lowercase "party" must match "Party".
            Assert.True(MovieLibraryDAL.GetInstance().IsMovieExists("party"));
            Assert.False(MovieLibraryDAL.GetInstance().IsMovieExists("Birthday"));
        }
    }
}
