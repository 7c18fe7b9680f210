/*
 * Code-behind for the list control, which builds its XAML content and sets as its DataContext
 * either the given view model or a new default one when none is passed.
 */
using System.Windows;
using System.Windows.Controls;
using Aurora.View;
using AuroraUIComponent.Sequence;

namespace AuroraUIComponent.UserControls.SequenceDrawer
{
    public partial class UCSequenceDiagramControlList : UserControl
    {
        public UCSequenceDiagramControlList() : this(null)
        {
        }

        public UCSequenceDiagramControlList(UCSequenceDiagramControlListViewModel vm = null)
        {
            InitializeComponent();
            this.DataContext = vm == null ? new UCSequenceDiagramControlListViewModel() : vm;
        }
    }
}
