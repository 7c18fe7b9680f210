/*
 * Drives a step-by-step capture of the main window through a sequence graph. NodeStart reads the
 * start argument, NodeCheckNext picks the next node from _Mode and ScreenShotCount, NodeMoveMenu
 * switches the view to the next selected work item and hands its file name on, and NodeScreenShot
 * renders the window to a PNG before the graph loops back to NodeCheckNext. The nodes share state
 * in instance fields, not in the sequence context: NodeStart sets _Mode, WorkList, SaveFolder and
 * ScreenShotCount, and the later nodes read them. An open-folder request does not clear
 * SaveFolder, so NodeEnd opens the folder of the last capture run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using Aurora;
using Aurora.Api;
using Aurora.Api.Control;
using Aurora.View;
using AuroraUIComponent.Util.WindowAPI;
using Size = System.Windows.Size;

namespace AuroraUIComponent.Sequence
{
    public class ScreenShotSequence
    {
        /// <summary>
        /// Kind of request passed as the start argument; a multi capture passes the work-item list
        /// itself rather than a value of this enum.
        /// </summary>
        public enum eReqType
        {
            NONE,
            REQ_SCREENSHOT_MULTI,
            REQ_SCREENSHOT_SINGLE,
            REQ_OPEN_FOLDER
        }

        /// <summary>
        /// One capture target: a main and sub menu plus an optional ext entry. IsSelected puts it
        /// in a run, and IsFirstMain and IsFirstSub, set by ScreenShotSequenceInit, mark the first
        /// item of each main or sub group in list order.
        /// </summary>
        public class ScreenShotWorkItem : NotifyPropertyChangedBase
        {
            private string _MainMenu;
            private string _SubMenu;
            private string _ExtMenu;
            private bool _IsSelected;
            private bool _IsFirstMain;
            private bool _IsFirstSub;

            public string MainMenu { get => _MainMenu; set => SetProperty(ref _MainMenu, value); }
            public string SubMenu { get => _SubMenu; set => SetProperty(ref _SubMenu, value); }
            public string ExtMenu { get => _ExtMenu; set => SetProperty(ref _ExtMenu, value); }
            public bool IsSelected { get => _IsSelected; set => SetProperty(ref _IsSelected, value); }
            public bool IsFirstMain { get => _IsFirstMain; set => SetProperty(ref _IsFirstMain, value); }
            public bool IsFirstSub { get => _IsFirstSub; set => SetProperty(ref _IsFirstSub, value); }

            /// <summary>
            /// tabName defaults to null; NodeMoveMenu treats null and empty alike, so both give a
            /// file name without the ext part.
            /// </summary>
            public ScreenShotWorkItem(string mainName, string subName, string tabName = null, bool isSelected = true)
            {
                MainMenu = mainName;
                SubMenu = subName;
                ExtMenu = tabName;
                IsSelected = isSelected;
            }
        }

        /// <summary>
        /// Public event name that NodeMoveMenu publishes, with the item's ExtMenu as payload, after
        /// changing menus.
        /// </summary>
        public const string SYS_REQ_MENU_CHANGE_EXT = "AURORA_REQ_MENU_CHANGE_EXT";
        /// <summary>
        /// Node ids; NodeCheckNext returns them as branch names, so they must match the names
        /// registered in Builder.
        /// </summary>
        private const string SEQ_Start = "Start";
        private const string SEQ_CheckNext = "CheckNext";
        private const string SEQ_MoveMenu = "MoveMenu";
        private const string SEQ_ScreenShot = "ScreenShot";
        private const string SEQ_End = "End";
        private static readonly Logger Log = new Logger("MainSequence");
        /// <summary>
        /// Folder name for single captures, reused on every single request; the files in it differ
        /// only by their timestamp.
        /// </summary>
        private string ManualSaveFolder = "ScreenShot_Manual";
        /// <summary>
        /// Starts empty; an open-folder request before any capture leaves it empty, and NodeEnd
        /// then fails with Invalid Folder.
        /// </summary>
        private string SaveFolder = "";

        /// <summary>
        /// Shots taken in the current run; in multi mode it is also the index of the next selected
        /// work item.
        /// </summary>
        private int ScreenShotCount = 0;
        private IList<ScreenShotWorkItem> WorkList;
        private eReqType _Mode = eReqType.NONE;

        /// <summary>
        /// Keyed by main and sub menu, each value listing ext entries; the same shape that
        /// DoStartScreenShotAll in ScreenShotSequenceInit reads from its command parameter.
        /// </summary>
        public static Dictionary<(string mainMenu, string subMenu), List<string>> MenuList = new Dictionary<(string mainMenu, string subMenu), List<string>>();

        /// <summary>
        /// Registers the five nodes and wires the graph; CheckNext is the only decision, and
        /// ScreenShot flows back to CheckNext, so the run loops until CheckNext returns End.
        /// </summary>
        public SequenceBuilder Builder()
        {
            var builder = new SequenceBuilder(1000, true, LogLevel.Info);
            builder.AddAction(SEQ_Start, NodeStart);
            builder.AddDecision(SEQ_CheckNext, NodeCheckNext);
            builder.AddAction(SEQ_MoveMenu, NodeMoveMenu);
            builder.AddAction(SEQ_ScreenShot, NodeScreenShot);
            builder.AddAction(SEQ_End, NodeEnd);

            builder.Flows(
                builder.Init > builder[SEQ_Start] > builder[SEQ_CheckNext]
           );

            // In multi mode CheckNext branches to MoveMenu, which always continues to ScreenShot.
            builder.Flows(
                builder[SEQ_CheckNext] > builder[SEQ_MoveMenu] > builder[SEQ_ScreenShot]
           );

            // In single mode CheckNext goes straight to ScreenShot; either way ScreenShot returns
            // to CheckNext.
            builder.Flows(
                builder[SEQ_CheckNext] > builder[SEQ_ScreenShot] > builder[SEQ_CheckNext]
           );

            builder.Flows(
                builder[SEQ_CheckNext] > builder[SEQ_End]
           );

            builder.Flows(
                builder[SEQ_End] > builder.Final
           );

            builder.OnStopped(OnStopped);
            builder.OnForceError(OnForceError);

            return builder;
        }

        public string GetLastSaveFolder() => SaveFolder;

        #region Sequence Node
        /// <summary>
        /// Resets the counter and sets _Mode, WorkList and SaveFolder from the start argument;
        /// returns -1 when the argument is neither an eReqType nor a work-item list.
        /// </summary>
        private SequenceActionResult NodeStart(SequenceContext context, string id, SequenceActionResult param)
        {
            ScreenShotCount = 0;
            if (param.Param is eReqType reqType)
            {
                // Open-folder returns before the folder checks and keeps SaveFolder, so NodeEnd
                // reopens the last capture folder.
                if (reqType == eReqType.REQ_OPEN_FOLDER)
                {
                    _Mode = reqType;
                    Log.I("Open Last ScreenShot Folder : " + SaveFolder);
                    return SequenceAction.Ok();
                }
                else
                {
                    // Single, or any other enum value, drops the old work list and writes into the
                    // fixed manual folder: under DataPath\ScreenShot when DataPath is set,
                    // otherwise relative to the working directory.
                    WorkList = null;
                    SaveFolder = ManualSaveFolder;
                    if (!string.IsNullOrEmpty(ApplicationExt.DataPath))
                    {
                        SaveFolder = Path.Combine(ApplicationExt.DataPath, SEQ_ScreenShot, SaveFolder);
                    }
                    _Mode = reqType;

                    Log.I("ScreenShot Start : Single");
                }               
            }
            else if (param.Param is IList<ScreenShotWorkItem> workList)
            {
                WorkList = workList;

                // Each multi run gets a fresh folder named ScreenShot_ plus a yyMMdd-HHmmss
                // timestamp, so every run keeps its own files.
                SaveFolder = "ScreenShot_"+DateTime.Now.ToString("yyMMdd-HHmmss");
                if (!string.IsNullOrEmpty(ApplicationExt.DataPath))
                {
                    SaveFolder = Path.Combine(ApplicationExt.DataPath, SEQ_ScreenShot, SaveFolder);
                }
                _Mode = eReqType.REQ_SCREENSHOT_MULTI;

                Log.I($"ScreenShot Start : Total[{WorkList.Count(x=>x.IsSelected)}] at [{SaveFolder}]");
            }
            else return new SequenceActionResult(-1, "Invalid Request");

            if (string.IsNullOrEmpty(SaveFolder)) return new SequenceActionResult(-1, "Invalid Folder");

            // CreateDirectory also creates missing parents, such as DataPath\ScreenShot on first
            // use.
            if (!Directory.Exists(SaveFolder))
            {
                Directory.CreateDirectory(SaveFolder);
            }

            // Checks again after creating and fails the node if the folder is still missing.
            if(!Directory.Exists(SaveFolder)) return new SequenceActionResult(-1, "Something Wrong :: Cannot Create Directory");

            return SequenceAction.Ok();
        }

        /// <summary>
        /// Returns the next node's name. Single: ScreenShot while ScreenShotCount is 0, then End.
        /// Multi: with 3 selected items, counts 0, 1 and 2 go to MoveMenu and count 3 goes to End.
        /// Open-folder and every other mode go to End.
        /// </summary>
        private string NodeCheckNext(SequenceContext context, string id, ICollection<string> branches, SequenceActionResult param)
        {
            switch (_Mode)
            {
                case eReqType.REQ_SCREENSHOT_SINGLE:
                    if (ScreenShotCount > 0)
                    {
                        return SEQ_End;
                    }
                    return SEQ_ScreenShot;
                case eReqType.REQ_SCREENSHOT_MULTI:
                    if (WorkList.Count > 0 && WorkList.Count(x => x.IsSelected) > ScreenShotCount)
                        return SEQ_MoveMenu;

                    return SEQ_End;
                case eReqType.REQ_OPEN_FOLDER:
                default:
                    return SEQ_End;
            }
        }

        /// <summary>
        /// Replaces each character listed by Path.GetInvalidFileNameChars with an underscore; a sub
        /// menu named A/B turns Screen_M_A/B.png into Screen_M_A_B.png. The regex is built again on
        /// each call.
        /// </summary>
        public string CheckValidFilename(string testName)
        {
            var containsABadCharacter = new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]");
            if (containsABadCharacter.IsMatch(testName))
            {
                testName = containsABadCharacter.Replace(testName, "_");
            }

            return testName;
        }

        /// <summary>
        /// Switches the view to the selected work item at index ScreenShotCount and returns its PNG
        /// file name, which NodeScreenShot reads from param.Param. Returns an empty name when not
        /// in multi mode or when no selected item remains.
        /// </summary>
        private SequenceActionResult NodeMoveMenu(SequenceContext context, string id, SequenceActionResult param)
        {
            Log.FuncV("");
            if (_Mode != eReqType.REQ_SCREENSHOT_MULTI) return new SequenceActionResult(0, string.Empty);

            if (WorkList == null || WorkList.Count(x => x.IsSelected) <= ScreenShotCount) return new SequenceActionResult(0, string.Empty);
            // Indexes among selected items only: with X unselected, Y and Z selected and a count
            // of 1, this picks Z.
            var workItem = WorkList.Where(x => x.IsSelected).ElementAt(ScreenShotCount);

            if (workItem == null)
            {
                return new SequenceActionResult(0, string.Empty);
            }

            var auroraEnv = ApplicationExt.AuroraEnv(Application.Current);
            auroraEnv.ViewManager.ChangeMenu(workItem.MainMenu, workItem.SubMenu);

            // Fixed one-second wait between ChangeMenu and the capture, which blocks the calling
            // thread.
            Thread.Sleep(1000);
            string ssName;
            if (!string.IsNullOrEmpty(workItem.ExtMenu))
            {
                // Publishes the ext entry as an event; the extra second is skipped for the first
                // item of a sub-menu group, which ScreenShotSequenceInit flags with IsFirstSub.
                context.EventPublisher.Publish(new EventMessage(SEQ_ScreenShot, SYS_REQ_MENU_CHANGE_EXT, workItem.ExtMenu));
                if(!workItem.IsFirstSub) Thread.Sleep(1000);

                ssName = $"Screen_{workItem.MainMenu}_{workItem.SubMenu}_{workItem.ExtMenu}.png";
            }
            else
                ssName = $"Screen_{workItem.MainMenu}_{workItem.SubMenu}.png";

            ssName = CheckValidFilename(ssName);
            return new SequenceActionResult(0, ssName);
        }

        /// <summary>
        /// Chooses a file path from _Mode, renders the main window into it as a PNG, and counts the
        /// shot. The count rises even when no file is written, and NodeCheckNext relies on it to
        /// move on.
        /// </summary>
        private SequenceActionResult NodeScreenShot(SequenceContext context, string id, SequenceActionResult param)
        {
            string fileName = null;
            
            if (_Mode == eReqType.REQ_SCREENSHOT_SINGLE)
            {
                fileName = SaveFolder + "\\Manual_" + DateTime.Now.ToString("yyMMdd-HHmmss") + ".png";
                Log.FuncV($"Process Single ScreehShot");
            }
            else if (_Mode == eReqType.REQ_SCREENSHOT_MULTI)
            {
                // A missing or empty name from NodeMoveMenu falls back to Unknown_ plus a
                // timestamp.
                if (param == null || string.IsNullOrEmpty(param.Param as string))
                {
                    fileName = SaveFolder + "\\Unknown_" + DateTime.Now.ToString("yyMMdd-HHmmss") + ".png";
                }
                else
                {
                    // File.Create below replaces any existing file, so two items that reduce to
                    // the same name leave only the later capture.
                    fileName = SaveFolder + "\\" + param.Param.ToString();
                }
                
                Log.FuncV($"Process {ScreenShotCount} / {WorkList.Count(x => x.IsSelected)} : {fileName}");
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                // Dispatcher.Invoke runs the render on the UI thread and blocks until it finishes,
                // so the file is written before the counter moves.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Size size = new Size(Application.Current.MainWindow.RenderSize.Width, Application.Current.MainWindow.RenderSize.Height);
                    // The bitmap size is the window's RenderSize truncated to whole units at 96
                    // dpi, so it matches device pixels only at 100% display scaling.
                    RenderTargetBitmap rtb = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32); //default-> 96dpi 

                    rtb.Render(Application.Current.MainWindow);
                    var pngEncoder = new PngBitmapEncoder();
                    pngEncoder.Frames.Add(BitmapFrame.Create(rtb));
                    using (var fs = File.Create(fileName))
                    {
                        pngEncoder.Save(fs);
                    }

                    // Single captures are also copied to the clipboard.
                    if (_Mode == eReqType.REQ_SCREENSHOT_SINGLE)
                    {
                        Clipboard.SetImage(rtb);
                    }

                });
            }

            ScreenShotCount++;
            return SequenceAction.Ok();
        }

        /// <summary>
        /// Opens SaveFolder when it exists; otherwise fails with Invalid Folder, as happens for an
        /// open-folder request before any capture.
        /// </summary>
        private SequenceActionResult NodeEnd(SequenceContext context, string id, SequenceActionResult param)
        {
            Log.FuncV("Open Folder :: " + SaveFolder);
            if (!string.IsNullOrEmpty(SaveFolder) && Directory.Exists(SaveFolder))
            {
                WindowUtil.OpenOrActivateFolder(SaveFolder);
            }
            else return new SequenceActionResult(-1, "Invalid Folder");

            return SequenceAction.Ok();
        }

        #endregion

        private void OnStopped(SequenceContext obj)
        {

        }

        /// <summary>
        /// A forced error only shows a toast; nothing is reset here, and NodeStart resets the
        /// fields on the next run.
        /// </summary>
        private void OnForceError(SequenceContext arg1, string arg2)
        {
            MessageUtil.ShowErrorToast("Sequence Failed");
        }
 
    }
}
