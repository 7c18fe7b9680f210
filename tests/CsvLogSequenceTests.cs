/*
 * Each test registers the CSV log sequence in a fresh host environment and puts every file-changed
 * and log-added event into blocking queues. It then loads a CsvLogSetting and starts the sequence,
 * and waits on those queues with a ten-second limit before checking files on disk. Each event
 * payload is a triple whose first item is the log name. For file-changed, the asserts read the
 * second item as the file being left (empty at first) and the third as the file now in use.
 * CsvLogSequence is reached only through static calls, so the Host collection keeps these tests
 * from running in parallel with other tests in that collection. Dispose stops the sequence so the
 * next test starts from Stopped.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Aurora;
using Aurora.Api;
using AuroraUIComponent.Sequence;
using AuroraUIComponent.Views;
using Xunit;

namespace AuroraUIComponent.Tests
{
    /// <summary>
    /// The CSV log sequence run by the host stand-in, as a host registers and starts it.
    /// </summary>
    [Collection("Host")]
    public class CsvLogSequenceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own settings, event
        /// stream and sequence registration.
        /// </summary>
        private readonly AuroraEnvironment _Env = new AuroraEnvironment();
        private readonly ISequence _Seq;
        /// <summary>
        /// Holds file-changed payloads as (log name, file left, file now used), in the order they
        /// were published.
        /// </summary>
        private readonly BlockingCollection<(string, string, string)> _FileChanged = new BlockingCollection<(string, string, string)>();
        private readonly BlockingCollection<(string, string, string)> _LogAdded = new BlockingCollection<(string, string, string)>();

        public class Record
        {
            public string Step { get; set; }
            public int Value { get; set; }
        }

        /// <summary>
        /// The subscriptions are made here, before any test calls Start, because the stream does
        /// not replay messages published before a subscriber joins.
        /// </summary>
        public CsvLogSequenceTests()
        {
            _Seq = _Env.SequenceEntry.Add("CsvLog", CsvLogSequence.Builder());
            _Env.EventObservable.AsObservable(CsvLogSequence.EVENT_NOTIFY_LOG_FILE_CHANGED)
                .Subscribe(x => _FileChanged.Add(((string, string, string))x.Param));
            _Env.EventObservable.AsObservable(CsvLogSequence.EVENT_NOTIFY_LOG_ADDED)
                .Subscribe(x => _LogAdded.Add(((string, string, string))x.Param));
        }

        public void Dispose()
        {
            _Seq.Stop();
            // SpinUntil gives up after 5000 ms without throwing, and its result is not checked
            // here.
            SpinWait.SpinUntil(() => _Seq.RunState == SequenceRunState.Stopped, 5000);
        }

        private static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "csvlog_" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Puts the logs into the host settings under the id "CsvLogSetting", has the sequence read
        /// them, then starts it with a null param.
        /// </summary>
        private void Start(params CsvLogSetting.LogItem[] logs)
        {
            Reload("CsvLogSetting", logs);
            _Seq.Start(null);
        }

        /// <summary>
        /// Tests can call this again under another id while the sequence runs to swap in a new
        /// setting, as the last test does with "CsvLogSettingMoved".
        /// </summary>
        private void Reload(string settingId, params CsvLogSetting.LogItem[] logs)
        {
            var setting = new CsvLogSetting();
            foreach (var log in logs) setting.Items.Add(log);
            _Env.Settings.Set(settingId, setting);
            CsvLogSequence.UpdateSetting(settingId);
        }

        /// <summary>
        /// Events for other log names are taken off the queue and dropped while waiting. The
        /// remaining time is clamped to zero because TryTake throws on a negative timeout other
        /// than -1 ms.
        /// </summary>
        private static (string, string, string) Next(BlockingCollection<(string, string, string)> events, string logName)
        {
            var deadline = DateTime.Now.AddSeconds(10);
            while (events.TryTake(out var change, deadline - DateTime.Now > TimeSpan.Zero ? deadline - DateTime.Now : TimeSpan.Zero))
                if (change.Item1 == logName) return change;
            throw new TimeoutException("No event for " + logName);
        }

        private (string, string, string) NextFileChanged(string logName) => Next(_FileChanged, logName);

        private static string[] ReadLines(string file)
        {
            // FileShare.ReadWrite lets this read succeed while another handle still has the file
            // open for writing. RemoveEmptyEntries drops the empty piece left after the final
            // newline.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void RunningSequenceMakesTheLogFileAndPublishesItsName()
        {
            // The "sub" folder does not exist yet, so the test also shows the log folder gets
            // created.
            string dir = Path.Combine(NewDir(), "sub");
            Start(new CsvLogSetting.LogItem { Name = "Make", Enable = true, LogDir = dir, Prefix = "P", Postfix = "Q" });

            var change = NextFileChanged("Make");

            // An empty second item means there was no earlier file. The name must be prefix,
            // underscore, six digits, dash, six digits, underscore, postfix, then ".csv".
            Assert.Equal(string.Empty, change.Item2);
            Assert.Matches(@"^P_\d{6}-\d{6}_Q\.csv$", change.Item3);
            Assert.True(File.Exists(Path.Combine(dir, change.Item3)));
            Assert.Equal(Path.Combine(dir, change.Item3), CsvLogSequence.GetFullFilePath("Make", change.Item3));
        }

        [Fact]
        public void RecordsEnqueuedFromAnotherThreadAreWrittenUnderOneHeader()
        {
            string dir = NewDir();
            Start(new CsvLogSetting.LogItem { Name = "Rows", Enable = true, LogDir = dir });
            string file = Path.Combine(dir, NextFileChanged("Rows").Item3);

            // Both records are enqueued from a pool thread. Two log-added events are awaited
            // before reading, so both rows are on disk when the file is read.
            System.Threading.Tasks.Task.Run(() =>
            {
                CsvLogSequence.EnqueueLog("Rows", new Record { Step = "Load", Value = 1 });
                CsvLogSequence.EnqueueLog("Rows", new Record { Step = "Unload", Value = 2 });
            }).Wait();
            Next(_LogAdded, "Rows");
            Next(_LogAdded, "Rows");

            var lines = ReadLines(file);
            Assert.Equal(3, lines.Length);
            // The header is "DateTime" followed by the record's properties in declaration order.
            // Every field, the last one too, ends with a comma.
            Assert.Equal("DateTime,Step,Value,", lines[0]);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3},Load,1,$", lines[1]);
            Assert.EndsWith(",Unload,2,", lines[2]);
        }

        /// <summary>
        /// Runs once with MaxLogCount 10 and once with -1; both must reuse the existing file.
        /// </summary>
        [Theory]
        [InlineData(10)]
        [InlineData(-1)]
        public void ShortExistingFileIsReusedAndTheViewerLeavesItOutOfItsFileList(int maxLogCount)
        {
            string dir = NewDir();
            File.WriteAllLines(Path.Combine(dir, "old.csv"), new[] { "DateTime,A,", "t,1,", "t,2," });
            var viewer = new UCCSVLogViewModel(_Env, "Reuse", dir);
            // Before the sequence runs, the viewer lists "Current" first, then the files already
            // in the folder.
            Assert.Equal(new[] { "Current", "old.csv" }, viewer.FileList);

            Start(new CsvLogSetting.LogItem { Name = "Reuse", Enable = true, LogDir = dir, MaxLogCount = maxLogCount, ReUseFileIfExist = true });

            Assert.Equal("old.csv", NextFileChanged("Reuse").Item3);
            Assert.Single(Directory.GetFiles(dir));
            // Polled for up to 5 seconds, since the viewer's list changes when the file-changed
            // event reaches it, not when this line runs.
            Assert.True(SpinWait.SpinUntil(() => viewer.FileList.SequenceEqual(new[] { "Current" }), 5000));
        }

        [Fact]
        public void FileAtMaxSizeRollsOverToANewFile()
        {
            string dir = NewDir();
            // The file holds a 12-character header line plus 1,048,576 characters and a newline,
            // so it is over the 1 MB set by MaxFileSizeInMB = 1.
            File.WriteAllText(Path.Combine(dir, "big.csv"), "DateTime,A,\n" + new string('x', 1024 * 1024) + "\n");
            Start(new CsvLogSetting.LogItem { Name = "Roll", Enable = true, LogDir = dir, MaxLogCount = 10, ReUseFileIfExist = true, MaxFileSizeInMB = 1 });

            Assert.Equal("big.csv", NextFileChanged("Roll").Item3);
            // The file is first taken for reuse, then a second event rolls over from "big.csv" to
            // a new file name.
            var rolled = NextFileChanged("Roll");

            Assert.Equal("big.csv", rolled.Item2);
            Assert.NotEqual("big.csv", rolled.Item3);
            Assert.True(File.Exists(Path.Combine(dir, rolled.Item3)));
        }

        [Fact]
        public void SecondLogWithTheSameLogDirIsDisabled()
        {
            string dir = NewDir();
            Start(new CsvLogSetting.LogItem { Name = "First", Enable = true, LogDir = dir },
                  new CsvLogSetting.LogItem { Name = "Second", Enable = true, LogDir = dir });

            NextFileChanged("First");
            // The sequence is stopped before checking, so no later event for "Second" can arrive
            // after the assertions.
            _Seq.Stop();
            Assert.True(SpinWait.SpinUntil(() => _Seq.RunState == SequenceRunState.Stopped, 5000));

            Assert.DoesNotContain(_FileChanged.ToArray(), x => x.Item1 == "Second");
            Assert.Single(Directory.GetFiles(dir));
        }

        [Fact]
        public void DisabledLogDoesNotBlockAnEnabledLogInTheSameFolder()
        {
            string dir = NewDir();
            // The disabled log comes first with the same folder and must not stop "On" from
            // getting its file.
            Start(new CsvLogSetting.LogItem { Name = "Off", Enable = false, LogDir = dir },
                  new CsvLogSetting.LogItem { Name = "On", Enable = true, LogDir = dir });

            Assert.True(File.Exists(Path.Combine(dir, NextFileChanged("On").Item3)));
        }

        [Fact]
        public void LogWhoseDriveIsGoneAfterAReloadDropsItsRecordsAndTheSequenceRunsOn()
        {
            Start(new CsvLogSetting.LogItem { Name = "Moved", Enable = true, LogDir = NewDir() });
            NextFileChanged("Moved");

            // "Moved" is pointed at a folder on drive Q:, which this test takes to be absent.
            // Waiting for "Still" to get its file shows the new setting is in force before the
            // record is enqueued.
            Reload("CsvLogSettingMoved",
                new CsvLogSetting.LogItem { Name = "Moved", Enable = true, LogDir = @"Q:\nowhere" },
                new CsvLogSetting.LogItem { Name = "Still", Enable = true, LogDir = NewDir() });
            NextFileChanged("Still");
            CsvLogSequence.EnqueueLog("Moved", new Record { Step = "Lost", Value = 3 });

            // A null third item on the log-added event marks the record as not written, and the
            // sequence must still be Running.
            Assert.Null(Next(_LogAdded, "Moved").Item3);
            Assert.Equal(SequenceRunState.Running, _Seq.RunState);
        }
    }
}
