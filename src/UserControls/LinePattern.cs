/*
 * Holds a set of two-point line segments as a pattern that can be moved and bounded as a whole.
 * Shift adds one offset to both ends of every segment, keeping each segment's length and
 * direction. GetMinMax widens a box over both endpoints of every segment and returns the base
 * zeros and false when the set is empty.
 */
using Aurora.View;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace AuroraUIComponent.UserControls
{
    public class LinePattern : IPattern
    {
        public ObservableCollection<Line> Entities { get => _Entities; set => SetProperty(ref _Entities, value); }
        ObservableCollection<Line> _Entities = new ObservableCollection<Line>();
        public LinePattern()
        {
            Entities = new ObservableCollection<Line>();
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
        /// Both endpoints count, in either order: segments (0,0)-(10,-5) and (3,8)-(4,2) give x
        /// from 0 to 10 and y from -5 to 8.
        /// </summary>
        public override bool GetMinMax(out double minX, out double maxX, out double minY, out double maxY)
        {
            if (Entities.Count == 0)
                return base.GetMinMax(out minX, out maxX, out minY, out maxY);
            maxX = minX = Entities[0].START_X;
            maxY = minY = Entities[0].START_Y;
            foreach (var entity in Entities)
            {
                if (minX > entity.START_X) minX = entity.START_X;
                if (minY > entity.START_Y) minY = entity.START_Y;
                if (maxX < entity.START_X) maxX = entity.START_X;
                if (maxY < entity.START_Y) maxY = entity.START_Y;
                if (minX > entity.END_X) minX = entity.END_X;
                if (minY > entity.END_Y) minY = entity.END_Y;
                if (maxX < entity.END_X) maxX = entity.END_X;
                if (maxY < entity.END_Y) maxY = entity.END_Y;
            }
            return true;
        }

        public class Line : NotifyPropertyChangedBase //2차원 선
        {
            /// <summary>
            /// Stays null unless a colour string is given; Copy shares the source's Brush
            /// reference.
            /// </summary>
            public Brush CustomBrush = null;
            public double START_X { get => _START_X; set => SetProperty(ref _START_X, value); }
            public double START_Y { get => _START_Y; set => SetProperty(ref _START_Y, value); }
            public double END_X { get => _END_X; set => SetProperty(ref _END_X, value); }
            public double END_Y { get => _END_Y; set => SetProperty(ref _END_Y, value); }
            double _START_X;
            double _START_Y;
            double _END_X;
            double _END_Y;
            /// <summary>
            /// Ends are stored as given, so the start may lie right of or below the end. The colour
            /// string is parsed with ColorConverter.ConvertFromString, and null leaves CustomBrush
            /// null.
            /// </summary>
            public Line(double x1, double y1, double x2, double y2, string brush = null)
            {
                START_X = x1;
                START_Y = y1;
                END_X = x2;
                END_Y = y2;
                if (brush != null)
                {
                    CustomBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(brush));
                }
            }
            /// <summary>
            /// Gives a zero-length segment at the origin.
            /// </summary>
            public Line()
                : this(0, 0, 0, 0)
            {
            }
            /// <summary>
            /// Overwrites both ends and the brush reference in place; a null source is ignored.
            /// </summary>
            public void Copy(Line copyPattern)
            {
                if (copyPattern != null)
                {
                    START_X = copyPattern.START_X;
                    START_Y = copyPattern.START_Y;
                    END_X = copyPattern.END_X;
                    END_Y = copyPattern.END_Y;
                    CustomBrush = copyPattern.CustomBrush;
                }
            }
            public void Shift(double x, double y)
            {
                START_X += x;
                START_Y += y;
                END_X += x;
                END_Y += y;
            }
        }
    }
}
