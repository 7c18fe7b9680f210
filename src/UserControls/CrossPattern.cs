/*
 * Holds a set of crosses as a pattern that can be moved and bounded as a whole. Each cross is a
 * centre point with horizontal and vertical half-lengths, and its extent is the centre plus or
 * minus the absolute half-length, so a negative length still gives a box around the centre. Shift
 * adds the same offset to every cross. GetMinMax folds the per-cross extents into one bounding box
 * and falls back to the base result of zeros and false when the set is empty.
 */
using Aurora.View;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace AuroraUIComponent.UserControls
{
    public class CrossPattern : IPattern
    {
        /// <summary>
        /// The setter goes through SetProperty, so replacing the whole collection raises a change
        /// notice; adds and removes inside it are reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<Cross> Entities { get => _Entities; set => SetProperty(ref _Entities, value); }
        ObservableCollection<Cross> _Entities = new ObservableCollection<Cross>();
        public CrossPattern()
        {
            Entities = new ObservableCollection<Cross>();
        }
        public void Clear()
        {
            Entities.Clear();
        }

        public override void Shift(double x, double y)
        {
            foreach (var entity in Entities)
            {
                entity.Shift(x, y);
            }
        }

        /// <summary>
        /// Seeds the bounds from the first cross, then widens them over all crosses; the first is
        /// visited again, which changes nothing. For a cross at (0,0) with lengths 10,10 and one at
        /// (30,5) with lengths 2,4, the box is x from -10 to 32 and y from -10 to 10, and true is
        /// returned.
        /// </summary>
        public override bool GetMinMax(out double minX, out double maxX, out double minY, out double maxY)
        {
            if (Entities.Count == 0)
                return base.GetMinMax(out minX, out maxX, out minY, out maxY);
            minX = Entities[0].GetMinX();
            maxX = Entities[0].GetMaxX();
            minY = Entities[0].GetMinY();
            maxY = Entities[0].GetMaxY();
            foreach (var entity in Entities)
            {
                if (minX > entity.GetMinX()) minX = entity.GetMinX();
                if (minY > entity.GetMinY()) minY = entity.GetMinY();
                if (maxX < entity.GetMaxX()) maxX = entity.GetMaxX();
                if (maxY < entity.GetMaxY()) maxY = entity.GetMaxY();
            }
            return true;
        }

        public class Cross : NotifyPropertyChangedBase //십자가
        {
            /// <summary>
            /// Stays null unless a colour string is given; Copy assigns the source's Brush
            /// reference, so two crosses can share one brush object.
            /// </summary>
            public Brush CustomBrush = null;
            public double CENTER_X { get => _CENTER_X; set => SetProperty(ref _CENTER_X, value); }
            public double CENTER_Y { get => _CENTER_Y; set => SetProperty(ref _CENTER_Y, value); }
            public double LENGTH_X { get => _LENGTH_X; set => SetProperty(ref _LENGTH_X, value); }
            public double LENGTH_Y { get => _LENGTH_Y; set => SetProperty(ref _LENGTH_Y, value); }
            public double DASH { get => _DASH; set => SetProperty(ref _DASH, value); }
            double _CENTER_X;
            double _CENTER_Y;
            double _LENGTH_X;
            double _LENGTH_Y;
            double _DASH;
            /// <summary>
            /// The colour string is parsed with ColorConverter.ConvertFromString, so text it cannot
            /// read throws from the constructor; null leaves CustomBrush null. dash defaults to -1
            /// and is stored as given.
            /// </summary>
            public Cross(double centerX, double centerY, double lengthX = 10, double lengthY = 10, double dash = -1, string brush = null /*color*/)
            {
                CENTER_X = centerX;
                CENTER_Y = centerY;
                LENGTH_X = lengthX;
                LENGTH_Y = lengthY; 
                DASH = dash;
                if (brush != null)
                {
                    CustomBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(brush));
                }
            }
            /// <summary>
            /// Gives a cross at the origin with zero lengths, so its extent is a single point; dash
            /// takes its -1 default.
            /// </summary>
            public Cross()
                : this(0, 0, 0, 0)
            {
            }

            /// <summary>
            /// With CENTER_X 5 and LENGTH_X -3, the minimum is 2 and the maximum is 8.
            /// </summary>
            public double GetMinX() { return CENTER_X - Math.Abs(LENGTH_X); }
            public double GetMaxX() { return CENTER_X + Math.Abs(LENGTH_X); }
            public double GetMinY() { return CENTER_Y - Math.Abs(LENGTH_Y); }
            public double GetMaxY() { return CENTER_Y + Math.Abs(LENGTH_Y); }

            /// <summary>
            /// Overwrites this instance's values in place, so anything bound to it sees the new
            /// values; a null source leaves everything as it was.
            /// </summary>
            public void Copy(Cross copyPattern)
            {
                if (copyPattern != null)
                {
                    CENTER_X = copyPattern.CENTER_X;
                    CENTER_Y = copyPattern.CENTER_Y;
                    LENGTH_X = copyPattern.LENGTH_X;
                    LENGTH_Y = copyPattern.LENGTH_Y;
                    DASH = copyPattern.DASH;
                    CustomBrush = copyPattern.CustomBrush;
                }
            }
            /// <summary>
            /// Only the centre moves; lengths, dash and brush are kept, so the extent moves by
            /// exactly (x, y).
            /// </summary>
            public void Shift(double x, double y)
            {
                CENTER_X += x;
                CENTER_Y += y;
            }
        }
    }
}
