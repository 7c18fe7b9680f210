// Stand-in for the Aurora host framework's Aurora.Api namespace: the logger, the settings marker, the
// sequence results, events and run states that the library's sequences use.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Aurora.Api
{
    public enum LogLevel { Verbose, Debug, Info, Warning, Error }

    /// <summary>
    /// Writes each line, with time, level, logger name and tag, to System.Diagnostics.Trace.
    /// </summary>
    public class Logger
    {
        private readonly string _Name;

        public Logger(string name)
        {
            _Name = name;
        }

        internal void Write(LogLevel level, string message, string tag = null)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {_Name} {tag} {message}");
        }

        public void D(string message, string tag = null) => Write(LogLevel.Debug, message, tag);
        public void I(string message, string tag = null) => Write(LogLevel.Info, message, tag);
        public void W(string message, string tag = null) => Write(LogLevel.Warning, message, tag);
        public void E(string message, string tag = null) => Write(LogLevel.Error, message, tag);
        public void FuncV(string message, [System.Runtime.CompilerServices.CallerMemberName] string tag = null) => Write(LogLevel.Verbose, message, tag);
        public void FuncI(string message, [System.Runtime.CompilerServices.CallerMemberName] string tag = null) => Write(LogLevel.Info, message, tag);
        public void FuncE(string message, [System.Runtime.CompilerServices.CallerMemberName] string tag = null) => Write(LogLevel.Error, message, tag);
    }

    /// <summary>
    /// Marks an object that the host keeps in its settings and hands to sequences by id.
    /// </summary>
    public interface ISettingItem
    {
    }

    /// <summary>
    /// The host's settings: items kept by id.
    /// </summary>
    public class SettingStore
    {
        private readonly Dictionary<string, ISettingItem> _Items = new Dictionary<string, ISettingItem>();

        public void Set(string id, ISettingItem item)
        {
            lock (_Items) _Items[id] = item;
        }

        public object Get(string id)
        {
            lock (_Items) return id != null && _Items.TryGetValue(id, out var item) ? item : null;
        }
    }

    public class EventMessage
    {
        public object Sender { get; }
        public string Id { get; }
        public object Param { get; }

        public EventMessage(object sender, string id, object param)
        {
            Sender = sender;
            Id = id;
            Param = param;
        }
    }

    public interface IEventPublisher
    {
        void Publish(EventMessage message);
    }

    /// <summary>
    /// What each node of a running sequence is given: the host's settings and its event publisher.
    /// </summary>
    public class SequenceContext
    {
        public SettingStore Settings { get; }
        public IEventPublisher EventPublisher { get; }

        public SequenceContext(SettingStore settings, IEventPublisher eventPublisher)
        {
            Settings = settings;
            EventPublisher = eventPublisher;
        }
    }

    public class SequenceActionResult
    {
        public int Error { get; }
        public object Param { get; }

        public SequenceActionResult(int error, object param)
        {
            Error = error;
            Param = param;
        }
    }

    public static class SequenceAction
    {
        public static SequenceActionResult Ok() => new SequenceActionResult(0, null);
    }

    /// <summary>
    /// One set of run states under two sets of names: the drawer's names share the values of the matching states.
    /// </summary>
    public enum SequenceRunState
    {
        Stopped,
        Running,
        Suspending,
        Suspended,
        Resuming,
        Stopping,
        Finished,
        READY = Stopped,
        RUNNING = Running,
        PAUSED = Suspended,
        STOPED = Stopped,
    }

    public interface ISequence
    {
        SequenceRunState RunState { get; }
        event EventHandler<(string, SequenceRunState)> RunStateChanged;
        bool StepMode { get; set; }
        void Start(object param, Action<SequenceActionResult> onComplete = null, bool traceNodes = false);
        void Stop();
        void Pause();
        void Resume();
    }
}
