/*
 * Tests the change lists that an IDataDifferenceCheck subclass produces when it compares two
 * Recipe objects property by property. RecipeCheck tries each known custom type in turn and falls
 * back to a primitive comparison, descending into nested objects and lists. Compare turns the
 * collected DifferenceItems into strings such as "[Recipe [Name]] A -> B". The expected lists
 * follow the order in which the properties are declared.
 */
using System.Collections.Generic;
using System.Linq;
using AuroraUIComponent.Util;
using Xunit;

namespace AuroraUIComponent.Tests
{
    /// <summary>
    /// Change lists made by a caller's IDataDifferenceCheck subclass, written the way the library's callers write one.
    /// </summary>
    public class DataDifferenceCheckTests
    {
        public enum Mode { Auto, Manual }

        public class Device
        {
            public string Name { get; set; }
            public int Port { get; set; }
            /// <summary>
            /// List items of this type are shown by this text, as in "D2 -&gt; Deleted".
            /// </summary>
            public override string ToString() => Name;
        }

        public class Recipe
        {
            public string Name { get; set; }
            public double Speed { get; set; }
            public Mode Mode { get; set; }
            public string Note { get; set; }
            public List<int> Ports { get; set; } = new List<int>();
            public List<Device> Devices { get; set; } = new List<Device>();
        }

        private class RecipeCheck : IDataDifferenceCheck
        {
            /// <summary>
            /// The first check that returns true ends the call. Only values that neither custom
            /// check takes reach CheckPrimaryTypeAll.
            /// </summary>
            public override bool CheckDifference(ref List<DifferenceItem> difference, string prefix, object org, object diff)
            {
                if (CheckCustomType<Recipe>(ref difference, prefix, org, diff)) return true;
                if (CheckCustomType<Device>(ref difference, prefix, org, diff)) return true;
                return CheckPrimaryTypeAll(ref difference, prefix, org, diff);
            }
        }

        private static List<string> Compare(object org, object diff)
        {
            var difference = new List<DifferenceItem>();
            // "Recipe" is the prefix that opens every path in the output.
            new RecipeCheck().CheckDifference(ref difference, "Recipe", org, diff);
            return difference.Select(x => x.ToString()).ToList();
        }

        [Fact]
        public void ChangedValuesAreListedWithTheirPath()
        {
            var org = new Recipe { Name = "A", Speed = 1, Mode = Mode.Auto, Devices = { new Device { Name = "D1", Port = 1 } } };
            var diff = new Recipe { Name = "B", Speed = 2.5, Mode = Mode.Manual, Devices = { new Device { Name = "D1", Port = 2 } } };

            // Doubles are printed with three decimals and enums by name. List items are numbered
            // from #1, with the nested property path after them. The equal Device name D1 adds no
            // entry.
            Assert.Equal(new[]
            {
                "[Recipe [Name]] A -> B",
                "[Recipe [Speed]] 1.000 -> 2.500",
                "[Recipe [Mode]] Auto -> Manual",
                "[Recipe [Devices] #1 [Port]] 1 -> 2",
            }, Compare(org, diff));
            // An object compared with itself gives no entries.
            Assert.Empty(Compare(org, org));
        }

        [Fact]
        public void NullsAndSurplusListItemsShowAsAddedOrDeleted()
        {
            var org = new Recipe { Note = "n", Ports = { 1, 2, 3 }, Devices = { new Device { Name = "D1" }, new Device { Name = "D2" } } };
            var diff = new Recipe { Ports = { 1, 5 }, Devices = { new Device { Name = "D1" } } };

            // A null on the new side reads Deleted, and a null on the old side reads Added. Ports
            // #2 compares 2 with 5, while #3 has no partner and shows as Deleted. Name is null on
            // both sides and gives nothing.
            Assert.Equal(new[]
            {
                "[Recipe [Note]] n -> Deleted",
                "[Recipe [Ports] #2] 2 -> 5",
                "[Recipe [Ports] #3] 3 -> Deleted",
                "[Recipe [Devices] #2] D2 -> Deleted",
            }, Compare(org, diff));
            Assert.Equal(new[] { "[Recipe [Note]] Added -> n", "[Recipe [Ports] #4] Added -> 4", "[Recipe [Devices] #2] Added -> D2" },
                Compare(new Recipe { Ports = { 1, 2, 3 }, Devices = { new Device { Name = "D1" } } },
                        new Recipe { Note = "n", Ports = { 1, 2, 3, 4 }, Devices = { new Device { Name = "D1" }, new Device { Name = "D2" } } }));
        }
    }
}
