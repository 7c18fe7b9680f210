using System;
using System.IO;
using System.Windows;
using Aurora;
using Aurora.Api;
using AuroraUIComponent.Sequence;

namespace AuroraUIComponent.Example
{
    /// <summary>
    /// Does the host application's part: sets up the environment the library reads, registers and starts its
    /// sequences, and opens the window that joins its views.
    /// </summary>
    public static class Program
    {
        public const string CSV_LOG_SEQ = "CsvLog";
        public const string SCREENSHOT_SEQ = "ScreenShot";
        public const string LOG_NAME = "GlassIn";

        [STAThread]
        public static void Main()
        {
            var app = new Application();
            // This is set first because MainWindow's log folder is built from DataPath.
            ApplicationExt.DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AuroraUIComponent.Example");

            var tokens = new LangTokens();
            // Each token maps to itself, so every label shows its key text as written.
            foreach (var token in new[] { "Start", "Stop", "Pause", "Resume", "ScreenShot", "OpenMagnifyingView", "CSV Log", "Tact Time", "Sequences" })
                tokens[token] = token;
            app.Resources["langTokens"] = tokens;

            var env = new AuroraEnvironment();
            // This menu entry is the ("Main", "Views") key MainWindow uses to screenshot all tabs.
            env.ViewManager.MenuList.Add(("Main", "Views"));
            app.SetAuroraEnv(env);

            var setting = new CsvLogSetting();
            // Name is LOG_NAME, the same name that MainWindow's log view and log rows use.
            setting.Items.Add(new CsvLogSetting.LogItem { Name = LOG_NAME, Enable = true, LogDir = LOG_NAME, Prefix = LOG_NAME, MaxLogCount = 1000 });
            env.Settings.Set("CsvLogSetting", setting);

            var csvLog = new SeqInfo(CSV_LOG_SEQ, CsvLogSequence.Builder());
            csvLog.ISeq = env.SequenceEntry.Add(CSV_LOG_SEQ, csvLog.SeqBuilder);
            var screenShot = new SeqInfo(SCREENSHOT_SEQ, new ScreenShotSequence().Builder());
            screenShot.ISeq = env.SequenceEntry.Add(SCREENSHOT_SEQ, screenShot.SeqBuilder);

            // Reads the setting stored above under the same key, so it must follow Settings.Set
            // and come before Start.
            CsvLogSequence.UpdateSetting("CsvLogSetting");
            csvLog.ISeq.Start(null);

            var window = new MainWindow(env, Path.Combine(ApplicationExt.DataPath, LOG_NAME), csvLog, screenShot);
            // Stops the CSV log sequence started above when the application exits.
            app.Exit += (s, e) => csvLog.ISeq.Stop();
            app.Run(window);
        }
    }
}
