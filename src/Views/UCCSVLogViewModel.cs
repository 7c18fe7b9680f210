/*
 * Backs a CSV log viewer that shows either the live log, built row by row from environment events,
 * or a saved .csv file from LogDir. Three event subscriptions, filtered by LogName, feed it:
 * header events replace the live table, line events append rows, and file-changed events record
 * the live file's name and rebuild FileList without it. Live-table edits are posted to the WPF
 * dispatcher. UpdateView points ViewLog at CurrentLog or at a freshly read FileLog, depending on
 * SelectedFile, and at null while the view is hidden. Each visibility change resets the selection
 * to the live log.
 */
using Aurora;
using Aurora.Api;
using Aurora.View;
using AuroraUIComponent.Sequence;
using AuroraUIComponent.Util.WindowAPI;
using Hermes.Functional;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Input;

namespace AuroraUIComponent.Views
{
    public class UCCSVLogViewModel : NotifyPropertyChangedBase
    {
        private IAuroraEnvironment _AuroraEnv;

        /// <summary>
        /// CurrentLog is the live table and keeps receiving rows while the view is hidden. FileLog
        /// holds the last file read, and ViewLog is the table exposed for display.
        /// </summary>
        private DataTable _CurrentLog;
        public DataTable CurrentLog
        {
            get => _CurrentLog;
            set => SetProperty(ref _CurrentLog, value);
        }

        private DataTable _FileLog;
        public DataTable FileLog
        {
            get => _FileLog;
            set => SetProperty(ref _FileLog, value);
        }


        private DataTable _ViewLog;
        public DataTable ViewLog
        {
            get => _ViewLog;
            set => SetProperty(ref _ViewLog, value);
        }
        public string LogName { get;}

        public ICommand CMD_VisibleChanged { get; set; }
        public ICommand CMD_Clear { get; set; }
        public ICommand CMD_RefreshList { get; set; }
        public ICommand CMD_OpenFolder { get; set; }

        private string _LogDir;
        public string LogDir
        {
            get => _LogDir;
            set => SetProperty(ref _LogDir, value);
        }

        /// <summary>
        /// This is the first FileList entry and stands for the live log rather than a file name.
        /// </summary>
        private const string CURRENT_LOG = "Current";

        public bool IsCurrentLogShowing => SelectedFile == CURRENT_LOG;

        private string _SelectedFile;
        public string SelectedFile
        {
            get => _SelectedFile;
            set
            {
                // A file is read only when SetProperty reports a change and the view is visible.
                if (SetProperty(ref _SelectedFile, value))
                {
                    if (_IsVisible)
                    {
                        UpdateView();
                    }
                }
            }
        }

        /// <summary>
        /// This is the name of the file the live log is written to, taken from the events.
        /// GetFileList leaves it out so the live log is not also offered as a saved file.
        /// </summary>
        private string CurrentLogFileName;

        private List<string> _FileList;
        public List<string> FileList
        {
            get => _FileList;
            set => SetProperty(ref _FileList, value);
        }

