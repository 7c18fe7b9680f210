/*
 * Holds what identifies one registered sequence: its id, builder, ISequence and an optional extra
 * object, each raising change notification when set. Both constructors set the id and builder, the
 * second also sets the object, and ISeq is left for the caller to assign.
 */
using System.Windows;
using Aurora.Api;
using Aurora.View;

namespace AuroraUIComponent.Sequence
{
    public class SeqInfo : NotifyPropertyChangedBase
    {
        private string _SeqId;
        private ISequence _ISeq;
        private SequenceBuilder _SeqBuilder;
        private object _SeqObj;

        public string SeqId { get => _SeqId; set => SetProperty(ref _SeqId, value); }
        public ISequence ISeq { get => _ISeq; set => SetProperty(ref _ISeq, value); }
        public SequenceBuilder SeqBuilder { get => _SeqBuilder; set => SetProperty(ref _SeqBuilder, value); }
        public object SeqObj { get => _SeqObj; set => SetProperty(ref _SeqObj, value); }

        public SeqInfo(string id, SequenceBuilder builder)
        {
            SeqId = id;
            SeqBuilder = builder;
        }

        public SeqInfo(string id, SequenceBuilder builder, object obj) : this(id, builder) {
            SeqObj = obj;
        }
    }
}
