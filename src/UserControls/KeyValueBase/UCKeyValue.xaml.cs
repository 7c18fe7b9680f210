using System.Windows;

namespace AuroraUIComponent.UserControls.KeyValueBase
{
    /// <summary>
    /// Numeric editor: the key label beside a text box for Value and the unit.
    /// </summary>
    public partial class UCKeyValue : UCKeyValueNumber
    {
        public UCKeyValue()
        {
            InitializeComponent();
            UseValueBox(TextValue);
        }

        /// <summary>
        /// An empty key folds the key label away, and a key set later shows it again.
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
