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
        private readonly AuroraEnvironment _Env = new AuroraEnvironment();
        private readonly ISequence _Seq;
        private readonly BlockingCollection<(string, string, string)> _FileChanged = new BlockingCollection<(string, string, string)>();

        public CsvLogSequenceTests()
        {
            _Seq = _Env.SequenceEntry.Add("CsvLog", CsvLogSequence.Builder());
            _Env.EventObservable.AsObservable(CsvLogSequence.EVENT_NOTIFY_LOG_FILE_CHANGED)
                .Subscribe(x => _FileChanged.Add(((string, string, string))x.Param));
        }

        public void Dispose()
        {
            _Seq.Stop();
            SpinWait.SpinUntil(() => _Seq.RunState == SequenceRunState.Stopped, 5000);
        }

        private static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "csvlog_" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        private void Start(params CsvLogSetting.LogItem[] logs)
        {
            var setting = new CsvLogSetting();
            foreach (var log in logs) setting.Items.Add(log);
            _Env.Settings.Set("CsvLogSetting", setting);
            CsvLogSequence.UpdateSetting("CsvLogSetting");
            _Seq.Start(null);
        }

        private (string, string, string) NextFileChanged(string logName)
        {
            var deadline = DateTime.Now.AddSeconds(10);
            while (_FileChanged.TryTake(out var change, deadline - DateTime.Now > TimeSpan.Zero ? deadline - DateTime.Now : TimeSpan.Zero))
                if (change.Item1 == logName) return change;
            throw new TimeoutException("No EVENT_NOTIFY_LOG_FILE_CHANGED for " + logName);
        }

        [Fact]
        public void RunningSequenceMakesTheLogFileAndPublishesItsName()
        {
            string dir = Path.Combine(NewDir(), "sub");
            Start(new CsvLogSetting.LogItem { Name = "Make", Enable = true, LogDir = dir, Prefix = "P", Postfix = "Q" });

            var change = NextFileChanged("Make");

            Assert.Equal(string.Empty, change.Item2);
            Assert.Matches(@"^P_\d{6}-\d{6}_Q\.csv$", change.Item3);
            Assert.True(File.Exists(Path.Combine(dir, change.Item3)));
            Assert.Equal(Path.Combine(dir, change.Item3), CsvLogSequence.GetFullFilePath("Make", change.Item3));
        }

        [Fact]
        public void ShortExistingFileIsReusedAndTheViewerLeavesItOutOfItsFileList()
        {
            string dir = NewDir();
            File.WriteAllLines(Path.Combine(dir, "old.csv"), new[] { "DateTime,A,", "t,1,", "t,2," });
            var viewer = new UCCSVLogViewModel(_Env, "Reuse", dir);
            Assert.Equal(new[] { "Current", "old.csv" }, viewer.FileList);

            Start(new CsvLogSetting.LogItem { Name = "Reuse", Enable = true, LogDir = dir, MaxLogCount = 10, ReUseFileIfExist = true });

            Assert.Equal("old.csv", NextFileChanged("Reuse").Item3);
            Assert.Single(Directory.GetFiles(dir));
            Assert.True(SpinWait.SpinUntil(() => viewer.FileList.SequenceEqual(new[] { "Current" }), 5000));
        }

        [Fact]
        public void FileAtMaxSizeRollsOverToANewFile()
        {
            string dir = NewDir();
            File.WriteAllText(Path.Combine(dir, "big.csv"), "DateTime,A,\n" + new string('x', 1024 * 1024) + "\n");
            Start(new CsvLogSetting.LogItem { Name = "Roll", Enable = true, LogDir = dir, MaxLogCount = 10, ReUseFileIfExist = true, MaxFileSizeInMB = 1 });

            Assert.Equal("big.csv", NextFileChanged("Roll").Item3);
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
            _Seq.Stop();
            Assert.True(SpinWait.SpinUntil(() => _Seq.RunState == SequenceRunState.Stopped, 5000));

            Assert.DoesNotContain(_FileChanged.ToArray(), x => x.Item1 == "Second");
            Assert.Single(Directory.GetFiles(dir));
        }
    }
}
