/*
 * Base for patterns: an IsEnabled flag with change notice, starting true, plus overridable bounds
 * and shift hooks whose defaults report no bounds (all zeros, returning false) and do nothing.
 */
using Aurora.View;

namespace AuroraUIComponent.UserControls
{
    public class IPattern : NotifyPropertyChangedBase
    {
        public bool IsEnabled { get => _IsEnabled; set => SetProperty(ref _IsEnabled, value); }
        public virtual bool GetMinMax(out double minX, out double maxX, out double minY, out double maxY)
        {
            minX = 0;
            maxX = 0;
            minY = 0;
            maxY = 0;
            return false;
        }
        public virtual void Shift(double x, double y)
        {
        }
        bool _IsEnabled = true;
    }
}
