/*
 * Provides a button control and a view model holding typed edit items that are unique by Key. Each
 * EditItem stores its value in one backing field chosen by ValueType (double, int, string or bool)
 * and exposes it through DefaultValue and, for numbers, NumberValue, raising change notifications
 * for those derived views. The view model's CMD_SetAll hands its parameter, cast to EditItem, to a
 * DelegateSetAllCommand supplied from outside. When the AURORA_SYS_LANGUAGE_CHANGED event arrives,
 * it refreshes each item's localized LabelToken.
 */
namespace AuroraUIComponent.UserControls
{
    using Aurora.View;
    using Aurora;
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Linq;

    /// <summary>
    /// Interaction logic for UCSetAllButtons.xaml
    /// </summary>
    public partial class UCSetAllButtons : UserControl
    {
        public UCSetAllButtons()
        {
            InitializeComponent();
        }
    }


    public class UCSetAllButtonsViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// One editable entry; ValueType decides which of the four backing values is live, and the
        /// other three are ignored.
        /// </summary>
        public class EditItem : NotifyPropertyChangedBase
        {
            private string _Key;
            private string _Label;
            private string _LabelToken;
            private Type _ValueType;

            public string Key { get => _Key; set => SetProperty(ref _Key, value); }
            public string Label { get => _Label; set => SetProperty(ref _Label, value); }
            public string LabelToken { get => _LabelToken; set => SetProperty(ref _LabelToken, value); }
            /// <summary>
            /// Routes to the backing property that matches ValueType; any other type reads as null.
            /// </summary>
            public object DefaultValue
            {
                get
                {
                    if (ValueType == typeof(double))
                    {
                        return DoubleValue;
                    }
                    else if (ValueType == typeof(int))
                    {
                        return IntValue;
                    }
                    else if (ValueType == typeof(string))
                    {
                        return StringValue;
                    }
                    else if (ValueType == typeof(bool))
                    {
                        return BoolValue;
                    }
                    else
                        return default;
                }

                // The casts unbox, so the boxed value must match ValueType exactly: a boxed int 3
                // given to a double item throws InvalidCastException. An unsupported ValueType
                // silently ignores the value.
                set
                {
                    if (ValueType == typeof(double))
                    {
                        DoubleValue = (double)value;
                    }
                    else if (ValueType == typeof(int))
                    {
                        IntValue = (int)value;
                    }
                    else if (ValueType == typeof(string))
                    {
                        StringValue = (string)value;
                    }
                    else if (ValueType == typeof(bool))
                    {
                        BoolValue = (bool)value;
                    }
                }
            }
            public Type ValueType { get => _ValueType; set => SetProperty(ref _ValueType, value); }
            public bool IsHidden { get => _IsHidden; set => SetProperty(ref _IsHidden, value); }

            //UI
            private bool _IsHidden = false;
            private string _StringValue = "";
            private bool _BoolValue = false;
            private int _IntValue = 0;
            private double _DoubleValue = 0;

            public string StringValue
            {
                get=> _StringValue;
                set
                {
                    // DefaultValue is announced only when SetProperty reports a real change, so
                    // bindings on it refresh without a redundant notification.
                    if (SetProperty(ref _StringValue, value))
                    {
                        NotifyPropertyChanged("DefaultValue");
                    }
                }
            }
            public bool BoolValue
            {
                get => _BoolValue;
                set
                {
                    if (SetProperty(ref _BoolValue, value))
                    {
                        NotifyPropertyChanged("DefaultValue");
                    }
                }
            }
            public int IntValue
            {
                get => _IntValue;
                set
                {
                    if (SetProperty(ref _IntValue, value))
                    {
                        // NumberValue is derived from both numeric fields, so it is re-announced
                        // alongside DefaultValue.
                        NotifyPropertyChanged("NumberValue");
                        NotifyPropertyChanged("DefaultValue");
                    }
                }
            }
            public double DoubleValue
            {
                get => _DoubleValue;
                set
                {
                    if (SetProperty(ref _DoubleValue, value))
                    {
                        NotifyPropertyChanged("NumberValue");
                        NotifyPropertyChanged("DefaultValue");
                    }
                }
            }
            public double NumberValue
            {
                get
                {
                    // An int value widens to double, so binding sees 5 as 5.0.
                    return ValueType == typeof(double) ? DoubleValue : IntValue;
                }
                set
                {
                    if (ValueType == typeof(double))
                    {
                        DoubleValue = (double)value;
                    }
                    else if (ValueType == typeof(int))
                    {
                        // The explicit cast truncates toward zero: 2.9 stores 2 and -2.9 stores
                        // -2. Non-numeric types ignore the value.
                        IntValue = (int)value;
                    }
                }
            }

