using System.Windows;

namespace AuroraUIComponent.UserControls.KeyValueBase
{
    /// <summary>
    /// Check box editor: the key label beside a check box for ValueBool.
    /// </summary>
    public partial class UCKeyValueCheckBox : UCKeyValueBase
    {
        /// <summary>
        /// Two-way by default, so a host binding writes the checked state back without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty ValueBoolProperty =
            DependencyProperty.Register(nameof(ValueBool), typeof(bool), typeof(UCKeyValueCheckBox),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool ValueBool
        {
            get => (bool)GetValue(ValueBoolProperty);
            set => SetValue(ValueBoolProperty, value);
        }

        public UCKeyValueCheckBox()
        {
            InitializeComponent();
        }
    }
}
