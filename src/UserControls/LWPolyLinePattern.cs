/*
 * Holds an ordered list of polyline vertices, each carrying a bulge value, and rewrites their
 * coordinates in place to move, centre or scale the path into a target area. Every transform goes
 * through UpdateCalculatedPath, which adds an offset to each vertex, multiplies by a ratio, raises
 * a change notice for Entities and refreshes the cached min and max fields. FitToTPArea reads
 * those cached fields after refreshing them, while GetMinMax and FitCenterToTPArea compute bounds
 * straight from the vertices. Copy brings this list in line with another pattern's vertices by
 * overwriting, appending or removing elements.
 */
using Aurora.View;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace AuroraUIComponent.UserControls
{
    public class LWPolyLinePattern : IPattern
    {
        ObservableCollection<PathElement> _ListPath;
        /// <summary>
        /// Cached bounds, refreshed by UpdateMinMaxXY after each transform; they keep their
        /// previous values when the list is empty.
        /// </summary>
        double minX;
        double maxX;
        double minY;
        double maxY;
        public ObservableCollection<PathElement> Entities { get => _ListPath; set => SetProperty(ref _ListPath, value); }
        public LWPolyLinePattern()
        {
            Entities = new ObservableCollection<PathElement>();
        }
        /// <summary>
        /// Overwrites existing elements in place so bound views keep their items, then appends
        /// copies of extra source vertices or removes surplus ones from the end. A 3-vertex source
        /// copied into 5 elements overwrites the first 3, then removes index 3 twice. CustomBrush
        /// is not copied either way. The final UpdateCalculatedPath with offset 0 and ratio 1 keeps
        /// the copied coordinates and refreshes the cache.
        /// </summary>
        public void Copy(LWPolyLinePattern copyPattern)
        {
            if (copyPattern != null)
            {
                var cnt = 0;
                for (; cnt < Entities.Count && cnt < copyPattern.Entities.Count; cnt++)
                {
                    Entities[cnt].X = copyPattern.Entities[cnt].X;
                    Entities[cnt].Y = copyPattern.Entities[cnt].Y;
                    Entities[cnt].Bulge = copyPattern.Entities[cnt].Bulge;
                }
                if (Entities.Count < copyPattern.Entities.Count)
                {
                    for (; cnt < copyPattern.Entities.Count; cnt++)
                    {
                        Entities.Add(new PathElement(copyPattern.Entities[cnt]));
                    }
                }
                if (Entities.Count > copyPattern.Entities.Count)
                {

                    while (copyPattern.Entities.Count < Entities.Count)
                    {
                        Entities.RemoveAt(cnt);
                    }

                }
                NotifyPropertyChanged("Entities");
                UpdateCalculatedPath();
            }
        }

        public void Clear()
        {
            Entities.Clear();
        }

        public void UpdateCalculatedPath()
        {
            UpdateCalculatedPath(0, 0, 1);
        }

        /// <summary>
        /// Each coordinate becomes (value + offset) × ratio, so the offset is in the old units and
        /// applied before scaling: X 10 with offsetX 5 and ratio 2 becomes 30. Bulge is kept. The
        /// notice and cache refresh come after the loop, so they see the final values.
        /// </summary>
        public void UpdateCalculatedPath(double offsetX, double offsetY, double ratio)
        {
            for (var i = 0; i < Entities.Count; i++)
            {
                Entities[i].X = ((Entities[i].X + offsetX) * ratio);
                Entities[i].Y = ((Entities[i].Y + offsetY) * ratio);
                Entities[i].Bulge = Entities[i].Bulge;
            }
            NotifyPropertyChanged("Entities");
            UpdateMinMaxXY();
        }

        /// <summary>
        /// Leaves the cached fields untouched when there are no vertices.
        /// </summary>
        private void UpdateMinMaxXY()
        {
            if (Entities != null && Entities.Count > 0)
            {
                minX = Entities[0].X;
                maxX = Entities[0].X;
                minY = Entities[0].Y;
                maxY = Entities[0].Y;
                foreach (var p in Entities)
                {

                    if (p.X < minX)
                        minX = p.X;

                    if (p.X > maxX)
                        maxX = p.X;

                    if (p.Y < minY)
                        minY = p.Y;

                    if (p.Y > maxY)
                        maxY = p.Y;
                }
            }
        }

        /// <summary>
        /// Takes the smaller of the width and height ratios so the whole path fits with its aspect
        /// kept, then offsets so the box centre lands on the area centre. For x 0 to 10 and y 0 to
        /// 5 in a 100 by 100 area, ratio is 10, not 20; offsetX is (10-0-10)/2 = 0 and offsetY is
        /// (10-0-5)/2 = 2.5, so y ends at 25 to 75. With positive area sizes, an axis with no
        /// extent has an infinite ratio, so the other axis decides.
        /// </summary>
        public void FitToTPArea(double tpWidth, double tpHeight)
        {
            if (Entities.Count > 0)
            {
                UpdateMinMaxXY();
                double ratio;
                if (tpWidth / (maxX - minX) < tpHeight / (maxY - minY))
                    ratio = tpWidth / (maxX - minX);
                else
                    ratio = tpHeight / (maxY - minY);
                // A path with no extent, such as a single vertex, has nothing to scale and is
                // only centred.
                if (double.IsInfinity(ratio))
                    ratio = 1;

                UpdateCalculatedPath((((tpWidth / (ratio)) - (minX) - (maxX)) / 2), (((tpHeight / (ratio)) - (minY) - (maxY)) / 2), ratio);
            }
        }

        /// <summary>
        /// Centres without scaling by moving the box midpoint to half the area size. Bounds are
        /// found here rather than taken from the cache, which UpdateCalculatedPath refreshes
        /// afterwards. Vertices from x 0 to 10 in a width of 100 get offset 45 and end at 45 to 55.
        /// </summary>
        public void FitCenterToTPArea(double tpWidth, double tpHeight)
        {
            if (Entities.Count > 0)
            {
                double newMinX, newMaxX, newMinY, newMaxY;

                newMinX = Entities[0].X;
                newMaxX = Entities[0].X;
                newMinY = Entities[0].Y;
                newMaxY = Entities[0].Y;
                foreach (var p in Entities)
                {
                    if (p.X < newMinX)
                        newMinX = p.X;

                    if (p.X > newMaxX)
                        newMaxX = p.X;

                    if (p.Y < newMinY)
                        newMinY = p.Y;

                    if (p.Y > newMaxY)
                        newMaxY = p.Y;
                }

                UpdateCalculatedPath((tpWidth - newMinX - newMaxX) / 2, (tpHeight - newMinY - newMaxY) / 2, 1);
            }
        }

        /// <summary>
        /// ShiftX, ShiftY and Shift all use ratio 1, so besides moving they raise the Entities
        /// notice and refresh the cached bounds.
        /// </summary>
        public void ShiftX(double delta)
        {
            UpdateCalculatedPath(delta, 0, 1);
        }
        public void ShiftY(double delta)
        {
            UpdateCalculatedPath(0, delta, 1);
        }

        public override void Shift(double x, double y)
        {
            UpdateCalculatedPath(x, y, 1);
        }

        /// <summary>
        /// Reports the box over vertex coordinates only, with bulge arcs left out. The out
        /// parameters hide the cached fields of the same names, so this method neither reads nor
        /// updates the cache.
        /// </summary>
        public override bool GetMinMax(out double minX, out double maxX, out double minY, out double maxY)
        {
            if (Entities.Count == 0)
                return base.GetMinMax(out minX, out maxX, out minY, out maxY);
            minX = maxX = Entities[0].X;
            minY = maxY = Entities[0].Y;
            foreach (var entity in Entities)
            {
                if (minX > entity.X) minX = entity.X;
                if (minY > entity.Y) minY = entity.Y;
                if (maxX < entity.X) maxX = entity.X;
                if (maxY < entity.Y) maxY = entity.Y;
            }
            return true;
        }

        /// <summary>
        /// A polyline vertex; transforms change X and Y and carry Bulge through unchanged.
        /// </summary>
        public class PathElement : NotifyPropertyChangedBase
        {
            public Brush CustomBrush = null;
            public double X { get => _X; set => SetProperty(ref _X, value); }
            public double Y { get => _Y; set => SetProperty(ref _Y, value); }
            public double Bulge { get => _Bulge; set => SetProperty(ref _Bulge, value); }
            double _X;
            double _Y;
            double _Bulge;
            public PathElement() : this(0, 0, 0)
            {
            }
            /// <summary>
            /// Copies position and bulge but not the source's brush; a brush comes only from the
            /// optional colour string.
            /// </summary>
            public PathElement(PathElement org, string brush = null)
            {
                this.X = org.X;
                this.Y = org.Y;
                this.Bulge = org.Bulge;
                if (brush != null)
                {
                    CustomBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(brush));
                }
            }
            /// <summary>
            /// The third argument becomes Bulge; a colour string is parsed with ColorConverter, and
            /// null leaves CustomBrush null.
            /// </summary>
            public PathElement(double x, double y, double r = 0, string brush = null)
            {
                this.X = x;
                this.Y = y;
                this.Bulge = r;
                if (brush != null)
                {
                    CustomBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(brush));
                }
            }
        }
    }
}
