/*
 * View model for comparing tact-time log data from two file sets. Each side holds a folder, file
 * names, min and max bounds and an optional start and end time. Start runs on a worker thread and
 * hands each selected side to a shared TactData; UpdateUI then pulls the combined LogItemCase list
 * and the reported time ranges back. statDataOri keeps the unfiltered list while StatData shows
 * the filtered view, rebuilt and announced by hand because StatData raises no change notice
 * itself.
 */
using Aurora.View;
using AuroraUIComponent.Sequence;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace AuroraUIComponent.Views
{
    public class TactTimeViewModel : Aurora.View.NotifyPropertyChangedBase
    {
        private readonly Aurora.Api.Logger _log;

        /// <summary>
        /// Filled by AddFile with bare file names, while FilePath1 takes the folder of the first
        /// pick; the same holds for Files2 and FilePath2.
        /// </summary>
        public ObservableCollection<string> Files1 { get; set; }
        public string FilePath1 { get; set; }
        public ObservableCollection<string> Files2 { get; set; }
        public string FilePath2 { get; set; }

        private List<LogItemCase> statDataOri = new List<LogItemCase>();

        public ObservableCollection<LogItemCase> StatData { get; set; } = new ObservableCollection<LogItemCase>();

        private LogItemCase selStatData;
        /// <summary>
        /// Besides notifying, the setter hands each newly selected row, null included, to UserVM
        /// when one is attached.
        /// </summary>
        public LogItemCase SelStatData { get=> selStatData; set { SetProperty(ref selStatData, value); UserVM?.UpdateData(value); } }

        public IUser<LogItemCase> UserVM { get; set; }
        public TactTimeViewModel(Aurora.IAuroraEnvironment env)
        {
            _log = new Aurora.Api.Logger("TactTimeView");
            
            Files1 = new ObservableCollection<string>();
            Files2 = new ObservableCollection<string>();

            ICmdAddLogFiles_1 = new DelegateCommand(AddLogFiles1);
            ICmdAddLogFiles_2 = new DelegateCommand(AddLogFiles2);
            CmdClearTable = new DelegateCommand(ClearTable);
            CmdStart = new DelegateCommand(Start);
            CmdClear = new DelegateCommand(Clear);
            CmdFilter = new DelegateCommand(Filter);
        }

        /// <summary>
        /// Case-insensitive substring match of Name against SeqFileter over the unfiltered list; an
        /// empty or null filter restores every item. A new collection is assigned each time, so the
        /// explicit notification is what makes the view pick it up.
        /// </summary>
        private void Filter(object obj)
        {
            if (!string.IsNullOrEmpty(SeqFileter))
            {
                var lowStr = SeqFileter.ToLower();
                StatData = new ObservableCollection<LogItemCase>(statDataOri.Where(x => x.Name.ToLower().Contains(lowStr)));
            }
            else
            {
                StatData = new ObservableCollection<LogItemCase>(statDataOri);
            }
            NotifyPropertyChanged("StatData");
        }


        #region 이벤트 처리
        /// <summary>
        /// Shared by both sides: Start feeds it, Clear and ClearTable empty it, UpdateUI reads from
        /// it.
        /// </summary>
        private TactData _tactData = new TactData();
        private void Clear(object obj)
        {
            _tactData.ClearTable();

            UpdateUI();
        }

        /// <summary>
        /// The async void method lets the command fire and forget. The body runs on the thread pool
        /// and catches and logs every exception, so none reaches the caller. Side 1 is processed
        /// before side 2.
        /// </summary>
        private async void Start(object obj)
        {
            await Task.Run(() =>
            {
                try
                {
                    //File1
                    if (SelectTact1)
                    {
                        // For each side, a bound is passed only when its Use flag is set;
                        // otherwise that end goes as null.
                        DateTime? st = null;
                        DateTime? et = null;
                        if (UseStartTime1)
                        {
                            st = StartTime1;
                        }
                        if (UseEndTime1)
                        {
                            et = EndTime1;
                        }

                        if (IsFromTact1)
                            StartFromTact(true, st, et);
                        else
                            StartFromFile(true, st, et);
                    }

                    //File2
                    if (selectTact2)
                    {
                        DateTime? st = null;
                        DateTime? et = null;
                        if (UseStartTime2)
                        {
                            st = StartTime2;
                        }
                        if (UseEndTime2)
                        {
                            et = EndTime2;
                        }

                        if (IsFromTact2)
                            StartFromTact(false, st, et);
                        else
                            StartFromFile(false, st, et);
                    }

                    // Runs once after both sides, so the table is refreshed a single time with
                    // whatever TactData holds then.
                    UpdateUI();
                }
                catch (Exception err)
                {
                    _log.E(err.Message, nameof(Start));
                }
            });            
        }

        /// <summary>
        /// Passes a copy of the side's file names with its folder, the shared search pattern, that
        /// side's bounds and the CaseType matching the side.
        /// </summary>
        private void StartFromFile(bool isFirst, DateTime? st, DateTime? et)
        {
            if (isFirst)
            {                
                _tactData.Start(Files1.ToList(), FilePath1, SearchStr, Min1, CaseType.Case1, st, et, Max1);
            }
            else
            {
                _tactData.Start(Files2.ToList(), FilePath2, SearchStr, Min2, CaseType.Case2, st, et, Max2);
            }
        }

        private void StartFromTact(bool isFirst, DateTime? st, DateTime? et)
        {
        }

        private void ClearTable(object obj)
        {
            _tactData.ClearTable();

            UpdateUI();
        }

        /// <summary>
        /// Replaces both the unfiltered and shown lists with TactData's current items, so any
        /// filter text is not reapplied here. It then copies TactData's start and end times back
        /// into the time fields.
        /// </summary>
        private void UpdateUI()
        {
            statDataOri = _tactData.GetLogItems();
            StatData = new ObservableCollection<LogItemCase>(statDataOri);
            NotifyPropertyChanged("StatData");
            
            StartTime1 = _tactData.StartTime1;
            EndTime1 = _tactData.EndTime1;
            
            StartTime2 = _tactData.StartTime2;
            EndTime2 = _tactData.EndTime2;
        }

        #region File1
        public ICommand ICmdAddLogFiles_1 { get; }

        private void AddLogFiles1(object obj)
        {
            AddFile(true);
        }

        #endregion File1

        #region File2
        public ICommand ICmdAddLogFiles_2 { get; }
        private void AddLogFiles2(object obj)
        {
            AddFile(false);
        }
        #endregion File2

        /// <summary>
        /// Opens a multi-select dialog. On OK, only the first chosen file's folder is kept, and the
        /// side's list is replaced with bare file names. Cancel leaves the earlier selection
        /// intact.
        /// </summary>
        private void AddFile(bool IsFirst)
        {
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.Multiselect = true;

            if (fileDlg.ShowDialog(Application.Current.MainWindow) == true)
            {
                if (fileDlg.FileNames.Length > 0)
                {
                    if (IsFirst)
                    {
                        FilePath1 = Path.GetDirectoryName(fileDlg.FileNames.First());
                        Files1.Clear();
                        foreach (var item in fileDlg.FileNames)
                        {                            
                            Files1.Add(Path.GetFileName(item));
                        }
                    }
                    else
                    {
                        FilePath2 = Path.GetDirectoryName(fileDlg.FileNames.First());
                        Files2.Clear();
                        foreach (var item in fileDlg.FileNames)
                        {
                            Files2.Add(Path.GetFileName(item));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The key is ignored; any call simply reruns Filter.
        /// </summary>
        internal void KeyDown(Key key)
        {
            Filter(null);
        }



        public ICommand CmdClearTable { get; }

        public ICommand CmdStart { get; }
        public ICommand CmdClear { get; }
        public ICommand CmdFilter { get; }
        #endregion 이벤트 처리


        #region Dependency Property

        /// <summary>
        /// select
        /// </summary>
        private bool selectTact1 = true;
        /// <summary>
        /// Both sides start selected, so Start processes both unless one is unchecked.
        /// </summary>
        public bool SelectTact1 { get => selectTact1; set => SetProperty(ref selectTact1, value); }

        /// <summary>
        /// 최소
        /// </summary>
        private double min1;
        public double Min1 { get => min1; set => SetProperty(ref min1, value); }

        /// <summary>
        /// 최대
        /// </summary>
        private double max1;
        public double Max1 { get => max1; set => SetProperty(ref max1, value); }

        /// <summary>
        /// select
        /// </summary>
        private bool selectTact2 = true;
        public bool SelectTact2 { get => selectTact2; set => SetProperty(ref selectTact2, value); }

        /// <summary>
        /// 최소
        /// </summary>
        private double min2;
        public double Min2 { get => min2; set => SetProperty(ref min2, value); }

        /// <summary>
        /// 최대
        /// </summary>
        private double max2;
        public double Max2 { get => max2; set => SetProperty(ref max2, value); }

        /// <summary>
        /// 검색어
        /// </summary>
        private string searchStr = "\\[END\\]";
        /// <summary>
        /// The default escapes the square brackets with backslashes, as regular-expression syntax
        /// needs for literal brackets; the same value goes to TactData for both sides.
        /// </summary>
        public string SearchStr { get => searchStr; set => SetProperty(ref searchStr, value); }

        /// <summary>
        /// 파일에서 불러오기
        /// </summary>
        private bool isFromTact1 = true;
        /// <summary>
        /// IsFromTact defaults to true, so Start routes each side to StartFromTact until the flag
        /// is cleared.
        /// </summary>
        public bool IsFromTact1 { get => isFromTact1; set => SetProperty(ref isFromTact1, value); }
        private bool isFromFile1;
        public bool IsFromFile1 { get => isFromFile1; set => SetProperty(ref isFromFile1, value); }

        /// <summary>
        /// 파일에서 불러오기
        /// </summary>
        private bool isFromTact2 = true;
        public bool IsFromTact2 { get => isFromTact2; set => SetProperty(ref isFromTact2, value); }
        private bool isFromFile2;
        public bool IsFromFile2 { get => isFromFile2; set => SetProperty(ref isFromFile2, value); }

        /// <summary>
        /// These hold the times entered for a run, and UpdateUI overwrites them with TactData's
        /// values after each run or clear.
        /// </summary>
        private DateTime startTime1;
        public DateTime StartTime1 { get => startTime1; set => SetProperty(ref startTime1, value); }

        private DateTime startTime2;
        public DateTime StartTime2 { get => startTime2; set => SetProperty(ref startTime2, value); }

        private DateTime endTime1;
        public DateTime EndTime1 { get => endTime1; set => SetProperty(ref endTime1, value); }

        private DateTime endTime2;
        public DateTime EndTime2 { get => endTime2; set => SetProperty(ref endTime2, value); }

        /// <summary>
        /// These flags decide whether the matching time is sent as a bound in Start.
        /// </summary>
        private bool useStartTime1;
        public bool UseStartTime1 { get => useStartTime1; set => SetProperty(ref useStartTime1, value); }

        private bool useEndTime1;
        public bool UseEndTime1 { get => useEndTime1; set => SetProperty(ref useEndTime1, value); }

        private bool useStartTime2;
        public bool UseStartTime2 { get => useStartTime2; set => SetProperty(ref useStartTime2, value); }

        private bool useEndTime2;
        public bool UseEndTime2 { get => useEndTime2; set => SetProperty(ref useEndTime2, value); }

        private string seqFileter;
        public string SeqFileter { get => seqFileter; set => SetProperty(ref seqFileter, value); }
        #endregion
    }
}
