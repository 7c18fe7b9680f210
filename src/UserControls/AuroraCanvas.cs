/*
 * Draws a rectangular logical frame, FrameWidth by FrameHeight units, scaled to fit inside the
 * control with a margin and its aspect ratio kept. On top of it, it draws dots, lines, rectangles,
 * polylines with arcs and crosses supplied as bindable lists. OnRender recomputes the shared
 * mapping fields (origin, margins and pixels-per-unit ratios) on every pass and only then calls
 * the virtual Render, so the To/FromCanvas converters and every Draw helper depend on the values
 * left by the latest render. Property changes and CollectionChanged events on observable lists
 * call InvalidateVisual to rerun that pass. Mouse moves show the pointer position in frame units,
 * a left-button release stores it, and a context-menu item opens a topmost magnifier window that
 * paints an enlarged square of this canvas through a VisualBrush.
 */
using Aurora.Api;
using Aurora.View;
using static AuroraUIComponent.UserControls.CrossPattern;
using static AuroraUIComponent.UserControls.DotPattern;
using static AuroraUIComponent.UserControls.LinePattern;
using static AuroraUIComponent.UserControls.LWPolyLinePattern;
using static AuroraUIComponent.UserControls.RectPattern;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Rect = System.Windows.Rect;

namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// Derived classes can override Render to draw other content, relying on the mapping fields
    /// that OnRender sets just before calling it.
    /// </summary>
    public class AuroraCanvas : Canvas
    {
        protected static Logger Log = new Logger("AuroraCanvas");

        /// <summary>
        /// Bulge magnitudes below this are treated as zero in DrawLinesAndArcFromLWPolyLine, so the
        /// segment becomes a straight line instead of an arc with a near-infinite radius.
        /// </summary>
        public const double EPS7 = 0.0000001;
        /// <summary>
        /// Default font size for labels, passed to FormattedText in device-independent units.
        /// </summary>
        public const int FONT_HEIGHT = 10;

        /// <summary>
        /// Outline of the background frame rectangle; because it is transparent, the frame shows no
        /// visible border.
        /// </summary>
        public static readonly Brush DUMMY_GLASS_PEN_BRUSH = Brushes.Transparent;
        /// <summary>
        /// Fill of the frame rectangle when no BgImage is set.
        /// </summary>
        public static readonly Brush DUMMY_GLASS_BG_BRUSH = Brushes.Black;
        /// <summary>
        /// Fallback brush for DrawText and for the polyline path when the caller passes none.
        /// </summary>
        public static readonly Brush DEFAULT_SHAPE_BRUSH = Brushes.Red;

        /// <summary>
        /// Pixels per device-independent unit, read once in the constructor and handed to
        /// FormattedText so text is laid out for the display scaling.
        /// </summary>
        protected readonly double PixelDip;

        /// <summary>
        /// Canvas pixel position of frame coordinate (0,0): the left edge of the fitted area, and
        /// its bottom edge, or its top edge when IsFlipY is set.
        /// </summary>
        protected double OriX;
        protected double OriY;
        /// <summary>
        /// Size in canvas pixels of the fitted frame area after margins and aspect correction.
        /// </summary>
        protected double CFrameW;
        protected double CFrameH;

        /// <summary>
        /// OnRender uses this as a percentage, giving a total margin of 10% of each dimension (5%
        /// per side) before aspect fitting. The coordinate text block uses the same value directly
        /// as a 10-pixel left and top offset.
        /// </summary>
        protected const double MARGIN_RATIO = 10;

        /// <summary>
        /// Copies of FrameWidth and FrameHeight taken at the start of each render; DrawCross scales
        /// its dash lengths by them.
        /// </summary>
        protected double FrameW;
        protected double FrameH;
        /// <summary>
        /// Canvas pixels per frame unit along each axis; after aspect fitting, both are equal apart
        /// from rounding.
        /// </summary>
        protected double RatioX;
        protected double RatioY;
        protected double RatioNorm;

        /// <summary>
        /// Overlay text showing the pointer's frame coordinates; hiding it also stops
        /// Canvas_MouseMove from tracking the pointer.
        /// </summary>
        protected TextBlock tbCanvasCoordPos;

        /// <summary>
        /// Pointer position in frame units from the last tracked move; the context-menu magnifier
        /// centers on it.
        /// </summary>
        protected Point LastMousePosition;

        protected string _CanvasXText;
        protected string _CanvasYText;

        #region Magnifying Window
        protected const string TITLE_MAGNIFYING_VIEW = "Magnification";
        /// <summary>
        /// Non-null while the magnifier is open and reset to null, together with MagContent, when
        /// it closes. A non-null value is what makes left clicks re-center the magnifier.
        /// </summary>
        protected Window MagWindow;
        protected UCMagnification MagContent;
        #endregion Magnifying Window

        #region DependencyObject
        /// <summary>
        /// Frame width in logical units; a value at or below zero makes OnRender draw nothing.
        /// </summary>
        public static readonly DependencyProperty FrameWidthProperty =
            DependencyProperty.Register("FrameWidth", typeof(Double), typeof(AuroraCanvas), new PropertyMetadata((Double)100, OnCanvasParamChanged));
        /// <summary>
        /// The equality test only guards direct assignments through this wrapper; bindings call
        /// SetValue themselves, and WPF skips the change callback anyway when the value is
        /// unchanged.
        /// </summary>
        public double FrameWidth
        {
            get { return (double)GetValue(FrameWidthProperty); }
            set
            {
                if (FrameWidth != value)
                {
                    SetValue(FrameWidthProperty, value);
                }
            }
        }
        public static readonly DependencyProperty FrameHeightProperty =
            DependencyProperty.Register("FrameHeight", typeof(Double), typeof(AuroraCanvas), new PropertyMetadata((Double)100, OnCanvasParamChanged));
        public double FrameHeight
        {
            get { return (double)GetValue(FrameHeightProperty); }
            set
            {
                if (FrameHeight != value)
                {
                    SetValue(FrameHeightProperty, value);
                }
            }
        }
        /// <summary>
        /// When true, the dummy frame gets a dashed red cross through the frame center, spanning
        /// its full width and height.
        /// </summary>
        public static readonly DependencyProperty ShowCenterLineProperty =
            DependencyProperty.Register("ShowCenterLine", typeof(Boolean), typeof(AuroraCanvas), new PropertyMetadata(false, OnCanvasParamChanged));
        public bool ShowCenterLine
        {
            get { return (bool)GetValue(ShowCenterLineProperty); }
            set
            {
                if (ShowCenterLine != value)
                {
                    SetValue(ShowCenterLineProperty, value);
                }
            }
        }
        /// <summary>
        /// Optional image painted inside the frame rectangle instead of the black background.
        /// </summary>
        public static readonly DependencyProperty BgImageProperty =
            DependencyProperty.Register("BgImage", typeof(BitmapImage), typeof(AuroraCanvas), new PropertyMetadata(null, OnCanvasParamChanged));
        public BitmapImage BgImage
        {
            get { return (BitmapImage)GetValue(BgImageProperty); }
            set
            {
                if (BgImage != value)
                {
                    SetValue(BgImageProperty, value);
                }
            }
        }
        /// <summary>
        /// Shared change callback for the frame size, center line, image and most shape lists; it
        /// only schedules a redraw.
        /// </summary>
        protected static void OnCanvasParamChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AuroraCanvas control = d as AuroraCanvas;
            control.UpdateCanvas();
        }
        /// <summary>
        /// InvalidateVisual queues a new render pass rather than drawing at once, so several
        /// property changes in a row lead to a single redraw.
        /// </summary>
        protected void UpdateCanvas()
        {
            this.InvalidateVisual();
        }

        #region Drawing
        /// <summary>
        /// The registered callback redraws when the whole list is replaced; changes inside the list
        /// are covered only by the CollectionChanged handler attached in the setter.
        /// </summary>
        public static readonly DependencyProperty DrawDotListProperty =
            DependencyProperty.Register("DrawDotList", typeof(IList<Dot>), typeof(AuroraCanvas), new PropertyMetadata(null, OnCanvasParamChanged));
        public IList<Dot> DrawDotList
        {
            get
            {
                return (IList<Dot>)GetValue(DrawDotListProperty);
            }
            // The handler is attached after SetValue, only when the value is assigned through this
            // setter. Bindings or SetValue calls bypass the setter and attach nothing. The replaced
            // collection's handler is detached first, so a collection assigned again has only one.
            set
            {
                if (DrawDotList is ObservableCollection<Dot> oldList) oldList.CollectionChanged -= Canvas_CollectionChanged;
                SetValue(DrawDotListProperty, value);
                if (DrawDotList is ObservableCollection<Dot>)
                {
                    (DrawDotList as ObservableCollection<Dot>).CollectionChanged += Canvas_CollectionChanged;
                }
            }
        }
        public static readonly DependencyProperty DrawLineListProperty =
            DependencyProperty.Register("DrawLineList", typeof(IList<Line>), typeof(AuroraCanvas), new PropertyMetadata(null, OnCanvasParamChanged));
        public IList<Line> DrawLineList
        {
            get
            {
                return (IList<Line>)GetValue(DrawLineListProperty);
            }
            set
            {
                if (DrawLineList is ObservableCollection<Line> oldList) oldList.CollectionChanged -= Canvas_CollectionChanged;
                SetValue(DrawLineListProperty, value);
                if (DrawLineList is ObservableCollection<Line>)
                {
                    (DrawLineList as ObservableCollection<Line>).CollectionChanged += Canvas_CollectionChanged;
                }
            }
        }
        public static readonly DependencyProperty DrawRectListProperty =
            DependencyProperty.Register("DrawRectList", typeof(IList<RectPattern.Rect>), typeof(AuroraCanvas), new PropertyMetadata(null, OnCanvasParamChanged));
        public IList<RectPattern.Rect> DrawRectList
        {
            get
            {
                return (IList<RectPattern.Rect>)GetValue(DrawRectListProperty);
            }
            set
            {
                if (DrawRectList is ObservableCollection<RectPattern.Rect> oldList) oldList.CollectionChanged -= Canvas_CollectionChanged;
                SetValue(DrawRectListProperty, value);
                if (DrawRectList is ObservableCollection<RectPattern.Rect>)
                {
                    (DrawRectList as ObservableCollection<RectPattern.Rect>).CollectionChanged += Canvas_CollectionChanged;
                }
            }
        }
        public static readonly DependencyProperty DrawLWPolyLineProperty =
            DependencyProperty.Register("DrawLWPolyLine", typeof(IList<PathElement>), typeof(AuroraCanvas), new PropertyMetadata(null, OnCanvasParamChanged));
        public IList<PathElement> DrawLWPolyLine
        {
            get
            {
                return (IList<PathElement>)GetValue(DrawLWPolyLineProperty);
            }
            set
            {
                if (DrawLWPolyLine is ObservableCollection<PathElement> oldList) oldList.CollectionChanged -= Canvas_CollectionChanged;
                SetValue(DrawLWPolyLineProperty, value);
                if (DrawLWPolyLine is ObservableCollection<PathElement>)
                {
                    (DrawLWPolyLine as ObservableCollection<PathElement>).CollectionChanged += Canvas_CollectionChanged;
                }
            }
        }
        /// <summary>
        /// Unlike the other shape lists, this one is registered without a change callback, so
        /// replacing the list does not by itself redraw. Redraws come from the collection's
        /// CollectionChanged handler or from another property change.
        /// </summary>
        public static readonly DependencyProperty DrawCrossListProperty =
            DependencyProperty.Register("DrawCrossList", typeof(IList<Cross>), typeof(AuroraCanvas), new PropertyMetadata(null));
        public IList<Cross> DrawCrossList
        {
            get
            {
                return (IList<Cross>)GetValue(DrawCrossListProperty);
            }
            set
            {
                if (DrawCrossList is ObservableCollection<Cross> oldList) oldList.CollectionChanged -= Canvas_CollectionChanged;
                SetValue(DrawCrossListProperty, value);
                if (DrawCrossList is ObservableCollection<Cross>)
                {
                    (DrawCrossList as ObservableCollection<Cross>).CollectionChanged += Canvas_CollectionChanged;
                }
            }
        }
        /// <summary>
        /// Any add, remove, replace, move or reset in any observable shape list triggers a full
        /// redraw, whichever list raised it.
        /// </summary>
        protected void Canvas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }
        #endregion Drawing

        #region Flip
        /// <summary>
        /// Binds two-way by default, so a bound source sees changes made here. When false, frame Y
        /// grows upward from the bottom edge; when true, it grows downward from the top edge.
        /// </summary>
        public static readonly DependencyProperty IsFlipYProperty =
            DependencyProperty.Register("IsFlipY", typeof(Boolean), typeof(AuroraCanvas), new FrameworkPropertyMetadata(default(Boolean), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => (d as AuroraCanvas).OnFlipChanged(e)));
        public bool IsFlipY
        {
            get
            {
                return (bool)GetValue(IsFlipYProperty);
            }
            set
            {
                SetValue(IsFlipYProperty, value);
            }
        }
        protected void OnFlipChanged(Object e)
        {
            InvalidateVisual();
        }
        #endregion Flip

        #region IsDataChanged
        /// <summary>
        /// Carries no data of its own: a bound source toggles it to force a redraw when shape
        /// contents change without raising CollectionChanged. WPF calls the callback only on an
        /// actual value change, so setting the value it already has does nothing.
        /// </summary>
        public static readonly DependencyProperty IsDataChangedProperty =
            DependencyProperty.Register("IsDataChanged", typeof(Boolean), typeof(AuroraCanvas), new PropertyMetadata(default(Boolean), OnIsDataChanged));
        public bool IsDataChanged
        {
            get
            {
                return (bool)GetValue(IsDataChangedProperty);
            }
            set
            {
                SetValue(IsDataChangedProperty, value);
            }
        }
        protected static void OnIsDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AuroraCanvas control = d as AuroraCanvas;
            control.InvalidateVisual();
        }
        #endregion IsDataChanged

        #region Block Canvas Mouse
        /// <summary>
        /// Any change triggers a redraw through OnBlockCanvasChanged.
        /// </summary>
        public static readonly DependencyProperty BlockCanvasProperty =
            DependencyProperty.Register("BlockCanvas", typeof(Boolean), typeof(AuroraCanvas), new FrameworkPropertyMetadata(default(Boolean),
                    (d, e) => (d as AuroraCanvas).OnBlockCanvasChanged(e)));
        public bool BlockCanvas
        {
            get
            {
                return (bool)GetValue(BlockCanvasProperty);
            }
            set
            {
                SetValue(BlockCanvasProperty, value);
            }
        }
        protected void OnBlockCanvasChanged(Object e)
        {
            InvalidateVisual();
        }

        #endregion Block Canvas

        #region Last SavedCoord
        /// <summary>
        /// Frame coordinates of the last left-button release, written by Handle_MouseLeftButtonUp.
        /// There is no change callback, so writing them does not redraw.
        /// </summary>
        public static readonly DependencyProperty LastSavedXProperty =
            DependencyProperty.Register("LastSavedX", typeof(double), typeof(AuroraCanvas), new FrameworkPropertyMetadata(default(Double)));
        public double LastSavedX
        {
            get { return (double)GetValue(LastSavedXProperty); }
            set { SetValue(LastSavedXProperty, value); }
        }
        public static readonly DependencyProperty LastSavedYProperty =
            DependencyProperty.Register("LastSavedY", typeof(double), typeof(AuroraCanvas), new FrameworkPropertyMetadata(default(Double)));
        public double LastSavedY
        {
            get { return (double)GetValue(LastSavedYProperty); }
            set { SetValue(LastSavedYProperty, value); }
        }
        #endregion Last SavedCoord
        #endregion DependencyObject

        /// <summary>
        /// Canvas-pixel margins around the fitted frame. OnRender recomputes them on each pass, so
        /// these initial values matter only before the first render.
        /// </summary>
        protected double iViewMarginW = 20;
        protected double iViewMarginH = 20;

        /// <summary>
        /// Frame height divided by width, used to decide which side limits the fit.
        /// </summary>
        protected double _ViewRatio = 1.0f;

        protected bool MoveLock = false;       //block mousemove at context menu

        protected bool IsContextOpen = false;
        /// <summary>
        /// Raw canvas pixel position of the last tracked move, before conversion to frame units.
        /// </summary>
        protected double LastCanvasPositionX = 0;
        protected double LastCanvasPositionY = 0;
        /// <summary>
        /// Zoom factor kept between magnifier calls; ShowMagnificationWindow replaces it only when
        /// given a positive ratio.
        /// </summary>
        protected double MagnifyRatio = 5;

        /// <summary>
        /// Sets up the coordinate overlay, the mouse handlers, a context-menu entry for the
        /// magnifier and a visibility handler.
        /// </summary>
        public AuroraCanvas()
        { 
            this.SnapsToDevicePixels = true;
            // Read once here and never updated, so text keeps this scale for the control's
            // lifetime.
            PixelDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;

            this.MouseLeftButtonUp += Handle_MouseLeftButtonUp;

            tbCanvasCoordPos = new TextBlock()
            {
                Foreground = Brushes.White,
                FontSize = 11,
            };
            tbCanvasCoordPos.Margin = new Thickness(MARGIN_RATIO, MARGIN_RATIO, 0, 0);
            // The overlay is a child element, so the Canvas lays it out and it renders above
            // everything OnRender draws.
            this.Children.Add(tbCanvasCoordPos);
            this.MouseMove += Canvas_MouseMove;

            // An existing menu keeps its items and gets the magnifier entry appended.
            if (this.ContextMenu == null)
            {
                this.ContextMenu = new ContextMenu();
            }

            var res = TryFindResource("langTokens");
            // The Path set in the initializer replaces the "Header" path passed to the
            // constructor, so the menu header is read through the resource's indexer with the key
            // OpenMagnifyingView.
            Binding binding = new Binding("Header")
            {
                Source = res,
                Path = new PropertyPath("[OpenMagnifyingView]")
            };
            MenuItem mi = new MenuItem();
            mi.SetBinding(MenuItem.HeaderProperty, binding);
            // The menu item always opens at 5x, centered on the last tracked pointer position.
            mi.Click += Click_ShowMagnificationWindowX5;
            this.ContextMenu.Items.Add(mi);

            // Hiding the canvas closes an open magnifier.
            this.IsVisibleChanged += OnVisibleChanged;
        }

        protected void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to false matters here; becoming visible again does not reopen the
            // window.
            if (e.NewValue is bool && (bool)e.NewValue == false)
            {
                //part is being hidden
                if (MagWindow != null)
                {
                    // Close raises Closed, whose handler clears MagWindow and MagContent, so the
                    // next request builds a new window.
                    MagWindow.Close();
                }
            }
        }

        #region Events
        protected void Handle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reads the pointer position at release time rather than LastMousePosition, so the
            // saved point is correct even while move tracking is blocked.
            Point pos = Mouse.GetPosition(this);
            LastSavedX = FromCanvasX(pos.X);
            LastSavedY = FromCanvasY(pos.Y);

            if (MagWindow != null)
            {
                // Re-centers an open magnifier on the click without changing its zoom, because the
                // default ratio of 0 keeps MagnifyRatio.
                ShowMagnificationWindow(LastSavedX, LastSavedY);
            }
        }

        protected void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // A null overlay also returns here, because null?.Visibility compares unequal to
            // Visible.
            if (tbCanvasCoordPos?.Visibility != Visibility.Visible)
            {
                return;
            }

            // While either flag is set, LastMousePosition and the overlay text keep their last
            // values.
            if (MoveLock || IsContextOpen)
            {
                return;
            }

            Point cur = e.GetPosition(this);
            LastCanvasPositionX = cur.X;
            LastCanvasPositionY = cur.Y;

            // Uses the mapping from the most recent render. With the 400x300 control and 100x100
            // frame traced in OnRender, pixel (92, 258) becomes frame (10.0, 10.0).
            LastMousePosition.X = FromCanvasX(cur.X);
            LastMousePosition.Y = FromCanvasY(cur.Y);

            // F1 formats with the current culture, so the decimal separator follows the thread's
            // culture.
            _CanvasXText = LastMousePosition.X.ToString("F1");
            _CanvasYText = LastMousePosition.Y.ToString("F1");

            tbCanvasCoordPos.Text = "X:" + _CanvasXText + " Y:" + _CanvasYText;
        }
        #endregion Events

        /// <summary>
        /// Recomputes the frame-to-canvas mapping before drawing. Example: a 400x300 control with a
        /// 100x100 frame gets 20- and 15-pixel margins and a 360x270 area. The frame ratio 1
        /// exceeds 0.75, so height limits: CFrameW becomes 270, the horizontal margin (400-270)/2 =
        /// 65, OriX 65, OriY 15+270 = 285, and both ratios 2.7.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // Returns before recomputing anything, so the mapping fields keep their values from
            // the previous render and nothing is drawn.
            if (FrameWidth <= 0 || FrameHeight <= 0)
            {
                return;
            }

            // Clipping to the control's size keeps shapes outside the frame, and labels offset
            // from it, from painting past the control.
            dc.PushClip(new RectangleGeometry(new Rect(new Point(0, 0), this.RenderSize)));

            FrameW = FrameWidth;
            FrameH = FrameHeight;

            iViewMarginW = ActualWidth * MARGIN_RATIO / 100.0 / 2;
            iViewMarginH = ActualHeight * MARGIN_RATIO / 100.0 / 2;
            CFrameW = ActualWidth - (iViewMarginW * 2);
            CFrameH = ActualHeight - (iViewMarginH * 2);

            _ViewRatio = FrameH / FrameW;

            // If the frame is relatively taller than the available area, height is the limit: the
            // width shrinks to match and the horizontal margin grows to center it. Otherwise width
            // limits, and the vertical margin grows instead.
            if (_ViewRatio > CFrameH / CFrameW)
            {
                CFrameW = CFrameH / _ViewRatio;
                iViewMarginW = (ActualWidth - CFrameW) / 2;
            }
            else
            {
                CFrameH = CFrameW * _ViewRatio;
                iViewMarginH = (ActualHeight - CFrameH) / 2;
            }

            OriX = iViewMarginW;
            // Without flip, frame y = 0 sits on the bottom edge of the fitted area; with flip, it
            // sits on the top edge.
            if (IsFlipY == false)
            {
                OriY = iViewMarginH + CFrameH;
            }
            else
            {
                OriY = iViewMarginH;
            }

            // Both equal the fitted area size divided by the frame size, because the margins were
            // just recomputed from that area.
            RatioX = (ActualWidth - iViewMarginW * 2) / FrameW;
            RatioY = (ActualHeight - iViewMarginH * 2) / FrameH;
            RatioNorm = Math.Sqrt(RatioX * RatioX + RatioY * RatioY);

            Render(dc);
        }

        /// <summary>
        /// Draw order sets stacking: the background frame first, then the shapes on top of it.
        /// </summary>
        protected virtual void Render(DrawingContext dc)
        {
            DrawDummyFrame(dc);

            DrawExtraShapes(dc);
        }

        #region Extra Shapes
        /// <summary>
        /// Lists are drawn in a fixed order (polyline, dots, lines, rectangles, then crosses), so
        /// later kinds paint over earlier ones. Items without their own brush fall back to red.
        /// </summary>
        protected void DrawExtraShapes(DrawingContext dc)
        {
            #region Draw Shapes
            if (DrawLWPolyLine != null)
            {
                if (DrawLWPolyLine != null && DrawLWPolyLine.Count > 0)
                {
                    // The whole polyline uses the brush of its first element; brushes on later
                    // elements are ignored.
                    DrawLinesAndArcFromLWPolyLine(dc, DrawLWPolyLine, DrawLWPolyLine[0].CustomBrush != null ? DrawLWPolyLine[0].CustomBrush : Brushes.Red, 1.0);
                }
            }
            if (DrawDotList != null)
            {
                foreach (var shape in DrawDotList)
                {
                    // Dot size 2 is in frame units and becomes a canvas radius through
                    // ToCanvasNorm.
                    DrawDot(dc, shape.ORG_X, shape.ORG_Y, 0, 0, 2, shape.CustomBrush != null ? shape.CustomBrush : Brushes.Red, 1.0);
                }
            }
            if (DrawLineList != null)
            {
                foreach (var shape in DrawLineList)
                {
                    // Each line gets size-1 dots at both ends, drawn before and after the segment.
                    DrawDot(dc, shape.START_X, shape.START_Y, 0, 0, 1, shape.CustomBrush != null ? shape.CustomBrush : Brushes.Red, 1.0);
                    DrawLine(dc, shape.START_X, shape.START_Y, shape.END_X, shape.END_Y, 0, 0, shape.CustomBrush != null ? shape.CustomBrush : Brushes.Red, 1.0);
                    DrawDot(dc, shape.END_X, shape.END_Y, 0, 0, 1, shape.CustomBrush != null ? shape.CustomBrush : Brushes.Red, 1.0);
                }
            }
            if (DrawRectList != null)
            {
                foreach (var shape in DrawRectList)
                {
                    // A null FillBrush gives an outline-only rectangle.
                    DrawRectangle(dc, shape.START_X, shape.START_Y, shape.END_X, shape.END_Y, 0, 0, shape.LineBrush != null ? shape.LineBrush : Brushes.Red, 1.0, shape.FillBrush);
                    if (!string.IsNullOrEmpty(shape.Label))
                    {
                        // The label sits at the smaller X, 8 frame units past the smaller-Y edge,
                        // so on screen it falls below the rectangle without flip and above it with
                        // flip. A null LineBrush falls back to DEFAULT_SHAPE_BRUSH inside
                        // DrawText.
                        DrawText(dc, shape.Label,
                            Math.Min(shape.START_X, shape.END_X),
                            Math.Min(shape.START_Y, shape.END_Y) - 8,
                            0, 0, shape.LineBrush, FONT_HEIGHT);
                    }
                }
            }
            if (DrawCrossList != null)
            {
                foreach (var shape in DrawCrossList)
                {
                    // Crosses use a 3-unit pen and their own dash setting; a DASH value at or
                    // below zero gives solid lines.
                    DrawCross(dc, shape.CENTER_X, shape.CENTER_Y, shape.LENGTH_X, shape.LENGTH_Y, 0, 0, shape.CustomBrush != null ? shape.CustomBrush : Brushes.Red, shape.DASH, 3);
                }
            }

            #endregion
        }
        #endregion Shapes

        #region DummyFrame
        /// <summary>
        /// The rectangle covers the fitted frame area plus one pixel on each axis, the same +1 that
        /// GetCanvasPosAndSize adds to sizes.
        /// </summary>
        protected void DrawDummyFrame(DrawingContext dc)
        {
            //draw frame
            Rect rc = default(Rect);
            rc.X = iViewMarginW;
            rc.Y = iViewMarginH;
            rc.Width = CFrameW + 1;
            rc.Height = CFrameH + 1;

            if (BgImage != null)
            {
                // UniformToFill keeps the image's aspect ratio and crops whatever overflows the
                // frame, instead of leaving empty bands.
                ImageBrush brush = new ImageBrush()
                {
                    ImageSource = BgImage,
                    Stretch = Stretch.UniformToFill
                };
                dc.DrawRectangle(brush, new Pen(DUMMY_GLASS_PEN_BRUSH, 1), rc);
            }
            else
            {
                dc.DrawRectangle(DUMMY_GLASS_BG_BRUSH, new Pen(DUMMY_GLASS_PEN_BRUSH, 1), rc);
            }


            if (ShowCenterLine)
            {
                // The dash value is a fraction of the frame size: DrawCross turns it into dash and
                // gap lengths of 0.005*FrameW and 0.005*FrameH, for example 0.5 for a 100-unit
                // frame. WPF then multiplies these by the 1-unit pen thickness.
                double dash = 0.005;
                DrawCross(dc, FrameWidth / 2.0, FrameHeight / 2.0, FrameWidth, FrameHeight, 0, 0, Brushes.Red, dash, 1);
            }
        }
        #endregion DummyFrame

        #region Convert
        /// <summary>
        /// Frame to canvas X: with OriX 65 and RatioX 2.7, frame x 10 maps to 65 + 27 = 92.
        /// </summary>
        protected double ToCanvasX(double value)
        {
            return OriX + value * RatioX;
        }
        /// <summary>
        /// Without flip, a larger frame y moves up the screen, so it is subtracted from the bottom
        /// origin: y 10 gives 285 - 27 = 258. With flip, OriY is the top edge and y is added.
        /// </summary>
        protected double ToCanvasY(double value)
        {
            if (IsFlipY == false)
            {
                return OriY - value * RatioY;
            }

            return OriY + value * RatioY;
        }
        /// <summary>
        /// Converts a length not tied to one axis: the diagonal scale divided by sqrt(2), which
        /// equals the common ratio when RatioX and RatioY match. Example: length 2 at ratio 2.7
        /// gives 5.4 pixels.
        /// </summary>
        protected double ToCanvasNorm(double value)
        {
            double x = value * RatioX;
            double y = value * RatioY;
            return (Math.Sqrt(x * x + y * y) / Math.Sqrt(2));
        }
        /// <summary>
        /// Inverse of ToCanvasX, valid for the mapping of the last render.
        /// </summary>
        protected double FromCanvasX(double value)
        {
            return (value - OriX) / RatioX;
        }
        /// <summary>
        /// Inverse of ToCanvasY for the current IsFlipY value.
        /// </summary>
        protected double FromCanvasY(double value)
        {
            if (IsFlipY == false)
            {
                return (OriY - value) / RatioY;
            }

            return (value - OriY) / RatioY;
        }
        #endregion Convert

        #region Utilities
        /// <summary>
        /// Returns an axis-aligned canvas box for two frame corners as (left, width, top, height).
        /// It takes the smaller converted coordinate as the start, because Y flipping can reverse
        /// the order, and adds 1 pixel to each size. Example with the mapping above: corners
        /// (10,10) and (20,30) give x 92 and 119 and y 258 and 204, so the result is (92, 28, 204,
        /// 55).
        /// </summary>
        public (double CanvasStartPosX, double CanvasW, double CanvasStartPosY, double CanvasH) GetCanvasPosAndSize(double startX, double startY,
                double endX, double endY, double areaStartX = 0, double areaStartY = 0)
        {
            double canvas_start_x0 = ToCanvasX(areaStartX + startX);
            double canvas_start_x1 = ToCanvasX(areaStartX + endX);
            double canvas_start_y0 = ToCanvasY(areaStartY + startY);
            double canvas_start_y1 = ToCanvasY(areaStartY + endY);

            return (canvas_start_x0 < canvas_start_x1 ? canvas_start_x0 : canvas_start_x1, Math.Abs(canvas_start_x0 - canvas_start_x1) + 1,
                canvas_start_y0 < canvas_start_y1 ? canvas_start_y0 : canvas_start_y1, Math.Abs(canvas_start_y0 - canvas_start_y1) + 1);
        }
        /// <summary>
        /// Same result shape as GetCanvasPosAndSize, but the box is given by its center and full
        /// size, so the corners are the center minus and plus half the size.
        /// </summary>
        public (double CanvasStartPosX, double CanvasW, double CanvasStartPosY, double CanvasH) GetCanvasPosAndSize2(double orgX, double orgY,
            double sizeX, double sizeY, double areaStartX = 0, double areaStartY = 0)
        {
            double canvas_start_x0 = ToCanvasX(areaStartX + orgX - sizeX / 2);
            double canvas_start_x1 = ToCanvasX(areaStartX + orgX + sizeX / 2);
            double canvas_start_y0 = ToCanvasY(areaStartY + orgY - sizeY / 2);
            double canvas_start_y1 = ToCanvasY(areaStartY + orgY + sizeY / 2);

            return (canvas_start_x0 < canvas_start_x1 ? canvas_start_x0 : canvas_start_x1, Math.Abs(canvas_start_x0 - canvas_start_x1) + 1,
                canvas_start_y0 < canvas_start_y1 ? canvas_start_y0 : canvas_start_y1, Math.Abs(canvas_start_y0 - canvas_start_y1) + 1);
        }
        #endregion Utilities

        #region Drawing Utilities
        protected void DrawRectangle(DrawingContext dc, double startX, double startY, double endX, double endY,
                double areaStartX, double areaStartY, Brush brush = null, double brushSize = 1, Brush fillBrush = null)
        {
            if (dc == null)
            {
                return;
            }
            Rect rc = default(Rect);
            (rc.X, rc.Width, rc.Y, rc.Height) = GetCanvasPosAndSize(startX, startY, endX, endY, areaStartX, areaStartY);

            if (brush == null)
            {
                brush = Brushes.White;
            }

            dc.DrawRectangle(fillBrush, new Pen(brush, brushSize), rc);
        }

        /// <param name="dash">range[0.0: sharp~(inf-dot): dotted]. (-) means not use.</param>
        /// <param name="brushSize">pen-line-width</param>
        protected void DrawCross(DrawingContext dc, double origX, double origY, double sizeX, double sizeY,
                            double areaStartX, double areaStartY, Brush brush = null, double dash = -1.0, double brushSize = 1)
        {
            if (dc == null)
            {
                return;
            }
            // Extents are converted as in GetCanvasPosAndSize2. The horizontal arm runs between
            // the two x values at the middle of the y values, and the vertical arm the other way
            // round.
            double posX_0 = ToCanvasX(areaStartX + origX - sizeX / 2);
            double posX_1 = ToCanvasX(areaStartX + origX + sizeX / 2);
            double posY_0 = ToCanvasY(areaStartY + origY - sizeY / 2);
            double posY_1 = ToCanvasY(areaStartY + origY + sizeY / 2);

            Point StartPosX = default(Point); StartPosX.X = (posX_0 < posX_1 ? posX_0 : posX_1); StartPosX.Y = (posY_0 + posY_1) / 2;
            Point EndPosX = default(Point); EndPosX.X = (posX_0 < posX_1 ? posX_1 : posX_0); EndPosX.Y = (posY_0 + posY_1) / 2;
            if (brush == null)
            {
                brush = Brushes.White;
            }

            var pen = new Pen(brush, brushSize);
            // A dash at or below zero keeps the solid default style.
            if (dash > 0)
            {
                // Dash and gap lengths scale with the frame size rather than the screen, and both
                // arms share this pen.
                pen.DashStyle = new DashStyle(new double[] { dash * FrameW, dash * FrameH }, 0);
            }
            dc.DrawLine(pen, StartPosX, EndPosX);

            Point StartPosY = default(Point); StartPosY.X = (posX_0 + posX_1) / 2; StartPosY.Y = (posY_0 < posY_1 ? posY_0 : posY_1);
            Point EndPosY = default(Point); EndPosY.X = (posX_0 + posX_1) / 2; EndPosY.Y = (posY_0 < posY_1 ? posY_1 : posY_0);
            dc.DrawLine(pen, StartPosY, EndPosY);
        }

        protected void DrawLine(DrawingContext dc, double startX, double startY, double endX, double endY, double areaStartX, double areaStartY, Brush brush = null, double brushSize = 1)
        {
            if (dc == null)
            {
                return;
            }
            Point StartPos = default(Point);
            Point EndPos = default(Point);
            StartPos.X = ToCanvasX(areaStartX + startX);
            StartPos.Y = ToCanvasY(areaStartY + startY);
            EndPos.X = ToCanvasX(areaStartX + endX);
            EndPos.Y = ToCanvasY(areaStartY + endY);

            if (brush == null)
            {
                brush = Brushes.White;
            }

            dc.DrawLine(new Pen(brush, brushSize), StartPos, EndPos);
        }

        protected void DrawDot(DrawingContext dc, double originX, double originY, double areaStartX, double areaStartY, double dotSize, Brush brush = null, double brushSize = 1)
        {
            if (dc == null)
            {
                return;
            }
            // A size of effectively zero is replaced by 2 frame units so the dot stays visible.
            if (Math.Abs(dotSize) < 0.001)
            {
                dotSize = 2;
            }
            Point dotPos = default(Point);
            dotPos.X = ToCanvasX(areaStartX + originX);
            dotPos.Y = ToCanvasY(areaStartY + originY);
            // Used for both radii; the outline pen, with the same brush, adds half its thickness
            // around the filled circle.
            double dotCanvasSize = ToCanvasNorm(dotSize);

            if (brush == null)
            {
                brush = Brushes.White;
            }

            dc.DrawEllipse(brush, new Pen(brush, brushSize), dotPos, dotCanvasSize, dotCanvasSize);
        }
        /// <summary>
        /// Draws a single arc between two frame points, with the bulge magnitude setting the
        /// curvature and its sign choosing the sweep direction.
        /// </summary>
        protected void DrawArcFromLWPolyLine(DrawingContext dc, double startX, double startY, double endX, double endY, double bulge,
                double areaStartX, double areaStartY, Brush brush = null, double brushSize = 1)
        {
            if (dc == null)
            {
                return;
            }
            if (brush == null)
            {
                brush = Brushes.White;
            }

            Pen pen = new Pen(brush, brushSize);
            // The endpoints are converted first, so the chord and radius below are in canvas
            // pixels, as ArcSegment expects.
            startX = ToCanvasX(areaStartX + startX);
            startY = ToCanvasY(areaStartY + startY);
            endX = ToCanvasX(areaStartX + endX);
            endY = ToCanvasY(areaStartY + endY);
            double b = Math.Abs(bulge);
            double chordLength = Math.Sqrt(Math.Pow(endX - startX, 2) + Math.Pow(endY - startY, 2));
            // Radius from chord and bulge: b = 1 gives chord/2, a half circle through both points;
            // b = 0.5 on a 100-pixel chord gives 100 * 1.25 / 2 = 62.5.
            double radius = chordLength * ((1 + Math.Pow(b, 2)) / (4 * b));

            PathGeometry ArcPath = new PathGeometry();
            PathFigure ArcFigure = new PathFigure();
            ArcFigure.StartPoint = new Point(startX, startY);
            ArcSegment ArcSegment = new ArcSegment();
            ArcSegment.Point = new Point(endX, endY);
            ArcSegment.Size = new Size(radius, radius);

            ArcSegment.SweepDirection = bulge > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;

            ArcFigure.Segments.Add(ArcSegment);
            ArcPath.Figures.Add(ArcFigure);
            dc.DrawGeometry(null, pen, ArcPath);
        }

        /// <summary>
        /// Builds one geometry with a figure per consecutive point pair and strokes it with a
        /// single pen, after drawing a dot on each start point. Segment i runs from point i to
        /// point i+1 and takes its bulge from point i+1, so the last point gets no dot. Lists with
        /// fewer than two points draw nothing.
        /// </summary>
        protected void DrawLinesAndArcFromLWPolyLine(DrawingContext dc, IList<PathElement> pathList,
                Brush brush = null, double brushSize = 1, bool showLabel = false, bool showPos = false)
        {
            if (dc == null)
            {
                return;
            }
            if (brush == null)
            {
                brush = DEFAULT_SHAPE_BRUSH;
            }

            Pen pen = new Pen(brush, brushSize);
            PathGeometry PathFig = new PathGeometry();

            for (int i = 0; i < pathList.Count - 1; i++) // 첫부분은 ignore
            {
                DrawDot(dc, pathList[i].X, pathList[i].Y, 0, 0, 2, brush, brushSize);
                if (showLabel)
                {
                    DrawText(dc, $"#{i}", pathList[i].X + 5, pathList[i].Y + 5, 0, 0, brush, FONT_HEIGHT, TextAlignment.Center);
                }
                if (showPos)
                {
                    // This debug listing is placed at frame coordinates (50, i*10+5), so its
                    // screen position follows the mapping like any shape.
                    DrawText(dc, $"#{i}[{pathList[i].X.ToString("N2")},{pathList[i].Y.ToString("N2")}],Bulge[{pathList[i].Bulge.ToString("N2")}]", 50, i * 10 + 5, 0, 0, brush, FONT_HEIGHT, TextAlignment.Center);
                }
                double startX = ToCanvasX(pathList[i].X);
                double startY = ToCanvasY(pathList[i].Y);
                double endX = ToCanvasX(pathList[i + 1].X);
                double endY = ToCanvasY(pathList[i + 1].Y);
                double bulge = pathList[i + 1].Bulge;

                PathFigure figure = new PathFigure();

                // A near-zero bulge becomes a straight line, which also keeps the radius formula
                // from dividing by zero.
                if (Math.Abs(bulge) < EPS7) // LINE
                {
                    figure.StartPoint = new Point(startX, startY);
                    LineSegment LineSegment = new LineSegment() { Point = new Point(endX, endY) };
                    figure.Segments.Add(LineSegment);
                }
                else // ARC
                {
                    // Same radius formula as DrawArcFromLWPolyLine, applied to the canvas-pixel
                    // endpoints of this segment.
                    double b = Math.Abs(bulge);
                    double chordLength = Math.Sqrt(Math.Pow(endX - startX, 2) + Math.Pow(endY - startY, 2));
                    double radius = chordLength * ((1 + Math.Pow(b, 2)) / (4 * b));

                    figure.StartPoint = new Point(startX, startY);

                    ArcSegment ArcSegment = new ArcSegment();
                    ArcSegment.Point = new Point(endX, endY);
                    ArcSegment.Size = new Size(radius, radius);
                    ArcSegment.SweepDirection = bulge > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                    figure.Segments.Add(ArcSegment);
                }
                PathFig.Figures.Add(figure);
            }

            dc.DrawGeometry(null, pen, PathFig);
        }

        /// <summary>
        /// Text is laid out in Arial with a fixed Korean culture, independent of the UI culture.
        /// The anchor is converted to canvas, then shifted left by an eighth of the text width and
        /// up by half its height, so the text is vertically centered on the point and starts just
        /// left of it.
        /// </summary>
        protected void DrawText(DrawingContext dc, string text, double origX, double origY,
                double areaStartX, double areaStartY, Brush brush = null, int fontHeight = FONT_HEIGHT, TextAlignment align = TextAlignment.Center)
        {
            if (dc == null)
            {
                return;
            }
            if (brush == null)
            {
                brush = DEFAULT_SHAPE_BRUSH;
            }
            FormattedText ft = new FormattedText(text,
                        CultureInfo.GetCultureInfo("ko-KR"),
                        FlowDirection.LeftToRight,
                        new Typeface("Arial"),
                        fontHeight,
                        brush, PixelDip);
            ft.TextAlignment = align;

            double px = ToCanvasX(areaStartX + origX) - ft.Width / 8;
            double py = ToCanvasY(areaStartY + origY) - ft.Height / 2;
            Point pos = new Point(px, py);

            dc.DrawText(ft, pos);
        }
        /// <summary>
        /// Stacks the strings vertically around the anchor: line i is offset by (i - Count/2) text
        /// heights using integer division. Three lines sit at -1, 0 and +1 heights, and four lines
        /// at -2, -1, 0 and +1. Each line uses its own height, and no horizontal shift is applied.
        /// </summary>
        protected void DrawText(DrawingContext dc, List<String> texts, double origX, double origY,
                double areaStartX, double areaStartY, Brush brush = null)
        {
            if (dc == null)
            {
                return;
            }
            for (int i = 0; i < texts.Count; i++)
            {
                if (brush == null)
                {
                    brush = DEFAULT_SHAPE_BRUSH;
                }
                FormattedText ft = new FormattedText(texts[i],
                            CultureInfo.GetCultureInfo("ko-KR"),
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            FONT_HEIGHT,
                            brush, PixelDip);
                ft.TextAlignment = TextAlignment.Center;

                double px = ToCanvasX(areaStartX + origX);
                double py = ToCanvasY(areaStartY + origY) + ft.Height * (i - texts.Count / 2);
                Point pos = new Point(px, py);

                dc.DrawText(ft, pos);
            }
        }
        #endregion Drawing Utilities

        #region Magnification Window
        /// <summary>
        /// Always opens at 5x around LastMousePosition, the last position tracked by
        /// Canvas_MouseMove.
        /// </summary>
        protected void Click_ShowMagnificationWindowX5(object sender, RoutedEventArgs e)
        {
            ShowMagnificationWindow(LastMousePosition.X, LastMousePosition.Y, 5);
        }

        /// <summary>
        /// Show magnification window
        /// </summary>
        /// <param name="magnifyRatio"> input 0 to use last used ratio</param>
        protected void ShowMagnificationWindow(double centerX, double centerY, double magnifyRatio = 0)
        {
            // A positive ratio replaces the stored zoom and any value at or below zero keeps it; a
            // stored value at or below zero falls back to 1.
            if (magnifyRatio > 0)
                MagnifyRatio = magnifyRatio;
            if (MagnifyRatio <= 0)
                MagnifyRatio = 1;

            Log.I($"Center[{centerX}, {centerY}], Ratio[{MagnifyRatio}]", nameof(ShowMagnificationWindow));
            double magWindowSize = 500;
            double magWindowCaptureSize = magWindowSize * 1;
            // The captured square shrinks as zoom grows so it fills the 500-pixel window: ratio 5
            // captures 100 canvas pixels around the center.
            double captureFrameSize = magWindowCaptureSize / MagnifyRatio;

            // The first call builds the window and content and hooks Closed; later calls only
            // update the center and ratio of the open window.
            if (MagContent == null)
            {
                MagContent = new UCMagnification();
                MagContent.Ratio = MagnifyRatio;
                MagContent.CenterX = centerX;
                MagContent.CenterY = centerY;
                // The content reports zoom changes through this command, which re-enters this
                // method with the new values.
                MagContent.CmdRatioChanged = new DelegateCommand(ProcessRatioChanged);
                MagWindow = new Window()
                {
                    Content = MagContent
                };
                MagWindow.Title = TITLE_MAGNIFYING_VIEW;
                MagWindow.Width = magWindowCaptureSize;
                MagWindow.Height = magWindowCaptureSize;
                MagWindow.Left = 0;
                MagWindow.Top = 0;
                MagWindow.Topmost = true;
                MagWindow.Closed += OnMagWindowClosed;
            }
            else
            {
                MagContent.Ratio = MagnifyRatio;
                MagContent.CenterX = centerX;
                MagContent.CenterY = centerY;
            }

            // The center is converted to canvas pixels with the current mapping, and the square is
            // offset by half its size so it is centered there.
            MagContent.RectangleBrush = GetCaptureVisualBrush(ToCanvasX(centerX) - captureFrameSize / 2, ToCanvasY(centerY) - captureFrameSize / 2,
                captureFrameSize, captureFrameSize);
            // The caption records local time to the second and the center in frame units to three
            // decimals.
            MagContent.Caption = $"DateTime : {DateTime.Now.ToString("yyyyMMdd_HH:mm:ss")}\nCenter (X:{centerX.ToString("N3")} Y:{centerY.ToString("N3")})";

            // Runs on every request, including re-centering, so the window also takes focus after
            // each left click while it is open.
            MagWindow.Show();
            MagWindow.Focus();
        }
        /// <summary>
        /// Accepts only a Tuple&lt;double,double,double&gt; of center X, center Y and ratio, and
        /// ignores anything else. A ratio at or below zero keeps the current zoom.
        /// </summary>
        protected void ProcessRatioChanged(object obj)
        {
            if (obj == null) return;
            Tuple<double, double, double> paramTuple = obj as Tuple<double, double, double>;
            if (paramTuple != null)
            {
                ShowMagnificationWindow(paramTuple.Item1, paramTuple.Item2, paramTuple.Item3);
            }
        }
        /// <summary>
        /// Clearing both references lets the next request build a fresh window and stops left
        /// clicks from re-centering a closed one.
        /// </summary>
        protected void OnMagWindowClosed(object sender, EventArgs e)
        {
            MagWindow = null;
            MagContent = null;
        }

        /// <summary>
        /// Convert UI to capture visual brush
        /// </summary>
        protected VisualBrush GetCaptureVisualBrush(double startPosX, double startPosY, double width, double height)
        {
            // The brush paints this canvas live, so the magnifier follows later redraws. Absolute
            // units make the Viewbox a rectangle in this canvas's own pixel coordinates rather
            // than a fraction of its size.
            VisualBrush ssBrush = new VisualBrush();
            ssBrush.Visual = this;
            ssBrush.Viewbox = new Rect(startPosX, startPosY, width, height);
            ssBrush.ViewboxUnits = BrushMappingMode.Absolute;
            return ssBrush;
        }
        #endregion Magnification Window
    }
}
