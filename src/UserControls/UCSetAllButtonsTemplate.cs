/*
 * Builds a set-all editor over a list of T objects. Selected public properties of T are registered
 * with a UCSetAllButtonsViewModel, each with its display name, property name, a flag and its type.
 * The view model's command is wired back to ProcessSetAllData. When that command fires with an
 * EditItem, the item's value is written by reflection into the named property of every object in
 * DataList. The value used is the one matching the item's type: double, int, string or bool.
 */
using Aurora.View;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AuroraUIComponent.UserControls
{
    public class UCSetAllButtonsTemplate<T> : NotifyPropertyChangedBase
    {
        #region Properties

        private UCSetAllButtonsViewModel _SetAllDataVM;
        public UCSetAllButtonsViewModel SetAllDataVM
        {
            get => _SetAllDataVM;
            set => SetProperty(ref _SetAllDataVM, value);
        }


        private List<(string display, string property, bool isShow)> _ShowPropertyList;
        public List<(string display, string property, bool isShow)> ShowPropertyList
        {
            get => _ShowPropertyList;
            set => SetProperty(ref _ShowPropertyList, value);
        }

        private IList<T> _DataList;
        public IList<T> DataList
        {
            get => _DataList;
            set => SetProperty(ref _DataList, value);
        }
        #endregion


        /// <summary>
        /// A null or empty propList offers every public property of T, each with isShow false.
        /// </summary>
        public UCSetAllButtonsTemplate(IList<T> dataList, List<(string display, string property, bool isShow)> propList)
        {
            DataList = dataList;

            if (propList?.Count > 0)
                ShowPropertyList = propList;
            else
                AddAllProperties();

            SetAllDataVM = new UCSetAllButtonsViewModel();

            var props = typeof(T).GetProperties();
            foreach (var item in ShowPropertyList)
            {
                var prop = props.FirstOrDefault(x => x.Name == item.property);
                // Entries naming no property of T are skipped. The view model receives the
                // negation of isShow, so the default entries from AddAllProperties arrive as true.
                if (prop != default)
                    SetAllDataVM.AddItem(item.display, item.property, !item.isShow, prop.PropertyType);
            }

            SetAllDataVM.DelegateSetAllCommand = new DelegateCommand(ProcessSetAllData);
        }

        /// <summary>
        /// Only the target list is replaced; the registered items and their defaults stay as they
        /// are.
        /// </summary>
        public void UpdateRecipe(IList<T> dataList)
        {
            DataList = dataList;
        }

        private void AddAllProperties()
        {
            ShowPropertyList = new List<(string display, string property, bool isShow)>();
            foreach (var prop in typeof(T).GetProperties())
            {
                ShowPropertyList.Add((prop.Name, prop.Name, false));
            }
        }
        /// <summary>
        /// default 값 초기화
        /// </summary>
        /// <param name="recipe"></param>
        public void CopyDefaultSetting(T recipe)
        {
            // Each registered item's Key is matched against T's property names, and the matching
            // property's value on recipe becomes that item's DefaultValue.
            foreach (var item in SetAllDataVM.ItemList)
            {
                foreach (var prop in typeof(T).GetProperties())
                {
                    if (item.Key == prop.Name)
                    {
                        item.DefaultValue = prop.GetValue(recipe);
                    }
                }
            }
        }


        /// <summary>
        /// The property is looked up again for each element. If key names no property of T, nothing
        /// is written.
        /// </summary>
        private void CopyProperty(string key, object value)
        {
            foreach (var param in DataList)
            {
                var prop = typeof(T).GetProperty(key);
                if (prop != default)
                {
                    prop.SetValue(param, value);
                }
            }
        }

        private void ProcessSetAllData(object obj)
        {
            // Other property types, such as a decimal or an enum, match no branch, and nothing is
            // written.
            if (obj is UCSetAllButtonsViewModel.EditItem item)
            {
                if (item.ValueType == typeof(double))
                {
                    CopyProperty(item.Key, item.DoubleValue);
                }
                else if (item.ValueType == typeof(int))
                {
                    CopyProperty(item.Key, item.IntValue);
                }
                else if (item.ValueType == typeof(string))
                {
                    CopyProperty(item.Key, item.StringValue);
                }
                else if (item.ValueType == typeof(bool))
                {
                    CopyProperty(item.Key, item.BoolValue);
                }
            }
        }

    }
}
