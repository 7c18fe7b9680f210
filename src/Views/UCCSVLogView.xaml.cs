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
        /// The view has no code-behind logic; all state lives in UCCSVLogViewModel.
        /// </summary>
        public UCCSVLogView()
        {
            InitializeComponent();
        }
    }
}
