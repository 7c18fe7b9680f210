/*
 * Exposes three commands that start the screenshot sequence registered under _SeqId: open the last
 * folder, capture the current view, or capture a chosen set of menu pages. The all-pages command
 * builds the work-item list once from the view manager's menu list and marks where groups start.
 * It then shows a selection dialog bound to that same list and, on Ok, passes the list as the
 * start argument. StartScreenShot uses the sequence's run state to decide whether to start, resume
 * or refuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Aurora;
using Aurora.Api;
using Aurora.Api.Control;
using Aurora.View;

namespace AuroraUIComponent.Sequence
{
    public class ScreenShotSequenceInit
    {
        private IAuroraEnvironment _AuroraEnv;
        private string _SeqId;

        private List<ScreenShotSequence.ScreenShotWorkItem> MenuList;
        public ICommand CMD_OpenFolder { get; private set; }
        public ICommand CMD_ScreenShotAll { get; private set; }
        public ICommand CMD_ScreenShotSingle { get; private set; }

        /// <summary>
        /// Each command does nothing when permissions are on and the current level's number is
        /// greater than this level's number; the default is Rnd.
        /// </summary>
        public PermissionLevel AllowedPermissionLevel = PermissionLevel.Rnd;
        public ScreenShotSequenceInit(IAuroraEnvironment aurora, string seqId)
        {
            _AuroraEnv = aurora;
            _SeqId = seqId;
            CMD_OpenFolder = new DelegateCommand(DoOpenLastFolder);
            CMD_ScreenShotAll = new DelegateCommand(DoStartScreenShotAll);
            CMD_ScreenShotSingle = new DelegateCommand(DoScreenShotSingle);
        }

        private void DoOpenLastFolder(object obj)
        {
            if (ApplicationExt.UsePermission)
            {
                if (ApplicationExt.PermissionLevel > (int)AllowedPermissionLevel)
                    return;
            }
            StartScreenShot(ScreenShotSequence.eReqType.REQ_OPEN_FOLDER);
        }

        private void DoScreenShotSingle(object obj)
        {
            if (ApplicationExt.UsePermission)
            {
                if (ApplicationExt.PermissionLevel > (int)AllowedPermissionLevel)
                    return;
            }
            StartScreenShot(ScreenShotSequence.eReqType.REQ_SCREENSHOT_SINGLE);
        }

        private void DoStartScreenShotAll(object obj)
        {
            if (ApplicationExt.UsePermission)
            {
                if (ApplicationExt.PermissionLevel > (int)AllowedPermissionLevel)
                    return;
            }
            // Dialog title looked up by the ScreenShot token.
            string strTitle = ApplicationExt.FindStrToken(System.Windows.Application.Current, "ScreenShot", true, "뭔가 잘못했어!");

            // Built only on the first call and then reused, so later calls ignore obj and keep
            // earlier selections, including any changed in a cancelled dialog.
            if (MenuList == null)
            {
                MenuList = new List<ScreenShotSequence.ScreenShotWorkItem>();
                foreach (var item in _AuroraEnv.ViewManager.GetMenuList())
                {
                    // When obj is a dictionary keyed by main and sub menu, a key with names adds
                    // one item per name. An empty list, a missing key or no dictionary adds one
                    // item with an empty ext. Example: {(A,B):[t1,t2]} with menus (A,B),(A,C)
                    // gives A/B/t1, A/B/t2, A/C.
                    var d = obj as Dictionary<(string mMenu, string sMenu), List<string>>;
                    if (d != null)
                    {
                        if (d.Any(x => x.Key.mMenu == item.Item1 && x.Key.sMenu == item.Item2))
                        {
                            if (d.First(x => x.Key.mMenu == item.Item1 && x.Key.sMenu == item.Item2).Value.Count() > 0)
                            {
                                foreach (var item1 in d.First(x => x.Key.mMenu == item.Item1 && x.Key.sMenu == item.Item2).Value)
                                {
                                    MenuList.Add(new ScreenShotSequence.ScreenShotWorkItem(item.Item1, item.Item2, item1));
                                }
                            }
                            else
                            {
                                MenuList.Add(new ScreenShotSequence.ScreenShotWorkItem(item.Item1, item.Item2, ""));
                            }
                        }
                        else
                        {
                            MenuList.Add(new ScreenShotSequence.ScreenShotWorkItem(item.Item1, item.Item2, ""));
                        }
                    }
                    else
                    {
                        MenuList.Add(new ScreenShotSequence.ScreenShotWorkItem(item.Item1, item.Item2, ""));
                    }
                }
            }

            // Gives both flags to the first item of each run of equal MainMenu, and IsFirstSub to
            // the first of each run of equal SubMenu within it. For A/B/t1, A/B/t2, A/C the result
            // is both flags, none, then IsFirstSub. Flags are only ever set to true.
            if (MenuList.Count > 0)
            {
                var mMenu = MenuList[0].MainMenu;
                var sMenu = MenuList[0].SubMenu;
                MenuList[0].IsFirstMain = true;
                MenuList[0].IsFirstSub = true;
                for (int i = 1; i < MenuList.Count; i++)
                {
                    if (mMenu != MenuList[i].MainMenu)
                    {
                        MenuList[i].IsFirstMain = true;
                        MenuList[i].IsFirstSub = true;
                        mMenu = MenuList[i].MainMenu; sMenu = MenuList[i].SubMenu;
                    }
                    else if (sMenu != MenuList[i].SubMenu)
                    {
                        MenuList[i].IsFirstSub = true;
                        sMenu = MenuList[i].SubMenu;
                    }                   
                }
            }

            // The view model wraps this same list, so ticking an item in the dialog changes
            // IsSelected on these items directly.
            var dlgRes = MessageDialog.Show(System.Windows.Application.Current.MainWindow, strTitle, new UCScreenShotSelect { DataContext = new UCScreenShotSelectViewModel(MenuList) }, MessageDialog.Type.OkCancel);
            if (dlgRes == MessageDialog.Result.Ok)
            {
                // Nothing starts when every item is cleared.
                if (MenuList.Any(x => x.IsSelected == true))
                {
                    StartScreenShot(MenuList);
                }
            }
        }

        /// <summary>
        /// A stopped or finished sequence starts with param; a suspended one resumes and param is
        /// ignored; busy states only show a toast.
        /// </summary>
        private void StartScreenShot(object param = null)
        {
            switch (_AuroraEnv.SequenceEntry[_SeqId].RunState)
            {
                case SequenceRunState.Stopped:
                case SequenceRunState.Finished:
                    _AuroraEnv.SequenceEntry[_SeqId].Start(param);
                    break;
                case SequenceRunState.Suspended:
                    _AuroraEnv.SequenceEntry[_SeqId].Resume();
                    break;
                case SequenceRunState.Running:
                case SequenceRunState.Stopping:
                case SequenceRunState.Suspending:
                case SequenceRunState.Resuming:
                    MessageUtil.ShowErrorToast("ScreenShot Sequence is in state " + _AuroraEnv.SequenceEntry[_SeqId].RunState.ToString() + ". Please Try Again Later");
                    break;
            }
        }
    }
}
