/*
 * Shows Windows Forms message boxes whose text, caption and title-bar icon are adjusted before and
 * during display. Every public overload leads to a private Show. That method moves the call to the
 * owner's thread when needed, then hands off to ShowInternal. ShowInternal adds header, footer and
 * caption texts chosen by icon kind, pads lines to a fixed width and rewraps long ones. It then
 * stores the final text, caption, icon handle and owner kind in static fields and installs a
 * thread-local CBT hook before calling MessageBox.Show. The hook callback finds the dialog by
 * those fields, centers it on a non-desktop owner, sets its icon and removes itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Yaulw.Tools;
using Yaulw.Win32;

using Window = System.Windows.Window;
using WindowInteropHelper = System.Windows.Interop.WindowInteropHelper;
using RECT = Yaulw.Win32.Structures.RECT; // ugh why isnt this easier

namespace Yaulw.WinForms {

    public static class MsgBox {
        /// <summary>
        /// Default line width in characters; MaxNumberOfCharactersPerLine starts at this value, and
        /// lines shorter than the limit are padded with spaces up to it.
        /// </summary>
        public const uint DefaultNumberOfCharactersPerLine = 62;

        /// <summary>
        /// CBT hook code the callback reacts to: a window is about to be activated, with that
        /// window's handle in wParam.
        /// </summary>
        private const int HCBT_ACTIVATE = 5;

        /// <summary>
        /// Icon put on the title bar of every box shown through the public overloads; null leaves
        /// the system icon, because ShowInternal then stores a zero handle.
        /// </summary>
        public static Icon DefaultTitleBarIcon { get; set; }
        /// <summary>
        /// Width used both for padding short lines and for cutting long ones in
        /// MsgTextPaddingAndFormatting.
        /// </summary>
        public static uint MaxNumberOfCharactersPerLine { get; set; }

        /// <summary>
        /// When true, the header for the icon kind is placed before the message with a blank line
        /// between; a null or empty header adds nothing.
        /// </summary>
        public static bool ShowHeader { get; set; }
        public static string MsgBox_ErrorHeader { get; set; }
        public static string MsgBox_FatalErrorHeader { get; set; }
        public static string MsgBox_WarningHeader { get; set; }
        public static string MsgBox_InfoHeader { get; set; }

        /// <summary>
        /// When true, the footer for the icon kind is appended after a blank line; a null or empty
        /// footer adds nothing.
        /// </summary>
        public static bool ShowFooter { get; set; }
        public static string MsgBox_ErrorFooter { get; set; }
        public static string MsgBox_FatalErrorFooter { get; set; }
        public static string MsgBox_WarningFooter { get; set; }
        public static string MsgBox_InfoFooter { get; set; }

        /// <summary>
        /// When true, the title header for the icon kind becomes the caption, and any given title
        /// is kept in parentheses after it.
        /// </summary>
        public static bool ShowTitleHeader { get; set; }
        public static string MsgBox_ErrorTitleHeader { get; set; }
        public static string MsgBox_FatalErrorTitleHeader { get; set; }
        public static string MsgBox_WarningTitleHeader { get; set; }
        public static string MsgBox_InfoTitleHeader { get; set; }

        /// <summary>
        /// Kept in a static field so the delegate handed to native code stays referenced, and is
        /// not garbage collected, while the hook is installed.
        /// </summary>
        private static Win32.User32.WindowsHookProc _hookProcDelegate = null;
        /// <summary>
        /// Handle of the installed hook; zero when none is installed.
        /// </summary>
        private static int _hHook = 0;
        /// <summary>
        /// Final caption and text after formatting; HookCallback compares the dialog's caption and
        /// text with these to find the box just opened.
        /// </summary>
        private static string _title = null;
        private static string _msg = null;
        private static IntPtr _hIcon = IntPtr.Zero;
        /// <summary>
        /// True when the box has no owner or is owned by the desktop window; such a box is shown
        /// without an owner and is not centered.
        /// </summary>
        private static bool _IsDesktopOwner = false;
        /// <summary>
        /// Set only for the span of a ShowFatalError call; it makes Error-icon boxes take the fatal
        /// header, footer and title texts instead of the plain error ones.
        /// </summary>
        private static bool _ShowFatal = false;

        /// <summary>
        /// Defaults: standard width, all three decoration switches on, no title-bar icon. Header,
        /// footer and title texts start null, so nothing is added until they are set.
        /// </summary>
        static MsgBox() {
            DefaultTitleBarIcon = null;
            MaxNumberOfCharactersPerLine = DefaultNumberOfCharactersPerLine;
            ShowHeader = true;
            ShowFooter = true;
            ShowTitleHeader = true;
        }

        // ShowMsgBox
        public static DialogResult Show(Window parent, string Title, string Text,
                                        MessageBoxButtons MsgBoxButtons, MessageBoxIcon MsgBoxIcon) {
            // A null WPF window, or one whose native window has not been created and so has a zero
            // handle, falls back to the desktop as owner.
            if (parent != null) {
                var wndHelper = new WindowInteropHelper(parent);
                if (wndHelper.Handle != IntPtr.Zero) return Show(Yaulw.Win32.Convert.ConverthWndToIWin32Window(wndHelper.Handle), Title, Text, MsgBoxButtons, MsgBoxIcon, DefaultTitleBarIcon);
            }
            return Show(Functions.GetDestopWindow(), Title, Text, MsgBoxButtons, MsgBoxIcon, DefaultTitleBarIcon);
        }

        public static DialogResult Show(IWin32Window parent, string Title, string Text,
                                        MessageBoxButtons MsgBoxButtons, MessageBoxIcon MsgBoxIcon) {
            return Show(parent, Title, Text, MsgBoxButtons, MsgBoxIcon, DefaultTitleBarIcon);
        }
        /// <summary>
        /// Overloads without a parent use the desktop window as owner.
        /// </summary>
        public static DialogResult Show(string Title, string Text,
                                        MessageBoxButtons MsgBoxButtons, MessageBoxIcon MsgBoxIcon) {
            return Show(Functions.GetDestopWindow(), Title, Text, MsgBoxButtons, MsgBoxIcon, DefaultTitleBarIcon);
        }

        // ShowMsgBoxWarning
        public static DialogResult ShowWarning(Window parent, string Title, string Text,
                                               MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            // Exclamation has the same enum value as Warning, so the warning header, footer and
            // title texts apply.
            return Show(parent, Title, Text, MsgBoxButtons, MessageBoxIcon.Exclamation);
        }

        public static DialogResult ShowWarning(IWin32Window parent, string Title, string Text,
                                               MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            return Show(parent, Title, Text, MsgBoxButtons, MessageBoxIcon.Exclamation);
        }
        public static DialogResult ShowWarning(string Title, string Text,
                                               MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            return Show(Title, Text, MsgBoxButtons, MessageBoxIcon.Exclamation);
        }

        // ShowMsgBoxFatalError
        public static DialogResult ShowFatalError(Window parent, string Title, string Text,
                                                  MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            // The flag is cleared right after the box closes, so later plain error boxes use the
            // normal error texts.
            _ShowFatal = true;
            DialogResult val = Show(parent, Title, Text, MsgBoxButtons, MessageBoxIcon.Error);
            _ShowFatal = false;
            return val;
        }

        public static DialogResult ShowFatalError(IWin32Window parent, string Title, string Text,
                                                  MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            _ShowFatal = true;
            DialogResult val = Show(parent, Title, Text, MsgBoxButtons, MessageBoxIcon.Error);
            _ShowFatal = false;
            return val;
        }
        public static DialogResult ShowFatalError(string Title, string Text,
                                                  MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            _ShowFatal = true;
            DialogResult val = Show(Title, Text, MsgBoxButtons, MessageBoxIcon.Error);
            _ShowFatal = false;
            return val;
        }

        // ShowMsgBoxError
        public static DialogResult ShowError(Window parent, string Title, string Text,
                                             MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            return Show(parent, Title, Text, MsgBoxButtons, MessageBoxIcon.Error);
        }
        public static DialogResult ShowError(IWin32Window parent, string Title, string Text,
                                             MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            return Show(parent, Title, Text, MsgBoxButtons, MessageBoxIcon.Error);
        }
        public static DialogResult ShowError(string Title, string Text,
                                             MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            return Show(Title, Text, MsgBoxButtons, MessageBoxIcon.Error);
        }
        // ShowMsgBoxInfo
        public static DialogResult ShowInfo(Window parent, string Title, string Text,
                                            MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            // Asterisk has the same value as Information and is the kind that selects the info
            // texts.
            return Show(parent, Title, Text, MsgBoxButtons, MessageBoxIcon.Asterisk);
        }
        public static DialogResult ShowInfo(IWin32Window parent, string Title, string Text,
                                            MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            return Show(parent, Title, Text, MsgBoxButtons, MessageBoxIcon.Asterisk);
        }
        public static DialogResult ShowInfo(string Title, string Text,
                                            MessageBoxButtons MsgBoxButtons = MessageBoxButtons.OK) {
            return Show(Title, Text, MsgBoxButtons, MessageBoxIcon.Asterisk);
        }

        // Passive Invoke Show Method
        private delegate DialogResult ShowMsgBoxDelegate(IWin32Window parent, string Title, string Text,
                                                       MessageBoxButtons MsgBoxButtons, MessageBoxIcon MsgBoxIcon, Icon TitleBarIcon);
        /// <summary>
        /// If the owner is an ISynchronizeInvoke, such as a Windows Forms control, and the caller
        /// is on another thread, the call is re-entered on the owner's thread through Invoke. That
        /// call blocks until the box closes; otherwise the box is shown here. Title and Text are
        /// passed to ShowInternal in the order msg, title.
        /// </summary>
        private static DialogResult Show(IWin32Window parent, string Title, string Text,
                                       MessageBoxButtons MsgBoxButtons, MessageBoxIcon MsgBoxIcon, Icon TitleBarIcon) {
            ISynchronizeInvoke syncInvoke = null;
            if (parent != null && parent is ISynchronizeInvoke) syncInvoke = (ISynchronizeInvoke)parent;
            if (syncInvoke != null && syncInvoke.InvokeRequired) { return (DialogResult)syncInvoke.Invoke(new ShowMsgBoxDelegate(Show), new object[] { parent, Title, Text, MsgBoxButtons, MsgBoxIcon, TitleBarIcon }); } else {
                return ShowInternal(parent, Text, Title, MsgBoxButtons, MsgBoxIcon, TitleBarIcon);
            }
        }

        // Internal Show Method
        private static DialogResult ShowInternal(IWin32Window owner, string msg, string title, MessageBoxButtons btns, MessageBoxIcon icon, Icon TitleBarIcon) {
            // A new delegate per call; the static field holds it until Unhook clears it.
            _hookProcDelegate = new Win32.User32.WindowsHookProc(HookCallback);
            // Decoration comes before padding, so header and footer lines are padded to the width
            // as well.
            HeaderFooterTitleAction(ref msg, ref title, icon);
            MsgTextPaddingAndFormatting(ref msg);
            // _msg must hold the text exactly as MessageBox.Show receives it, since the hook
            // matches the dialog by it.
            _msg = msg;
            _title = title;
            // Deciding this before the hook is installed matters because HookCallback reads
            // _IsDesktopOwner to skip centering.
            // No owner counts as the desktop.
            _IsDesktopOwner = owner == null || owner.Handle == Functions.GetDestopWindow().Handle;
            // The icon's own handle is used, so no handle is made per box.
            if (TitleBarIcon != null) _hIcon = TitleBarIcon.Handle; else _hIcon = IntPtr.Zero;
            // The hook covers only the current native thread, where MessageBox.Show below runs its
            // modal loop, so activation of its dialog reaches HookCallback.
            _hHook = Win32.User32.SetWindowsHookEx(Win32.User32.safe_HookType.WH_CBT, _hookProcDelegate,
                              IntPtr.Zero, AppDomain.GetCurrentThreadId());
            DialogResult val = DialogResult.None;
            // Desktop-owned boxes use the overload without an owner.
            if (_IsDesktopOwner) val = MessageBox.Show(_msg, _title, btns, icon); else val = MessageBox.Show(owner, _msg, _title, btns, icon);
            // Removes the hook even when the callback never matched the dialog; after a match this
            // runs a second time with a zero handle.
            Unhook();
            return val;
        }

        /// <summary>
        /// Each of the three blocks applies at most one text: the first branch whose icon matches
        /// and whose text is non-empty. An Error box while _ShowFatal is true uses only the fatal
        /// texts, with no fallback to the plain error ones if those are empty. Example: title
        /// "Save" with warning title header "Warning" gives the caption "Warning (Save)"; an empty
        /// title gives just "Warning".
        /// </summary>
        private static void HeaderFooterTitleAction(ref string msg, ref string title, MessageBoxIcon icon) {
            if (ShowHeader) {
                if (icon == MessageBoxIcon.Error && !String.IsNullOrEmpty(MsgBox_FatalErrorHeader) && _ShowFatal) msg = MsgBox_FatalErrorHeader + "\n\n" + msg; else if (icon == MessageBoxIcon.Error && !String.IsNullOrEmpty(MsgBox_ErrorHeader) && !_ShowFatal) msg = MsgBox_ErrorHeader + "\n\n" + msg; else if (icon == MessageBoxIcon.Warning && !String.IsNullOrEmpty(MsgBox_WarningHeader)) msg = MsgBox_WarningHeader + "\n\n" + msg; else if (icon == MessageBoxIcon.Asterisk && !String.IsNullOrEmpty(MsgBox_InfoHeader)) msg = MsgBox_InfoHeader + "\n\n" + msg;
            }

            if (ShowFooter) {
                if (icon == MessageBoxIcon.Error && !String.IsNullOrEmpty(MsgBox_FatalErrorFooter) && _ShowFatal) msg = msg + "\n\n" + MsgBox_FatalErrorFooter; else if (icon == MessageBoxIcon.Error && !String.IsNullOrEmpty(MsgBox_ErrorFooter) && !_ShowFatal) msg = msg + "\n\n" + MsgBox_ErrorFooter; else if (icon == MessageBoxIcon.Warning && !String.IsNullOrEmpty(MsgBox_WarningFooter)) msg = msg + "\n\n" + MsgBox_WarningFooter; else if (icon == MessageBoxIcon.Asterisk && !String.IsNullOrEmpty(MsgBox_InfoFooter)) msg = msg + "\n\n" + MsgBox_InfoFooter;
            }

            if (ShowTitleHeader) {
                if (icon == MessageBoxIcon.Error && !String.IsNullOrEmpty(MsgBox_FatalErrorTitleHeader) && _ShowFatal) title = MsgBox_FatalErrorTitleHeader + (!String.IsNullOrEmpty(title) ? " (" + title + ")" : ""); else if (icon == MessageBoxIcon.Error && !String.IsNullOrEmpty(MsgBox_ErrorTitleHeader) && !_ShowFatal) title = MsgBox_ErrorTitleHeader + (!String.IsNullOrEmpty(title) ? " (" + title + ")" : ""); else if (icon == MessageBoxIcon.Warning && !String.IsNullOrEmpty(MsgBox_WarningTitleHeader)) title = MsgBox_WarningTitleHeader + (!String.IsNullOrEmpty(title) ? " (" + title + ")" : ""); else if (icon == MessageBoxIcon.Asterisk && !String.IsNullOrEmpty(MsgBox_InfoTitleHeader)) title = MsgBox_InfoTitleHeader + (!String.IsNullOrEmpty(title) ? " (" + title + ")" : "");
            }
        }

        private static void MsgTextPaddingAndFormatting(ref string msg) {
            // One trailing newline is dropped so the split below does not yield an empty last
            // line; only a single one is removed.
            if (!String.IsNullOrEmpty(msg) && msg.Length > 0 && msg[msg.Length - 1] == '\n') msg = msg.Remove(msg.Length - 1);
            // Short message: every line is padded with spaces to the width and ends with a
            // newline. With width 62, "Hi" becomes "Hi" plus 60 spaces plus a newline. A message
            // of exactly the width matches neither branch and is left as is.
            if (!String.IsNullOrEmpty(msg) && msg.Length > 0 && msg.Length < MaxNumberOfCharactersPerLine) {
                string[] msgLines = msg.Split('\n');
                StringBuilder sb_msg = new StringBuilder();
                foreach (string line in msgLines) {
                    sb_msg.Append(line.PadRight((int)MaxNumberOfCharactersPerLine)); // hackiness to emulate MessageBox size change
                    sb_msg.Append("\n");
                }
                msg = sb_msg.ToString();
            } else if (!String.IsNullOrEmpty(msg) && msg.Length > 0 && msg.Length > MaxNumberOfCharactersPerLine) {
                string[] msgLines = msg.Split('\n');
                StringBuilder sb_msg = new StringBuilder();
                for (int i = 0; i < msgLines.Length; i++) {
                    if (msgLines[i].Length < MaxNumberOfCharactersPerLine) {
                        sb_msg.Append(msgLines[i].PadRight((int)MaxNumberOfCharactersPerLine)); // hackiness to emulate MessageBox size change
                        sb_msg.Append("\n");
                    } else if (msgLines[i].Length == MaxNumberOfCharactersPerLine) {
                        sb_msg.Append(msgLines[i]);
                        sb_msg.Append("\n"); // hackiness to emulate MessageBox size change
                    } else if (msgLines[i].Length > MaxNumberOfCharactersPerLine) {
                        List<string> msgLineParts = new List<string>();
                        // Cuts the line into width-sized pieces with a shorter last one; a
                        // 150-character line at width 62 gives pieces of 62, 62 and 26.
                        for (int j = 0; j < msgLines[i].Length; j += (int)MaxNumberOfCharactersPerLine) {
                            string curPart = msgLines[i].Substring(j, msgLines[i].Length - j > MaxNumberOfCharactersPerLine ? (int)MaxNumberOfCharactersPerLine : (msgLines[i].Length - j));
                            msgLineParts.Add(curPart);
                        }
                        // The loop bound is read on each pass, so pieces appended by the carry
                        // step below are checked too.
                        for (int j = 0; j < msgLineParts.Count; j++) {
                            string curPart = msgLineParts[j];
                            string nextPart = (j + 1 < msgLineParts.Count ? msgLineParts[j + 1] : String.Empty);
                            if (!String.IsNullOrEmpty(nextPart)) {
                                // A letter on each side of the cut is taken to mean a word split
                                // across two pieces.
                                if (StringTool.StringEndsWithLetter(curPart) && StringTool.StringStartsWithLetter(nextPart)) {
                                    // if curPart last word + nextPart first word start/end inside a single word, consider moving first word to next msgLinePart if possible
                                    string curPartLastWord = StringTool.StringFetchLastWord(curPart);
                                    string nextPartFirstWord = StringTool.StringFetchFirstWord(nextPart);
                                    string joinedWord = curPartLastWord + nextPartFirstWord;
                                    // The move happens only if the joined word fits within one
                                    // line; a word of the width or longer stays split.
                                    if (joinedWord.Length < MaxNumberOfCharactersPerLine) // if joined word could be in MsgLine
                                    {
                                        StringTool.StringStripeLastWord(ref curPart);
                                        StringTool.StringStripeFirstWord(ref nextPart);
                                        // The piece loses its tail and is padded back to the
                                        // width, and the whole word starts the next piece.
                                        msgLineParts[j] = curPart.PadRight((int)MaxNumberOfCharactersPerLine);
                                        msgLineParts[j + 1] = (joinedWord + nextPart);
                                        string transfer = "";
                                        // Pieces can now be too long. Each one keeps its first
                                        // width characters and pushes the rest to the start of the
                                        // following piece. Example at width 62: if the next piece
                                        // grows to 66, four characters move on.
                                        for (int k = (j + 1); k < msgLineParts.Count; k++) // processes (j + 1) as well
                                        {
                                            if (!String.IsNullOrEmpty(transfer)) {
                                                msgLineParts[k] = (transfer + msgLineParts[k]);
                                                transfer = "";
                                            }
                                            if (msgLineParts[k].Length > MaxNumberOfCharactersPerLine) {
                                                transfer = msgLineParts[k].Substring((int)MaxNumberOfCharactersPerLine);
                                                msgLineParts[k] = msgLineParts[k].Substring(0, (int)MaxNumberOfCharactersPerLine);
                                            }
                                        }
                                        // Whatever is carried past the last piece becomes new
                                        // pieces of at most the width.
                                        if (!String.IsNullOrEmpty(transfer)) {
                                            for (int k = 0; k < transfer.Length; k += (int)MaxNumberOfCharactersPerLine) {
                                                string curPart2 = transfer.Substring(k, transfer.Length - k > MaxNumberOfCharactersPerLine ? (int)MaxNumberOfCharactersPerLine : (transfer.Length - k));
                                                msgLineParts.Add(curPart2);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Every piece ends as exactly the width plus a newline, padded if shorter.
                        foreach (string curPart in msgLineParts) {
                            if (curPart.Length == MaxNumberOfCharactersPerLine) {
                                sb_msg.Append(curPart);
                                sb_msg.Append("\n"); // hackiness to emulate MessageBox size change
                            } else {
                                sb_msg.Append(curPart.PadRight((int)MaxNumberOfCharactersPerLine));
                                sb_msg.Append("\n");
                            }
                        }
                    }
                }
                msg = sb_msg.ToString();
            }
        }

        // This method cancels the installed hook.
        private static void Unhook() {
            // The matching text is cleared as well, so a later activation cannot match an earlier
            // box. _hIcon and _IsDesktopOwner are left as set; ShowInternal sets both again on
            // each call.
            Win32.User32.UnhookWindowsHookEx(_hHook);
            _hHook = 0;
            _hookProcDelegate = null;
            _msg = _title = null;
        }

        // This is the callback function. It is called for every message received.
        private static int HookCallback(int code, IntPtr wParam, IntPtr lParam) {
            // The handle is captured before Unhook can zero _hHook, so CallNextHookEx still
            // receives it.
            int ret = _hHook;
            if (code == HCBT_ACTIVATE) {
                // #32770 is the system dialog class used by message boxes. Caption and text are
                // also compared so that other dialogs activating on this thread are ignored.
                if (Functions.GetWindowClassName(wParam) == "#32770") {
                    if (Functions.GetWindowText(wParam) == _title && Functions.GetDlgItemText(wParam, 0xFFFF) == _msg) {
                        if (!_IsDesktopOwner) CenterWindowOnParent(wParam);
                        // Unhooked on the first match, so later activations, including this box
                        // being activated again, are not handled a second time.
                        Unhook();
                        // setMsgBoxIcon
                        if (_hIcon != IntPtr.Zero) {
                            // WM_SETICON with 1 sets the large icon and with 0 the small one; both
                            // use the same handle.
                            Win32.User32.SendMessage(wParam, Win32.User32.safe_Messages.WM_SETICON, (IntPtr)1, _hIcon);
                            Win32.User32.SendMessage(wParam, Win32.User32.safe_Messages.WM_SETICON, (IntPtr)0, _hIcon);
                        }
                    }
                }
            }
            // Every event is passed on to the next hook, matched or not.
            return Win32.User32.CallNextHookEx(ret, code, wParam, lParam);
        }

        /// <summary>
        /// Centers the dialog on its parent's window rectangle. Example: a parent at x 100 with
        /// width 800 and a child of width 300 gives x = 100 + (800 - 300) / 2 = 350. A child wider
        /// than the parent gets an x left of the parent's edge.
        /// </summary>
        static void CenterWindowOnParent(IntPtr hChildWnd) {
            // get child size
            RECT rcChild;
            Win32.User32.GetWindowRect(hChildWnd, out rcChild);
            var childDx = rcChild.right - rcChild.left;
            var childDy = rcChild.bottom - rcChild.top;

            // get parent rectangle
            IntPtr hParent = Win32.User32.GetParent(hChildWnd);
            RECT rcParent;
            Win32.User32.GetWindowRect(hParent, out rcParent);

            var parentDx = rcParent.right - rcParent.left;
            var parentDy = rcParent.bottom - rcParent.top;

            int newX = rcParent.left + (parentDx - childDx) / 2;
            int newY = rcParent.top + (parentDy - childDy) / 2;
            // Only the position changes: size, z-order and activation stay as they are, so the
            // zero size arguments are ignored.
            uint flags = (uint)(Win32.User32.safe_SetWindowPosFlags.SWP_NOSIZE | Win32.User32.safe_SetWindowPosFlags.SWP_NOZORDER | Win32.User32.safe_SetWindowPosFlags.SWP_NOACTIVATE);

            Win32.User32.SetWindowPos(hChildWnd, IntPtr.Zero, newX, newY, 0, 0, flags);
        }
    }
}
