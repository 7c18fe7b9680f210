/*
 * Code-behind that hosts a supplied control inside the view, wires a TactTimeViewModel as its data
 * context and filters on Return.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AuroraUIComponent.Views
{
    /// <summary>
    /// TactTimeView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class TactTimeView : UserControl
    {
        public TactTimeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If the hosted control's view model implements IUser&lt;LogItemCase&gt;, it receives each
        /// row assigned to SelStatData.
        /// </summary>
        public TactTimeView(UserControl userControl, Aurora.IAuroraEnvironment env) : this()
        {
            Debug.Assert(bdUser != null, "bdUser returned null");

            TactTimeViewModel vm = new TactTimeViewModel(env);
            DataContext = vm;

            this.bdUser.Child = userControl;
            var userVM = userControl.DataContext as IUser<LogItemCase>;
            if (userVM != null)
            {
                vm.UserVM = userVM;
            }         
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TactTimeViewModel vm = DataContext as TactTimeViewModel;
            if(vm != null)
            {
                if(e.Key == Key.Return)
                {
                    // Focus leaves the text box before filtering, so a binding that updates on
                    // lost focus has already written SeqFileter.
                    BtnFilter.Focus();
                    vm.KeyDown(e.Key);
                }
            }
        }
    }
}
