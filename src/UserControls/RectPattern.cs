/*
 * Holds a set of rectangles as a pattern that can be moved and bounded as a whole. Each rectangle
 * is given by two opposite corners and has optional outline and fill colours, a label and a
 * movable flag. Shift moves both corners of every rectangle. GetMinMax widens a box over both
 * corners of each one and falls back to the base zeros and false when the set is empty. Each
 * rectangle can also store a separate System.Windows.Rect shape and offsets that its methods keep
 * but do not derive, and it answers point hit tests from its corner values.
 */
using Aurora.View;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace AuroraUIComponent.UserControls
{
    public class RectPattern : IPattern
    {
        public ObservableCollection<Rect> Entities { get => _Entities; set => SetProperty(ref _Entities, value); }
        ObservableCollection<Rect> _Entities = new ObservableCollection<Rect>();
        public RectPattern()
        {
            Entities = new ObservableCollection<Rect>();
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
        /// Corners may come in any order: (5,5)-(0,0) and (2,9)-(7,3) give x from 0 to 7 and y from
        /// 0 to 9.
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

        /// <summary>
        /// This nested Rect hides System.Windows.Rect by name inside the pattern, which is why the
        /// framework type is written out in full below.
        /// </summary>
        public class Rect : NotifyPropertyChangedBase
        {
            /// <summary>
            /// Outline and fill brushes are set independently and each stays null when its colour
            /// string is absent.
            /// </summary>
            public Brush LineBrush = null;
            public Brush FillBrush = null;
            public double START_X { get => _START_X; set => SetProperty(ref _START_X, value); }
            public double START_Y { get => _START_Y; set => SetProperty(ref _START_Y, value); }
            public double END_X { get => _END_X; set => SetProperty(ref _END_X, value); }
            public double END_Y { get => _END_Y; set => SetProperty(ref _END_Y, value); }
            public string Label { get => _Label; set => SetProperty(ref _Label, value); }
            public bool IsMovable { get => _IsMovable; set => SetProperty(ref _IsMovable, value); }

            double _START_X;
            double _START_Y;
            double _END_X;
            double _END_Y;
            string _Label;
            bool _IsMovable;

            /// <summary>
            /// Each colour string is parsed with ColorConverter.ConvertFromString, so text it
            /// cannot read throws; the label is stored even when null, and IsMovable starts false.
            /// </summary>
            public Rect(double x1, double y1, double x2, double y2, string lineBrush = null, string fillBrush = null, string label = null)
            {
                START_X = x1;
                START_Y = y1;
                END_X = x2;
                END_Y = y2;
                if (lineBrush != null)
                {
                    LineBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(lineBrush));
                }
                if (fillBrush != null)
                {
                    FillBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(fillBrush));
                }
                Label = label;
            }
            /// <summary>
            /// Gives an empty rectangle at the origin with no brushes and no label.
            /// </summary>
            public Rect()
                : this(0, 0, 0, 0)
            {
            }
            /// <summary>
            /// Copies corners, both brush references and the label in place. IsMovable, the offsets
            /// and the stored shape are not copied, and a null source is ignored.
            /// </summary>
            public void Copy(Rect copyPattern)
            {
                if (copyPattern != null)
                {
                    START_X = copyPattern.START_X;
                    START_Y = copyPattern.START_Y;
                    END_X = copyPattern.END_X;
                    END_Y = copyPattern.END_Y;
                    LineBrush = copyPattern.LineBrush;
                    FillBrush = copyPattern.FillBrush;
                    Label = copyPattern.Label;
                }
            }
            /// <summary>
            /// Moves the corner values only; the stored System.Windows.Rect shape and OffsetX and
            /// OffsetY stay as they were.
            /// </summary>
            public void Shift(double x, double y)
            {
                START_X += x;
                START_Y += y;
                END_X += x;
                END_Y += y;
            }
            /// <summary>
            /// Set by SetRectShape and returned by GetRectShape; nothing here keeps it in step with
            /// the corner properties.
            /// </summary>
            public System.Windows.Rect _Rect;
            public void SetRectShape(System.Windows.Rect rect)
            {
                _Rect = rect;
            }
            public System.Windows.Rect GetRectShape()
            {
                return _Rect;
            }

            double _OffsetX;
            public double OffsetX { get => _OffsetX; set => SetProperty(ref _OffsetX, value); }
            double _OffsetY;
            public double OffsetY { get => _OffsetY; set => SetProperty(ref _OffsetY, value); }

            /// <summary>
            /// Takes the smaller corner coordinates as the top-left corner and extends the box by
            /// the absolute width and height. With START (10,10) and END (4,20), x is matched from
            /// 4 to 10 and y from 10 to 20, and the edges count as inside.
            /// </summary>
            public bool Contains(System.Windows.Point point)
            {
                var width = Math.Abs(_START_X - _END_X);
                var height = Math.Abs(_START_Y - _END_Y);
                var left = Math.Min(_START_X, _END_X);
                var top = Math.Min(_START_Y, _END_Y);
                // point.X - width <= left is the right-edge test point.X <= left + width, and the
                // Y part tests the bottom edge the same way; the corners are read from the backing
                // fields.
                if (point.X >= left && point.X - width <= left && point.Y >= top && point.Y - height <= top)
                    return true;
                return false;
            }
        }
    }
}
