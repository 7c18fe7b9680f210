/*
 * Holds the timed samples of one named step for two runs, Case1 and Case2, and turns each run's
 * samples into summary statistics. LogItem.Calc filters its TactValues by an optional time window
 * and passes the tick times and millisecond values to BasicStat through pinned arrays. It then
 * copies each public BasicStat field whose name matches a LogItem property onto that property.
 * LogItemCase exposes the Case2 minus Case1 difference of several of those statistics.
 */
using Aurora;
using Aurora.Api;
using Aurora.View;
using AuroraUIComponent.Util.WindowAPI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Contexts;
using System.Windows;

namespace AuroraUIComponent.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows;
    using Aurora.Api;
    using AuroraUIComponent.Util.WindowAPI;
    using MahApps.Metro.IconPacks;
    using OxyPlot;
    using OxyPlot.Annotations;
    using OxyPlot.Axes;
    using OxyPlot.Legends;
    using OxyPlot.Series;

    public enum CaseType
    {
        Case1, Case2
    }

    public class LogItemCase
    {
        public LogItemCase(string name)
        {
            this.Name = name;
            LogItem1 = new LogItem();
            LogItem2 = new LogItem();
        }
        public string Name { get; set; }

        public LogItem LogItem1 { get; set; }
        public LogItem LogItem2 { get; set; }

        /// <summary>
        /// A positive difference means the second run's value is larger. For example, an Ave of
        /// 12.5 ms against 10.0 ms gives a DiffAve of 2.5.
        /// </summary>
        public double DiffAve => LogItem2.Ave - LogItem1.Ave;
        public double DiffStd => LogItem2.Std - LogItem1.Std;
        public double DiffMin => LogItem2.Min - LogItem1.Min;
        public double DiffMax => LogItem2.Max - LogItem1.Max;
        public double DiffSum => LogItem2.Sum - LogItem1.Sum;
        public double DiffRange => LogItem2.Range - LogItem1.Range;
        public double DiffMaxAvg => LogItem2.Max_Avg - LogItem1.Max_Avg;


    }

    public class LogItem
    {
        /// <summary>
        /// MinMs and MaxMs are used as DateTime ticks here, so while they are 0 both times are
        /// DateTime.MinValue.
        /// </summary>
        public DateTime StartTime => new DateTime(MinMs);
        public DateTime EndTime => new DateTime(MaxMs);

        public List<TimeValue<TimeSpan>> TactValues { get; set; } = new List<TimeValue<TimeSpan>>();

        public long MinMs { get; set; }
        public long MaxMs { get; set; }
        public double N { get; set; }
        public double Ave { get; set; }
        public double Std { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }

        public double Median { get; set; }
        public double P25 { get; set; }
        public double P75 { get; set; }
        public double Skew { get; set; }
        public double Kur { get; set; }
        public double Sum { get; set; }
        public double Range { get; set; }
        public double Var { get; set; }
        public double VarN { get; set; }
        public double StdN { get; set; }
        public double Mode { get; set; }
        public double IQR { get; set; }
        public double IQR_Max { get; set; }
        public double IQR_Min { get; set; }

        public double IQR_LowerLimit { get; set; }
        public double IQR_UpperLimit { get; set; }
        public List<double> Outlier { get; set; }
        /// <summary>
        /// This is computed on each read, so it follows Max and Ave after every Calc.
        /// </summary>
        public double Max_Avg => Max - Ave;
        public void Calc(DateTime? st = null, DateTime? et = null)
        {
            // Only a copy is filtered, so TactValues keeps every sample for later calls with a
            // different window.
            var values = TactValues.ToList();

            // Both bounds are exclusive: a sample stamped exactly at st or et is dropped.
            if (st != null) values = values.Where(tv => tv.Time > st).ToList();
            if (et != null) values = values.Where(tv => tv.Time < et).ToList();

            long[] timeArr = values.Select(tv => tv.Time.Ticks).ToArray();
            double[] valueArr = values.Select(tv => tv.Value.TotalMilliseconds).ToArray();

            BasicStat stat = new BasicStat();

            // fixed pins both arrays so the garbage collector cannot move them while BasicStat
            // reads through the pointers. The pointers are valid only inside this block.
            unsafe
            {
                fixed (double* dPtrV = valueArr)
                fixed (long* lPtrT = timeArr)
                {
                    // Both arrays come from the same filtered list, so they have the same length
                    // and index i of each belongs to the same sample.
                    stat.CalcBasicStat(valueArr.Length, dPtrV, lPtrT);
                    stat.CalcStartEndTime(valueArr.Length, lPtrT);
                }
            }

            // Results are linked by name: a BasicStat field and a LogItem property with the same
            // name, such as Ave, are copied across, and a field with no matching property is
            // skipped. Renaming either side breaks the link without an error.
            FieldInfo[] fieldInfo = stat.GetType().GetFields();

            foreach (FieldInfo info in fieldInfo)
            {
                PropertyInfo property = GetType().GetProperty(info.Name);
                if (property == null)
                    continue;

                property.SetValue(this, info.GetValue(stat));
            }
        }
    }

    /// <summary>
    /// Pairs a sample's log timestamp with its value.
    /// </summary>
    public class TimeValue<T>
    {
        public DateTime Time { get; set; }
        public T Value { get; set; }
    }
}
