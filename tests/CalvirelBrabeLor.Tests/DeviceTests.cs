/*
 * Tests device detection and recording. The two detector tests build a DeviceDetector over a fresh
 * temp folder, whose subfolders play the removable drives, and turn each raised event into a short
 * text line in a blocking queue. Next takes those lines in the order they arrive. The recording
 * test drives RecorderAdapter and the Recorder singleton and checks that the finished file has a
 * positive duration. Dispose deletes the temp folder after each test.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Devices;
using Calvirel.BrabeLor.MovieEngine;
using Calvirel.BrabeLor.RecordEngine;
using Calvirel.BrabeLor.Utils;
using Xunit;

namespace Calvirel.BrabeLor.Tests
{
    /// <summary>
    /// The detector is pointed at a folder whose subfolders stand for the removable drives.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// The GUID in the name gives each test instance its own root, so tests never see each
        /// other's drive folders.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "DeviceTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Events come from other threads, so a blocking collection lets Next wait for them.
        /// </summary>
        private readonly BlockingCollection<string> m_events = new BlockingCollection<string>();

        public void Dispose()
        {
            if (Directory.Exists(m_root))
            {
                Directory.Delete(m_root, true);
            }
        }

        private DeviceDetector CreateDetector()
        {
            Directory.CreateDirectory(m_root);
            // The root is created first, so the listing delegate always has a folder to read.
            // Creating and deleting subfolders is how the tests make drives arrive and leave.
            DeviceDetector detector = new DeviceDetector(() => Directory.GetDirectories(m_root));
            // Each event becomes a plain string such as "wait <path>", so the tests can compare
            // whole strings.
            detector.OnArrivedNeedWait += (sender, e) => m_events.Add("wait " + e.DriveLetter);
            detector.OnUSBArrived += (sender, e) => m_events.Add("arrived " + e.DriveLetter);
            detector.OnUSBRemoved += (sender, e) => m_events.Add("removed " + e.DriveLetter);
            detector.OnFindMultipleUSBStorageDevicesHandler += () => m_events.Add("multiple");
            return detector;
        }

        private string Next()
        {
            string text;
            // The wait is at most five seconds. The "nothing" result makes a missing event fail in
            // Assert.Equal instead of hanging the test.
            return m_events.TryTake(out text, 5000) ? text : "nothing";
        }

        [Fact]
        public void DriveArrivesIsAccessedOnlyWhenReadableAndIsRemoved()
        {
            string present = Directory.CreateDirectory(Path.Combine(m_root, "A")).FullName;
            DeviceDetector detector = CreateDetector();
            string drive = Directory.CreateDirectory(Path.Combine(m_root, "CAM")).FullName;

            // A drive present at start is no arrival; the new one is, and it waits first.
            Assert.Equal("wait " + drive, Next());
            // The test expects an arrival only after TryAccessDrive finds the drive readable.
            detector.TryAccessDrive(drive);
            Assert.Equal("arrived " + drive, Next());
            Directory.Delete(drive);
            // The folder is gone by now, so the same call is expected to report a removal instead.
            detector.TryAccessDrive(drive);
            Assert.Equal("removed " + drive, Next());
            // No further event may be queued, for example a second removal.
            Assert.Empty(m_events);
            Directory.Delete(present);
            // A drive that was present at start and never arrived is still reported when it
            // leaves.
            Assert.Equal("removed " + present, Next());
        }

        [Fact]
        public void ConnectedDrivesAreFoundOneAsArrivalSeveralAsWarning()
        {
            DeviceDetector detector = CreateDetector();
            // Called with no drive present, it is expected to raise nothing: the next event is the
            // wait for CAM.
            detector.FindOurStorageDevices();
            string drive = Directory.CreateDirectory(Path.Combine(m_root, "CAM")).FullName;
            Assert.Equal("wait " + drive, Next());
            detector.FindOurStorageDevices();
            // A drive that is already known is reported again on each search.
            Assert.Equal("wait " + drive, Next());
            Directory.CreateDirectory(Path.Combine(m_root, "CAM2"));
            // Discards the wait raised for CAM2 itself.
            Next();
            detector.FindOurStorageDevices();
            Assert.Equal("multiple", Next());
        }

        [Fact]
        public void ARecordingIsAFileWithTheRecordedLength()
        {
            RecorderAdapter adapter = new RecorderAdapter();
            Recorder recorder = Recorder.GetInstance();
            // The singleton outlives the test, so these handlers stay attached to it afterwards.
            recorder.RecordStarted += name => m_events.Add("started");
            // RecordFinished's argument is queued as it is, so Next returns the file path, or an
            // empty name if no frame was recorded.
            recorder.RecordFinished += name => m_events.Add(name);

            adapter.StartPreview();
            adapter.StartRecord(Folders.GetNextRecordVideoFile());
            // Waiting for "started" means the record graph is running before it is stopped.
            Assert.Equal("started", Next());
            adapter.StopRecord();
            string file = Next();

            Assert.True(MediaReader.GetDuration(file) > TimeSpan.Zero);
            File.Delete(file);
        }
    }
}
