/*
 * Shows a group of radio buttons, one per string in ItemList, and keeps the SelectedItem string in
 * step with the checked button in both directions. Clicking a button, or the Loaded pass on the
 * button whose caption matches ItemList[DefaultChecked], writes SelectedItem. A SelectedItem set
 * from outside finds the generated container in RadioButtonsGroup and checks the rBtn inside it.
 * PanelType swaps RadioButtonsGroup's ItemsPanel for a resource whose key is the enum member's
 * name.
 */
namespace AuroraUIComponent.UserControls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for UCRadioGroup.xaml
    /// </summary>
    public partial class UCRadioGroup : UserControl
    {
        /// <summary>
        /// 그룹의 형태
        /// </summary>
        public enum ePanelType
        {
            /// <summary>
            /// Member names are used as resource keys by OnPanelTypeChange, so renaming a member
            /// changes which ItemsPanelTemplate is looked up.
            /// </summary>
            Uniform = 0,
            StackVertical = 1,
            StackHorizontal = 2
        }

        /// <summary>
        /// The strings are both the button captions and the values SelectedItem takes, and buttons
        /// are matched to them by string equality.
        /// </summary>
        public static readonly DependencyProperty ItemListProperty =
                 DependencyProperty.Register("ItemList", typeof(List<string>), typeof(UCRadioGroup)
                         , new FrameworkPropertyMetadata(null,
                             FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty GroupMarginProperty =
                DependencyProperty.Register("GroupMargin", typeof(Thickness), typeof(UCRadioGroup)
                        , new FrameworkPropertyMetadata(new Thickness(30, 0, 30, 0),
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty RadioButtonMarginProperty =
                DependencyProperty.Register("RadioButtonMargin", typeof(Thickness), typeof(UCRadioGroup)
                        , new FrameworkPropertyMetadata(new Thickness(0, 0, 0, 0),
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Binds two-way by default, so a plain binding receives the caption of a clicked button
        /// without an explicit Mode.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
                DependencyProperty.Register("SelectedItem", typeof(string), typeof(UCRadioGroup)
                        , new FrameworkPropertyMetadata(null,
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                            new PropertyChangedCallback(OnSelectedItemChange)));

        public static readonly DependencyProperty GroupBoxNameProperty =
                DependencyProperty.Register("GroupBoxName", typeof(string), typeof(UCRadioGroup)
                        , new FrameworkPropertyMetadata(null,
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Index into ItemList of the button checked on load; the default 0 picks the first item.
        /// </summary>
        public static readonly DependencyProperty DefaultCheckedProperty =
                DependencyProperty.Register("DefaultChecked", typeof(int), typeof(UCRadioGroup)
                        , new FrameworkPropertyMetadata(0,
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// A PropertyChangedCallback runs only when the value changes, so leaving the default
        /// StackHorizontal never calls OnPanelTypeChange.
        /// </summary>
        public static readonly DependencyProperty PanelTypeProperty =
                DependencyProperty.Register("PanelType", typeof(ePanelType), typeof(UCRadioGroup)
                        , new PropertyMetadata(ePanelType.StackHorizontal,
                            new PropertyChangedCallback(OnPanelTypeChange)));

        // 라디오그룹 체크항목
        public List<string> ItemList
        {
            get => (List<string>)GetValue(ItemListProperty);
            set => SetValue(ItemListProperty, value);
        }
        // 라디오그룹 마진
        public Thickness GroupMargin
        {
            get => (Thickness)GetValue(GroupMarginProperty);
            set => SetValue(GroupMarginProperty, value);
        }
        // 라디오그룹 버튼 마진
        public Thickness RadioButtonMargin
        {
            get => (Thickness)GetValue(RadioButtonMarginProperty);
            set => SetValue(RadioButtonMarginProperty, value);
        }
        // UC로 바인딩하는 변수 
        public string SelectedItem
        {
            get => (string)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
        // 라디오그룹 이름 
        public string GroupBoxName
        {
            get => (string)GetValue(GroupBoxNameProperty);
            set => SetValue(GroupBoxNameProperty, value);
        }
        // 라디오그룹 정열 
        public ePanelType PanelType
        {
            get => (ePanelType)GetValue(PanelTypeProperty);
            set => SetValue(PanelTypeProperty, value);
        } // 기본 체크
        public int DefaultChecked
        {
            get => (int)GetValue(DefaultCheckedProperty);
            set => SetValue(DefaultCheckedProperty, value);
        }
        public UCRadioGroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Publishes the clicked button's caption; the resulting OnSelectedItemChange re-checks
        /// that same button.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedItem = (sender as RadioButton).Content.ToString();
        }
        /// <summary>
        /// Runs once for each RadioButton sender, and only the button whose caption equals
        /// ItemList[DefaultChecked] is checked and published. For example, with ItemList
        /// {"A","B","C"} and DefaultChecked 1, the "B" button is checked and SelectedItem becomes
        /// "B". ItemList must be set and DefaultChecked must be in range by then, because the index
        /// is read for every button.
        /// </summary>
        private void UCRadioGroup_Loaded(object sender, RoutedEventArgs e)
        {
            string content = (sender as RadioButton).Content as string;
            if (content != null && content == ItemList[DefaultChecked])
            {
                (sender as RadioButton).IsChecked = true;
                SelectedItem = (sender as RadioButton).Content.ToString();
            }
        }
        private static void OnSelectedItemChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Acts only while the control is visible and the old value is non-null, so the first
            // assignment from null, such as the one made on load, skips the container search.
            if ((bool)d.GetValue(FrameworkElement.IsVisibleProperty) && (e.OldValue != null))
            {
                // The Contains test ignores values not in the list, and the generator-status test
                // avoids asking for containers before generation has begun.
                if ((d as UCRadioGroup).RadioButtonsGroup.Items.Contains(e.NewValue)
                    && (d as UCRadioGroup).RadioButtonsGroup.ItemContainerGenerator.Status != GeneratorStatus.NotStarted)
                {
                    // Each item's container is a ContentPresenter, and the RadioButton lives
                    // inside its ContentTemplate.
                    ContentPresenter obj = (d as UCRadioGroup).RadioButtonsGroup.ItemContainerGenerator.ContainerFromItem(e.NewValue) as ContentPresenter;

                    // FindName needs the presenter as the templated parent to resolve the template
                    // part named "rBtn".
                    RadioButton rbtn = obj.ContentTemplate.FindName("rBtn", obj) as RadioButton;
                    rbtn.IsChecked = true;
                }
            }
        }

        private static void OnPanelTypeChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // IsDefined rejects integers cast into the enum outside 0 to 2, such as (ePanelType)5,
            // and leaves the current panel in place.
            if (System.Enum.IsDefined(typeof(ePanelType), e.NewValue))
            {
                (d as UCRadioGroup).RadioButtonsGroup.ItemsPanel = (d as UCRadioGroup).RadioButtonsGroup.FindResource(e.NewValue.ToString()) as ItemsPanelTemplate;
            }
        }

    }
}
