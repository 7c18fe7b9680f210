/*
 * Pairs a key label with a combo box through an IEnumerable ItemList and an object ValueItem, both
 * binding two-way by default. Like the other key-value controls, it overrides KeyTextChanged to
 * size the label column from the key text. InverseBoolConverter negates booleans in both
 * directions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Aurora.View;
using MahApps.Metro.IconPacks;
using AuroraUIComponent.UserControls.KeyValueBase;


namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// UCKeyComboBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCKeyComboBox : UCKeyValueBase
    {
        /// <summary>
        /// Typed as object, so it can hold an element of any type from ItemList; the default is
        /// null.
        /// </summary>
        public static readonly DependencyProperty ValueItemProperty =
            DependencyProperty.Register(nameof(ValueItem), typeof(object), typeof(UCKeyComboBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object ValueItem
        {
            get { return GetValue(ValueItemProperty); }
            set { SetValue(ValueItemProperty, value); }
        }

        public static readonly DependencyProperty ItemListProperty =
            DependencyProperty.Register(nameof(ItemList), typeof(IEnumerable), typeof(UCKeyComboBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public IEnumerable ItemList
        {
            get { return (IEnumerable)GetValue(ItemListProperty); }
            set { SetValue(ItemListProperty, value); }
        }

        public UCKeyComboBox()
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

    /// <summary>
    /// Negating works the same both ways, so the converter suits two-way bindings. For example,
    /// true becomes false and false becomes true. Any non-bool input, including null, becomes true.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => value is bool v ? !v : true;

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => value is bool v ? !v : true;
    }
}
