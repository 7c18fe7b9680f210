/*
 * Writes objects, DataTables and DataColumn headers to comma-separated files and reads them back
 * into typed objects or DataTables. Each save method builds a path from a folder and a name with
 * ".csv" appended, creates the folder and file when missing, and writes a header line only into a
 * file it has just created; otherwise it appends. Rows are the ToString text of each value joined
 * by commas, and the loaders split lines on commas and map header names to properties or columns.
 * Every public method reports failure as false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace AuroraUIComponent.Util
{
    public class CSV_Manager
    {
        /// <summary>
        /// Set by GetInstance on its first call; the public constructor can still create other,
        /// separate instances.
        /// </summary>
        static CSV_Manager _instance;

        /// <summary>
        /// Each instance reuses these builders and clears them before each header or row, so the
        /// text of one call is never carried into the next.
        /// </summary>
        StringBuilder _sbListToCsvHeader;
        StringBuilder _sbListToCsvRow;

        StringBuilder _sbObjToCsvHeader;
        StringBuilder _sbObjToCsvRow;

        StringBuilder _sbDataColumnsToCsvHeader;
        StringBuilder _sbDataColumnsToCsvRow;

        /// <summary>
        /// Creates the shared instance on first use and returns that same object on later calls.
        /// </summary>
        public static CSV_Manager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new CSV_Manager();
            }

            return _instance;
        }

        public CSV_Manager()
        {
            InitStringBuilder();
        }

        void InitStringBuilder()
        {
            _sbListToCsvHeader = new StringBuilder();
            _sbListToCsvRow = new StringBuilder();

            _sbObjToCsvHeader = new StringBuilder();
            _sbObjToCsvRow = new StringBuilder();

            _sbDataColumnsToCsvHeader = new StringBuilder();
            _sbDataColumnsToCsvRow = new StringBuilder();
        }


        /// <summary>
        /// Master
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fullPath"></param>
        /// <param name="dataList"></param>
        /// <param name="useHeader"></param>
        /// <param name="fileMode"></param>
        /// <returns></returns>
        public bool Save_ListToCsv<T>(string fullPath, List<T> dataList, bool useHeader = true, FileMode fileMode = FileMode.Append)
        {
            // A bare file name gives an empty folder, which the overload below resolves against
            // the working directory. That overload adds ".csv", so the path's own is dropped.
            string dirPath = Path.GetDirectoryName(fullPath);
            // For "logs/data.CSV" the folder is "logs" and the name is "data"; for "logs/data.txt"
            // the name stays "data.txt", and the overload below writes "logs\data.txt.csv".
            string fileName = string.Equals(Path.GetExtension(fullPath), ".csv", StringComparison.OrdinalIgnoreCase) ? Path.GetFileNameWithoutExtension(fullPath) : Path.GetFileName(fullPath);
            return Save_ListToCsv(dirPath, fileName, dataList, useHeader, fileMode);
        }

        /// <summary>
        /// CSV 파일로 저장
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dirPath"></param>
        /// <param name="fileName"></param>
        /// <param name="dataList"></param>
        /// <returns></returns>
        public bool Save_ListToCsv<T>(string dirPath, string fileName, List<T> dataList, bool useHeader = true, FileMode fileMode = FileMode.Append)
        {
            // Writes one line per list element and returns true; returns false for a null or empty
            // list and for any exception thrown while writing.
            try
            {
                if (dataList == null || dataList.Count == 0)
                {
                    // 저장할 데이터없으므로 리턴
                    return false;
                }

                // Full Path
                string filePath;
                if (string.IsNullOrEmpty(dirPath))
                {
                    filePath = fileName + ".csv";
                }
                else
                {
                    // The folder and name are joined with a backslash: "logs" and "data" give
                    // "logs\data.csv".
                    filePath = dirPath + @"\" + fileName + ".csv";
                }

                // 파일 쓰기 모드
                bool appendMode;

                // 파일 존재하지 않으면 새로 생성
                if (File.Exists(filePath) == false)
                {
                    if (!string.IsNullOrEmpty(dirPath) && Directory.Exists(dirPath) == false)
                    {
                        // 폴더 자체가 없으면 생성
                        Directory.CreateDirectory(dirPath);
                    }

                    // A missing file is always opened with OpenOrCreate, whatever mode the caller
                    // passed, and gets a header.
                    fileMode = FileMode.OpenOrCreate;
                    appendMode = false;
                }
                else
                {
                    // For an existing file the caller's fileMode is used as given; with the
                    // default Append, new rows go after the existing ones and no header is
                    // written.
                    appendMode = true;
                }

                using (var fileStream = new FileStream(filePath, fileMode, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (var sWriter = new StreamWriter(fileStream))
                    {
                        sWriter.AutoFlush = true;

                        // Columns come from the public properties of the first element's runtime
                        // type, and every element is read with that same set.
                        PropertyInfo[] properties = dataList[0].GetType().GetProperties();

                        // 기존 파일이 없으면 해더 생성부터 함
                        if (!appendMode || fileMode == FileMode.Create)
                        {
                            // Reached for a new file, or when the caller passed FileMode.Create,
                            // which empties an existing file and so needs the header again.
                            if (useHeader)
                            {
                                _sbListToCsvHeader.Clear();

                                foreach (PropertyInfo prop in properties)
                                {
                                    _sbListToCsvHeader.Append(prop.Name);
                                    _sbListToCsvHeader.Append(",");
                                }

                                // TrimEnd removes the last separator, so properties Id and Name
                                // give the header "Id,Name".
                                sWriter.WriteLine(_sbListToCsvHeader.ToString().TrimEnd(','));
                            }
                        }

                        foreach (var data in dataList)
                        {
                            _sbListToCsvRow.Clear();

                            foreach (PropertyInfo prop in properties)
                            {
                                // A property whose value is null throws here; the catch returns
                                // false, but lines written before it stay in the file because
                                // AutoFlush writes each line out at once.
                                _sbListToCsvRow.Append(prop.GetValue(data).ToString());
                                _sbListToCsvRow.Append(",");
                            }

                            // TrimEnd removes every trailing comma, so values "a" and "" give
                            // "a,,", which is written as "a".
                            sWriter.WriteLine(_sbListToCsvRow.ToString().TrimEnd(','));
                        }

                        sWriter.Close();
                        fileStream.Close();
                    }
                }

                return true;
            }
            catch
            {
                // Any exception, including a failed directory creation or a file that cannot be
                // opened, is reported as false.
                return false;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Appends one object as a row to filePath, which is used as given; dirPath only decides
        /// which folder is created when the file is missing.
        /// </summary>
        public bool Save_ObjToCsv<T>(string dirPath, string filePath, T data, bool useHeader = true)
        {
            try
            {
                // A null object writes nothing and returns false.
                if (data == null)
                {
                    return false;
                }

                // 파일 쓰기 모드
                FileMode mode = FileMode.OpenOrCreate;
                // newFile is false when the file did not exist, and that is the case that writes
                // the header.
                bool newFile;

                // 파일 존재하지 않으면 새로 생성
                if (File.Exists(filePath) == false)
                {
                    // With a null dirPath, Directory.Exists returns false and CreateDirectory
                    // throws, so the call returns false.
                    if (Directory.Exists(dirPath) == false)
                    {
                        // 폴더 자체가 없으면 생성
                        Directory.CreateDirectory(dirPath);
                    }

                    mode = FileMode.OpenOrCreate;
                    newFile = false;
                }
                else
                {
                    mode = FileMode.Append;
                    newFile = true;
                }


                // OpenOrCreate for a new file, Append for an existing one, so an existing file is
                // never overwritten here.
                using (var fileStream = new FileStream(filePath, mode, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (var sWriter = new StreamWriter(fileStream))
                    {
                        sWriter.AutoFlush = true;

                        // Columns follow the public properties of the object's runtime type.
                        PropertyInfo[] properties = data.GetType().GetProperties();

                        // 최초 추가때만 해더 추가
                        if (newFile == false)
                        {
                            // Only a newly created file gets the header line.
                            if (useHeader)
                            {
                                _sbObjToCsvHeader.Clear();

                                foreach (var prop in properties)
                                {
                                    _sbObjToCsvHeader.Append(prop.Name);
                                    _sbObjToCsvHeader.Append(",");
                                }

                                sWriter.WriteLine(_sbObjToCsvHeader.ToString().TrimEnd(','));
                            }
                        }

                        _sbObjToCsvRow.Clear();

                        foreach (var prop in properties)
                        {
                            // A null property value throws and makes the method return false after
                            // the header, if any, has been written.
                            _sbObjToCsvRow.Append(prop.GetValue(data).ToString());
                            _sbObjToCsvRow.Append(",");
                        }

                        sWriter.WriteLine(_sbObjToCsvRow.ToString().TrimEnd(','));

                        sWriter.Close();
                        fileStream.Close();
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {

            }
        }

        /// <summary>
        /// CSV 파일 읽어옴
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public List<T> Load_ListFromCsv<T>(string filePath) where T : class
        {
            // Builds one T per data line by setting the properties named in the header line;
            // returns null when the file is missing, has fewer than two lines, or any line fails.
            if (File.Exists(filePath) == false)
            {
                // 파일없으므로 리턴
                return null;
            }

            try
            {
                string[] csvData = File.ReadAllLines(filePath);
                // A file with only a header, or an empty file, gives null, not an empty list.
                if (csvData.Length < 2)
                {
                    return null;
                }

                List<T> list = new List<T>();

                // 첫번재 라인: 컬럼명
                string[] propertys = csvData[0].Split(',');
                // A header ending in a comma gives an empty last entry, which is left out of the
                // count: "Id,Name," counts 2.
                int itemCount = propertys.Length;
                // 마지막에 ',' 를 넣을 시 이부분 해제
                if (propertys[itemCount - 1] == string.Empty)
                {
                    itemCount--;
                }

                // 이후 라인부터 데이터로 처리
                for (int i = 1; i < csvData.Length; i++)
                {
                    // Lines are split on every comma with no quote handling; a line with fewer
                    // values than itemCount throws here, and the whole load returns null.
                    string[] values = csvData[i].Split(',');

                    // 엔티티 생성
                    object newdata = Activator.CreateInstance(typeof(T));

                    // 각 데이터 구조체에 넣어줌
                    for (int j = 0; j < itemCount; j++)
                    {
                        // Header names are matched to property names exactly and case-sensitively;
                        // columns with no matching property are ignored.
                        PropertyInfo info = newdata.GetType().GetProperty(propertys[j]);
                        if (info == null)
                        {
                            continue;
                        }

                        if (info.CanWrite == false)
                        {
                            continue;
                        }

                        // Convert.ChangeType parses the text into the property's type, so "3"
                        // becomes the int 3; text that does not parse throws and makes the whole
                        // load return null.
                        info.SetValue(newdata, Convert.ChangeType(values[j], info.PropertyType));
                    }

                    list.Add((T)newdata);
                }

                return list;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Starts a CSV file by writing only a header line from the column names; returns true
        /// without writing anything when the file already exists.
        /// </summary>
        public bool Save_DataColumnsToCsv(string dirPath, string fileName, DataColumnCollection dataCols)
        {
            try
            {
                if (dataCols == null || dataCols.Count == 0)
                {
                    return false;
                }

                // Full Path
                string filePath;
                if (string.IsNullOrEmpty(dirPath))
                {
                    filePath = fileName + ".csv";
                }
                else
                {
                    filePath = dirPath + @"\" + fileName + ".csv";
                }

                // 파일 쓰기 모드
                FileMode mode = FileMode.OpenOrCreate;
                bool appendMode;

                // 파일 존재하지 않으면 새로 생성
                if (File.Exists(filePath) == false)
                {
                    if (!string.IsNullOrEmpty(dirPath) && Directory.Exists(dirPath) == false)
                    {
                        // 폴더 자체가 없으면 생성
                        Directory.CreateDirectory(dirPath);
                    }

                    mode = FileMode.OpenOrCreate;
                    appendMode = false;
                }
                else
                {
                    // The file is opened for append but nothing is written to it, so an existing
                    // header is kept unchanged.
                    mode = FileMode.Append;
                    appendMode = true;
                }

                using (var fileStream = new FileStream(filePath, mode, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (var sWriter = new StreamWriter(fileStream))
                    {
                        sWriter.AutoFlush = true;

                        // 기존 파일이 없으면 해더 생성부터 함
                        if (!appendMode)
                        {
                            // The header is built in the row builder and trimmed, so columns Time
                            // and V give "Time,V" with no trailing comma.
                            _sbDataColumnsToCsvRow.Clear();
                            foreach (DataColumn col in dataCols)
                            {
                                _sbDataColumnsToCsvRow.Append(col.ColumnName);
                                _sbDataColumnsToCsvRow.Append(",");
                            }

                            sWriter.WriteLine(_sbDataColumnsToCsvRow.ToString().TrimEnd(','));
                        }

                        sWriter.Close();
                        fileStream.Close();
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Appends one row's values to a file that must already exist; Save_DataColumnsToCsv builds
        /// the path the same way and writes the header, so calling it first with the same dirPath
        /// and fileName gives this method a file to append to.
        /// </summary>
        public bool Save_DataRowToCsv(string dirPath, string fileName, DataRow dataRow)
        {
            try
            {
                if (dataRow == null)
                {
                    // 저장할 데이터없으므로 리턴
                    return false;
                }

                // Full Path
                string filePath;
                if (string.IsNullOrEmpty(dirPath))
                {
                    filePath = fileName + ".csv";
                }
                else
                {
                    filePath = dirPath + @"\" + fileName + ".csv";
                }

                // 파일없으면 추가모드 불가능하므로 리턴
                if (File.Exists(filePath) == false)
                {
                    // Without an existing file no row is written and false is returned.
                    return false;
                }

                using (var fileStream = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (var sWriter = new StreamWriter(fileStream))
                    {
                        sWriter.AutoFlush = true;

                        // Each item is written as its ToString text, so a DBNull becomes an empty
                        // field: items 1, DBNull, 2 give "1,,2".
                        string line = string.Join(",", dataRow.ItemArray);

                        sWriter.WriteLine(line);

                        sWriter.Close();
                        fileStream.Close();
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Save_DataTableToCsv(string fullPath, DataTable dataTable)
        {
            string dirPath = Path.GetDirectoryName(fullPath);
            // Splits the path the same way as the list overload: "out/table.csv" gives the folder
            // "out" and the name "table".
            string fileName = string.Equals(Path.GetExtension(fullPath), ".csv", StringComparison.OrdinalIgnoreCase) ? Path.GetFileNameWithoutExtension(fullPath) : Path.GetFileName(fullPath);
            return Save_DataTableToCsv(dirPath, fileName, dataTable);
        }
        /// <summary>
        /// DataTable을 CSV파일로 저장
        /// </summary>
        /// <param name="dirPath"></param>
        /// <param name="fileName"></param>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public bool Save_DataTableToCsv(string dirPath, string fileName, DataTable dataTable)
        {
            // Writes every row of the table, with a header first when the file is new; returns
            // false for a null table, one with no columns or no rows, or any exception.
            try
            {
                // A table with columns but no rows writes nothing, not even a header.
                if (dataTable == null || dataTable.Columns.Count == 0 || dataTable.Rows.Count == 0)
                {
                    // 저장할 데이터없으므로 리턴
                    return false;
                }

                // Full Path
                string filePath;
                if (string.IsNullOrEmpty(dirPath))
                {
                    filePath = fileName + ".csv";
                }
                else
                {
                    filePath = dirPath + @"\" + fileName + ".csv";
                }

                // 파일 쓰기 모드
                FileMode mode = FileMode.OpenOrCreate;
                bool existFile;

                // 파일 존재하지 않으면 새로 생성
                if (File.Exists(filePath) == false)
                {
                    if (!string.IsNullOrEmpty(dirPath) && Directory.Exists(dirPath) == false)
                    {
                        // 폴더 자체가 없으면 생성
                        Directory.CreateDirectory(dirPath);
                    }

                    mode = FileMode.OpenOrCreate;
                    existFile = false;
                }
                else
                {
                    // Rows are appended to an existing file as they are, without checking that its
                    // header has the same columns.
                    mode = FileMode.Append;
                    existFile = true;
                }

                using (var fileStream = new FileStream(filePath, mode, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (var sWriter = new StreamWriter(fileStream))
                    {
                        sWriter.AutoFlush = true;

                        // 기존 파일이 없으면 해더 생성부터 함
                        if (!existFile)
                        {
                            // The header keeps its trailing comma: columns Time and V give
                            // "Time,V,". Load_DataTableFromCsv leaves out the empty last entry to
                            // match this.
                            string headerLine = string.Empty;
                            foreach (DataColumn col in dataTable.Columns)
                            {
                                headerLine += col.ColumnName + ",";
                            }
                            sWriter.WriteLine(headerLine);
                        }

                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            // Values are joined in column order, and DBNull items become empty
                            // fields.
                            string line = string.Join(",", dataRow.ItemArray);

                            sWriter.WriteLine(line);
                        }

                        sWriter.Close();
                        fileStream.Close();
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads every line of a file while other streams may still be writing to it, and returns
        /// the lines in order.
        /// </summary>
        string[] WriteSafeReadAllLines(String path)
        {
            int sleepMs = 5;
            // FileShare.ReadWrite lets this open succeed while a save method above holds the same
            // file open for writing with FileShare.ReadWrite.
            using (FileStream csv = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(csv))
                {
                    List<string> file = new List<string>();
                    while (!sr.EndOfStream)
                    {
                        file.Add(sr.ReadLine());
                        // The pause runs once per line, so a 1000-line file takes at least 5
                        // seconds to read.
                        Thread.Sleep(sleepMs);
                    }

                    return file.ToArray();
                }
            }
        }

        /// <summary>
        /// Builds a DataTable from a CSV file: the column named "Time" gets the DateTime type and
        /// every other column gets double. Returns null when the file is missing, has fewer than
        /// two lines, or any step throws.
        /// </summary>
        internal DataTable Load_DataTableFromCsv(string filePath)
        {
            if (File.Exists(filePath) == false)
            {
                // 파일없으므로 리턴
                return null;
            }

            try
            {
                string[] csvData = WriteSafeReadAllLines(filePath);
                // A file holding only a header gives null, not an empty table.
                if (csvData.Length < 2)
                {
                    return null;
                }

                DataTable dataTable = new DataTable();

                // 첫번재 라인: 컬럼명
                string[] propertys = csvData[0].Split(',');
                // Only the exact name "Time" gets DateTime. The empty last entry of a header such
                // as "Time,V," goes through Add as well, and duplicate names throw, which returns
                // null.
                foreach (string colName in propertys)
                {
                    if (colName == "Time")
                        dataTable.Columns.Add(colName, typeof(System.DateTime));

                    else
                        dataTable.Columns.Add(colName, typeof(double));
                }

                // 이후 라인부터 데이터로 처리
                for (int i = 1; i < csvData.Length; i++)
                {
                    // A data line with fewer comma-separated values than the loop expects throws,
                    // and the whole load returns null.
                    string[] values = csvData[i].Split(',');

                    // 엔티티 생성
                    DataRow newrow = dataTable.NewRow();

                    // 각 데이터 구조체에 넣어줌
                    for (int j = 0; j < propertys.Length - (propertys[propertys.Length - 1] == string.Empty ? 1 : 0); j++)
                    {
                        // The loop stops before an empty last header entry, as "Time,V," has, and
                        // takes every entry of a header with no trailing comma, as "Time,V" from
                        // Save_DataColumnsToCsv. Empty fields are skipped and stay DBNull.
                        if (string.IsNullOrEmpty(values[j]))
                            continue;

                        // The row converts the text to the column's type, DateTime or double; text
                        // it cannot convert throws, and the catch returns null.
                        newrow[dataTable.Columns[j]] = values[j];
                    }

                    dataTable.Rows.Add(newrow);
                }

                return dataTable;
            }
            catch
            {
                // Any failure, including a file that cannot be opened, is reported as null.
                return null;
            }
        }
    }


}
