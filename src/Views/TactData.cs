/*
 * Scans log files for lines that report a step's tact time and collects the samples per step name
 * into the Case1 or Case2 half of a LogItemCase. Start builds the regex from the search keyword,
 * reads each listed file that exists and passes each line to GetTact. It then drops steps with
 * fewer than two samples in the chosen case and runs CalcStat. The case chosen in Start is kept in
 * _caseType; it decides which half GetTact fills and which half CalcStat computes, including on a
 * later CalcStat call with a new window. The dictionary keeps its entries across Start calls until
 * ClearTable, so one Start can load Case1 and a second can load Case2 for the same step names.
 */
using Aurora;
using Aurora.Api;
using Aurora.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace AuroraUIComponent.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Aurora.Api;
    using Aurora.View;

    internal class TactData
    {
        /// <summary>
        /// The regex is rebuilt on every Start from that call's keyword.
        /// </summary>
        private Regex regex;
        private readonly Logger logger;
        private CaseType _caseType ;

        #region ---------- Properties ----------

        private Dictionary<string, LogItemCase> _dictLogItems = new Dictionary<string, LogItemCase>();

        public TactData()
        {
            logger = new Logger("TactTimeView");
        }

        #endregion

        #region ---------- Start ----------
        /// <summary>
        /// With no steps loaded, these properties fall back to the current time. Otherwise they
        /// take the earliest start and the latest end across all steps.
        /// </summary>
        public DateTime StartTime1 { get => _dictLogItems.Count > 0 ? _dictLogItems.Min(item => item.Value.LogItem1.StartTime) : DateTime.Now; }
        public DateTime EndTime1 { get => _dictLogItems.Count > 0 ? _dictLogItems.Max(item => item.Value.LogItem1.EndTime) : DateTime.Now; }

        public DateTime StartTime2 { get => _dictLogItems.Count > 0 ? _dictLogItems.Min(item => item.Value.LogItem2.StartTime) : DateTime.Now; }
        public DateTime EndTime2 { get => _dictLogItems.Count > 0 ? _dictLogItems.Max(item => item.Value.LogItem2.EndTime) : DateTime.Now; }

        /// <summary>
        /// minFilter and maxFilter are in milliseconds, and a maxFilter of 0 or less turns the
        /// upper limit off. st and et limit only the statistics, not which samples are collected.
        /// </summary>
        internal void Start(IList<string> files, string filePath, string searchKeyWord, double minFilter, CaseType caseType = CaseType.Case1, DateTime? st = null, DateTime? et = null, double maxFilter = 0)
        {
            _caseType = caseType;
            // searchKeyWord goes into the pattern unescaped, so regex characters in it take
            // effect; the named groups hold the step name and the tact text, whatever groups the
            // keyword adds.
            regex = new Regex($"{searchKeyWord}(?<name>.*), tact\\[(?<tact>.*)\\]");

            // currentFolder 에서 로그 파일별로 검색하여 결과 수집
            foreach (var sfile in files)
            {
                // Path.Combine returns sfile unchanged when it is already an absolute path, so
                // filePath is then ignored.
                string file = Path.Combine(filePath, sfile);

                if (!File.Exists(file))
                    continue;

                // The code page that Encoding.Default reads with depends on the runtime and the
                // system.
                string[] lines = File.ReadAllLines(file, Encoding.Default);
                for (int index = 0, count = lines.Length; index < count; index++)
                {
                    GetTact(lines[index], minFilter, maxFilter);
                }
            }
            List<string> removeKey;
            // Removing a key drops both halves of its LogItemCase. A step loaded in Case1 but seen
            // fewer than twice in a Case2 run is therefore gone after that run.
            if (caseType == CaseType.Case1)
                removeKey = _dictLogItems.Where(item => item.Value.LogItem1.TactValues.Count < 2).Select(x => x.Key).ToList();
            else
                removeKey = _dictLogItems.Where(item => item.Value.LogItem2.TactValues.Count < 2).Select(x => x.Key).ToList();

            foreach (var key in removeKey)
                _dictLogItems.Remove(key);

            // Statistics are computed only for the case just loaded.
            CalcStat(st, et);

        }

        #endregion

        /// <summary>
        /// Start adds to whatever is already loaded, so this is the way to begin an unrelated pair
        /// of runs.
        /// </summary>
        internal void ClearTable()
        {
            _dictLogItems.Clear();
        }

        internal void CalcStat(DateTime? st = null, DateTime? et = null)
        {
            if (_caseType == CaseType.Case1)
            {
                // Each Calc works on its own LogItem and a local BasicStat, so the steps can be
                // computed in parallel.
                Parallel.ForEach(_dictLogItems, logItem =>
                {
                    logItem.Value.LogItem1.Calc(st, et);
                });
            }
            else
            {
                Parallel.ForEach(_dictLogItems, logItem =>
                {
                    logItem.Value.LogItem2.Calc(st, et);
                });
            }
        }

        /// <summary>
        /// Returns a new list, but its LogItemCase objects are shared, so later Calc calls change
        /// the values seen through it.
        /// </summary>
        public List<LogItemCase> GetLogItems() => _dictLogItems.Values.ToList();

        private void GetTact(string line, double minFilter, double maxFilter)
        {
            /*
             *  [0] 2022-09-24 16:59:42.487    INFO  TCPuller   00001900, table, tact[0.001111951] 
             *  [0] 2022-09-24 17:11:37.449    INFO  TactEdgeApplication   00001500, TactEdgeApplication.InspEnd, tact[0:00:00.0119675]
             */
            try
            {
                // Splitting at the first double space puts the timestamp in arg[0] and the rest of
                // the line, leading spaces included, in arg[1]. A line with no double space is
                // skipped.
                string[] arg = line.Split(new[] { "  " }, 2, StringSplitOptions.None);
                if (arg.Length < 2)
                {
                    return;
                }

                // The match is not anchored, so the keyword can sit anywhere in arg[1]. With the
                // keyword "00001900, ", the first sample line gives the name "table" and the tact
                // "0.001111951".
                Match match = regex.Match(arg[1]);
                if (match.Success)
                {
                    string name = match.Groups["name"].Value;
                    // For example, 0.001111951 s is 11119.51 ticks, which rounds to 11120 ticks,
                    // about 1.112 ms, while 0:00:00.0119675 parses to 11.9675 ms.
                    string tact = match.Groups["tact"].Value;

                    // Tact text is a TimeSpan such as 0:00:00.0119675, or a plain number of seconds
                    // such as 0.001111951.
                    TimeSpan tactTime = tact.Contains(":") ? TimeSpan.Parse(tact)
                        : TimeSpan.FromTicks((long)Math.Round(double.Parse(tact, System.Globalization.CultureInfo.InvariantCulture) * TimeSpan.TicksPerSecond));
                    // Samples shorter than minFilter milliseconds are ignored, and so are samples
                    // longer than a maxFilter above 0.
                    if (tactTime.TotalMilliseconds < minFilter) return;
                    if (maxFilter > 0 && tactTime.TotalMilliseconds > maxFilter) return;

                    // The first sample of a name creates its LogItemCase with both halves empty.
                    if (!_dictLogItems.TryGetValue(name, out var value))
                    {
                        value = new LogItemCase(name);
                        _dictLogItems[name] = value;
                    }

                    if (_caseType == CaseType.Case1)
                    {
                        // Convert.ToDateTime parses with the current culture. A timestamp it
                        // cannot parse throws, and the catch below logs it and drops the sample.
                        value.LogItem1.TactValues.Add(new TimeValue<TimeSpan>()
                            {
                                Time = Convert.ToDateTime(arg[0]),
                                Value = tactTime
                            });
                    }
                    else
                    {
                        value.LogItem2.TactValues.Add(new TimeValue<TimeSpan>() 
                            {
                            Time = Convert.ToDateTime(arg[0]),
                            Value = tactTime
                        });
                    }

            
                }
            }
            catch (Exception ex)
            {
                // for debug
                logger.E(ex.Message, "GetTact");
            }
        }
    }

}