        /// <summary>
        /// This starts as true so a selection made before any visibility event still updates the
        /// view.
        /// </summary>
        private bool _IsVisible = true;
        public UCCSVLogViewModel(IAuroraEnvironment env, string name, string logDir)
        {
            _AuroraEnv = env;
            LogName = name;
            LogDir = logDir;
            CMD_VisibleChanged = new DelegateCommand((obj) => OnVisibleChanged(obj));
            CMD_Clear = new DelegateCommand((obj) => ClearLog(obj));
            CMD_RefreshList = new DelegateCommand((obj) => RefreshList(obj));
            CMD_OpenFolder = new DelegateCommand((obj) => OpenFolder(obj));

            // No event has set CurrentLogFileName yet at this point, so this first list can
            // include the live file until the next file-changed event.
            GetFileList();

            // Each event's Param is cast to a (string, string, string) tuple, and the cast throws
            // for anything else. Item1 is the log name that routes the event to this view model.
            _AuroraEnv.EventObservable.AsObservable(CsvLogSequence.EVENT_NOTIFY_HEADER_ADDED)
                .Select(x => (ValueTuple<string,string,string>)x.Param)
                .Where(x=> x.Item1 == LogName)
                .Subscribe(x =>
                {
                    CurrentLogFileName= x.Item2;
                    AddHeader(x.Item3);
                });

            _AuroraEnv.EventObservable.AsObservable(CsvLogSequence.EVENT_NOTIFY_LOG_ADDED)
                .Select(x => (ValueTuple<string, string, string>)x.Param)
                .Where(x => x.Item1 == LogName)
                .Subscribe(x =>
                {
                    CurrentLogFileName= x.Item2;
                    AddLine(x.Item3);
                });

            _AuroraEnv.EventObservable.AsObservable(CsvLogSequence.EVENT_NOTIFY_LOG_FILE_CHANGED)
                .Select(x => (ValueTuple<string, string, string>)x.Param)
                .Where(x => x.Item1 == LogName)
                .Subscribe(x =>
                {
                    // File-changed events carry the new file name in Item3, while header and line
                    // events carry it in Item2.
                    CurrentLogFileName = x.Item3 ;
                    // Rebuilding the list lets the previous live file appear as a saved file, if
                    // it is not empty, and hides the new one.
                    GetFileList();
                });

        }

        private void OpenFolder(object obj)
        {
            if (!string.IsNullOrEmpty(LogDir) &&
                Directory.Exists(LogDir))
            {
                WindowUtil.OpenOrActivateFolder(LogDir);
            }
        }

        private void OnVisibleChanged(object obj)
        {
            // Only a bool, as passed from IsVisibleChanged, has any effect; any other value is
            // ignored.
            if(obj is bool b)
            {
                _IsVisible = b;
                SelectedFile = CURRENT_LOG;
                UpdateView();
            }
        }

        /// <summary>
        /// With a file selected, the file is read again from disk on every call, so the view shows
        /// its contents at that moment.
        /// </summary>
        private void UpdateView()
        {
            if(_IsVisible)
            {
                if(SelectedFile == CURRENT_LOG)
                {
                    ViewLog = CurrentLog;
                }
                else
                {
                    ReadCsv(Path.Combine(LogDir, SelectedFile));
                    ViewLog = FileLog;
                }
            }
            else
            {
                ViewLog = null;
            }
            // IsCurrentLogShowing is derived from SelectedFile, so its change notification is
            // raised here.
            NotifyPropertyChanged(nameof(IsCurrentLogShowing)); 
        }

        private void GetFileList()
        {
            // The live entry comes first, followed by saved files in descending name order, e.g.
            // log_0925.csv before log_0924.csv.
            var newList = new List<string>()
            {
                CURRENT_LOG,
            };

            if (!string.IsNullOrEmpty(LogDir) &&
                Directory.Exists(LogDir))
            {
                // Zero-length files and the live file are left out. The File.Exists check drops a
                // file deleted between the listing and the filter.
                Directory.GetFiles(LogDir, "*.csv", SearchOption.TopDirectoryOnly)
                    .Select(Path.GetFileName)
                    .Where(file => File.Exists(Path.Combine(LogDir, file)) && new FileInfo(Path.Combine(LogDir, file)).Length > 0 && CurrentLogFileName != file)
                    .OrderByDescending(x => x)
                    .ForEach(x => newList.Add(x));
            }

            FileList = newList;
        }

        private void RefreshList(object obj)
        {
            GetFileList();
            // Refreshing also returns to the live log, which updates the view if the selection
            // changes.
            SelectedFile = CURRENT_LOG;
        }