            /// <summary>
            /// ValueType is set before DefaultValue is announced so the getter reads the right
            /// field, and UpdateToken runs last because it reads Label.
            /// </summary>
            public EditItem(string label, string key, bool isHidden, Type valueType)
            {
                Label = label;
                Key = key;
                IsHidden = isHidden;
                ValueType = valueType;
                NotifyPropertyChanged("DefaultValue");
                UpdateToken();
            }
            /// <summary>
            /// Uses the key as the label as well.
            /// </summary>
            public EditItem(string key, bool isHidden, Type valueType) : this(key, key, isHidden, valueType) { }

            public void UpdateToken()
            {
                string token = Application.Current.FindStrToken(Label, true, "뭔가 잘못했어!");
                // When no token is found, the raw Label is shown instead.
                LabelToken = token == null ? Label : token;
            }
        }
        public ICommand CMD_SetAll { get; set; } = null;
        /// <summary>
        /// An ObservableCollection lets bound item views follow Add calls.
        /// </summary>
        private IList<EditItem> _ItemList = new ObservableCollection<EditItem>();
        /// <summary>
        /// Supplied by the owner; while it is null, CMD_SetAll does nothing.
        /// </summary>
        public ICommand DelegateSetAllCommand { get; set; } = null;

        public UCSetAllButtonsViewModel()
        {
            CMD_SetAll = new DelegateCommand(SetAllItem);
            // Re-resolves every label token whenever the language-changed event is published.
            Application.Current.AuroraEnv().EventObservable.AsObservable("AURORA_SYS_LANGUAGE_CHANGED").Subscribe(_ => UpdateTokens());
        }
        private void UpdateTokens()
        {
            foreach (var item in ItemList)
            {
                item.UpdateToken();
            }
        }
        /// <summary>
        /// The leading false only lets each supported type sit on its own line.
        /// </summary>
        public bool IsSupportedType(Type valueType)
        {
            return false 
            || valueType == typeof(double)
            || valueType == typeof(int)
            || valueType == typeof(string)
            || valueType == typeof(bool);
        }

        public bool AddItem(string key, Type valueType)
        {
            return AddItem(key, key, false, valueType);
        }
        /// <summary>
        /// Returns false only for a duplicate Key. An unsupported type adds nothing yet still
        /// returns true.
        /// </summary>
        public bool AddItem(string label, string key, bool isHidden, Type valueType)
        {
            if (ItemList.Count(x => x.Key == key) > 0)
                return false;

            if (IsSupportedType(valueType))
            {
                ItemList.Add(new EditItem(label, key, isHidden, valueType));
            }

            return true;
        }
        private void SetAllItem(object obj)
        {
            if (DelegateSetAllCommand != null)
            {
                // A parameter that is not an EditItem reaches the delegated command as null.
                DelegateSetAllCommand.Execute(obj as EditItem);
            }
        }
        /// <summary>
        /// Replacing the list raises a change notification, and later language refreshes iterate
        /// the new list.
        /// </summary>
        public IList<EditItem> ItemList
        {
            get => _ItemList;
            set => SetProperty(ref _ItemList, value);
        }

    }
}
