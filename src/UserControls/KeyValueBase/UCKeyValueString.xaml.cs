using System.Windows;

namespace AuroraUIComponent.UserControls.KeyValueBase
{
    /// <summary>
    /// Text editor: the key label beside a text box for ValueText.
    /// </summary>
    public partial class UCKeyValueString : UCKeyValueBase
    {
        /// <summary>
        /// Two-way by default and empty rather than null at start, so a host binding gets typed
        /// text back without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register(nameof(ValueText), typeof(string), typeof(UCKeyValueString),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string ValueText
        {
            get => (string)GetValue(ValueTextProperty);
            set => SetValue(ValueTextProperty, value);
        }

        public UCKeyValueString()
        {
            InitializeComponent();
        }
    }
}
