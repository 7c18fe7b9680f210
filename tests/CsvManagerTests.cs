/*
 * Tests that CSV_Manager writes objects and DataTables to CSV files and reads them back. Each test
 * uses a fresh temporary directory that does not exist beforehand, so a successful save must also
 * create the directory. Lists are saved with a header of property names and loaded into new
 * objects. Table files get a header first and then accept appended rows. Results are checked
 * either through the raw lines of the file or by reloading the file through the same manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AuroraUIComponent.Util;
using Xunit;

namespace AuroraUIComponent.Tests
{
    public class CsvManagerTests
    {
        /// <summary>
        /// The header is expected to list these properties in declaration order, as
        /// "Id,Name,Speed".
        /// </summary>
        public class Recipe
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public double Speed { get; set; }
        }

        /// <summary>
        /// Builds a unique path under the temp folder but creates nothing on disk.
        /// </summary>
        private static string NewDir() => Path.Combine(Path.GetTempPath(), "csvmgr_" + Path.GetRandomFileName());

        [Fact]
        public void ListSavedWithHeaderLoadsBackIntoObjects()
        {
            string dir = NewDir();
            var manager = new CSV_Manager();
            var list = new List<Recipe> { new Recipe { Id = 1, Name = "A", Speed = 1.5 }, new Recipe { Id = 2, Name = "B", Speed = 3 } };

            // A directory plus a name without extension gives dir/recipes.csv.
            Assert.True(manager.Save_ListToCsv(dir, "recipes", list));

            string file = Path.Combine(dir, "recipes.csv");
            Assert.Equal("Id,Name,Speed", File.ReadAllLines(file)[0]);
            var loaded = manager.Load_ListFromCsv<Recipe>(file);
            Assert.Equal(2, loaded.Count);
            Assert.Equal("B", loaded[1].Name);
            // Speed comes back as the double 1.5, so loading converts each column to the type of
            // its property.
            Assert.Equal(1.5, loaded[0].Speed);
        }
    
        [Fact]
        public void DataTableIsSavedWithItsHeaderAndRowsAppendOnlyToAnExistingFile()
        {
            string dir = NewDir();
            var manager = new CSV_Manager();
            var table = new DataTable();
            table.Columns.Add("Time");
            table.Columns.Add("V");
            table.Rows.Add("t1", "1");

            // Appending a row returns false while table.csv does not exist yet, so rows are only
            // added once a header is in place.
            Assert.False(manager.Save_DataRowToCsv(dir, "table", table.Rows[0]));
            Assert.True(manager.Save_DataTableToCsv(dir, "table", table));
            table.Rows.Add("t2", "2");
            Assert.True(manager.Save_DataRowToCsv(dir, "table", table.Rows[1]));

            // The table save ends its header with a trailing comma ("Time,V,") but not its rows.
            // The appended row lands after the first without rewriting it.
            Assert.Equal(new[] { "Time,V,", "t1,1", "t2,2" }, File.ReadAllLines(Path.Combine(dir, "table.csv")));
            Assert.False(File.Exists(Path.Combine(dir, "missing.csv")));
        }

        [Fact]
        public void SavingToAFullCsvPathWritesThatFile()
        {
            string dir = NewDir();
            var manager = new CSV_Manager();
            string file = Path.Combine(dir, "recipes.csv");
            var table = new DataTable();
            table.Columns.Add("Time");
            table.Rows.Add("t1");

            // This overload takes the full .csv path instead of a directory and a name.
            Assert.True(manager.Save_ListToCsv(file, new List<Recipe> { new Recipe { Id = 7, Name = "A" } }));
            Assert.True(manager.Save_DataTableToCsv(Path.Combine(dir, "table.csv"), table));

            Assert.Equal(7, Assert.Single(manager.Load_ListFromCsv<Recipe>(file)).Id);
            // Only these two files exist, so the full path is used as the file itself rather than
            // as a directory for a further name.
            Assert.Equal(new[] { "recipes.csv", "table.csv" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(x => x));
        }

        [Fact]
        public void TableLoadsEveryColumnOfAHeaderWithOrWithoutATrailingComma()
        {
            string dir = NewDir();
            var manager = new CSV_Manager();
            var table = new DataTable();
            table.Columns.Add("Time");
            table.Columns.Add("V");
            table.Rows.Add("2024-01-01 10:00:00", "2");

            // columns.csv gets a header written from the columns alone, and a row can then be
            // appended to it. table.csv uses the trailing-comma header shown above, and both files
            // must load the same way.
            Assert.True(manager.Save_DataColumnsToCsv(dir, "columns", table.Columns));
            Assert.True(manager.Save_DataRowToCsv(dir, "columns", table.Rows[0]));
            Assert.True(manager.Save_DataTableToCsv(dir, "table", table));

            foreach (string name in new[] { "columns.csv", "table.csv" })
            {
                var loaded = manager.Load_DataTableFromCsv(Path.Combine(dir, name));
                // Loading infers column types from the text: the timestamp becomes a DateTime and
                // "2" becomes the double 2.
                Assert.Equal(new DateTime(2024, 1, 1, 10, 0, 0), loaded.Rows[0]["Time"]);
                Assert.Equal(2d, loaded.Rows[0]["V"]);
            }
        }

        [Fact]
        public void LoadOfAMissingOrHeaderOnlyFileGivesNull()
        {
            string dir = NewDir();
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "header.csv"), "Id,Name,Speed\n");
            var manager = new CSV_Manager();

            // A missing file and a header-only file both return null rather than an empty list, so
            // callers must check for null.
            Assert.Null(manager.Load_ListFromCsv<Recipe>(Path.Combine(dir, "missing.csv")));
            Assert.Null(manager.Load_ListFromCsv<Recipe>(Path.Combine(dir, "header.csv")));
        }
    }
}
