/*
 * Writes CSV log files from objects that other threads queue by log name, driven by a sequence
 * that runs Init, then loops Wait, CheckNewFile, CheckNewLogData and a decision step. Each
 * configured log becomes a CsvLogItemEx holding its settings, open stream, file name and pending
 * queue, all shared between threads under one static lock. UpdateSetting only raises a flag, and
 * the decision step then routes the loop back to Init, which closes streams, copies settings in
 * and opens files. CheckNewFile rolls a log to a new file on size, row count or elapsed time, and
 * CheckNewLogData writes a header before the first row. Events are published on each file change,
 * header and row, and stopping closes every stream.
 */
using Aurora.Api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace AuroraUIComponent.Sequence
{
    /// <summary>
    /// All state here is static, so every sequence made by Builder shares the same logs, queues and
    /// flags.
    /// </summary>
    public class CsvLogSequence
    {
        /// <summary>
        /// Events carry a tuple of the log name and two strings: (previous file name, new file
        /// name) for a file change, where the previous name is empty after Init, or (current file
        /// name, written text) for a header or a row.
        /// </summary>
        public const string EVENT_NOTIFY_LOG_FILE_CHANGED = "EVENT_NOTIFY_LOG_FILE_CHANGED";
        public const string EVENT_NOTIFY_HEADER_ADDED = "EVENT_NOTIFY_HEADER_ADDED";
        public const string EVENT_NOTIFY_LOG_ADDED = "EVENT_NOTIFY_LOG_ADDED";
        static readonly Logger Log = new Logger($"CsvLogSequence");
        /// <summary>
        /// Taken by EnqueueLog, GetFullFilePath and the sequence steps, so the Logs list, each
        /// queue and each stream are touched by one thread at a time.
        /// </summary>
        static object _lock = new object();
        /// <summary>
        /// One runtime entry per log name, holding the copied settings plus the open file state;
        /// entries survive reloads and are matched by Name.
        /// </summary>
        public class CsvLogItemEx : CsvLogSetting.LogItem
        {
            public DateTime CurLogFileTime { get; internal set; }
            public string CurLogFileName { get; internal set; }
            public string CurLogFileFullPath { get; internal set; }
            public string CurLogDir { get; set; }
            /// <summary>
            /// Numeric suffix of the file name, counted up for files made within the same second.
            /// </summary>
            public int CurLogFileIndex { get; internal set; }

            public FileStream FStream { get; internal set; }
            public StreamWriter FStreamWriter { get; internal set; }
            /// <summary>
            /// Each entry is (enqueue time, write a header line before this row, row object); it is
            /// filled by EnqueueLog and drained by SeqCheckNewLogData.
            /// </summary>
            public Queue<(DateTime, bool, object)> ItemToSave = new Queue<(DateTime, bool, object)>();
            public bool IsHeaderWritten { get; internal set; } = false;
            /// <summary>
            /// Counts data rows in the current file, without the header; SeqCheckNewFile compares
            /// it against MaxLogCount.
            /// </summary>
            public int LogCount { get; set; } = 0;

            /// <summary>
            /// Start of the MaxTimeIntervalInMinute window, reset when a file opens, when a header
            /// is written, or when a window ends with no rows.
            /// </summary>
            public DateTime TimeResetCheckStartTime;

            private string CreateFileName(DateTime dt, string prefix, string postfix, int fileNumber)
            {
                // With prefix "P", postfix "X" and index 0 the result is "P_yyMMdd-HHmmss_X.csv";
                // index 3 gives "P_yyMMdd-HHmmss_X.3.csv", and an empty prefix or postfix drops
                // its underscore.
                return (string.IsNullOrEmpty(prefix) ? "" : prefix + "_") +
                           dt.ToString("yyMMdd-HHmmss") +
                           (string.IsNullOrEmpty(postfix) ? "" : "_" + postfix) +
                           ((fileNumber == 0) ? string.Empty : "." + fileNumber.ToString()) + ".csv";
            }
            /// <summary>
            /// Needs CurLogDir, which CheckDir sets. It returns the full path it chose and also
            /// stores it in CurLogFileFullPath; the path is empty when no free name was found.
            /// </summary>
            internal string CheckAndUpdateFileName(bool initialCheck = false)
            {
                // The old time is kept so the seconds stamp of the last file can be compared with
                // now.
                DateTime prevLogFileTime = CurLogFileTime;
                CurLogFileTime = DateTime.Now;

                bool createNewFile = true;
                string newFileFullPath;

                //initial check
                //  Re-Use existing file
                //  Create New File
                string lastLogFile = Directory.GetFiles(CurLogDir).OrderBy(file => file).LastOrDefault();
                // Files are sorted as plain path strings, so with one prefix the fixed-width
                // timestamp puts the newest name last; every file in the folder takes part, not
                // only ones this code made.
                if(initialCheck && ReUseFileIfExist && !string.IsNullOrEmpty(lastLogFile))
                {
                    string lastLogFilePath = Path.Combine(CurLogDir, lastLogFile);
                    if (File.Exists(lastLogFilePath))
                    {
                        int lineCount = CalculateLineCount(lastLogFile);
                        // Reuse only happens while the file holds fewer lines than MaxLogCount.
                        // A MaxLogCount of 0 or less, the default -1, sets no limit, as in
                        // SeqCheckNewFile, so the last file is always reused.
                        if (MaxLogCount <= 0 || lineCount < MaxLogCount) //overwrite to last file
                        {
                            // Only the bare name is kept, because the full path is rebuilt from
                            // CurLogDir below.
                            CurLogFileName = Path.GetFileName(lastLogFile);
                            createNewFile = false;
                            Log.W($"ReUse Exist File :: Log[{Name}] File[{CurLogFileName}] :: Start from Line[{lineCount}]");
                        }
                    }
                }

                if (createNewFile)
                {
                    // The counter grows through CloseFileStream, so files made in the same second
                    // get ".1", ".2" and so on; a new file in another second starts again from 0.
                    if (prevLogFileTime.ToString("yyMMdd-HHmmss") != CurLogFileTime.ToString("yyMMdd-HHmmss"))
                    {
                        CurLogFileIndex = 0;
                    }

                    CurLogFileName = CreateFileName(CurLogFileTime, Prefix, Postfix, CurLogFileIndex);
                    newFileFullPath = Path.Combine(CurLogDir, CurLogFileName);
                    // If "P_t.csv" is taken, the index goes to 1 and "P_t.1.csv" is tried, then 2,
                    // and so on.
                    if (File.Exists(newFileFullPath))
                    {
                        while (File.Exists(newFileFullPath))
                        {
                            CurLogFileIndex++;
                            // After 100 taken names it gives up and returns empty. CurLogFileFullPath
                            // is emptied too, so callers that test that property disable the log.
                            if (CurLogFileIndex > 100)
                                return CurLogFileFullPath = string.Empty;
                            CurLogFileName = CreateFileName(CurLogFileTime, Prefix, Postfix, CurLogFileIndex);
                            newFileFullPath = Path.Combine(CurLogDir, CurLogFileName);
                        }
                    }
                }

                // 체크해서 덮어써지는 경우 방지
                newFileFullPath = Path.Combine(CurLogDir, CurLogFileName);
                // Both the reuse path and the new-name path end here, so CurLogFileFullPath always
                // matches CurLogDir plus CurLogFileName on success.
                CurLogFileFullPath = newFileFullPath;
                return CurLogFileFullPath;
            }
            /// <summary>
            /// Reads the whole file line by line to count its lines; a missing file counts as 0. It
            /// is used for the reuse test and to restore LogCount.
            /// </summary>
            internal int CalculateLineCount(string filePath)
            {
                int count = 0;
                if (File.Exists(filePath))
                {
                    using (StreamReader reader =new StreamReader(filePath))
                    {
                        while (reader.ReadLine() != null)
                            count++;
                    }
                }
                return count;
            }

            /// <summary>
            /// Opens CurLogFileFullPath for appending, so CheckAndUpdateFileName must have set the
            /// path first. A reused file with a header and 5 rows has 6 lines, which gives LogCount
            /// 5; a new file gives 0.
            /// </summary>
            internal void MakeFileStream()
            {
                LogCount = CalculateLineCount(CurLogFileFullPath);
                if (LogCount > 0)
                {
                    Log.I($"Log[{Name}] File[{CurLogFileFullPath}] :: Start from Line[{LogCount}]");
                    LogCount--; //Header is counted in Line Count
                }

                //체크해서 덮어써지는 경우 방지
                FStream = new FileStream(CurLogFileFullPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                // OpenOrCreate with a seek to the end appends to a reused file instead of
                // truncating it; FileShare.ReadWrite lets other programs open the file while it is
                // written.
                FStream.Seek(0, SeekOrigin.End);
                FStreamWriter = new StreamWriter(FStream);
                // Each write reaches the file at once, so the size check in SeqCheckNewFile sees
                // rows as soon as they are written.
                FStreamWriter.AutoFlush = true;

                // A file that already has lines is taken to have its header, a file holding only
                // its header line included.
                IsHeaderWritten = FStream.Length > 0;
                TimeResetCheckStartTime = DateTime.Now;
            }
            /// <summary>
            /// Writes "DateTime," and then each public property name with a trailing comma, so an
            /// object with properties A and B gives "DateTime,A,B,". A null object writes nothing,
            /// leaves IsHeaderWritten unchanged and returns null; a closed stream also returns
            /// null.
            /// </summary>
            public string InsertHeader((DateTime, bool, object) obj)
            {
                if (FStream == null) return null;
                if (FStreamWriter == null) return null;
                string headerText = null;
                if (obj.Item3 != null)
                {
                    FStreamWriter.Write("DateTime,");
                    headerText = "DateTime,";
                    var log = obj.Item3;
                    foreach (var item in log.GetType().GetProperties())
                    {
                        FStreamWriter.Write(item.Name);
                        FStreamWriter.Write(",");

                        headerText += item.Name + ",";
                    }
                    FStreamWriter.WriteLine("");
                    IsHeaderWritten = true;
                }
                // The time window restarts even when no header text was written.
                TimeResetCheckStartTime = DateTime.Now;
                return headerText;
            }
            /// <summary>
            /// Writes one row as the time in "yyyy-MM-dd HH:mm:ss.fff" form followed by each
            /// property value in reflection order, the same order InsertHeader uses, and every
            /// value ends with a comma. With A=1 and B="x,y" the row reads
            /// "&lt;time&gt;,1,\"x,y\",". It returns the row text for the event, or null when the
            /// stream is closed or the object is null.
            /// </summary>
            internal string WriteLog(object obj, DateTime dateTime)
            {
                if (FStream == null) return null;
                if (FStreamWriter == null) return null;

                string contents = null;
                if (obj != null)
                {
                    FStreamWriter.Write($"{dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")},");
                    contents = $"{dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")},";
                    foreach (var property in obj.GetType().GetProperties())
                    {
                        // A value holding a comma, a quote or a line break is quoted, with its
                        // quotes doubled, so it stays in its own column.
                        string value = $"{property.GetValue(obj)}";
                        if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
                            value = "\"" + value.Replace("\"", "\"\"") + "\"";
                        FStreamWriter.Write(value);
                        FStreamWriter.Write(",");
                        contents += value + ",";
                    }
                    FStreamWriter.WriteLine("");
                    LogCount++;
                    return contents;
                }
                return null;
            }
            /// <summary>
            /// Closing also advances the file index while the log is enabled, so the next name made
            /// within the same second gets the following suffix.
            /// </summary>
            internal void CloseFileStream()
            {
                if (FStreamWriter != null) FStreamWriter.Close();
                if (FStream != null) FStream.Close();
                // A closed log writes nothing until MakeFileStream opens it again.
                FStreamWriter = null;
                FStream = null;

                if (!Enable) return;
                if (CurLogFileIndex >= 0)
                    CurLogFileIndex++;
            }
            /// <summary>
            /// Returns -1 when no stream is open.
            /// </summary>
            internal long GetFileSizeInByte()
            {
                if (FStream != null)
                {
                    FileInfo info = new FileInfo(FStream.Name);
                    return info.Length;
                }
                return -1;
            }
            /// <summary>
            /// Integer division truncates: at a 2 MB limit, 2,097,151 bytes gives 1 and no
            /// rollover, while 2,097,152 bytes gives 2 and a rollover.
            /// </summary>
            internal long GetFileSizeInMB()
            {
                if (FStream != null)
                {
                    FileInfo info = new FileInfo(FStream.Name);
                    return info.Length / 1024 / 1024;
                }
                return -1;
            }
            /// <summary>
            /// Resolves LogDir into CurLogDir. A path with a drive letter is accepted only if that
            /// drive is ready; any other path is placed under ApplicationExt.DataPath when it is
            /// set. It creates the folder, and if the folder still does not exist afterwards it
            /// disables the log and returns false.
            /// </summary>
            internal bool CheckDir()
            {
                string newDir;
                if (LogDir.Contains(@":\") == true)
                {
                    // "D:\Logs" splits to "D", which is then matched against drive names of the
                    // form "D:\".
                    string driveName = LogDir.Split(':').FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(driveName) &&
                        DriveInfo.GetDrives().Any(drive => drive.IsReady && drive.Name == driveName + @":\"))
                    {
                        newDir = LogDir;
                    }
                    else
                    {
                        Log.FuncE($"Invalid Directory : {LogDir}");
                        return false;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Aurora.ApplicationExt.DataPath))
                    {
                        newDir = Path.Combine(Aurora.ApplicationExt.DataPath, LogDir);
                    }
                    else
                    {
                        newDir = LogDir;
                    }
                }

                if (!string.IsNullOrEmpty(newDir))
                {
                    if (!Directory.Exists(newDir)) //check root dir
                    {
                        Directory.CreateDirectory(newDir);
                    }
                    if (!Directory.Exists(newDir))
                    {
                        Log.E($"Something Wrong :: Cannot Create Directory");
                        // The log stays disabled until the next Init copies the settings in again.
                        Enable = false;
                    }
                    if (!Enable) return false;

                    CurLogDir = newDir;
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Holds every log name seen since start; Init disables entries but never removes them.
        /// </summary>
        private static List<CsvLogItemEx> Logs = new List<CsvLogItemEx>();
        /// <summary>
        /// Each opened path is appended on every open, so a reused or reopened path can appear more
        /// than once.
        /// </summary>
        private static List<string> OpenFileList = new List<string>();

        private static Stopwatch _sw = new Stopwatch();
        /// <summary>
        /// The flow is Init, Wait, CheckNewFile, CheckNewLogData and then the decision, which
        /// returns either to Wait or to Init. A pass therefore takes about one second plus two 10
        /// ms pauses.
        /// </summary>
        public static SequenceBuilder Builder()
        {
            var builder = new SequenceBuilder(1000);
            builder.AddAction(SEQ_Init, SeqInitNode);
            builder.AddAction(SEQ_Wait, SeqWait);
            builder.AddAction(SEQ_CheckNewFile, SeqCheckNewFile);
            builder.AddAction(SEQ_CheckNewLogData, SeqCheckNewLogData);
            builder.AddDecision(SEQ_CheckSettingUpdated, SeqCheckSettingUpdated);
            builder.Flows(builder.Init > builder[SEQ_Init] > builder[SEQ_Wait] > builder[SEQ_CheckNewFile] > builder[SEQ_CheckNewLogData] > builder[SEQ_CheckSettingUpdated]);
            builder.Flows(builder[SEQ_CheckSettingUpdated] > builder[SEQ_Wait]);
            builder.Flows(builder[SEQ_CheckSettingUpdated] > builder[SEQ_Init]);
            builder.OnStopped(OnStopped);
            builder.OnForceError(OnForceError);
            return builder;
        }
        // 액션 ID
        private const string SEQ_Init = "Init";
        private const string SEQ_Wait = "Wait";
        private const string SEQ_CheckNewFile = "CheckNewFile";
        private const string SEQ_CheckNewLogData = "CheckNewLogData";
        private const string SEQ_CheckSettingUpdated = "CheckSettingUpdated";
        /// <summary>
        /// Volatile, because UpdateSetting writes the flag on a caller's thread while the sequence
        /// thread reads it.
        /// </summary>
        static volatile bool NeedUpdate = false;
        static string SettingId = null;
        /// <summary>
        /// Returns the id of the next action: Init when a reload is pending, otherwise Wait.
        /// </summary>
        private static string SeqCheckSettingUpdated(SequenceContext context, string id, ICollection<string> branches, SequenceActionResult param)
        {
            if (NeedUpdate)
            {
                return SEQ_Init;
            }
            else
                return SEQ_Wait;
        }
        public static void UpdateSetting(string settingId)
        {
            // Only flags are set here. The reload happens on the sequence thread at the next
            // decision step. The id is set before the flag, so a reload that sees the flag
            // reads the new id.
            SettingId = settingId;
            NeedUpdate = true;
        }

        /// <summary>
        /// The flag is cleared first, so an UpdateSetting that arrives during this reload triggers
        /// another one. With no id, or an id that does not resolve to a CsvLogSetting, it returns
        /// before the lock and the open logs keep running unchanged.
        /// </summary>
        private static SequenceActionResult SeqInitNode(SequenceContext context, string id, SequenceActionResult param)
        {
            NeedUpdate = false;

            Log.FuncI("enter", nameof(SeqInitNode));

            if (string.IsNullOrEmpty(SettingId))
                return SequenceAction.Ok();
            if (!(context.Settings.Get(SettingId) is CsvLogSetting setting))
                return SequenceAction.Ok();

            lock (_lock)
            {
                //Reset
                foreach (var item in Logs)
                {
                    // Every open stream is closed before the settings are copied in. Logs dropped
                    // from the setting stay in the list, disabled.
                    item.CloseFileStream();
                    item.Enable = false;
                }
                // Existing entries are updated in place, so their queued rows and file index carry
                // over a reload.
                foreach (var logSetting in setting.Items)
                {
                    if (!Logs.Any(x => x.Name == logSetting.Name))
                    {
                        Logs.Add(new CsvLogItemEx() { Name = logSetting.Name });
                    }
                    var logItem = Logs.FirstOrDefault(x => x.Name == logSetting.Name);
                    // Copy includes Enable, so a log disabled earlier is enabled again when its
                    // setting says so.
                    logItem.Copy(logSetting);
                }
                // If A, B and C are all enabled and A and C share LogDir "x", then C is disabled.
                // Directories are compared as raw strings, so "Logs" and "Logs\" count as
                // different.
                for (int i = 0; i < Logs.Count(); i++)
                {
                    // Only the first enabled log with a given LogDir stays enabled. Later ones with
                    // the same folder are disabled, so two logs do not share a folder.
                    if (Logs.Take(i).Any(x => x.Enable && x.LogDir == Logs[i].LogDir))
                    {
                        Log.E($"Duplicated LogDir :: Check [{Logs[i].Name}] Setting !!");
                        Logs[i].Enable = false;
                    }
                }
                foreach (var log in Logs)
                {
                    if (!log.Enable) continue;

                    if (string.IsNullOrEmpty(log.LogDir))
                    {
                        log.Enable = false;
                    }
                    
                    //Make LogDir
                    if (!log.Enable) continue;
                    if(!log.CheckDir())
                    {
                        Log.E($"Invalid LogDir :: Check #[{log.Name}] Setting !!");
                        continue;
                    }

                    //Make LogFilename
                    log.CheckAndUpdateFileName(true);
                    if (string.IsNullOrEmpty(log.CurLogFileFullPath))
                    {
                        Log.E($"Something Wrong :: Cannot Create Full Path");
                        log.Enable = false;
                    }

                    if (!log.Enable) continue;

                    //MakeFileStream
                    log.MakeFileStream();
                    OpenFileList.Add(log.CurLogFileFullPath);
                    Log.D($"Make LogFile : {log.CurLogFileFullPath}");
                    // The previous file name is empty because Init starts the file rather than
                    // rolling it.
                    context.EventPublisher.Publish(new EventMessage("CsvLogSeq", EVENT_NOTIFY_LOG_FILE_CHANGED, (log.Name, string.Empty, log.CurLogFileName)));
                }
            }

            return SequenceAction.Ok();
        }
        static SequenceActionResult SeqWait(SequenceContext context, string id, SequenceActionResult param)
        {
            // This pause sets the pace, so a queued row can wait about a second before it is
            // written.
            Thread.Sleep(1000);
            return SequenceAction.Ok();
        }
        /// <summary>
        /// The checks run in a fixed order, size first, then row count, then time, and only the
        /// first match is logged. A log whose file no longer exists on disk is skipped.
        /// </summary>
        private static SequenceActionResult SeqCheckNewFile(SequenceContext context, string id, SequenceActionResult param)
        {
            Thread.Sleep(10);

            lock (_lock)
            {
                foreach (var log in Logs)
                {
                    if (!log.Enable) continue;

                    if (!File.Exists(log.CurLogFileFullPath))
                    {
                        continue;
                    }

                    bool makeNewFile = false;

                    //Check Filesize
                    if (log.MaxFileSizeInMB > 0 && log.GetFileSizeInMB() >= log.MaxFileSizeInMB)
                    {
                        Log.FuncV($"Make New File Because of MaxFileSizeInMB : {log.GetFileSizeInMB()} >= {log.MaxFileSizeInMB}");
                        makeNewFile = true;
                    }
                    //Check LogCount
                    else if (log.MaxLogCount > 0 && log.LogCount >= log.MaxLogCount)
                    {
                        Log.FuncV($"Make New File Because of MaxLogCount : {log.LogCount} >= {log.MaxLogCount})");
                        makeNewFile = true;
                    }
                    else if(log.MaxTimeIntervalInMinute > 0)
                    {
                        DateTime curTime = DateTime.Now;
                        TimeSpan span = curTime - log.TimeResetCheckStartTime;
                        if(span.TotalSeconds/60 >= log.MaxTimeIntervalInMinute)
                        {
                            if(log.LogCount > 0)
                            {
                                makeNewFile = true;
                                Log.FuncV($"Make New File Because of New Log[{log.LogCount}] While : {span.TotalSeconds / 60} >= {log.MaxTimeIntervalInMinute})");
                            }
                            else
                            {
                                log.TimeResetCheckStartTime = curTime;
                            }
                        }
                    }

                    if (makeNewFile == false) continue;
                    {
                        // The old name is read after the close, which does not change it, and the
                        // close advances the index used for the new name.
                        log.CloseFileStream();
                        string prevLogName = log.CurLogFileName;
                        // Passing false means reuse is never considered, so a rollover always
                        // picks a fresh name.
                        log.CheckAndUpdateFileName(false);
                        if (string.IsNullOrEmpty(log.CurLogFileFullPath))
                        {
                            Log.E($"Something Wrong :: Cannot Create Full Path");
                            log.Enable = false;
                        }

                        if (!log.Enable) continue;

                        //MakeFileStream
                        log.MakeFileStream();
                        OpenFileList.Add(log.CurLogFileFullPath);

                        string newLogName = log.CurLogFileName;
                        Log.W($"Make LogFile : {log.CurLogFileFullPath}");
                        context.EventPublisher.Publish(new EventMessage("CsvLogSeq", EVENT_NOTIFY_LOG_FILE_CHANGED, (log.Name, prevLogName, newLogName)));
                    }
                }
            }
            return SequenceAction.Ok();
        }
        /// <summary>
        /// Drains every enabled log's queue into its file and publishes an event for each header
        /// and row. Disabled logs keep their queued rows.
        /// </summary>
        private static SequenceActionResult SeqCheckNewLogData(SequenceContext context, string id, SequenceActionResult param)
        {
            Thread.Sleep(10);
            lock (_lock)
            {
                foreach (var log in Logs)
                {
                    if (!log.Enable) continue;

                    if (log.ItemToSave == null || log.ItemToSave.Count == 0)
                        continue;

                    Log.FuncI($"[{log.Name}] Write Log [{log.ItemToSave.Count}]");

                    string text;
                    if(!log.IsHeaderWritten)
                    {
                        Log.FuncI($"[{log.Name}] Insert Header");
                        // FirstOrDefault looks at the first queued row without removing it, so the
                        // header uses the same object type as the first row written.
                        text = log.InsertHeader(log.ItemToSave.FirstOrDefault());
                        context.EventPublisher.Publish(new EventMessage("CsvLogSeq", EVENT_NOTIFY_HEADER_ADDED, (log.Name, log.CurLogFileName, text)));
                    }

                    while (log.ItemToSave.Count() > 0)
                    {
                        var item = log.ItemToSave.Dequeue();
                        // A row enqueued with writeHeader set gets another header line in front of
                        // it, which can fall in the middle of the file.
                        if (item.Item2)
                        {
                            text = log.InsertHeader(item);
                            context.EventPublisher.Publish(new EventMessage("CsvLogSeq", EVENT_NOTIFY_HEADER_ADDED, (log.Name, log.CurLogFileName, text)));
                        }


                        text = log.WriteLog(item.Item3, item.Item1);
                        context.EventPublisher.Publish(new EventMessage("CsvLogSeq", EVENT_NOTIFY_LOG_ADDED, (log.Name, log.CurLogFileName, text)));
                    }
                }
            }

            return SequenceAction.Ok();
        }
        /// <summary>
        /// A null object is ignored and an unknown log name drops the row. Enable is not checked,
        /// so rows for a disabled log wait in its queue.
        /// </summary>
        public static void EnqueueLog(string logName, object obj, bool writeHeader = false)
        {
            if (obj == null) return;

            lock (_lock)
            {
                //Find Log Item
                CsvLogItemEx logItem = Logs.FirstOrDefault(x => x.Name == logName);

                //Queueing
                if (logItem != null)
                {
                    // The enqueue runs on the caller's thread under _lock, which serializes it with
                    // the sequence thread's dequeue, because Queue is not thread-safe.
                    logItem.ItemToSave.Enqueue((DateTime.Now, writeHeader, obj));
                }
            }
        }
        /// <summary>
        /// Combines the log's current folder with the given file name; it returns empty for an
        /// empty log name or an unknown log.
        /// </summary>
        public static string GetFullFilePath(string logName, string fileName)
        {
            if (string.IsNullOrEmpty(logName)) return string.Empty;

            string FullPath = string.Empty;
            lock (_lock)
            {
                //Find Log Item
                CsvLogItemEx logItem = Logs.FirstOrDefault(x => x.Name == logName);
                if (logItem != null)
                {
                    FullPath = Path.Combine(logItem.CurLogDir, fileName);
                }
            }
            return FullPath;
        }
        private static void OnForceError(SequenceContext arg1, string arg2)
        {
        }
        /// <summary>
        /// Closes each log's stream and logs any exception thrown while closing, so a stop does not
        /// throw.
        /// </summary>
        private static void OnStopped(SequenceContext context)
        {
            try
            {
                foreach (var log in Logs)
                {
                    log.CloseFileStream();
                }
            }
            catch (Exception ex)
            {
                Log.FuncE("Close Exception : " + ex.ToString());
            }
        }
    }

    /// <summary>
    /// Settings item holding the list of log definitions; SeqInitNode looks it up by its id in the
    /// sequence context.
    /// </summary>
    public class CsvLogSetting : Aurora.View.NotifyPropertyChangedBase, ISettingItem
    {
        /// <summary>
        /// Each property raises change notification through SetProperty. The -1 defaults mean no
        /// limit, because every limit check only applies to values above 0.
        /// </summary>
        public class LogItem : Aurora.View.NotifyPropertyChangedBase
        {
            private bool _Enable = false;
            private string _LogDir = string.Empty;
            private string _Name = string.Empty;
            private string _Prefix = string.Empty;
            private string _Postfix = string.Empty;
            private int _MaxFileSizeInMB = -1;
            private int _MaxLogCount = -1;
            private int _MaxTimeIntervalInMinute = -1;
            private bool _ReUseFileIfExist = false;

            public bool Enable { get => _Enable; set => SetProperty(ref _Enable, value); }
            public string LogDir
            {
                get => _LogDir;
                set => SetProperty(ref _LogDir, value);
            }
            public string Name { get => _Name; set => SetProperty(ref _Name, value); }
            public string Prefix { get => _Prefix; set => SetProperty(ref _Prefix, value); }
            public string Postfix { get => _Postfix; set => SetProperty(ref _Postfix, value); }
            public int MaxFileSizeInMB { 
                get => _MaxFileSizeInMB; 
                set
                {
                    // Values above 1024 are clamped to 1024, so 5000 becomes 1024; 0 or a negative
                    // value passes through and means no size limit.
                    SetProperty(ref _MaxFileSizeInMB, (value < 1024) ? value : 1024);
                }
            }
            public int MaxLogCount
            {
                get => _MaxLogCount;
                set
                {
                    SetProperty(ref _MaxLogCount, value);
                }
            }
            public int MaxTimeIntervalInMinute
            {
                get => _MaxTimeIntervalInMinute;
                set => SetProperty(ref _MaxTimeIntervalInMinute, value);
            }
            public bool ReUseFileIfExist
            {
                get => _ReUseFileIfExist;
                set => SetProperty(ref _ReUseFileIfExist, value);
            }

            /// <summary>
            /// Copies every setting field, but none of the runtime file state a CsvLogItemEx adds.
            /// </summary>
            public void Copy(LogItem setting)
            {
                Enable = setting.Enable;
                Name = setting.Name;
                LogDir = setting.LogDir;
                Prefix = setting.Prefix;
                Postfix = setting.Postfix;
                MaxFileSizeInMB = setting.MaxFileSizeInMB;
                MaxLogCount = setting.MaxLogCount;
                MaxTimeIntervalInMinute = setting.MaxTimeIntervalInMinute;
                ReUseFileIfExist = setting.ReUseFileIfExist;
            }
        }

        /// <summary>
        /// Sets the label "LogItem" shown for this collection in PropertyTools editors.
        /// </summary>
        [PropertyTools.DataAnnotations.DisplayName("LogItem")]
        public System.Collections.ObjectModel.ObservableCollection<LogItem> Items { get; set; } = new System.Collections.ObjectModel.ObservableCollection<LogItem>();
    }
}
