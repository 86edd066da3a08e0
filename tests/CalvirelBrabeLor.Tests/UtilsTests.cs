/*
 * Checks small helpers. These are export file numbering on the desktop, time text cut to a given
 * number of fraction digits, slider-unit conversion, parsing of every literal in Guids as a GUID,
 * and the Trace log. For the log, the test checks that messages keep their exception text and that
 * old log files are removed. The desktop and log folders are real directories, so the tests use
 * GUID names or markers to stay apart from earlier runs.
 */
using System;
using System.IO;
using System.Linq;
using Calvirel.BrabeLor.Common;
using Calvirel.BrabeLor.Utils;
using Xunit;

namespace Calvirel.BrabeLor.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void ExportPathTakesTheFirstFreeNumber()
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            Assert.StartsWith("/tmp/CalvirelBrabeLorTests", desktop);
            Directory.CreateDirectory(desktop);
            string name = "Export" + Guid.NewGuid().ToString("N");
            // The plain name and the _001 copy are both taken, so the first free suffix is _002,
            // padded to three digits.
            File.WriteAllText(Path.Combine(desktop, name + ".avi"), "");
            File.WriteAllText(Path.Combine(desktop, name + "_001.avi"), "");

            Assert.Equal(Path.Combine(desktop, name + "_002.avi"), Folders.GetExportMovieFilePath(name));
        }

        [Fact]
        public void TimeTextsKeepTheAskedFractionDigits()
        {
            TimeSpan time = new TimeSpan(0, 0, 1, 2, 345);
            // With 0 digits the fraction is dropped, with 3 digits the 345 ms shows as .345, and
            // the day form with no fraction comes back unchanged even when one digit is asked for.
            Assert.Equal("00:01:02", SelfDefineConvert.FormatString(time.ToString(), 0));
            Assert.Equal("00:01:02.345", SelfDefineConvert.FormatString(time.ToString(), 3));
            Assert.Equal("1.00:00:05", SelfDefineConvert.FormatString("1.00:00:05", 1));
            // A step back to an earlier position is a negative number of slider units.
            Assert.Equal(2.0, SelfDefineConvert.ConvertDoubleToDateTime(-2 * SelfDefineConvert.UNITSPERSECOND).TimeOfDay.TotalSeconds, 3);
        }

        [Fact]
        public void EveryTransitionAndGraphicIdMakesAGuid()
        {
            // Only literal fields are checked, and the test fails if any of their strings makes
            // the Guid constructor throw.
            foreach (System.Reflection.FieldInfo id in typeof(Guids).GetFields().Where(field => field.IsLiteral))
                new Guid((string)id.GetValue(null));
        }

        [Fact]
        public void LogKeepsMessagesWithTheirExceptionsAndDropsOldFiles()
        {
            string marker = Guid.NewGuid().ToString("N");
            // The exception passed with each message must appear in the log text, which is checked
            // by a marker unique to this run.
            Trace.Error("failed {0}", new InvalidOperationException(marker + "a"));
            Trace.Warning("failed", new InvalidOperationException(marker + "b"));
            string old = Path.Combine(Constants.GetLogDirectory(), "19990101.log");
            File.WriteAllText(old, "");
            // The file's last-write time is set 40 days back, and RemoveRedundantLogs is expected
            // to delete it at that age.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-40));

            Trace.RemoveRedundantLogs();

            string[] logs = Directory.GetFiles(Constants.GetLogDirectory(), "*.log");
            Assert.DoesNotContain(old, logs);
            // Every remaining log is read, so each marker may be found in any of them.
            string text = string.Concat(logs.Select(File.ReadAllText));
            Assert.Contains(marker + "a", text);
            Assert.Contains(marker + "b", text);
        }
    }
}
