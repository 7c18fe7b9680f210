/*
 * Offers a key label with a combo box of consecutive integers from MinValue to MaxValue.
 * ResizeComboBox rebuilds that list and selects ValueText in it whenever either bound changes, and
 * once more at EndInit after XAML has set every attribute. It does nothing while KeyText is null.
 * An empty key collapses the label column, as in the other key-value controls.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.IconPacks;
using AuroraUIComponent.UserControls.KeyValueBase;


namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// UCKeyComboBoxNumber.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCKeyComboBoxNumber : UCKeyValueBase
    {
        /// <summary>
        /// Registered as int while the wrapper takes object, so anything written through ValueText
        /// must be an int or SetValue throws. A boxed int also compares equal to the list's entries
        /// when ResizeComboBox selects it.
        /// </summary>
        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register(nameof(ValueText), typeof(int), typeof(UCKeyComboBoxNumber),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ));

        public object ValueText
        {
            get { return GetValue(ValueTextProperty); }
            set { SetValue(ValueTextProperty, value); }
        }

        public static readonly DependencyProperty MinValueProperty =
                                DependencyProperty.Register(nameof(MinValue), typeof(int), typeof(UCKeyComboBoxNumber),
                                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMinMaxValueChanged));

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// With the defaults 0 and 2, the combo box offers 0, 1 and 2.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(nameof(MaxValue), typeof(int), typeof(UCKeyComboBoxNumber),
                                new FrameworkPropertyMetadata(2, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMinMaxValueChanged));

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Both bounds share this callback, so setting either one rebuilds the item list.
        /// </summary>
        private static void OnMinMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if(d is UCKeyComboBoxNumber control)
            {
                control.ResizeComboBox();
            }
        }

        public UCKeyComboBoxNumber()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs once the XAML attributes are applied, so the list reflects the final bounds
        /// whichever order MinValue and MaxValue were set in.
        /// </summary>
        public override void EndInit()
        {
            this.ResizeComboBox();
            base.EndInit();
        }

        /// <summary>
        /// The loop is inclusive. MinValue 3 and MaxValue 5 yield 3, 4 and 5. A MinValue above
        /// MaxValue yields an empty list.
        /// </summary>
        private void ResizeComboBox()
        {
            if(this.KeyText!=null)
            {
                var list = new List<int>();
                for(int i=this.MinValue; i<=this.MaxValue; ++i)
                {
                    list.Add(i);
                }
                this.TextValue.ItemsSource = list;
                // Selection from ValueText is pushed only here, so a change to ValueText alone
                // does not run through this method.
                this.TextValue.SelectedItem = this.ValueText;
            }
        }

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
