/*
 * Tests tact-time statistics built from log files through TactTimeViewModel. The helpers write log
 * lines into a temp directory and load them as case one, and optionally as case two. Each test
 * then runs a command and waits for StatData to be replaced before checking per-step counts,
 * averages, ranges and the differences between cases. LogItem.Calc is also tested on its own for
 * quartiles and IQR outliers.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using AuroraUIComponent.Views;
using Xunit;

namespace AuroraUIComponent.Tests
{
    /// <summary>
    /// Tact-time statistics from log files, run through TactTimeViewModel's commands as its view runs them.
    /// </summary>
    public class TactTimeTests
    {
        /// <summary>
        /// Builds one step-end line stamped 17:11:second.449. The tact text has seven fractional
        /// digits, so ms = 10 gives "0:00:00.0100000", a 10 ms tact.
        /// </summary>
        private static string Line(int second, string step, int ms) =>
            $"2022-09-24 17:11:{second:00}.449    INFO  Seq [END]{step}, tact[0:00:00.{ms:000}0000]";

        /// <summary>
        /// Returns only the file name, because the file lists hold names while the directory is set
        /// separately.
        /// </summary>
        private static string Write(string dir, string name, params string[] lines)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, name), lines);
            return name;
        }

        private static TactTimeViewModel CaseOne(string dir, params string[] files)
        {
            // Case one is read from files rather than tact data, and no second case is compared.
            var vm = new TactTimeViewModel(null) { IsFromTact1 = false, IsFromFile1 = true, SelectTact2 = false, FilePath1 = dir };
            foreach (var file in files) vm.Files1.Add(file);
            return vm;
        }

        /// <summary>
        /// The command's result arrives later, signalled by a StatData change. This waits up to 10
        /// seconds for that change and then unhooks the handler so later commands are not affected.
        /// </summary>
        private static void Execute(TactTimeViewModel vm, System.Windows.Input.ICommand command)
        {
            var done = new ManualResetEventSlim();
            PropertyChangedEventHandler handler = (s, e) => { if (e.PropertyName == nameof(vm.StatData)) done.Set(); };
            vm.PropertyChanged += handler;
            command.Execute(null);
            Assert.True(done.Wait(10000));
            vm.PropertyChanged -= handler;
        }

        private static string NewDir() => Path.Combine(Path.GetTempPath(), "tact_" + Path.GetRandomFileName());

        [Fact]
        public void StartGivesOneRowPerStepWithItsStatistics()
        {
            string dir = NewDir();
            // The garbage line is skipped, and the samples of one step are pooled across both
            // files.
            var vm = CaseOne(dir,
                Write(dir, "a.log", Line(1, "StepA", 10), Line(2, "StepA", 20), "garbage line"),
                Write(dir, "b.log", Line(3, "StepA", 30), Line(4, "Other", 5), Line(5, "Other", 7)));

            Execute(vm, vm.CmdStart);

            var stepA = vm.StatData.Single(x => x.Name == "StepA").LogItem1;
            Assert.Equal(2, vm.StatData.Count);
            // StepA has 10, 20 and 30 ms, giving N 3, average 20, min 10 and max 30. StartTime and
            // EndTime are the times of its first and last lines.
            Assert.Equal(3, stepA.N);
            Assert.Equal(20, stepA.Ave, 6);
            Assert.Equal(10, stepA.Min, 6);
            Assert.Equal(30, stepA.Max, 6);
            Assert.Equal(new DateTime(2022, 9, 24, 17, 11, 1, 449), stepA.StartTime);
            Assert.Equal(new DateTime(2022, 9, 24, 17, 11, 3, 449), stepA.EndTime);
        }

        [Fact]
        public void ShortSamplesAreFilteredAndStepsWithOneSampleDropped()
        {
            string dir = NewDir();
            var vm = CaseOne(dir, Write(dir, "a.log",
                Line(1, "Tiny", 1), Line(2, "Tiny", 1), Line(3, "Once", 50), Line(4, "Kept", 4), Line(5, "Kept", 1), Line(6, "Kept", 6)));
            // With Min1 = 2 the 1 ms samples are discarded: Tiny loses both of its samples, and
            // Kept keeps 4 and 6. Once has a single sample and is dropped as well.
            vm.Min1 = 2;

            Execute(vm, vm.CmdStart);

            var kept = Assert.Single(vm.StatData);
            Assert.Equal("Kept", kept.Name);
            Assert.Equal(2, kept.LogItem1.N);
            Assert.Equal(4, kept.LogItem1.Min, 6);
        }

        [Fact]
        public void FilterNarrowsRowsByNameAndClearEmptiesThem()
        {
            string dir = NewDir();
            var vm = CaseOne(dir, Write(dir, "a.log", Line(1, "StepA", 10), Line(2, "StepA", 20), Line(3, "Other", 5), Line(4, "Other", 7)));
            Execute(vm, vm.CmdStart);

            // Matching ignores case, and an empty filter brings back all rows.
            vm.SeqFileter = "stepa";
            vm.CmdFilter.Execute(null);
            Assert.Equal("StepA", Assert.Single(vm.StatData).Name);

            vm.SeqFileter = "";
            vm.CmdFilter.Execute(null);
            Assert.Equal(2, vm.StatData.Count);

            vm.CmdClear.Execute(null);
            Assert.Empty(vm.StatData);
        }

        [Fact]
        public void TwoCasesAreComparedStepByStep()
        {
            string dir = NewDir();
            var vm = CaseOne(dir, Write(dir, "one.log", Line(1, "StepA", 10), Line(2, "StepA", 30), Line(3, "Other", 5), Line(4, "Other", 7)));
            vm.SelectTact2 = true;
            vm.IsFromTact2 = false;
            vm.FilePath2 = dir;
            // Case two reads two.log from the same directory.
            vm.Files2.Add(Write(dir, "two.log", Line(5, "StepA", 20), Line(6, "StepA", 60)));

            Execute(vm, vm.CmdStart);

            // Only StepA appears in both cases, so Other gives no row. Case one has average 20,
            // min 10, max 30, range 20 and max minus average 10. Case two has 40, 20, 60, 40 and
            // 20. Each Diff value is case two minus case one.
            var stepA = Assert.Single(vm.StatData);
            Assert.Equal(20, stepA.DiffAve, 6);
            Assert.Equal(10, stepA.DiffMin, 6);
            Assert.Equal(30, stepA.DiffMax, 6);
            Assert.Equal(20, stepA.DiffRange, 6);
            Assert.Equal(10, stepA.DiffMaxAvg, 6);
        }

        [Fact]
        public void StatisticsGiveQuartilesAndOutliersBeyondTheFences()
        {
            var item = new LogItem();
            // Each value gets its own timestamp, and 100 is the only value far above the rest.
            foreach (int ms in new[] { 100, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19 })
                item.TactValues.Add(new TimeValue<TimeSpan> { Time = new DateTime(2022, 1, 1).AddSeconds(ms), Value = TimeSpan.FromMilliseconds(ms) });

            item.Calc();

            Assert.Equal(11, item.N);
            Assert.Equal(13, item.P25, 6);
            Assert.Equal(16, item.Median, 6);
            Assert.Equal(18, item.P75, 6);
            // The upper fence is P75 plus 1.5 times the IQR: 18 + 1.5 × (18 − 13) = 25.5. So 100
            // is an outlier, and IQR_Max is 19, the largest value inside the fence.
            Assert.Equal(25.5, item.IQR_UpperLimit, 6);
            Assert.Equal(new[] { 100d }, item.Outlier);
            Assert.Equal(19, item.IQR_Max, 6);
        }
    }
}
