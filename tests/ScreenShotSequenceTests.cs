/*
 * Tests the screenshot sequence end to end through the host environment. Each test registers a new
 * sequence under "ScreenShot", records every run state change, and points ApplicationExt.DataPath
 * at a temp directory that does not exist yet. Whether that directory appears shows whether a run
 * got far enough to create its output folder.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Aurora;
using Aurora.Api;
using AuroraUIComponent.Sequence;
using Xunit;

namespace AuroraUIComponent.Tests
{
    /// <summary>
    /// The screenshot sequence registered with the host stand-in and started through ScreenShotSequenceInit's
    /// commands. The capture itself needs WPF's Application, so under Mono a capture run ends at that node.
    /// </summary>
    [Collection("Host")]
    public class ScreenShotSequenceTests : IDisposable
    {
        private readonly AuroraEnvironment _Env = new AuroraEnvironment();
        private readonly ISequence _Seq;
        private readonly ConcurrentQueue<SequenceRunState> _States = new ConcurrentQueue<SequenceRunState>();
        private readonly string _DataPath = Path.Combine(Path.GetTempPath(), "shot_" + Path.GetRandomFileName());

        public ScreenShotSequenceTests()
        {
            _Seq = _Env.SequenceEntry.Add("ScreenShot", new ScreenShotSequence().Builder());
            // Item2 of the event argument is taken as the new state, and the queue keeps the whole
            // history for later checks.
            _Seq.RunStateChanged += (s, e) => _States.Enqueue(e.Item2);
            ApplicationExt.DataPath = _DataPath;
        }

        /// <summary>
        /// ApplicationExt's settings are static, so they are reset after each test to stop the path
        /// and permission from carrying over into the next test.
        /// </summary>
        public void Dispose()
        {
            ApplicationExt.DataPath = string.Empty;
            ApplicationExt.UsePermission = false;
            ApplicationExt.PermissionLevel = 0;
        }

        /// <summary>
        /// Waits up to 10 seconds. Requiring Running in the history means a Stopped state seen
        /// before the run starts is not mistaken for its end.
        /// </summary>
        private bool RunEnded() => SpinWait.SpinUntil(() => _States.Contains(SequenceRunState.Running) && _Seq.RunState == SequenceRunState.Stopped, 10000);

        [Fact]
        public void InvalidStartParameterEndsTheRunInAnError()
        {
            // A plain string is not the request the sequence expects, so the run stops without
            // reaching Finished and creates no folder.
            _Seq.Start("not a request");

            Assert.True(RunEnded());
            Assert.DoesNotContain(SequenceRunState.Finished, _States);
            Assert.False(Directory.Exists(_DataPath));
        }

        [Fact]
        public void SingleShotCommandStartsTheRegisteredSequenceWithItsRequest()
        {
            new ScreenShotSequenceInit(_Env, "ScreenShot").CMD_ScreenShotSingle.Execute(null);

            Assert.True(RunEnded());
            // The single-shot request writes into ScreenShot_Manual under the ScreenShot folder.
            Assert.True(Directory.Exists(Path.Combine(_DataPath, "ScreenShot", "ScreenShot_Manual")));
        }

        [Fact]
        public void CommandsDoNothingForAUserBelowTheAllowedPermission()
        {
            ApplicationExt.UsePermission = true;
            // Operator is below the level the commands allow, so the sequence never starts: there
            // is no state change and no folder.
            ApplicationExt.PermissionLevel = (int)PermissionLevel.Operator;

            new ScreenShotSequenceInit(_Env, "ScreenShot").CMD_ScreenShotSingle.Execute(null);

            Assert.Empty(_States);
            Assert.False(Directory.Exists(_DataPath));
        }
    }
}
