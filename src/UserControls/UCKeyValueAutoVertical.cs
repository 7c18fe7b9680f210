/*
 * This is the vertical counterpart of the auto key/value row: DataType chooses which of four
 * vertical child editors cpValue displays. Integer and double input use two UCKeyValueVertical
 * instances, text uses a UCKeyValueVerticalString and booleans a UCKeyValueVerticalCheckBox. The
 * constructor binds each child's shared look and formatting settings from this control. The
 * numeric children share this control's Value, and ValueText and ValueBool carry the other two
 * kinds. Leaving the double editor's text box parses its text back into Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using AuroraUIComponent.UserControls.KeyValueBase;

namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// UCKeyValueAutoVertical.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCKeyValueAutoVertical : UCKeyValueNumber
    {

        /// <summary>
        /// Changing this swaps the visible child through OnDataTypeChanged; the null default keeps
        /// the int editor.
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty =
            DependencyProperty.Register("DataType", typeof(Type), typeof(UCKeyValueAutoVertical), new PropertyMetadata(null, OnDataTypeChanged));

        /// <summary>
        /// Bound only to the string child, which receives the empty-string default until a value is
        /// set.
        /// </summary>
        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register("ValueText", typeof(string), typeof(UCKeyValueAutoVertical),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        
        /// <summary>
        /// Bound only to the check-box child, independent of Value and ValueText.
        /// </summary>
        public static readonly DependencyProperty ValueBoolProperty =
            DependencyProperty.Register("ValueBool", typeof(bool), typeof(UCKeyValueAutoVertical),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Type DataType
        {
            get => (Type)GetValue(DataTypeProperty);
            set => SetValue(DataTypeProperty, value);
        }

        private static void OnDataTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCKeyValueAutoVertical control = d as UCKeyValueAutoVertical;
            // No null check is needed here: the callback is registered with this type as owner, so
            // d is always this control type.
            control.UpdateFromDataType((Type)e.NewValue);
        }

        public string ValueText
        {
            get => (string)GetValue(ValueTextProperty);
            set => SetValue(ValueTextProperty, value);
        }

        public bool ValueBool
        {
            get => (bool)GetValue(ValueBoolProperty);
            set => SetValue(ValueBoolProperty, value);
        }

        protected UCKeyValueVertical UCKeyValueInt;
        protected UCKeyValueVertical UCKeyValueDouble;
        protected UCKeyValueVerticalString UCKeyValueString;
        protected UCKeyValueVerticalCheckBox UCKeyValueBool;

        /// <summary>
        /// Matching is by exact type, so typeof(int?) or any other type matches no branch and the
        /// display stays unchanged.
        /// </summary>
        public void UpdateFromDataType(Type newValue)
        {
            if (newValue == typeof(double))
            {
                cpValue.Content = UCKeyValueDouble;
            }
            else if (newValue == typeof(int))
            {
                cpValue.Content = UCKeyValueInt;
            }
            else if (newValue == typeof(string))
            {

                cpValue.Content = UCKeyValueString;
            }
            else if (newValue == typeof(bool))
            {
                cpValue.Content = UCKeyValueBool;
            }
        }

        private void RegisterBindings(DependencyProperty prop)
        {
            Binding newBinding = new Binding(prop.ToString());
            newBinding.Source = this;
            // Skipping the int child leaves its DecimalPlaces at its own value rather than
            // following this control's.
            if (prop != UCKeyValueNumber.DecimalPlacesProperty)
            {
                UCKeyValueInt.SetBinding(prop, newBinding);
            }
            UCKeyValueDouble.SetBinding(prop, newBinding);
            UCKeyValueString.SetBinding(prop, newBinding);
            UCKeyValueBool.SetBinding(prop, newBinding);
        }

        public UCKeyValueAutoVertical()
        {
            InitializeComponent();
            // These are created before any binding call, because RegisterBindings dereferences all
            // four fields.
            UCKeyValueInt = new UCKeyValueVertical();
            UCKeyValueDouble = new UCKeyValueVertical();
            UCKeyValueString = new UCKeyValueVerticalString();
            UCKeyValueBool = new UCKeyValueVerticalCheckBox();

            RegisterBindings(KeyTextProperty);
            RegisterBindings(KeyHorizontalAlignmentProperty);
            RegisterBindings(ValueHorizontalAlignmentProperty);
            RegisterBindings(KeyTextSizeProperty);
            RegisterBindings(ValueTextSizeProperty);
            RegisterBindings(KeyTextWidthProperty);
            RegisterBindings(ValueTextWidthProperty);
            RegisterBindings(KeyTextFgColorProperty);
            RegisterBindings(ValueTextFgColorProperty);
            RegisterBindings(KeyTextBgColorProperty);
            RegisterBindings(ValueTextBgColorProperty);
            RegisterBindings(IsReadOnlyProperty);

            RegisterBindings(DecimalPlacesProperty);
            RegisterBindings(ThousandSeparatorProperty);
            RegisterBindings(UnitProperty);
            RegisterBindings(ShowKeypadProperty);

            Binding upperValueBinding = new Binding(ValueProperty.ToString());
            upperValueBinding.Source = this;
            // One source feeds both numeric children: setting Value to 3.5 pushes 3.5 into the int
            // and double editors alike, whichever one is shown.
            UCKeyValueInt.SetBinding(ValueProperty, upperValueBinding);
            UCKeyValueDouble.SetBinding(ValueProperty, upperValueBinding);

            Binding upperValueStringBinding = new Binding(ValueTextProperty.ToString());
            upperValueStringBinding.Source = this;
            UCKeyValueString.SetBinding(UCKeyValueVerticalString.ValueTextProperty, upperValueStringBinding);

            Binding upperValueBoolBinding = new Binding(ValueBoolProperty.ToString());
            upperValueBoolBinding.Source = this;
            UCKeyValueBool.SetBinding(UCKeyValueVerticalCheckBox.ValueBoolProperty, upperValueBoolBinding);

            // Only the double editor's LostFocus commits typed text; the int editor has no handler
            // here.
            UCKeyValueDouble.TextValue.LostFocus += TextBoxOnLostFocus;
            
            // cpValue is created by InitializeComponent, so this must follow it; the int editor is
            // the starting view.
            cpValue.Content = UCKeyValueInt;
            
        }

        private void TextBoxOnLostFocus(object sender, RoutedEventArgs e)
        {
            // ParseString2Decimal comes from the base class; its result replaces Value and so
            // reaches both numeric editors.
            Value = ParseString2Decimal(UCKeyValueDouble.TextValue.Text);
        }

        /// <summary>
        /// Rebuilds the double editor's text from the given value. "N" inserts group separators and
        /// "F" leaves them out, both using the culture's default decimal count.
        /// </summary>
        protected override void ChangeThousandSeparator(decimal value)
        {
            if (ThousandSeparator)
            {
                if (UCKeyValueDouble.TextValue.Text != null) UCKeyValueDouble.TextValue.Text = value.ToString("N", Culture);
            }
            else
            {
                if (UCKeyValueDouble.TextValue.Text != null) UCKeyValueDouble.TextValue.Text = value.ToString("F", Culture);
            }
        }

        /// <summary>
        /// The first column and the first row are each zeroed only when defined, so a grid with
        /// only rows or only columns does not make the indexer throw.
        /// </summary>
        private void SetTextHidden(Grid grid)
        {
            if (grid.ColumnDefinitions.Count > 0)
            {
                grid.ColumnDefinitions[0].Width = new GridLength(0d);
            }
            if (grid.RowDefinitions.Count > 0)
            {
                grid.RowDefinitions[0].Height = new GridLength(0d);
            }
        }

        /// <summary>
        /// Hides the key area of the string and check-box children only; numeric children are left
        /// as they are, and nothing here restores the space once a key is set.
        /// </summary>
        protected override void KeyTextChanged(string newValue)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                SetTextHidden(UCKeyValueString.GridParent);
                SetTextHidden(UCKeyValueBool.GridParent);
            }
        }
    }
}
