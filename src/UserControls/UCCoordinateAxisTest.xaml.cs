/*
 * Holds a test view and a view model whose properties mirror the labels, angle, flip flag and two
 * axis colors of UCCoordinateAxis, so a view can bind to them and change them while running. Each
 * view model property writes its backing field through SetProperty from NotifyPropertyChangedBase.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aurora.View;

namespace AuroraUIComponent.UserControls
{
    /// <summary>
    /// UCCoordinateAxisTest.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCCoordinateAxisTest : UserControl
    {
        public UCCoordinateAxisTest()
        {
            InitializeComponent();
        }
    }

    public class UCCoordinateAxisTestViewModel : NotifyPropertyChangedBase
    {
        public string Label1 { get => _Label1; set => this.SetProperty(ref _Label1, value); } 
        private string _Label1 = "X";

        public string Label2 { get => _Label2; set => this.SetProperty(ref _Label2, value); } 
        private string _Label2 = "Y";

        public double Degree { get => _Degree; set => this.SetProperty(ref _Degree, value); } 
        private double _Degree = 0;

        public bool IsFlip { get => _IsFlip; set => this.SetProperty(ref _IsFlip, value); }
        private bool _IsFlip = false;

        /// <summary>
        /// The two axis colors start at different values, unlike the control's shared default.
        /// </summary>
        public string AxisColor1 { get => _AxisColor1; set => this.SetProperty(ref _AxisColor1, value); }
        private string _AxisColor1 = "#ff0000";

        public string AxisColor2 { get => _AxisColor2; set => this.SetProperty(ref _AxisColor2, value); }
        private string _AxisColor2 = "#00ffff";

        public ICommand CMD_Refresh { get; }

        public UCCoordinateAxisTestViewModel()
        {
            // The command is created once here and routes to PerformCMD_Refresh, whose body is
            // empty, so executing it leaves every property as it is.
            this.CMD_Refresh = new DelegateCommand(this.PerformCMD_Refresh);
        }

        private void PerformCMD_Refresh(object commandParameter)
        {
            
        }
    }
}
