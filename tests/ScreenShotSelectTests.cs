/*
 * Tests that UCScreenShotSelectViewModel's commands switch IsSelected on the shared work items. A
 * command acts on all rows, on every row of one main menu, or on every row of one sub menu, picked
 * by the item passed as the parameter.
 */
using System.Collections.Generic;
using System.Linq;
using AuroraUIComponent.Sequence;
using Xunit;
using Item = AuroraUIComponent.Sequence.ScreenShotSequence.ScreenShotWorkItem;

namespace AuroraUIComponent.Tests
{
    /// <summary>
    /// The screenshot menu selection behind the selection dialog.
    /// </summary>
    public class ScreenShotSelectTests
    {
        [Fact]
        public void AllMainAndSubCommandsSwitchTheirRows()
        {
            var list = new List<Item> { new Item("M1", "S1", "T1"), new Item("M1", "S1", "T2"), new Item("M1", "S2", ""), new Item("M2", "S3", "") };
            var vm = new UCScreenShotSelectViewModel(list);
            // Renders the flags in list order, with 1 for a selected row.
            string Selected() => string.Join(",", list.Select(x => x.IsSelected ? 1 : 0));

            Assert.True(vm.IsExtMenuExist);
            vm.CMD_AllOff.Execute(null);
            Assert.Equal("0,0,0,0", Selected());
            // list[2] has main M1, so rows 0 to 2 turn on. CMD_SubOff on list[0] then clears only
            // the S1 rows 0 and 1.
            vm.CMD_MainOn.Execute(list[2]);
            Assert.Equal("1,1,1,0", Selected());
            vm.CMD_SubOff.Execute(list[0]);
            Assert.Equal("0,0,1,0", Selected());
            vm.CMD_SubOn.Execute(list[3]);
            Assert.Equal("0,0,1,1", Selected());
            vm.CMD_MainOff.Execute(list[2]);
            Assert.Equal("0,0,0,1", Selected());
            vm.CMD_AllOn.Execute(null);
            Assert.Equal("1,1,1,1", Selected());
        }
    }
}
