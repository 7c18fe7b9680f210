using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Aurora;
using AuroraUIComponent.Sequence;
using AuroraUIComponent.UserControls.SequenceDrawer;
using AuroraUIComponent.UserControls.TabView;
using AuroraUIComponent.Views;

namespace AuroraUIComponent.Example
{
    /// <summary>
    /// The host's window: the library's top views in its tab control, and buttons for the screenshot commands and
    /// for a log row.
    /// </summary>
    public class MainWindow : Window
    {
        public MainWindow(IAuroraEnvironment env, string logDir, SeqInfo csvLog, SeqInfo screenShot)
        {
            Title = "AuroraUIComponent example";
            Width = 1200;
            Height = 800;

            var sequences = new UCSequenceDiagramControlListViewModel { ShowList = true };
            // csvLog and screenShot must already be registered by Program; the CSV log sequence is
            // passed again by its SeqId.
            sequences.SetSeqList(new List<SeqInfo> { csvLog, screenShot }, csvLog.SeqId);

            // Tab headers must equal the names in menuTabs and the tokens Program registers, so
            // renaming one header means renaming it in all three places.
            var tabs = new List<UCTabControl.TabItemEx>
            {
                new UCTabControl.TabItemEx("CSV Log", new UCCSVLogView { DataContext = new UCCSVLogViewModel(env, Program.LOG_NAME, logDir) }),
                new UCTabControl.TabItemEx("Tact Time", new TactTimeView(new UserControl(), env)),
                new UCTabControl.TabItemEx("Sequences", new UCSequenceDiagramControlList(sequences)),
            };

            // SCREENSHOT_SEQ is the id Program registered the screenshot sequence under, so the
            // two must stay equal.
            var screenShots = new ScreenShotSequenceInit(env, Program.SCREENSHOT_SEQ);
            // Each view tab becomes its own screenshot of the one "Main / Views" menu.
            var menuTabs = new Dictionary<(string, string), List<string>> { { ("Main", "Views"), new List<string> { "CSV Log", "Tact Time", "Sequences" } } };
            var addRow = new Button { Content = "Add log row", Margin = new Thickness(2) };
            // The click handler captures this counter, so the first click logs row 1 and each
            // later click logs the next number.
            int row = 0;
            addRow.Click += (s, e) => CsvLogSequence.EnqueueLog(Program.LOG_NAME, new GlassInLogItem(1, "Recipe", ++row, "added from the example"));

            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(new Button { Content = "Screenshot", Margin = new Thickness(2), Command = screenShots.CMD_ScreenShotSingle });
            buttons.Children.Add(new Button { Content = "Screenshot all", Margin = new Thickness(2), Command = screenShots.CMD_ScreenShotAll, CommandParameter = menuTabs });
            buttons.Children.Add(new Button { Content = "Open screenshot folder", Margin = new Thickness(2), Command = screenShots.CMD_OpenFolder });
            buttons.Children.Add(addRow);

            var panel = new DockPanel();
            // The buttons dock on top and must be added before the tab control, because a
            // DockPanel's last child fills the remaining space.
            DockPanel.SetDock(buttons, Dock.Top);
            panel.Children.Add(buttons);
            panel.Children.Add(new UCTabControl(env, tabs));
            Content = panel;
        }
    }
}
