/*
 * Code-behind for a sequence-diagram user control that builds its XAML content and sets a view
 * model as its DataContext. It also raises PropertyChanged through a SetProperty helper, which
 * stores a new value and notifies only when the value actually differs.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace AuroraUIComponent.UserControls.SequenceDrawer
{
    /// <summary>
    /// UCSequenceDiagramControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCSequenceDiagramControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Uses object.Equals so that null and boxed values compare safely, and returns false
        /// without raising PropertyChanged when nothing changed.
        /// </summary>
        protected bool SetProperty<S>(ref S storage, S value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value)) return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public UCSequenceDiagramControl() : this(null)
        {
        }

        /// <summary>
        /// The parameterless constructor chains here with null, so XAML-created instances get a
        /// fresh default view model instead.
        /// </summary>
        public UCSequenceDiagramControl(UCSequenceDiagramControlViewModel vm = null)
        {
            InitializeComponent();
            this.DataContext = vm == null ? new UCSequenceDiagramControlViewModel() : vm;
        }
    }
}
