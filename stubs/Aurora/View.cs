// Stand-in for the Aurora host framework's Aurora.View namespace: the view-model base, the command, the error
// toast and the sequence diagram panel. The host's diagram renderer is not rebuilt: UCSequenceDiagram here only
// lists the sequence id and keeps the display settings the library hands it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aurora.Api;

namespace Aurora.View
{
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _Execute;

        public DelegateCommand(Action<object> execute)
        {
            _Execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _Execute?.Invoke(parameter);
    }

    public static class MessageUtil
    {
        private static readonly Logger Log = new Logger("MessageUtil");

        /// <summary>
        /// Logs the message and shows it in a small window on the UI thread that closes itself after three seconds.
        /// </summary>
        public static void ShowErrorToast(string message)
        {
            Log.E(message, nameof(ShowErrorToast));
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                var toast = new Window
                {
                    Content = new TextBlock { Text = message, Margin = new Thickness(12) },
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStyle = WindowStyle.ToolWindow,
                    Topmost = true,
                    ShowActivated = false,
                };
                var timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
                timer.Tick += (s, e) => { timer.Stop(); toast.Close(); };
                toast.Show();
                timer.Start();
            }));
        }
    }

    public enum eDiagramType { Layer, Tree }

    public enum eLineType { Straight, Curved, RightAngle }

    /// <summary>
    /// Plain stand-in for the host's sequence diagram renderer.
    /// </summary>
    public class UCSequenceDiagram : ContentControl
    {
        private string _SequenceID;
        public string SequenceID { get => _SequenceID; set { _SequenceID = value; Content = value; } }
        public eDiagramType DiagramType { get; set; }
        public eLineType LineType { get; set; }
        public bool ShowSubSequence { get; set; }
        public bool HasSubSequence => false;
        private List<string> _VisibleKeys;

        public void SetVisibleKeys(List<string> keys) => _VisibleKeys = keys;

        public void ResetStatus() { }

        public void Destroy() => Content = null;
    }
}
