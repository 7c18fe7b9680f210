/*
 * View model for a list of sequence diagrams. SetSeqList takes a list of sequences and wraps each
 * one in a diagram view model with its zoom button enabled. It then replaces ViewModels with the
 * new list and selects the wrapper whose sequence id matches. SelectSequence later moves the
 * selection among those wrappers, so SetSeqList must run first to fill SeqList and ViewModels.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Aurora;
using Aurora.View;
using AuroraUIComponent.Sequence;

namespace AuroraUIComponent.UserControls.SequenceDrawer
{
    public class UCSequenceDiagramControlListViewModel : NotifyPropertyChangedBase
    {
        List<UCSequenceDiagramControlViewModel> _ViewModels;
        public List<UCSequenceDiagramControlViewModel> ViewModels
        {
            get => _ViewModels;
            set => SetProperty(ref _ViewModels, value);
        }

        UCSequenceDiagramControlViewModel _SelectedVM;
        public UCSequenceDiagramControlViewModel SelectedVM
        {
            get => _SelectedVM;
            set
            {
                if (SetProperty(ref _SelectedVM, value))
                {
                }
            }
        }

        private List<SeqInfo> _SeqList;
        public List<SeqInfo> SeqList
        {
            get => _SeqList;
            set => SetProperty(ref _SeqList, value);
        }

        private bool _ShowList = false;
        public bool ShowList
        {
            get => _ShowList;
            set => SetProperty(ref _ShowList, value);
        }

        public void SetSeqList(List<SeqInfo> list, string seqId = null)
        {
            // A null list is ignored, so the previous SeqList, ViewModels and selection are kept.
            if (list == null) return;

            this.SeqList = list;
            List<UCSequenceDiagramControlViewModel> newList = new List<UCSequenceDiagramControlViewModel>();
            // Builds one new wrapper per sequence in list order, so calling this again discards
            // all earlier wrappers and their state.
            this.SeqList.ForEach(x => newList.Add(new UCSequenceDiagramControlViewModel { SelectedSeq = x, EnableZoomButton = true }));
            this.ViewModels = newList;
            // When no sequence has the given id, SelectedVM becomes null. With the default null
            // seqId, a sequence is chosen only if its own SeqId is null.
            this.SelectedVM = ViewModels.FirstOrDefault(x => x.SelectedSeq.SeqId == seqId);
        }

        public void SelectSequence(string seqId)
        {
            // An empty id, or one absent from SeqList, leaves the current selection unchanged
            // rather than clearing it.
            if (!string.IsNullOrEmpty(seqId)
                && this.SeqList.Any(x => x.SeqId == seqId))
            {
                SelectedVM = this.ViewModels.FirstOrDefault(x => x.SelectedSeq?.SeqId == seqId);
            }
        }

        public UCSequenceDiagramControlListViewModel()
        {
        }
    }
}
