/*
 * Shows a key label beside any content and adds an optional fold toggle, with layout and folding
 * settings exposed as dependency properties for XAML. Folding goes through the IsFolding CLR
 * setter. That setter ignores writes while UseFoldingButton is false and raises a private
 * FoldingChangedEvent only when the value actually changes. Callers subscribe through
 * SetFoldingChangedEventHandler, which attaches one handler to both that event and
 * MainToggleButton.Click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AuroraUIComponent.UserControls.KeyValueBase;

namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// UCKeyContentView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCKeyContentView : UCKeyValueBase
    {
        /// <summary>
        /// Holds whatever is placed in the value area. It defaults to null and is two-way by
        /// default, so assignments made on the control flow back to a bound source.
        /// </summary>
        public static readonly DependencyProperty ContentViewProperty =
            DependencyProperty.Register("ContentView", typeof(object), typeof(UCKeyContentView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsShowHelperProperty =
            DependencyProperty.Register("IsShowHelper", typeof(bool), typeof(UCKeyContentView),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Unlike its neighbours this uses plain PropertyMetadata, so bindings to it stay one-way
        /// unless the binding asks otherwise; the default is Center.
        /// </summary>
        public static readonly DependencyProperty ValueVerticalAlignmentProperty =
            DependencyProperty.Register("ValueVerticalAlignment", typeof(VerticalAlignment), typeof(UCKeyContentView),
                new PropertyMetadata(VerticalAlignment.Center));

        /// <summary>
        /// Registered two-way, but bindings and XAML call SetValue directly and skip the CLR setter
        /// below. A value arriving that way bypasses the UseFoldingButton guard and raises no
        /// FoldingChangedEvent.
        /// </summary>
        public static readonly DependencyProperty IsFoldingProperty =
            DependencyProperty.Register("IsFolding", typeof(bool), typeof(UCKeyContentView),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty UseFoldingButtonProperty =
            DependencyProperty.Register("UseFoldingButton", typeof(bool), typeof(UCKeyContentView),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty FoldingBtnStyleProperty =
            DependencyProperty.Register("FoldingBtnStyle", typeof(Style), typeof(UCKeyContentView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty FoldingBtnMarginProperty =
            DependencyProperty.Register("FoldingBtnMargin", typeof(Thickness), typeof(UCKeyContentView),
                new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The fold button's width and height both default to 10 device-independent units.
        /// </summary>
        public static readonly DependencyProperty FoldingBtnWidthProperty =
            DependencyProperty.Register("FoldingBtnWidth", typeof(double), typeof(UCKeyContentView),
                new FrameworkPropertyMetadata(10d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty FoldingBtnHeightProperty =
            DependencyProperty.Register("FoldingBtnHeight", typeof(double), typeof(UCKeyContentView),
                new FrameworkPropertyMetadata(10d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        public UCKeyContentView()
        {
            InitializeComponent();
        }


        public object ContentView
        {
            get => GetValue(ContentViewProperty);
            set => SetValue(ContentViewProperty, value);
        }

        public bool IsShowHelper
        {
            get => (bool)GetValue(IsShowHelperProperty);
            set => SetValue(IsShowHelperProperty, value);
        }

        public VerticalAlignment ValueVerticalAlignment
        {
            get => (VerticalAlignment)GetValue(ValueVerticalAlignmentProperty);
            set => SetValue(ValueVerticalAlignmentProperty, value);
        }

        public bool IsFolding
        {
            get => (bool)GetValue(IsFoldingProperty);
            set
            {
                // With the fold button disabled, writes are dropped silently: ChangeFold(true)
                // leaves IsFolding at its current value.
                if (UseFoldingButton == false)
                    return;
                // Comparing against the stored value keeps no-op writes from raising the event, so
                // setting false twice raises it at most once.
                if ((bool)GetValue(IsFoldingProperty) != value)
                {
                    SetValue(IsFoldingProperty, value);
                    FoldingChangedEvent?.Invoke(this, new RoutedEventArgs());
                }
            }
        }

        /// <summary>
        /// Private, so SetFoldingChangedEventHandler is the only way to subscribe; the sender
        /// passed is this control.
        /// </summary>
        private event RoutedEventHandler FoldingChangedEvent;

        public bool UseFoldingButton
        {
            get => (bool)GetValue(UseFoldingButtonProperty);
            set => SetValue(UseFoldingButtonProperty, value);
        }

        public Style FoldingBtnStyle
        {
            get => (Style)GetValue(FoldingBtnStyleProperty);
            set => SetValue(FoldingBtnStyleProperty, value);
        }

        public Thickness FoldingBtnMargin
        {
            get => (Thickness)GetValue(FoldingBtnMarginProperty);
            set => SetValue(FoldingBtnMarginProperty, value);
        }

        public double FoldingBtnWidth
        {
            get => (double)GetValue(FoldingBtnWidthProperty);
            set => SetValue(FoldingBtnWidthProperty, value);
        }

        public double FoldingBtnHeight
        {
            get => (double)GetValue(FoldingBtnHeightProperty);
            set => SetValue(FoldingBtnHeightProperty, value);
        }

        /// <summary>
        /// Overridden with no action, so key text changes trigger nothing extra in this control.
        /// </summary>
        protected override void KeyTextChanged(string newValue)
        {
            // NOP
        }

        /// <summary>
        /// Routes through the IsFolding setter, so it honours UseFoldingButton and raises
        /// FoldingChangedEvent only on a real change.
        /// </summary>
        public void ChangeFold(bool fold)
        {
            IsFolding = fold;
        }

        /// <summary>
        /// 폴딩 변경될 때 이벤트 전달.
        /// </summary>
        public void SetFoldingChangedEventHandler(RoutedEventHandler eventHandler)
        {
            // The same handler receives button clicks, where the sender is the toggle button, and
            // IsFolding changes, where the sender is this control. A handler registered twice runs
            // twice per trigger.
            MainToggleButton.Click += eventHandler;

            FoldingChangedEvent += eventHandler;
        }
    }
}
