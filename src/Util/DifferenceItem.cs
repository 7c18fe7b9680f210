/*
 * Holds one named change as a before and after string pair, each set through SetProperty from the
 * base class, and renders it as a single text line.
 */
using Aurora.View;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace AuroraUIComponent.Util
{
    public class DifferenceItem : NotifyPropertyChangedBase
    {
        string _Item, _Before, _After;
        public string Item { get => _Item; set => SetProperty(ref _Item, value); }
        public string Before { get => _Before; set => SetProperty(ref _Before, value); }
        public string After { get => _After; set => SetProperty(ref _After, value); }

        public DifferenceItem(string item, string before, string after)
        {
            Item = item;
            Before = before;
            After = after;
        }

        public override string ToString()
        {
            // Example: item "Width", before "10", after "20" gives "[Width] 10 -> 20"; null parts
            // print as empty text.
            return $"[{Item}] {Before} -> {After}";
        }
    }
}
