using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.IconPacks;
using AuroraUIComponent.UserControls.KeyValueBase;


namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// UCBoolianValue.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCBoolianValue : UCKeyValueBase
    {
        /// <summary>
        /// The lamp is drawn LimeGreen when this is true and Gray otherwise, through the style
        /// trigger in the XAML.
        /// </summary>
        public static readonly DependencyProperty LightOnProperty =
            DependencyProperty.Register(nameof(LightOn), typeof(bool), typeof(UCBoolianValue),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool LightOn
        {
            get { return (bool)GetValue(LightOnProperty); }
            set { SetValue(LightOnProperty, value); }
        }

        public UCBoolianValue()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An empty or null key collapses the label column so only the lamp shows; a key set later
        /// gives it back its width.
        /// </summary>
        protected override void KeyTextChanged(string newValue)
        {
            if(string.IsNullOrEmpty(newValue))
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
