using System.Windows;

namespace AuroraUIComponent.UserControls.KeyValueBase
{
    /// <summary>
    /// Numeric editor: the key label above a text box for Value and the unit.
    /// </summary>
    public partial class UCKeyValueVertical : UCKeyValueNumber
    {
        public UCKeyValueVertical()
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
                GridParent.RowDefinitions[0].Height = new GridLength(0);
            }
            else
            {
                GridParent.RowDefinitions[0].Height = GridLength.Auto;
            }
        }
    }
}
