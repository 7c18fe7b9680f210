using System.Collections.Generic;
using System.IO;
using AuroraUIComponent.Util;
using Xunit;

namespace AuroraUIComponent.Tests
{
    public class CsvManagerTests
    {
        public class Recipe
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public double Speed { get; set; }
        }

        private static string NewDir() => Path.Combine(Path.GetTempPath(), "csvmgr_" + Path.GetRandomFileName());

        [Fact]
        public void ListSavedWithHeaderLoadsBackIntoObjects()
        {
            string dir = NewDir();
            var manager = new CSV_Manager();
            var list = new List<Recipe> { new Recipe { Id = 1, Name = "A", Speed = 1.5 }, new Recipe { Id = 2, Name = "B", Speed = 3 } };

            Assert.True(manager.Save_ListToCsv(dir, "recipes", list));

            string file = Path.Combine(dir, "recipes.csv");
            Assert.Equal("Id,Name,Speed", File.ReadAllLines(file)[0]);
            var loaded = manager.Load_ListFromCsv<Recipe>(file);
            Assert.Equal(2, loaded.Count);
            Assert.Equal("B", loaded[1].Name);
            Assert.Equal(1.5, loaded[0].Speed);
        }
    }
}
