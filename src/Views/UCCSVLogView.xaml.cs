using Aurora.Api;

namespace AuroraUIComponent.Views
{
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Aurora.Api;
    using Aurora.View;
    using AuroraUIComponent.Util.WindowAPI;
    using AuroraUIComponent.Views;
    using static AuroraUIComponent.Views.UCCSVLogViewModel;

    /// <summary>
    /// Interaction logic for UCCSVLogView.xaml
    /// </summary>
    public partial class UCCSVLogView : UserControl
    {
        /// <summary>
        /// All state lives in UCCSVLogViewModel; the code-behind only hands it the visibility changes.
        /// </summary>
        public UCCSVLogView()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (DataContext as UCCSVLogViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
        }
    }
}
