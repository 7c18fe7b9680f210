using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AuroraUIComponent.UserControls.KeyValueBase
{
    /// <summary>
    /// Base of the key/value editors: a key label beside or above a value, with the look settings both share.
    /// Each editor's view binds these through its UCKeyValueBase ancestor.
    /// </summary>
    public class UCKeyValueBase : UserControl
    {
        #region Dependency Property

        /// <summary>
        /// Every change calls KeyTextChanged; the default raises nothing, so the constructor never does.
        /// </summary>
        public static readonly DependencyProperty KeyTextProperty =
            DependencyProperty.Register(nameof(KeyText), typeof(string), typeof(UCKeyValueBase),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((UCKeyValueBase)d).KeyTextChanged((string)e.NewValue)));

        /// <summary>
        /// Backgrounds accept only a SolidColorBrush, while foregrounds take any Brush. The Brushes
        /// defaults are frozen shared instances, so assign a new brush rather than change one.
        /// </summary>
        public static readonly DependencyProperty KeyTextBgColorProperty =
            DependencyProperty.Register(nameof(KeyTextBgColor), typeof(SolidColorBrush), typeof(UCKeyValueBase), new PropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty ValueTextBgColorProperty =
            DependencyProperty.Register(nameof(ValueTextBgColor), typeof(SolidColorBrush), typeof(UCKeyValueBase), new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty KeyTextFgColorProperty =
            DependencyProperty.Register(nameof(KeyTextFgColor), typeof(Brush), typeof(UCKeyValueBase), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty ValueTextFgColorProperty =
            DependencyProperty.Register(nameof(ValueTextFgColor), typeof(Brush), typeof(UCKeyValueBase), new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// Both parts align left unless set.
        /// </summary>
        public static readonly DependencyProperty KeyHorizontalAlignmentProperty =
            DependencyProperty.Register(nameof(KeyHorizontalAlignment), typeof(HorizontalAlignment), typeof(UCKeyValueBase), new PropertyMetadata(HorizontalAlignment.Left));

        public static readonly DependencyProperty ValueHorizontalAlignmentProperty =
            DependencyProperty.Register(nameof(ValueHorizontalAlignment), typeof(HorizontalAlignment), typeof(UCKeyValueBase), new PropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// Key and value text sizes both default to 12.
        /// </summary>
        public static readonly DependencyProperty KeyTextSizeProperty =
            DependencyProperty.Register(nameof(KeyTextSize), typeof(double), typeof(UCKeyValueBase), new PropertyMetadata(12d));

        public static readonly DependencyProperty ValueTextSizeProperty =
            DependencyProperty.Register(nameof(ValueTextSize), typeof(double), typeof(UCKeyValueBase), new PropertyMetadata(12d));

        /// <summary>
        /// NaN, the default, sizes the part to its column.
        /// </summary>
        public static readonly DependencyProperty KeyTextWidthProperty =
            DependencyProperty.Register(nameof(KeyTextWidth), typeof(double), typeof(UCKeyValueBase), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Same NaN default as KeyTextWidth, so the value part sizes to its column.
        /// </summary>
        public static readonly DependencyProperty ValueTextWidthProperty =
            DependencyProperty.Register(nameof(ValueTextWidth), typeof(double), typeof(UCKeyValueBase), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(UCKeyValueBase), new PropertyMetadata(false));

        #endregion

        /// <summary>
        /// These wrappers only call GetValue and SetValue. XAML and bindings set the property
        /// directly, so any logic belongs in a property callback such as KeyTextChanged, never
        /// here.
        /// </summary>
        public string KeyText { get => (string)GetValue(KeyTextProperty); set => SetValue(KeyTextProperty, value); }
        public SolidColorBrush KeyTextBgColor { get => (SolidColorBrush)GetValue(KeyTextBgColorProperty); set => SetValue(KeyTextBgColorProperty, value); }
        public SolidColorBrush ValueTextBgColor { get => (SolidColorBrush)GetValue(ValueTextBgColorProperty); set => SetValue(ValueTextBgColorProperty, value); }
        public Brush KeyTextFgColor { get => (Brush)GetValue(KeyTextFgColorProperty); set => SetValue(KeyTextFgColorProperty, value); }
        public Brush ValueTextFgColor { get => (Brush)GetValue(ValueTextFgColorProperty); set => SetValue(ValueTextFgColorProperty, value); }
        public HorizontalAlignment KeyHorizontalAlignment { get => (HorizontalAlignment)GetValue(KeyHorizontalAlignmentProperty); set => SetValue(KeyHorizontalAlignmentProperty, value); }
        public HorizontalAlignment ValueHorizontalAlignment { get => (HorizontalAlignment)GetValue(ValueHorizontalAlignmentProperty); set => SetValue(ValueHorizontalAlignmentProperty, value); }
        public double KeyTextSize { get => (double)GetValue(KeyTextSizeProperty); set => SetValue(KeyTextSizeProperty, value); }
        public double ValueTextSize { get => (double)GetValue(ValueTextSizeProperty); set => SetValue(ValueTextSizeProperty, value); }
        public double KeyTextWidth { get => (double)GetValue(KeyTextWidthProperty); set => SetValue(KeyTextWidthProperty, value); }
        public double ValueTextWidth { get => (double)GetValue(ValueTextWidthProperty); set => SetValue(ValueTextWidthProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }

        /// <summary>
        /// Called on each KeyText change; an editor overrides it to fold away an empty key.
        /// </summary>
        protected virtual void KeyTextChanged(string newValue)
        {
        }
    }
}
