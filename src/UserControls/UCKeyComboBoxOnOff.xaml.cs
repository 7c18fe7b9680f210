using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.IconPacks;
using AuroraUIComponent.UserControls.KeyValueBase;


namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// UCKeyComboBoxOnOff.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCKeyComboBoxOnOff : UCKeyValueBase
    {
        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register(nameof(ValueText), typeof(int), typeof(UCKeyComboBoxOnOff),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ));

        /// <summary>
        /// Bound to SelectedIndex, so 0 is Off and 1 is On, following the item order in the XAML.
        /// </summary>
        public object ValueText
        {
            get { return GetValue(ValueTextProperty); }
            set { SetValue(ValueTextProperty, value); }
        }

        public UCKeyComboBoxOnOff()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An empty or null key collapses the label column to zero width; a key set later gives it
        /// back its width.
        /// </summary>
        protected override void KeyTextChanged(string newValue)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                GridParent.ColumnDefinitions[0].Width = new GridLength(0);
            }
            else
            {
                GridParent.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            }
        }
    }
}
