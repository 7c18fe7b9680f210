using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// Content of the canvas magnifier window: the magnified part of the canvas, its caption and buttons that ask
    /// for another ratio around the same centre through CmdRatioChanged.
    /// </summary>
    public partial class UCMagnification : UserControl
    {
        /// <summary>
        /// Ratio and the centre are what a ratio button sends on. CenterX and CenterY stay 0 until
        /// the host sets them.
        /// </summary>
        public static readonly DependencyProperty RatioProperty =
            DependencyProperty.Register(nameof(Ratio), typeof(double), typeof(UCMagnification), new PropertyMetadata(1d));
        public double Ratio { get => (double)GetValue(RatioProperty); set => SetValue(RatioProperty, value); }

        public static readonly DependencyProperty CenterXProperty =
            DependencyProperty.Register(nameof(CenterX), typeof(double), typeof(UCMagnification), new PropertyMetadata(0d));
        public double CenterX { get => (double)GetValue(CenterXProperty); set => SetValue(CenterXProperty, value); }

        public static readonly DependencyProperty CenterYProperty =
            DependencyProperty.Register(nameof(CenterY), typeof(double), typeof(UCMagnification), new PropertyMetadata(0d));
        public double CenterY { get => (double)GetValue(CenterYProperty); set => SetValue(CenterYProperty, value); }

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register(nameof(Caption), typeof(string), typeof(UCMagnification), new PropertyMetadata(string.Empty));
        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }

        public static readonly DependencyProperty RectangleBrushProperty =
            DependencyProperty.Register(nameof(RectangleBrush), typeof(Brush), typeof(UCMagnification), new PropertyMetadata(null));
        public Brush RectangleBrush { get => (Brush)GetValue(RectangleBrushProperty); set => SetValue(RectangleBrushProperty, value); }

        /// <summary>
        /// Executed with Tuple&lt;double, double, double&gt;(CenterX, CenterY, new ratio).
        /// </summary>
        public ICommand CmdRatioChanged { get; set; }

        public UCMagnification()
        {
            InitializeComponent();
        }

        private void RatioButton_Click(object sender, RoutedEventArgs e)
        {
            // Each ratio button's Tag holds its ratio as text, parsed invariantly so "2.5" means
            // 2.5 under any locale; a missing or non-numeric Tag throws here.
            double ratio = double.Parse((string)((Button)sender).Tag, CultureInfo.InvariantCulture);
            // The current centre travels with the new ratio, so the view zooms around the same
            // point; with no command set, nothing happens.
            CmdRatioChanged?.Execute(new Tuple<double, double, double>(CenterX, CenterY, ratio));
        }
    }
}
