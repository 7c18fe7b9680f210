/*
 * Hosts a WPF TabControl whose tabs are built once from a caller-supplied list of TabItemEx
 * entries. Each tab's header is bound to a language token named by the entry's title, and its
 * visibility, enabled state and content are bound to the entry. Code switches tabs through
 * ChangeMenu, by index or by title, and the environment's SYS_REQ_MENU_CHANGE_EXT events call
 * ChangeMenu as well. The selection handler puts the previous tab back when changes by the user
 * are turned off, or when the page being left returns false from CanClose. _IsChangingTab makes
 * the handler ignore the change its own revert raises, and _IsChangingByCode lets ChangeMenu's
 * switches pass the first check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Aurora;
using Aurora.Common;

using System.Reactive;
using Aurora.View;
using Aurora.Api;
using AuroraUIComponent.Sequence;

namespace AuroraUIComponent.UserControls.TabView
{
    public partial class UCTabControl : UserControl
    {
        private readonly Logger Log = new Logger("UCTabControl");

        /// <summary>
        /// Bindable state for one tab. Visibility, IsEnabled and Content are bound one-way onto the
        /// generated TabItem, so setting them later updates the tab. Title is read only once, to
        /// build the header binding path, so changing it afterwards does not relabel the tab,
        /// although the title-based methods compare against its current value.
        /// </summary>
        public class TabItemEx : NotifyPropertyChangedBase
        {
            private string _Title = "(Unknown)";
            public string Title
            {
                get => _Title;
                set => SetProperty(ref _Title, value);
            }

            private FrameworkElement _Content;

            public FrameworkElement Content
            {
                get => _Content;
                set => SetProperty(ref _Content, value);
            }

            private Visibility _TabVisible;
            public Visibility TabVisible
            {
                get => _TabVisible;
                set => SetProperty(ref _TabVisible, value);
            }

            private bool _IsEnabled = true;
            public bool IsEnabled
            {
                get => _IsEnabled;
                set => SetProperty(ref _IsEnabled, value);
            }

            public TabItemEx(string title, FrameworkElement content, bool isVisible = true, bool isEnabled = true)
            {
                Title = title;
                Content = content;
                // Collapsed rather than Hidden, so a hidden tab's header takes no room in the tab
                // strip.
                TabVisible = isVisible ? Visibility.Visible : Visibility.Collapsed;
                IsEnabled = isEnabled;
            }
        }

        private IAuroraEnvironment _AuroraEnv;
        /// <summary>
        /// Same order as tabParent.Items, so one index names the same tab in both lists; the bounds
        /// checks and lookups below rely on that.
        /// </summary>
        private List<TabItemEx> TabList;
        /// <summary>
        /// Set only after a switch is accepted, and passed to the selection command.
        /// </summary>
        private int _TabIndex = 0;

        /// <summary>
        /// When false, the selection handler reverts every selection change that does not come
        /// through ChangeMenu.
        /// </summary>
        private bool _EnableMenuChangebyUI = false;
        private ICommand _OnSelectionChanged;

        /// <summary>
        /// Set while this control assigns SelectedItem itself or calls CanClose, so the handlers
        /// ignore the events raised meanwhile instead of running their checks again.
        /// </summary>
        private bool _IsChangingTab = false;

        /// <summary>
        /// Set while ChangeMenu selects a tab, so the selection handler does not undo it as a
        /// change by the user.
        /// </summary>
        private bool _IsChangingByCode = false;

        /// <summary>
        /// Constructor 
        /// </summary>
        public UCTabControl(IAuroraEnvironment aurora, List<TabItemEx> tabList, bool enableMenuChangebyUI = true, ICommand onSelectionChanged = null)
        {
            // Must run first so that tabParent exists before tabs are added to it.
            InitializeComponent();
            _AuroraEnv = aurora;
            TabList = tabList;

            _TabIndex = 0;
            _EnableMenuChangebyUI = enableMenuChangebyUI;
            _OnSelectionChanged = onSelectionChanged;
               
            // The "langTokens" application resource is the header binding source; the as-cast
            // gives null if it is missing or of another type.
            LangTokens langTokens = Application.Current.Resources["langTokens"] as LangTokens;
            foreach (TabItemEx Item in TabList)
            {
                TabItem Tab = new TabItem();
                // The header binds to the indexer of the token table. For example, a title of
                // "Setup" gives the path "[Setup]", so the header shows the text stored under that
                // key.
                Binding headerBinding = new Binding("[" + Item.Title + "]") { Source = langTokens, Mode = BindingMode.OneWay };
                Tab.SetBinding(HeaderedContentControl.HeaderProperty, headerBinding);
                

                Binding visibilityBinding = new Binding("TabVisible") { Source = Item, Mode = BindingMode.OneWay };
                Tab.SetBinding(UIElement.VisibilityProperty, visibilityBinding);

                Binding enabledBinding = new Binding("IsEnabled") { Source = Item, Mode = BindingMode.OneWay };
                Tab.SetBinding(UIElement.IsEnabledProperty, enabledBinding);

                Binding contentBinding = new Binding("Content") { Source = Item, Mode = BindingMode.OneWay };
                Tab.SetBinding(ContentControl.ContentProperty, contentBinding);

                // Tabs are appended in list order, which keeps tabParent.Items aligned by index
                // with TabList.
                tabParent.Items.Add(Tab);
            }

            // Observable object that has the change event of EventObservable registered.
            _AuroraEnv.EventObservable.AsObservable(ScreenShotSequence.SYS_REQ_MENU_CHANGE_EXT)
                .Select(x => x.Param as string)
                .Subscribe(y =>  ChangeMenu(y));
        }

        /// <summary>
        /// Matching is exact and case-sensitive. An unknown or null title does nothing, and with
        /// duplicate titles the first match wins.
        /// </summary>
        public void ChangeMenu(string title)
        {
            if (TabList.Any(x => x.Title == title))
            {
                Log.D("ChangeMenu : AURORA_REQ_MENU_CHANGE_EXT / " + title, "ChangeMenu");

                var item = TabList.FirstOrDefault(x => x.Title == title);
                ChangeMenuInternal(TabList.IndexOf(item));
            }
        }

        public void ChangeMenu(int tabIndex)
        {
            ChangeMenuInternal(tabIndex);
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, so a caller on another thread, such as
        /// the event subscription, waits until the switch is done. An index outside 0..Count-1 is
        /// ignored, and selecting the tab already shown does nothing.
        /// </summary>
        private void ChangeMenuInternal(int tabIndex)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (tabIndex >= 0 && TabList.Count > tabIndex)
                {
                    if (tabParent.SelectedIndex != tabIndex)
                    {
                        // The flag is set only during the synchronous assignment, in which
                        // SelectionChanged runs. This lets the switch pass the UI-disabled check,
                        // but the page's CanClose can still refuse it.
                        _IsChangingByCode = true;
                        tabParent.SelectedIndex = tabIndex;
                        _IsChangingByCode = false;
                    }
                }
            });
        }
        /// <summary>
        /// Writes the TabItem's Visibility directly rather than through TabItemEx.TabVisible. In
        /// WPF a local value set this way replaces the one-way binding on that property.
        /// </summary>
        public void ChangeMenuVisibility(int tabIndex, Visibility visibility)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (tabIndex >= 0 && tabParent.Items.Count > tabIndex)
                {
                    (tabParent.Items[tabIndex] as TabItem).Visibility = visibility;
                }
            });
        }

        /// <summary>
        /// Goes through the bound TabItemEx, so every tab with a matching title changes; with no
        /// match, nothing happens.
        /// </summary>
        public void ChangeMenuVisibility(string title, bool isVisible)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var tab in TabList)
                {
                    if (tab.Title == title)
                        tab.TabVisible = isVisible ? Visibility.Visible : Visibility.Collapsed;
                }
            });
        }

        public void ChangeMenuEnable(string title, bool isEnabled)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var tab in TabList)
                {
                    if (tab.Title == title)
                        tab.IsEnabled = isEnabled;
                }
            });
        }

        /// <summary>
        /// When the control becomes hidden, the selected tab's page is asked CanClose if its
        /// DataContext implements ITabContent. _IsChangingTab stays set during the call, so any
        /// selection change it raises is ignored.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_IsChangingTab) return;
            if (!IsVisible)
            {
                // This bounds check uses TabList, relying on TabList sharing its indexes with
                // tabParent.Items.
                if (tabParent.SelectedIndex >= 0 && tabParent.SelectedIndex < TabList.Count)
                {
                    var data = TabList[tabParent.SelectedIndex].Content.DataContext as ITabContent;
                    if (data != null)
                    {
                        _IsChangingTab= true;
                        if (data.CanClose())
                        {
                        }
                        _IsChangingTab = false;
                    }
                }
            }
        }

        private void tabParent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change bubbling up from a list or combo box inside a page is not a tab
            // change.
            if (_IsChangingTab || e.OriginalSource != sender) return;
            var control = e.Source as TabControl;
            if (control != null)
            {
                // The tab being left is taken from RemovedItems. On the first selection nothing is
                // removed, so item is null and a revert clears the selection.
                var item = e.RemovedItems.Count > 0 ? e.RemovedItems[0] as TabItem : null;
                // With changes by the user turned off, every selection change reaching this point
                // is undone, except one made by ChangeMenu.
                if (!_EnableMenuChangebyUI && !_IsChangingByCode)
                { 
                    // Putting the old tab back raises SelectionChanged again, and the flag makes
                    // that nested call return at once.
                    _IsChangingTab = true;
                    control.SelectedItem = item;
                    _IsChangingTab = false;
                    return;
                }
                // The CanClose check applies to the tab being left. If its content is not a
                // UserControl, or its DataContext is not an ITabContent, the switch is allowed.
                var userControl = item?.Content as UserControl;
                if (userControl!= null)
                {
                    var data = userControl.DataContext as ITabContent;
                    if (data != null )
                    {
                        if (data.CanClose())
                        {
                        }
                        else
                        {
                            // When CanClose is false, the previous tab is restored, and both the
                            // index update and the command are skipped.
                            _IsChangingTab = true;
                            control.SelectedItem = item;
                            _IsChangingTab = false;
                            return;
                        }
                    }
                }
            }

            //Index 설정 따로 보관
            _TabIndex = (sender as TabControl).SelectedIndex;
            // The command receives the new index, or -1 if nothing is selected; CanExecute is not
            // consulted.
            if (_OnSelectionChanged != null)
            {
                _OnSelectionChanged.Execute(_TabIndex);
            }
        }
    }
}
