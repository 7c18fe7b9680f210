/*
 * Code-behind for the screenshot selection dialog plus its view model, which wraps the work-item
 * list from ScreenShotSequenceInit. The commands set IsSelected on every item, on all items
 * sharing the clicked item's main menu, or on those sharing both its main and sub menu. Because
 * each item raises change notification, bound controls update at once. The list is held by
 * reference, so the selection made here is what gets passed to the sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Aurora.View;

namespace AuroraUIComponent.Sequence
{
    /// <summary>
    /// ucScreenShotSelect.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCScreenShotSelect : UserControl
    {
        public UCScreenShotSelect()
        {
            InitializeComponent();
        }
    }

    class UCScreenShotSelectViewModel : NotifyPropertyChangedBase
    {
        private List<ScreenShotSequence.ScreenShotWorkItem> _MenuList;

        public List<ScreenShotSequence.ScreenShotWorkItem> MenuList { get => _MenuList; set => SetProperty(ref _MenuList, value); }

        /// <summary>
        /// True when any item has a non-empty ext entry and false for a null list; it is computed,
        /// so the constructor raises its change notice once after setting MenuList.
        /// </summary>
        public bool IsExtMenuExist => MenuList?.Any(x=>!string.IsNullOrEmpty(x.ExtMenu)) ?? false; 
        public ICommand CMD_AllOn { get; }
        public ICommand CMD_AllOff { get; }

        public ICommand CMD_MainOn { get; }
        public ICommand CMD_MainOff { get; }

        public ICommand CMD_SubOn { get; }
        public ICommand CMD_SubOff { get; }

        public UCScreenShotSelectViewModel(List<ScreenShotSequence.ScreenShotWorkItem> list)
        {
            MenuList = list;
            NotifyPropertyChanged(nameof(IsExtMenuExist));

            CMD_AllOn = new DelegateCommand(DoAllOn);
            CMD_AllOff = new DelegateCommand(DoAllOff);
            CMD_MainOn = new DelegateCommand(DoMainOn);
            CMD_MainOff = new DelegateCommand(DoMainOff);
            CMD_SubOn = new DelegateCommand(DoSubOn);
            CMD_SubOff = new DelegateCommand(DoSubOff);
        }

        /// <summary>
        /// Clears every item; a null list does nothing.
        /// </summary>
        private void DoAllOff(object obj)
        {
            if (MenuList == null) return;
            MenuList.ForEach(x => x.IsSelected = false);
        }

        private void DoAllOn(object obj)
        {
            if (MenuList == null) return;
            MenuList.ForEach(x => x.IsSelected = true);
        }

        /// <summary>
        /// The command parameter must be a ScreenShotWorkItem; null or any other type does nothing.
        /// Matching on both main and sub menu clears all ext entries of that page together.
        /// </summary>
        private void DoSubOff(object obj)
        {
            if (MenuList == null) return;
            var item = obj as ScreenShotSequence.ScreenShotWorkItem;
            if (item != null)
            {
                MenuList.ForEach(x =>
                {
                    if (x.MainMenu == item.MainMenu && x.SubMenu == item.SubMenu)
                    {
                        x.IsSelected = false;
                    }
                });
            }
        }

        /// <summary>
        /// Same matching as DoSubOff, but selects the items.
        /// </summary>
        private void DoSubOn(object obj)
        {
            if (MenuList == null) return;
            var item = obj as ScreenShotSequence.ScreenShotWorkItem;
            if (item != null)
            {
                MenuList.ForEach(x =>
                {
                    if (x.MainMenu == item.MainMenu && x.SubMenu == item.SubMenu)
                    {
                        x.IsSelected = true;
                    }
                });
            }
        }

        /// <summary>
        /// Matches on main menu only, clearing every sub and ext item under it.
        /// </summary>
        private void DoMainOff(object obj)
        {
            if (MenuList == null) return;
            var item = obj as ScreenShotSequence.ScreenShotWorkItem;
            if (item != null)
            {
                MenuList.ForEach(x =>
                {
                    if (x.MainMenu == item.MainMenu)
                    {
                        x.IsSelected = false;
                    }
                });
            }
        }

        /// <summary>
        /// Same matching as DoMainOff, but selects the items.
        /// </summary>
        private void DoMainOn(object obj)
        {
            if (MenuList == null) return;
            var item = obj as ScreenShotSequence.ScreenShotWorkItem;
            if (item != null)
            {
                MenuList.ForEach(x =>
                {
                    if (x.MainMenu == item.MainMenu)
                    {
                        x.IsSelected = true;
                    }
                });
            }
        }
    }
}
