// Stand-in for the Aurora host framework's sequence engine (Aurora.Api): a builder of action and decision
// nodes joined by edges, and the sequence that runs such a graph on a background thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Aurora.Api
{
    /// <summary>
    /// A chain of node ids; <c>a &gt; b</c> adds an edge from a to b, <c>a &lt; b</c> one from b to a.
    /// </summary>
    public class SequenceNode
    {
        internal readonly List<string> Ids;

        internal SequenceNode(IEnumerable<string> ids)
        {
            Ids = ids.ToList();
        }

        public static SequenceNode operator >(SequenceNode from, SequenceNode to) => new SequenceNode(from.Ids.Concat(to.Ids));

        public static SequenceNode operator <(SequenceNode to, SequenceNode from) => from > to;
    }

    public class SequenceBuilder
    {
        internal const string INIT = "<Init>";
        internal const string FINAL = "<Final>";

        internal readonly Dictionary<string, Func<SequenceContext, string, SequenceActionResult, SequenceActionResult>> Actions =
            new Dictionary<string, Func<SequenceContext, string, SequenceActionResult, SequenceActionResult>>();
        internal readonly Dictionary<string, Func<SequenceContext, string, ICollection<string>, SequenceActionResult, string>> Decisions =
            new Dictionary<string, Func<SequenceContext, string, ICollection<string>, SequenceActionResult, string>>();
        internal readonly Dictionary<string, List<string>> Edges = new Dictionary<string, List<string>>();
        internal Action<SequenceContext> StoppedCallback;
        internal Action<SequenceContext, string> ForceErrorCallback;
        internal readonly bool TraceNodes;
        internal readonly LogLevel TraceLevel;

        /// <summary>
        /// The host reads <paramref name="timeoutMs"/> for its own watchdog; this stand-in has none and ignores it.
        /// </summary>
        public SequenceBuilder(int timeoutMs) : this(timeoutMs, false, LogLevel.Info)
        {
        }

        public SequenceBuilder(int timeoutMs, bool traceNodes, LogLevel traceLevel)
        {
            TraceNodes = traceNodes;
            TraceLevel = traceLevel;
        }

        public SequenceNode Init => new SequenceNode(new[] { INIT });
        public SequenceNode Final => new SequenceNode(new[] { FINAL });
        public SequenceNode this[string id] => new SequenceNode(new[] { id });

        public void AddAction(string id, Func<SequenceContext, string, SequenceActionResult, SequenceActionResult> action) => Actions[id] = action;

        public void AddDecision(string id, Func<SequenceContext, string, ICollection<string>, SequenceActionResult, string> decision) => Decisions[id] = decision;

        public void Flows(SequenceNode chain)
        {
            for (int i = 0; i + 1 < chain.Ids.Count; i++)
            {
                if (!Edges.TryGetValue(chain.Ids[i], out var next))
                    Edges[chain.Ids[i]] = next = new List<string>();
                if (!next.Contains(chain.Ids[i + 1]))
                    next.Add(chain.Ids[i + 1]);
            }
        }

        public void OnStopped(Action<SequenceContext> callback) => StoppedCallback = callback;

        public void OnForceError(Action<SequenceContext, string> callback) => ForceErrorCallback = callback;

        internal List<string> Next(string id) => Edges.TryGetValue(id, out var next) ? next : new List<string>();
    }

    /// <summary>
    /// Runs a builder's graph from Init along its edges on a background thread. Each action's result is the next
    /// node's param; a decision gets its successors' ids and names the next one. Reaching Final finishes the run,
    /// an action result with a non-zero Error ends it with OnForceError, and Stop ends it with OnStopped.
    /// Stop, Pause and step mode take effect between nodes.
    /// </summary>
    public class Sequence : ISequence
    {
        private static readonly Logger Log = new Logger("Sequence");
        private readonly object _Lock = new object();
        private readonly string _Id;
        private readonly SequenceBuilder _Builder;
        private readonly SequenceContext _Context;
        private SequenceRunState _RunState = SequenceRunState.Stopped;
        private bool _StopRequested;
        private bool _PauseRequested;

        public Sequence(string id, SequenceBuilder builder, SequenceContext context)
        {
            _Id = id;
            _Builder = builder;
            _Context = context;
        }

        public event EventHandler<(string, SequenceRunState)> RunStateChanged;

        public SequenceRunState RunState { get { lock (_Lock) return _RunState; } }

        public bool StepMode { get; set; }

        public void Start(object param, Action<SequenceActionResult> onComplete = null, bool traceNodes = false)
        {
            lock (_Lock)
            {
                if (_RunState != SequenceRunState.Stopped && _RunState != SequenceRunState.Finished) return;
                _StopRequested = false;
                _PauseRequested = false;
                SetState(SequenceRunState.Running);
            }
            new Thread(() => Run(param, onComplete, traceNodes || _Builder.TraceNodes)) { IsBackground = true, Name = _Id }.Start();
        }

        public void Stop()
        {
            lock (_Lock)
            {
                if (_RunState == SequenceRunState.Stopped || _RunState == SequenceRunState.Finished) return;
                _StopRequested = true;
                SetState(SequenceRunState.Stopping);
                Monitor.PulseAll(_Lock);
            }
        }

        public void Pause()
        {
            lock (_Lock)
            {
                if (_RunState != SequenceRunState.Running && _RunState != SequenceRunState.Resuming) return;
                _PauseRequested = true;
                SetState(SequenceRunState.Suspending);
            }
        }

        public void Resume()
        {
            lock (_Lock)
            {
                if (_RunState != SequenceRunState.Suspended && _RunState != SequenceRunState.Suspending) return;
                _PauseRequested = false;
                SetState(SequenceRunState.Resuming);
                Monitor.PulseAll(_Lock);
            }
        }

        private void SetState(SequenceRunState state)
        {
            _RunState = state;
            RunStateChanged?.Invoke(this, (_Id, state));
        }

        /// <summary>
        /// Holds the run while paused; returns false when a stop was asked for.
        /// </summary>
        private bool WaitWhilePaused()
        {
            lock (_Lock)
            {
                if (_PauseRequested && !_StopRequested)
                {
                    SetState(SequenceRunState.Suspended);
                    while (_PauseRequested && !_StopRequested)
                        Monitor.Wait(_Lock);
                }
                if (_StopRequested) return false;
                if (_RunState != SequenceRunState.Running) SetState(SequenceRunState.Running);
                return true;
            }
        }

        private void Run(object param, Action<SequenceActionResult> onComplete, bool traceNodes)
        {
            var result = new SequenceActionResult(0, param);
            string current = _Builder.Next(SequenceBuilder.INIT).FirstOrDefault();
            try
            {
                while (current != null && current != SequenceBuilder.FINAL)
                {
                    if (!WaitWhilePaused())
                    {
                        End(SequenceRunState.Stopped, () => _Builder.StoppedCallback?.Invoke(_Context));
                        return;
                    }
                    if (traceNodes) Log.Write(_Builder.TraceLevel, $"[{_Id}] {current}", nameof(Run));

                    List<string> next = _Builder.Next(current);
                    if (_Builder.Decisions.TryGetValue(current, out var decision))
                    {
                        string chosen = decision(_Context, current, next, result);
                        if (!next.Contains(chosen))
                            throw new InvalidOperationException($"Decision [{current}] chose [{chosen}], which does not follow it");
                        current = chosen;
                    }
                    else if (_Builder.Actions.TryGetValue(current, out var action))
                    {
                        result = action(_Context, current, result) ?? SequenceAction.Ok();
                        if (result.Error != 0)
                        {
                            ForceError(result.Param as string ?? $"Error {result.Error}");
                            return;
                        }
                        current = next.FirstOrDefault();
                    }
                    else
                        throw new InvalidOperationException($"No node [{current}]");

                    if (StepMode) lock (_Lock) _PauseRequested = true;
                }
            }
            catch (Exception ex)
            {
                ForceError(ex.Message);
                return;
            }
            End(SequenceRunState.Finished, () => onComplete?.Invoke(result));
        }

        private void ForceError(string message)
        {
            Log.E($"[{_Id}] {message}", nameof(ForceError));
            End(SequenceRunState.Stopped, () => _Builder.ForceErrorCallback?.Invoke(_Context, message));
        }

        /// <summary>
        /// Runs the callback of the way the run ended, then sets the final state; a failing callback is logged.
        /// </summary>
        private void End(SequenceRunState state, Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                Log.E($"[{_Id}] Callback failed : {ex.Message}", nameof(End));
            }
            lock (_Lock) SetState(state);
        }
    }
}
