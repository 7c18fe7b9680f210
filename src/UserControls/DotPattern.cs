/*
 * Holds a set of dots, each a centre point with a radius, as a pattern that can be moved and
 * bounded as a whole. Shift adds the same offset to every dot's centre. GetMinMax returns the box
 * spanned by the centres, or the base result of zeros and false when there are none.
 */
using Aurora.View;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace AuroraUIComponent.UserControls
{
    public class DotPattern : IPattern
    {
        public ObservableCollection<Dot> Entities { get => _Entities; set => SetProperty(ref _Entities, value); }
        ObservableCollection<Dot> _Entities = new ObservableCollection<Dot>();
        public DotPattern()
        {
            Entities = new ObservableCollection<Dot>();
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
        /// The box covers centres only, with RADIUS not added: dots at (0,0) and (10,4) with radius
        /// 2 give x from 0 to 10 and y from 0 to 4.
        /// </summary>
        public override bool GetMinMax(out double minX, out double maxX, out double minY, out double maxY)
        {
            if (Entities.Count == 0)
                return base.GetMinMax(out minX, out maxX, out minY, out maxY);
            maxX = minX = Entities[0].ORG_X;
            maxY = minY = Entities[0].ORG_Y;
            foreach (var entity in Entities)
            {
                if (minX > entity.ORG_X) minX = entity.ORG_X;
                if (minY > entity.ORG_Y) minY = entity.ORG_Y;
                if (maxX < entity.ORG_X) maxX = entity.ORG_X;
                if (maxY < entity.ORG_Y) maxY = entity.ORG_Y;
            }
            return true;
        }

        public class Dot : NotifyPropertyChangedBase //원
        {
            public Brush CustomBrush = null;
            public double ORG_X { get => _ORG_X; set => SetProperty(ref _ORG_X, value); }
            public double ORG_Y { get => _ORG_Y; set => SetProperty(ref _ORG_Y, value); }
            public double RADIUS { get => _RADIUS; set => SetProperty(ref _RADIUS, value); }
            double _ORG_X;
            double _ORG_Y;
            /// <summary>
            /// Both constructors overwrite this initial 2, and the parameterless one sets 0.
            /// </summary>
            double _RADIUS = 2;
            /// <summary>
            /// The colour string is parsed with ColorConverter.ConvertFromString; null leaves
            /// CustomBrush null.
            /// </summary>
            public Dot(double x, double y, double r = 2, string brush = null)
            {
                ORG_X = x;
                ORG_Y = y;
                RADIUS = r;
                if (brush != null)
                {
                    CustomBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(brush));
                }
            }
            /// <summary>
            /// Gives a dot at the origin with radius 0, not the radius-2 default of the other
            /// constructor.
            /// </summary>
            public Dot()
                : this(0, 0, 0)
            {
            }
            /// <summary>
            /// Overwrites position, radius and brush in place, sharing the source's Brush
            /// reference; a null source is ignored.
            /// </summary>
            public void Copy(Dot copyPattern)
            {
                if (copyPattern != null)
                {
                    ORG_X = copyPattern.ORG_X;
                    ORG_Y = copyPattern.ORG_Y;
                    RADIUS = copyPattern.RADIUS;
                    CustomBrush = copyPattern.CustomBrush;
                }
            }
            /// <summary>
            /// Moves the centre only; the radius is kept.
            /// </summary>
            public void Shift(double x, double y)
            {
                ORG_X += x;
                ORG_Y += y;
            }
        }
    }
}
