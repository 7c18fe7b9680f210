using System.Windows;
using System.Windows.Controls;

namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// UCKeyValueVerticalCheckBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCKeyValueVerticalCheckBox : UserControls.KeyValueBase.UCKeyValueBase
    {
        #region Dependency Property

        public static readonly DependencyProperty ValueBoolProperty =
            DependencyProperty.Register("ValueBool", typeof(bool), typeof(UCKeyValueVerticalCheckBox),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        #endregion


        #region Differ

        public bool ValueBool
        {
            get => (bool)GetValue(ValueBoolProperty);
            set => SetValue(ValueBoolProperty, value);
        }

        #endregion

        public UCKeyValueVerticalCheckBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null or empty key text collapses the key column to zero width, and a key set later gives
        /// it back its Auto width. This needs GridParent to define at least one column, or the
        /// index throws.
        /// </summary>
        protected override void KeyTextChanged(string newValue)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                GridParent.ColumnDefinitions[0].Width = new GridLength(0d);
            }
            else
            {
                GridParent.ColumnDefinitions[0].Width = GridLength.Auto;
            }
        }
    }
}
