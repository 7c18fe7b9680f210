using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace AuroraUIComponent.UserControls.KeyValueBase
{
    /// <summary>
    /// Base of the numeric editors. Value is shown with DecimalPlaces digits, grouped when ThousandSeparator is set;
    /// every change of Value, DecimalPlaces or ThousandSeparator goes through ChangeThousandSeparator.
    /// </summary>
    public class UCKeyValueNumber : UCKeyValueBase
    {
        #region Dependency Property

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(decimal), typeof(UCKeyValueNumber),
                new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((UCKeyValueNumber)d).ChangeThousandSeparator((decimal)e.NewValue)));

        /// <summary>
        /// Digits after the point, both shown and kept when typed text is parsed.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.Register(nameof(DecimalPlaces), typeof(int), typeof(UCKeyValueNumber),
                new PropertyMetadata(0, (d, e) => ((UCKeyValueNumber)d).UpdateCulture()));

        public static readonly DependencyProperty ThousandSeparatorProperty =
            DependencyProperty.Register(nameof(ThousandSeparator), typeof(bool), typeof(UCKeyValueNumber),
                new PropertyMetadata(false, (d, e) => ((UCKeyValueNumber)d).ChangeThousandSeparator(((UCKeyValueNumber)d).Value)));

        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register(nameof(Unit), typeof(string), typeof(UCKeyValueNumber), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Asks the host for its touch keypad; plain editing works either way.
        /// </summary>
        public static readonly DependencyProperty ShowKeypadProperty =
            DependencyProperty.Register(nameof(ShowKeypad), typeof(bool), typeof(UCKeyValueNumber), new PropertyMetadata(false));

        #endregion

        public decimal Value { get => (decimal)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public int DecimalPlaces { get => (int)GetValue(DecimalPlacesProperty); set => SetValue(DecimalPlacesProperty, value); }
        public bool ThousandSeparator { get => (bool)GetValue(ThousandSeparatorProperty); set => SetValue(ThousandSeparatorProperty, value); }
        public string Unit { get => (string)GetValue(UnitProperty); set => SetValue(UnitProperty, value); }
        public bool ShowKeypad { get => (bool)GetValue(ShowKeypadProperty); set => SetValue(ShowKeypadProperty, value); }

        /// <summary>
        /// The current culture with DecimalPlaces as its number of decimal digits, for the "N" and "F" formats.
        /// </summary>
        public CultureInfo Culture { get; private set; }

        public UCKeyValueNumber()
        {
            Culture = CreateCulture(DecimalPlaces);
        }

        private static CultureInfo CreateCulture(int decimalPlaces)
        {
            var culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            culture.NumberFormat.NumberDecimalDigits = Math.Max(0, decimalPlaces);
            return culture;
        }

        private void UpdateCulture()
        {
            Culture = CreateCulture(DecimalPlaces);
            ChangeThousandSeparator(Value);
        }

        /// <summary>
        /// Typed text as a number rounded to DecimalPlaces; text that is no number keeps the current Value.
        /// </summary>
        protected decimal ParseString2Decimal(string text)
        {
            if (decimal.TryParse(text, NumberStyles.Number, Culture, out decimal result))
                return Math.Round(result, Culture.NumberFormat.NumberDecimalDigits);
            return Value;
        }

        /// <summary>
        /// The text box an editor shows Value in, given by UseValueBox; typed text goes to Value when it loses focus.
        /// </summary>
        private TextBox _ValueBox;

        protected void UseValueBox(TextBox valueBox)
        {
            _ValueBox = valueBox;
            _ValueBox.LostFocus += (s, e) =>
            {
                Value = ParseString2Decimal(_ValueBox.Text);
                ChangeThousandSeparator(Value);
            };
            ChangeThousandSeparator(Value);
        }

        /// <summary>
        /// Shows the value in the value box, with group separators when ThousandSeparator is set.
        /// </summary>
        protected virtual void ChangeThousandSeparator(decimal value)
        {
            if (_ValueBox != null) _ValueBox.Text = value.ToString(ThousandSeparator ? "N" : "F", Culture);
        }
    }
}
