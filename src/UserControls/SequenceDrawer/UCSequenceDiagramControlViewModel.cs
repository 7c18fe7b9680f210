/*
 * Backs a sequence diagram panel: it tracks the selected sequence, builds a diagram control for it
 * and forwards start, stop, pause and resume requests to that sequence. Choosing a SeqInfo moves
 * the RunStateChanged subscription from the old sequence to the new one, points Param at it and
 * creates a fresh UCSequenceDiagram from Param's display options. Later changes to Param's options
 * are pushed straight onto the current diagram. Run-state events are moved onto the UI dispatcher
 * and turned into IsRunning, IsPaused, SeqState and the zoom button's enabled state. Closing the
 * panel unsubscribes from the sequence and destroys the diagram.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Aurora.Api;
using Aurora.View;
using AuroraUIComponent.Sequence;


namespace AuroraUIComponent.UserControls.SequenceDrawer
{
    public class UCSequenceDiagramControlViewModel : NotifyPropertyChangedBase
    {
        UCSequenceDiagram _ContentDiagram;
        /// <summary>
        /// ShowZoomButton is computed from the diagram, so replacing the diagram must re-raise it;
        /// EnableZoomButton is re-raised as well even though it reads a stored field.
        /// </summary>
        public UCSequenceDiagram ContentDiagram
        {
            get => _ContentDiagram;
            set
            {
                if (SetProperty(ref _ContentDiagram, value))
                {
                    NotifyPropertyChanged("ShowZoomButton");
                    NotifyPropertyChanged("EnableZoomButton");
                }
            }
        }

        public ICommand CMD_Loaded { get; }
        public ICommand CMD_Closing { get; }
        public ICommand CMD_Closed { get; }

        public ICommand CMD_Refresh { get; }
        public ICommand CMD_Export { get; }
        public ICommand CMD_Zoom { get; }

        public ICommand CMD_Start { get; }
        public ICommand CMD_Pause { get; }

        SeqDrawerParamEx _Param = new SeqDrawerParamEx();
        public SeqDrawerParamEx Param
        {
            get => _Param;
            set => SetProperty(ref _Param, value);
        }


        public List<string> VisibleKeys { get; set; } = new List<string>();

        public string SequenceName => SelectedSeq?.SeqId;
        /// <summary>
        /// Reads SelectedSeq without a null check, so it needs a sequence to be selected first.
        /// </summary>
        public SequenceBuilder SeqBuilder => SelectedSeq.SeqBuilder;
        public bool IsStartImmediately = false;

        SeqInfo _SelectedSeq;
        public SeqInfo SelectedSeq
        {
            get => _SelectedSeq;
            // Events are moved only when the reference changes, so assigning the same SeqInfo
            // twice does not attach RunStateChanged a second time.
            set
            {
                if (value != _SelectedSeq)
                {
                    if (_SelectedSeq != null && _SelectedSeq.ISeq != null)
                        _SelectedSeq.ISeq.RunStateChanged -= RunStateChanged;

                    if (value != null && value.ISeq != null)
                        value.ISeq.RunStateChanged += RunStateChanged;
                }

                if (SetProperty(ref _SelectedSeq, value))
                {
                    NotifyPropertyChanged("SequenceName");
                    NotifyPropertyChanged("SeqBuilder");
                }
                // A null selection leaves Param pointing at the previously selected sequence and
                // builder.
                if(value != null && Param.Seqeunce != value.ISeq)
                {
                    Param.Seqeunce = value.ISeq;
                    Param.Builder = value.SeqBuilder;
                }

                // Applies a state the sequence has already reached, so flags are correct when a
                // running or paused sequence is selected; READY is skipped.
                if (value?.ISeq != null && value.ISeq.RunState != SequenceRunState.READY)
                    UpdateRunState(value.ISeq.RunState);

                // A new diagram is built on every assignment, even of the same value; with a null
                // selection its SequenceID is null because SequenceName resolves to null.
                ContentDiagram = new UCSequenceDiagram();
                ContentDiagram.SequenceID = this.SequenceName;
                ContentDiagram.DiagramType = Param.DiagramType;
                ContentDiagram.LineType = Param.LineType;
                ContentDiagram.ShowSubSequence = Param.IsShowSubSequence;
                ContentDiagram.SetVisibleKeys(Param.VisibleKeys);
            }
        }

        public bool IsRunning { get => _IsRunning; set => SetProperty(ref _IsRunning, value); }
        public bool IsPaused { get => _IsPaused; set => SetProperty(ref _IsPaused, value); }

        public object SequenceParam { get; set; }
        public Action<int> ResultCallback { get; set; }

        /// <summary>
        /// False when no diagram exists.
        /// </summary>
        public bool ShowZoomButton => ContentDiagram?.HasSubSequence ?? false;

        private bool _EnableZoomButton;
        public Func<object> GetSeqParamCallback;
        public bool EnableZoomButton { get => _EnableZoomButton; set => SetProperty(ref _EnableZoomButton, value); }

        public UCSequenceDiagramControlViewModel()
        {
            ContentDiagram = new UCSequenceDiagram();

            CMD_Loaded = new DelegateCommand(OnLoaded);
            CMD_Closing = new DelegateCommand(OnClosing);
            CMD_Closed = new DelegateCommand(OnClosed);

            CMD_Export = new DelegateCommand(OnExport);
            CMD_Zoom = new DelegateCommand(OnZoom);
            CMD_Refresh = new DelegateCommand(DoRefresh);
            CMD_Start = new DelegateCommand(DoStart);
            CMD_Pause = new DelegateCommand(DoPause);
            Param.PropertyChanged += OnDisplayParamChanged;
        }

        /// <summary>
        /// Any Param property change, including Builder or Seqeunce, re-applies all four display
        /// settings to the current diagram.
        /// </summary>
        private void OnDisplayParamChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(ContentDiagram != null && Param != null)
            {
                ContentDiagram.DiagramType = Param.DiagramType;
                ContentDiagram.LineType = Param.LineType;
                ContentDiagram.ShowSubSequence = Param.IsShowSubSequence;
                ContentDiagram.SetVisibleKeys(Param.VisibleKeys);
            }
        }

        /// <summary>
        /// The argument must be a bool: true stops the sequence and false starts it without a
        /// parameter or completion callback; any other argument does nothing. A sequence must be
        /// selected.
        /// </summary>
        void DoStart(object obj)
        {
            bool b = false;

            if (obj is bool)
            {
                b = (bool)obj;

                // 中断
                if (b)
                    SelectedSeq.ISeq.Stop();
                else
                    // 开始
                    SelectedSeq.ISeq.Start(null, null, true);
            }
        }

        /// <summary>
        /// Ignored unless IsRunning; true resumes and false pauses. PAUSED does not clear
        /// IsRunning, so a paused sequence can still be resumed here.
        /// </summary>
        void DoPause(object obj)
        {
            if (IsRunning == false)
                return;

            bool b = false;

            if (obj is bool)
            {
                b = (bool)obj;

                if (b)
                    SelectedSeq.ISeq.Resume();
                else
                    SelectedSeq.ISeq.Pause();

            }
        }

        void OnZoom(object obj)
        {

        }

        void OnExport(object obj)
        {

        }

        /// <summary>
        /// Clears the diagram's displayed status without touching the sequence.
        /// </summary>
        void DoRefresh(object obj)
        {
            ContentDiagram.ResetStatus();
            return;
        }

        UserControl _CustomControl;

        public UserControl CustomControl { get => _CustomControl; set => SetProperty(ref _CustomControl, value); }


        /// <summary>
        /// Goes through the property so bindings to CustomControl get a change notification.
        /// </summary>
        public void SetCustomControl(UserControl control)
        {
            this.CustomControl = control;
        }



        void OnLoaded(object obj)
        {
        }

        bool _IsRunning, _IsPaused;
        public bool ShowOptions { get => _ShowOptions; set => SetProperty(ref _ShowOptions, value); }

        private bool _ShowOptions;

        /// <summary>
        /// The event may be raised off the UI thread, so the update is queued on the dispatcher
        /// before bound properties change; only the state part of the tuple is used.
        /// </summary>
        void RunStateChanged(object sender, (string param1, SequenceRunState param2) e)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                UpdateRunState(e.param2);
            });
        }

        /// <summary>
        /// Trace: RUNNING sets IsRunning true and IsPaused false; PAUSED leaves IsRunning as it was
        /// and sets IsPaused true; STOPED sets both false; READY leaves IsRunning unchanged and
        /// sets IsPaused false.
        /// </summary>
        void UpdateRunState(SequenceRunState newState)
        {
            if (newState == SequenceRunState.RUNNING)
            {
                IsRunning = true;
            }
            else if (newState == SequenceRunState.STOPED)
            {
                IsRunning = false;
            }

            if (newState == SequenceRunState.PAUSED)
            {
                IsPaused = true;
            }
            else
                IsPaused = false;

            // SeqState is computed from the sequence on every read, so bindings re-read it only
            // when this notification is raised.
            Param.UpdateSeqState();

            // 序列只有暂停时 才允许查看子序列 子序列这条需要持续检查
            if (ContentDiagram.HasSubSequence)
            {
                if (newState == SequenceRunState.RUNNING)
                {
                    EnableZoomButton = false;

                }
                else EnableZoomButton = true;

            }

        }


        /// <summary>
        /// The flags are reset on the UI thread, but ResultCallback runs on the calling thread and
        /// may run before that queued work does.
        /// </summary>
        void OnComplete(SequenceActionResult obj)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                IsRunning = false;
                SelectedSeq?.ISeq.Resume();
            });

            if (ResultCallback != null)
                ResultCallback(obj.Error);
        }

        /// <summary>
        /// A GetSeqParamCallback that returns null cancels the start; without a callback the
        /// current SequenceParam is used as it is.
        /// </summary>
        async void OnStart()
        {
            if (SelectedSeq?.ISeq.RunState == SequenceRunState.RUNNING)
                return;

            if (GetSeqParamCallback != null)
            {
                SequenceParam = GetSeqParamCallback();

                if (SequenceParam == null)
                    return;
            }

            ContentDiagram.ResetStatus();
            // The 100 ms wait runs on the thread pool and is awaited, so the UI thread stays free
            // to redraw the reset diagram before the sequence starts.
            await Task.Run(() => System.Threading.Thread.Sleep(100));
            // OnComplete is passed so the run's end resets IsRunning and reports the error code
            // through ResultCallback.
            SelectedSeq?.ISeq.Start(SequenceParam, OnComplete, true);
        }

        void OnStop()
        {

            if (SelectedSeq?.ISeq.RunState == SequenceRunState.STOPED)
                return;

            // Only a running or paused sequence is stopped; READY falls through unchanged.
            if (SelectedSeq?.ISeq.RunState == SequenceRunState.RUNNING || SelectedSeq?.ISeq.RunState == SequenceRunState.PAUSED)
                SelectedSeq?.ISeq.Stop();
        }

        void Pause()
        {
            if (SelectedSeq?.ISeq.RunState == SequenceRunState.RUNNING)
                SelectedSeq?.ISeq.Pause();
        }

        void Resume()
        {
            if (SelectedSeq?.ISeq.RunState == SequenceRunState.PAUSED)
                SelectedSeq?.ISeq.Resume();
        }

        void OnClosing(object obj)
        {
            if (IsRunning)
            {
            }
        }

        void OnClosed(object obj)
        {
            if (SelectedSeq != null)
            {
                // Step mode is a property of the sequence itself, so it is cleared here rather
                // than left on after the panel closes. The sequence lets go of this view model too.
                SelectedSeq.ISeq.StepMode = false;
                SelectedSeq.ISeq.RunStateChanged -= RunStateChanged;
            }

            // Runs whether or not a sequence was selected.
            ContentDiagram.Destroy();
        }


        /// <summary>
        /// Display options and run-state view for the diagram, exposed as bool properties for
        /// option-style bindings.
        /// </summary>
        public class SeqDrawerParamEx : NotifyPropertyChangedBase
        {
            private SequenceBuilder _Builder;   // 序列的编辑对象 可能为空 空是指提供给 添加断点 添加SubMode等的接口
            private ISequence _Seqeunce;
            public SequenceBuilder Builder { get => _Builder; set => SetProperty(ref _Builder, value); }
            public ISequence Seqeunce { get => _Seqeunce; set => SetProperty(ref _Seqeunce, value); }

            eDiagramType _DiagramType = eDiagramType.Layer;
            public eDiagramType DiagramType
            {
                get => _DiagramType;
                set
                {
                    // Both dependent option properties are re-raised so each bound option updates
                    // when the type changes.
                    if (SetProperty(ref _DiagramType, value))
                    {
                        NotifyPropertyChanged("IsOptionLayer");
                        NotifyPropertyChanged("IsOptionTree");
                    }
                }
            }
            eLineType _LineType = eLineType.Curved; 
            public eLineType LineType
            {
                get => _LineType;
                set
                {
                    if (SetProperty(ref _LineType, value))
                    {
                        NotifyPropertyChanged("IsOptionStraight");
                        NotifyPropertyChanged("IsOptionCurved");
                        NotifyPropertyChanged("IsOptionRightAngle");
                    }
                }
            }

            List<string> _VisibleKeys = new List<string>();
            /// <summary>
            /// Only replacing the list raises a notification; adding or removing keys in place does
            /// not reach the diagram.
            /// </summary>
            public List<string> VisibleKeys { get => _VisibleKeys; set => SetProperty(ref _VisibleKeys, value); }


            bool _IsShowSubSequence = false;
            public bool IsShowSubSequence { get => _IsShowSubSequence; set => SetProperty(ref _IsShowSubSequence, value); }

            /// <summary>
            /// Each setter selects its option whatever value is written, so writing false still
            /// switches the diagram type.
            /// </summary>
            public bool IsOptionLayer { get => DiagramType == eDiagramType.Layer; set => DiagramType = eDiagramType.Layer; }
            public bool IsOptionTree { get => DiagramType == eDiagramType.Tree; set => DiagramType = eDiagramType.Tree; }


            /// <summary>
            /// Same pattern as the diagram options: the three properties share one LineType, so
            /// exactly one of them reads true.
            /// </summary>
            public bool IsOptionStraight { get => LineType == eLineType.Straight; set => LineType = eLineType.Straight; }
            public bool IsOptionCurved { get => LineType == eLineType.Curved; set => LineType = eLineType.Curved; }
            public bool IsOptionRightAngle { get => LineType == eLineType.RightAngle; set => LineType = eLineType.RightAngle; }


            /// <summary>
            /// Reads and writes through the sequence: false and ignored when none is set, and no
            /// change notification is raised here.
            /// </summary>
            public bool IsStepMode { get => Seqeunce?.StepMode ?? false; set { if (Seqeunce != null) Seqeunce.StepMode = value; } }

            string _SeqState;
            /// <summary>
            /// The run state's enum name, or an empty string with no sequence; refreshed through
            /// UpdateSeqState.
            /// </summary>
            public string SeqState
            {
                get
                {
                    if (Seqeunce != null)
                        return Seqeunce.RunState.ToString();

                    return string.Empty;
                }
            }

            internal void UpdateSeqState()
            {
                NotifyPropertyChanged("SeqState");
            }
        }
    }

}
