/*
 * Draws a two-axis coordinate marker whose labels, angle, axis colors and vertical mirroring are
 * dependency properties, plus a converter that turns color strings into brushes. The constructor
 * makes the control its own DataContext and lays out the labels once. After that, only a change to
 * IsFlip runs that layout again, which mirrors the axis grid and moves both labels on the Canvas.
 * StrColorConverter parses color strings like the two axis color properties, and falls back to a
 * default brush instead of failing on a bad string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// UCCoordinateAxis.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCCoordinateAxis : UserControl
    {
        #region Dependency Properties

        public static readonly DependencyProperty Label1Property =
            DependencyProperty.Register(nameof(Label1), typeof(string), typeof(UCCoordinateAxis),
            new FrameworkPropertyMetadata("X", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Label1
        {
            get { return (string)GetValue(Label1Property); }
            set { SetValue(Label1Property, value); }
        }

        public static readonly DependencyProperty Label2Property =
            DependencyProperty.Register(nameof(Label2), typeof(string), typeof(UCCoordinateAxis),
            new FrameworkPropertyMetadata("Y", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Label2
        {
            get { return (string)GetValue(Label2Property); }
            set { SetValue(Label2Property, value); }
        }

        /// <summary>
        /// The default is written 0.0 because WPF requires the metadata default to match the
        /// registered double type; an int literal 0 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty DegreeProperty =
            DependencyProperty.Register(nameof(Degree), typeof(double), typeof(UCCoordinateAxis),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public double Degree
        {
            get { return (double)GetValue(DegreeProperty); }
            set { SetValue(DegreeProperty, value); }
        }

        /// <summary>
        /// Every change of IsFlip, whether from a binding or from the setter, reaches UpdateFlip
        /// through OnFlipChanged.
        /// </summary>
        public static readonly DependencyProperty IsFlipProperty =
            DependencyProperty.Register(nameof(IsFlip), typeof(bool), typeof(UCCoordinateAxis),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => (d as UCCoordinateAxis).OnFlipChanged(e)
            ));

        public bool IsFlip
        {
            get { return (bool)GetValue(IsFlipProperty); }
            set { SetValue(IsFlipProperty, value); }
        }

        private void OnFlipChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateFlip();
        }

        /// <summary>
        /// Before the first layout pass, ActualHeight is 0, so 40 stands in. With height 40, the
        /// unflipped labels sit at Canvas top 20 and 3, and the flipped ones at 10 and 25.
        /// </summary>
        private void UpdateFlip()
        {
            double height = this.gridAxis.ActualHeight;
            if (height == 0)
            {
                height = 40;
            }

            const double TextMarginAxis1NoFlip = 20;
            const double TextMarginAxis1Flip = 10;

            const double TextMarginAxis2NoFlip = 3;
            const double TextMarginAxis2Flip = 15;
            // Unflipped, Label1 sits near the bottom and Label2 near the top; the flipped branch
            // swaps those ends.
            if (!IsFlip)
            {
                var st = new ScaleTransform(1, 1);
                gridAxis.RenderTransform = st;

                Canvas.SetTop(gridAxis, 0);

                Canvas.SetTop(tbLabel1, (height - TextMarginAxis1NoFlip));
                Canvas.SetTop(tbLabel2, (TextMarginAxis2NoFlip));
            }
            else
            {
                // With the default top-left transform origin, scaling Y by -1 turns the grid
                // upside down above its own top edge, so its Canvas top moves down by the full
                // height to bring it back into the same band.
                var st = new ScaleTransform(1, -1);
                gridAxis.RenderTransform = st;

                Canvas.SetTop(gridAxis, height);

                Canvas.SetTop(tbLabel1, TextMarginAxis1Flip);
                Canvas.SetTop(tbLabel2, (height - TextMarginAxis2Flip));
            }
        }

        public static readonly DependencyProperty ShowDegreeProperty =
            DependencyProperty.Register(nameof(ShowDegree), typeof(bool), typeof(UCCoordinateAxis),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool ShowDegree
        {
            get { return (bool)GetValue(ShowDegreeProperty); }
            set { SetValue(ShowDegreeProperty, value); }
        }


        public static readonly DependencyProperty Axis1ColorProperty =
            DependencyProperty.Register(nameof(Axis1Color), typeof(string), typeof(UCCoordinateAxis),
            new FrameworkPropertyMetadata("#e6ddd6", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Axis1Color
        {
            get { return (string)GetValue(Axis1ColorProperty); }
            set { SetValue(Axis1ColorProperty, value); }
        }

        public static readonly DependencyProperty Axis2ColorProperty =
            DependencyProperty.Register(nameof(Axis2Color), typeof(string), typeof(UCCoordinateAxis),
                new FrameworkPropertyMetadata("#e6ddd6", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Axis2Color
        {
            get { return (string)GetValue(Axis2ColorProperty); }
            set { SetValue(Axis2ColorProperty, value); }
        }
        #endregion

        public UCCoordinateAxis()
        {
            InitializeComponent();

            // Lets bindings in the control's own XAML resolve against these properties; it also
            // replaces any DataContext the control would otherwise inherit from its parent.
            this.DataContext = this;

            // Applies the unflipped layout at construction, because the IsFlip callback fires only
            // when the value changes from its default false.
            this.UpdateFlip();
        }
    }

    /// <summary>
    /// 문자열 컬러 값을 Brush 로 변환
    /// </summary>
    public class StrColorConverter : IValueConverter
    {
        /// <summary>
        /// Parses any string ColorConverter accepts, such as "#ff0000" or a color name. A string it
        /// rejects throws, and that exception is swallowed. Null and non-string values skip
        /// parsing. Both cases end with a brush of DefaultrColor.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value is string color)
                {
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
                }
            }
            catch (Exception) { }

            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(this.DefaultrColor));
        }

        /// <summary>
        /// Brushes are never turned back into strings, so bindings through this converter must be
        /// one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 유효 하지 않은 값이 들어 왔을 때 변환되는 기본 값
        /// </summary>
        public string DefaultrColor { get; set; } = "#e6ddd6";
    }


}