        private void ClearLog(object obj)
        {
            // This is posted like the other live-table edits, so it runs in order with them. The
            // columns stay, so later lines still fit.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (CurrentLog != null)
                {
                    CurrentLog.Rows.Clear();
                }
            }));
        }

        private void AddHeader(string singleLine)
        {
            // BeginInvoke returns at once, and posted edits at the same priority run in order, so
            // a header is applied before the lines that follow it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (string.IsNullOrEmpty(singleLine))
                    return;

                // A new header replaces the whole live table, dropping earlier rows and columns.
                // The table gets its columns before it is shown, so the grid generates them.
                DataTable newLog = new DataTable();
                // For example, "Time,Value" gives the columns Time and Value. A repeated name
                // makes Columns.Add throw, and an empty one gets an automatic name.
                string[] tempHeaders = singleLine.Split(',');
                foreach (string header in tempHeaders)
                {
                    newLog.Columns.Add(header);
                }
                CurrentLog = newLog;
            }));
        }

        private void AddLine(string singleLine)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (string.IsNullOrEmpty(singleLine))
                    return;

                // A line before any header starts a table with no columns.
                DataTable log = CurrentLog ?? new DataTable();

                string[] tempItems = singleLine.Split(',');
                // Rows.Add takes the split fields as column values. A field past the columns, on a
                // line before any header or one whose value holds a comma, gets a column of its own.
                while (log.Columns.Count < tempItems.Length)
                {
                    log.Columns.Add();
                }
                // A line with fewer fields than columns leaves the remaining cells empty; for
                // example, "a,b" in a three-column table fills only the first two.
                log.Rows.Add(tempItems);
                // A new table is shown only once it has its columns, so the grid generates them.
                CurrentLog = log;

            }));

        }


        private void ReadCsv(string filePath)
        {
            // With the live log selected there is no file to read, and FileLog keeps its last
            // table.
            if (SelectedFile == CURRENT_LOG)
                return;

            // The previous file's table is dropped first, so a file that fails to read shows
            // nothing rather than the previous file.
            FileLog = null;
            try
            {
                // Invoke runs the read on the UI thread and waits for it, so FileLog is set before
                // UpdateView assigns it to ViewLog. An exception thrown inside comes back to the
                // catches below.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (string.IsNullOrEmpty(filePath))
                        return;

                    DataTable logTable = new DataTable();
                    // FileShare.Read lets others only read, so opening a file that another process
                    // holds open for writing fails with an IOException.
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        using (var reader = new StreamReader(fs))
                        {
                            string headerLine = reader.ReadLine();
                            // An empty file or blank first line leaves FileLog empty.
                            if (headerLine == null || string.IsNullOrEmpty(headerLine))
                                return;

                            try
                            {
                                string[] tempHeaders = headerLine.Split(',');
                                foreach (string header in tempHeaders)
                                {
                                    // A repeated header name is reported and skipped; for example,
                                    // "a,b,a" gives only the columns a and b.
                                    if (!logTable.Columns.Contains(header))
                                    {
                                        logTable.Columns.Add(header);
                                    }
                                    else
                                    {
                                        MessageUtil.ShowErrorToast($"Unexpected Error : Duplicated Header : {header}");
                                    }
                                }
                            }
                            catch (IOException ex)
                            {
                                MessageUtil.ShowErrorToast($"Reading Header Error : {ex.Message}");
                            }
                            catch (Exception ex)
                            {
                                MessageUtil.ShowErrorToast($"Reading Header Error : {ex.Message}");
                            }

                            // Every remaining line becomes a row, blank lines included, since an
                            // empty line splits into one empty field.
                            while (!reader.EndOfStream)
                            {
                                string singleLine = reader.ReadLine();
                                string[] tempItems = singleLine.Split(',');
                                // Rows.Add throws when a line has more fields than the table has
                                // columns, for example a value holding a comma or a row under a
                                // skipped duplicate header. The read then ends at the outer catch
                                // and FileLog stays null.
                                logTable.Rows.Add(tempItems);
                            }
                        }
                    }

                    // FileLog is set only after the whole file is read, so a read that fails
                    // partway never shows a partial table.
                    FileLog = logTable;
                }));
            }
            catch (IOException ex)
            {
                MessageBox.Show("Error reading CSV file: " + ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error reading CSV file: " + ex.Message);
            }
        }
    }
}
