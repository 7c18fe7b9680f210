// Stand-in for the Aurora host framework's Aurora namespace: the environment the host hands to the library
// (its sequences, event stream and menus), the application extensions, the permission levels and the language
// tokens resource.
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Aurora.Api;

namespace Aurora
{
    public interface IAuroraEnvironment
    {
        SequenceEntry SequenceEntry { get; }
        EventObservable EventObservable { get; }
        ViewManager ViewManager { get; }
    }

    /// <summary>
    /// The environment a host sets up: settings, registered sequences, one event stream and the menus.
    /// </summary>
    public class AuroraEnvironment : IAuroraEnvironment
    {
        public SettingStore Settings { get; } = new SettingStore();
        public EventObservable EventObservable { get; } = new EventObservable();
        public ViewManager ViewManager { get; } = new ViewManager();
        public SequenceEntry SequenceEntry { get; }

        public AuroraEnvironment()
        {
            SequenceEntry = new SequenceEntry(new SequenceContext(Settings, EventObservable));
        }
    }

    /// <summary>
    /// The sequences registered under their ids; every one runs with the environment's context.
    /// </summary>
    public class SequenceEntry
    {
        private readonly SequenceContext _Context;
        private readonly Dictionary<string, ISequence> _Sequences = new Dictionary<string, ISequence>();

        public SequenceEntry(SequenceContext context)
        {
            _Context = context;
        }

        public ISequence Add(string id, SequenceBuilder builder)
        {
            var sequence = new Sequence(id, builder, _Context);
            lock (_Sequences) _Sequences[id] = sequence;
            return sequence;
        }

        public ISequence this[string id]
        {
            get { lock (_Sequences) return _Sequences.TryGetValue(id, out var sequence) ? sequence : null; }
        }
    }

    /// <summary>
    /// The host's event stream: every message published by any sequence reaches the observers of its id.
    /// </summary>
    public class EventObservable : IEventPublisher
    {
        private readonly ISubject<EventMessage> _Subject = Subject.Synchronize(new Subject<EventMessage>());

        public void Publish(EventMessage message) => _Subject.OnNext(message);

        public IObservable<EventMessage> AsObservable(string eventId) => _Subject.Where(x => x.Id == eventId);
    }

    /// <summary>
    /// The host's menus as (main menu, sub menu) pairs, and the one shown now.
    /// </summary>
    public class ViewManager
    {
        public List<(string, string)> MenuList { get; } = new List<(string, string)>();
        public (string, string) CurrentMenu { get; private set; }

        public List<(string, string)> GetMenuList() => MenuList;

        public void ChangeMenu(string mainMenu, string subMenu)
        {
            CurrentMenu = (mainMenu, subMenu);
        }
    }

    /// <summary>
    /// Numerically higher levels are less privileged.
    /// </summary>
    public enum PermissionLevel { Rnd, Maker, Engineer, Operator }

    /// <summary>
    /// The "langTokens" resource: the text shown for each token; an unknown token reads as itself.
    /// </summary>
    public class LangTokens
    {
        private readonly Dictionary<string, string> _Texts = new Dictionary<string, string>();

        public string this[string token]
        {
            get => token != null && _Texts.TryGetValue(token, out var text) ? text : token;
            set => _Texts[token] = value;
        }

        public bool Contains(string token) => token != null && _Texts.ContainsKey(token);
    }

    public static class ApplicationExt
    {
        private const string ENV_KEY = "AuroraEnv";

        public static string DataPath { get; set; } = string.Empty;
        public static bool UsePermission { get; set; }
        public static int PermissionLevel { get; set; }

        /// <summary>
        /// The "langTokens" resource's text for the token; else the fallback, or null when useFallback is false.
        /// </summary>
        public static string FindStrToken(this Application app, string token, bool useFallback = true, string fallback = null)
        {
            var tokens = app?.Resources["langTokens"] as LangTokens;
            if (tokens != null && tokens.Contains(token)) return tokens[token];
            return useFallback ? fallback : null;
        }

        public static void SetAuroraEnv(this Application app, IAuroraEnvironment env) => app.Properties[ENV_KEY] = env;

        public static IAuroraEnvironment AuroraEnv(this Application app) => app?.Properties[ENV_KEY] as IAuroraEnvironment;
    }
}
