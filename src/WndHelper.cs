/*
 * Positions WPF windows against a parent window and the primary screen, attaches windows to the
 * Windows desktop view, edits extended window styles, and keeps one open instance per window type.
 * The Tie methods build candidate rectangles around a parent's RestoreBounds and test each with
 * IsOutSet against a rectangle made of the primary screen width and the work-area height, taking
 * the first that fits. The desktop methods find the shell's desktop list view with FindWindow and
 * FindWindowEx, then make it either the owner (SetWindowLong with GWL_HWNDPARENT) or the parent
 * (SetParent) of a window; the matching Un methods undo each. A static Hashtable of weak
 * references keyed by window type is shared by ShowWindow, TryRelayout and ContainWindow, so the
 * last two see only windows opened through ShowWindow. Methods taking a Window read its handle
 * through WindowInteropHelper, so the native window must already exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Windows.Controls;

namespace SpeedBall
{
    /// <summary>
    /// All state lives in static fields, chiefly hashWin, so every caller shares one set of values
    /// for the whole process.
    /// </summary>
    public class WndHelper
    {
        /// <summary>
        /// SetWindowLong index that changes a top-level window's owner. InsertToDesktop and
        /// UnInsertToDesktop write through it, so the window stays top-level, unlike with
        /// SetParent.
        /// </summary>
        public const int GWL_HWNDPARENT = (-8);

        /// <summary>
        /// Inset of the menu from its parent's top-right corner, in WPF units; used only by
        /// TieToWidgetWndForWeightRightMenu.
        /// </summary>
        private const Int32 RightMenuOffset_X = 34;
        private const Int32 RightMenuOffset_Y = 38;
        /// <summary>
        /// Horizontal shift used only by TieToWidgetWndForMessageView.
        /// </summary>
        private const Int32 OFFSET = 15;

        public static double precentageHide = 0.75;

        /// <summary>
        /// SetLastError is on, so after a zero return the Win32 error can be read with
        /// Marshal.GetLastWin32Error. The return value is the slot's previous value.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        public extern static int SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpWindowClass, string lpWindowName);


        /// <summary>
        /// With a zero parent it searches top-level windows, and childAfter resumes the search
        /// after that window; the WorkerW walk below relies on both.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindowEx", SetLastError = true)]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);
                
        /// <summary>
        /// Returns the previous parent. A zero new parent makes the desktop window the parent
        /// again, as UnInsertToDesktopEX relies on.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetParent")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
        
        /// <summary>
        /// Changes hWndChild's owner, as InsertToDesktop does, and returns the previous owner value
        /// as an int.
        /// </summary>
        public static int SetParent_GWL(IntPtr hWndChild, IntPtr hWndNewParent)
        {
            return SetWindowLong(hWndChild, GWL_HWNDPARENT, hWndNewParent);
        }       

        /// <summary>
        /// Returns without moving anything when there is no parent. Otherwise it tries up to four
        /// spots around an anchor taken from the parent and keeps the first that lies fully on
        /// screen; rightalign changes the anchor and lines up right edges instead of left ones.
        /// </summary>
        public static void TieWnd(Window wnd, Window parentWnd, bool rightalign = false)
        {
            if (parentWnd == null)
            {
                return;
            }
            // Positions on other monitors, or past the work area's height, count as outside.
            double w_screen = SystemParameters.PrimaryScreenWidth;
            double h_screen = SystemParameters.WorkArea.Height;
            Rect screenRect = new Rect(0, 0, w_screen, h_screen);

            // RestoreBounds is the parent's normal-state rectangle, so placement uses its restored
            // size and position even while it is minimized or maximized.
            Rect parentRect = parentWnd.RestoreBounds;
            if (rightalign)
            {
                // The anchor is a fixed 132x62 box set 10 right and 40 down from the parent's
                // top-left, not the whole parent. A parent at (1700,100) gives a box from
                // (1710,140) to (1842,202).
                parentRect = new Rect(parentRect.X + 10, parentRect.Y + 40,
                    132, 62);
            }
            else
            {
                // Shrinks by 10 at left and right and by 50 at top and bottom. A 300x200 parent at
                // (100,100) becomes 280x100 at (110,150).
                parentRect.Inflate(-10, -50);// 向内缩偏移量
            }
            Rect wndrect = wnd.RestoreBounds;
            if (!rightalign)//扩展上左下右显示
            {
                // First choice: below the anchor with left edges lined up, and x clamped into [0,
                // screen width - window width]. Continuing the example, a 200x150 window lands at
                // (110,250), fits, and the chain stops. A window wider than the screen gets x = 0
                // because Max is applied last.
                wndrect = new Rect(Math.Max(0, Math.Min(parentRect.Left, w_screen - wnd.Width)), parentRect.Bottom,
                    wnd.Width, wnd.Height);
                if (IsOutSet(wndrect, screenRect))
                {
                    // Second choice: left of the anchor with tops lined up and y clamped to the
                    // work area. x is not clamped, so this fails whenever the anchor is closer to
                    // the left edge than the window's width.
                    wndrect = new Rect(parentRect.Left - wnd.Width, Math.Max(0, Math.Min(h_screen - wnd.Height, parentRect.Top)),
                        wnd.Width, wnd.Height);
                    if (IsOutSet(wndrect, screenRect))
                    {
                        // Third choice: right of the anchor, with the same vertical clamp.
                        wndrect = new Rect(parentRect.Left + parentRect.Width, Math.Max(0, Math.Min(h_screen - wnd.Height, parentRect.Top)),
                                wnd.Width, wnd.Height);
                        if (IsOutSet(wndrect, screenRect))
                        {
                            // Fourth choice: above the anchor, with x clamped as in the first
                            // choice. For a window no wider than the screen, it can fail only
                            // vertically.
                            wndrect = new Rect(Math.Max(0, Math.Min(parentRect.Left, w_screen - wnd.Width)), parentRect.Top - wnd.Height,
                                wnd.Width, wnd.Height);
                            if (IsOutSet(wndrect, screenRect))
                            {
                                // Nothing fit, so the first choice is reused. The check after the
                                // chain logs this, and the window is still placed there, partly
                                // off screen.
                                wndrect = new Rect(Math.Max(0, Math.Min(parentRect.Left, w_screen - wnd.Width)), parentRect.Bottom,
                                    wnd.Width, wnd.Height);
                            }
                        }
                    }
                }
            }
            else  //右下左上显示
            {
                // Below the box with right edges lined up. The clamps run Max then Min, so a
                // window wider than the screen gets a negative x here, unlike the other branch.
                // With the box above and a 200x150 window, x = min(1720, 1642) = 1642 and y = 202.
                wndrect = new Rect(Math.Min(w_screen - wnd.Width, Math.Max(0, parentRect.Right - wnd.Width)), parentRect.Bottom,
                    wnd.Width, wnd.Height);
                if (IsOutSet(wndrect, screenRect))
                {
                    // Left, right and above follow as in the other branch; only the above choice
                    // keeps the right-edge alignment.
                    wndrect = new Rect(parentRect.Left - wnd.Width, Math.Max(0, Math.Min(h_screen - wnd.Height, parentRect.Top)),
                        wnd.Width, wnd.Height);
                    if (IsOutSet(wndrect, screenRect))
                    {
                        wndrect = new Rect(parentRect.Left + parentRect.Width, Math.Max(0, Math.Min(h_screen - wnd.Height, parentRect.Top)),
                                wnd.Width, wnd.Height);
                        if (IsOutSet(wndrect, screenRect))
                        {
                            wndrect = new Rect(Math.Min(w_screen - wnd.Width, Math.Max(0, parentRect.Right - wnd.Width)), parentRect.Top - wnd.Height,
                                wnd.Width, wnd.Height);
                            if (IsOutSet(wndrect, screenRect))
                            {
                                // Falls back to the first right-aligned choice.
                                wndrect = new Rect(Math.Min(w_screen - wnd.Width, Math.Max(0, parentRect.Right - wnd.Width)), parentRect.Bottom,
                                    wnd.Width, wnd.Height);
                            }
                        }
                    }
                }
            }

            // Logs the miss but still moves the window, so callers always get a position even when
            // no candidate fit.
            if (IsOutSet(wndrect, screenRect))
            {
                LogHelper.WriteLog(String.Format("no find right local {0} {1}", wndrect, screenRect));
            }

            // Only Left and Top are set. The candidate sizes just mirror the window's current
            // Width and Height.
            wnd.Left = wndrect.Left;
            wnd.Top = wndrect.Top;
        }

        //图纸菜单显示定位
        public static void TieToWidgetWndForMessageView(Window wnd, Window parentWnd)
        {
            // Puts the window under the parent's bottom-left corner, shifted 15 right, with no
            // screen check. With a parent at (100,100) sized 300x200, Left = 115 and Top = 300.
            if (parentWnd == null)
            {
                return;
            }
            Rect parentRect = parentWnd.RestoreBounds;

            var wndrect = wnd.RestoreBounds;
            wndrect = new Rect(parentRect.Left, parentRect.Bottom,
                wnd.Width, wnd.Height);

            wnd.Left = wndrect.Left + OFFSET;
            wnd.Top = wndrect.Top;
            
        }

        /// <summary>
        /// Pulls a free-standing window back only as far as needed to keep it reachable. At least
        /// half its width stays on screen horizontally, and its top stays no lower than half its
        /// height above the work area's bottom.
        /// </summary>
        public static void TieToWidgetView(Window wnd)
        {
            double w_screen = SystemParameters.PrimaryScreenWidth;
            double h_screen = SystemParameters.WorkArea.Height;
            Rect screenRect = new Rect(0, 0, w_screen, h_screen);

            Rect wndrect = wnd.RestoreBounds;

            // For a 300-wide window on a 1920 screen, minx = -150 and maxx = 1770. The int casts
            // truncate toward zero, so an odd width loses its half.
            int minx = (int)-(wnd.Width / 2);
            int maxx = (int)(w_screen - wnd.Width / 2);
            // A window whose restored rectangle is fully inside is left untouched; only one
            // crossing an edge is clamped.
            if (!IsOutSet(wndrect, screenRect))
            {
                return;
            }

            // Top has only an upper bound, so a window above the screen keeps its negative Top.
            // Left 1900 becomes 1770, and Top 1000 with height 200 and work height 1040 becomes
            // 940.
            wndrect = new Rect(Math.Max(minx, Math.Min(wnd.Left, maxx)), Math.Min(wnd.Top, h_screen - wnd.Height / 2),
                    wnd.Width, wnd.Height);

            wnd.Left = wndrect.Left;
            wnd.Top = wndrect.Top;
        }

        public static void TieToWidgetWndForWeightRightMenu(Window wnd, Window parentWnd)
        {
            // Pins the menu inside the parent's top-right corner: its right edge sits 34 in from
            // the parent's right edge and its top 38 below the parent's top. A parent at
            // (100,100), 300 wide, with a 120-wide menu gives Left 246 and Top 138. No screen
            // check is made.
            if (parentWnd == null)
            {
                return;
            }
            Rect parentRect = parentWnd.RestoreBounds;

            wnd.Left = parentRect.Left + parentRect.Width - wnd.Width - RightMenuOffset_X;
            wnd.Top = parentRect.Top + RightMenuOffset_Y;
        }
        /// <summary>
        /// Runs the same chain as TieWnd without rightalign (below, left, right, above, then below
        /// again), but the anchor is the parent's full RestoreBounds with no inset, so the window
        /// sits flush against the parent's outer edge.
        /// </summary>
        public static void TieToWidgetWnd(Window wnd, Window parentWnd)
        {

            if (parentWnd == null)
            {
                return;
            }
            double w_screen = SystemParameters.PrimaryScreenWidth;
            double h_screen = SystemParameters.WorkArea.Height;
            Rect screenRect = new Rect(0, 0, w_screen, h_screen);

            Rect parentRect = parentWnd.RestoreBounds;

            Rect wndrect = wnd.RestoreBounds;
            wndrect = new Rect(Math.Max(0, Math.Min(parentRect.Left, w_screen - wnd.Width)), parentRect.Bottom,
                wnd.Width, wnd.Height);
            if (IsOutSet(wndrect, screenRect))
            {
                wndrect = new Rect(parentRect.Left - wnd.Width, Math.Max(0, Math.Min(h_screen - wnd.Height, parentRect.Top)),
                    wnd.Width, wnd.Height);
                if (IsOutSet(wndrect, screenRect))
                {
                    wndrect = new Rect(parentRect.Left + parentRect.Width, Math.Max(0, Math.Min(h_screen - wnd.Height, parentRect.Top)),
                            wnd.Width, wnd.Height);
                    if (IsOutSet(wndrect, screenRect))
                    {
                        wndrect = new Rect(Math.Max(0, Math.Min(parentRect.Left, w_screen - wnd.Width)), parentRect.Top - wnd.Height,
                            wnd.Width, wnd.Height);
                        if (IsOutSet(wndrect, screenRect))
                        {
                            wndrect = new Rect(Math.Max(0, Math.Min(parentRect.Left, w_screen - wnd.Width)), parentRect.Bottom,
                                wnd.Width, wnd.Height);
                        }
                    }
                }
            }

            if (IsOutSet(wndrect, screenRect))
            {
                LogHelper.WriteLog(String.Format("no find right local {0} {1}", wndrect, screenRect));
            }

            wnd.Left = wndrect.Left;
            wnd.Top = wndrect.Top;
        }

        /// <summary>
        /// Comparisons are strict, so a rectangle that exactly touches the screen edges counts as
        /// inside. (1720,0) at 200 wide on a 1920 screen has Right = 1920 and passes.
        /// </summary>
        public static bool IsOutSet(Rect rect_wnd, Rect rect_screen)
        {
            if (rect_wnd.Left < rect_screen.Left || rect_wnd.Top < rect_screen.Top
                || rect_wnd.Right > rect_screen.Right || rect_wnd.Bottom > rect_screen.Bottom)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Packs one flag per edge into its own hex digit: left 0x1000, top 0x0100, right 0x0010,
        /// bottom 0x0001. A window hanging off the right and bottom returns 0x0011; one fully
        /// inside returns 0.
        /// </summary>
        public static UInt16 IsOutSide(Rect rectWnd, Rect rectScreen)
        {
            UInt16 bl = 0;
            UInt16 bt = 0;
            UInt16 br = 0;
            UInt16 bb = 0;
            // The outer check only short-cuts; when it is false, none of the four edge tests could
            // be true either.
            if (IsOutSet(rectWnd, rectScreen))
            {
                if (rectWnd.Left < rectScreen.Left)
                {
                    bl = 1;
                }
                if (rectWnd.Top < rectScreen.Top)
                {
                    bt = 1;
                }
                if (rectWnd.Right > rectScreen.Right)
                {
                    br = 1;
                }
                if (rectWnd.Bottom > rectScreen.Bottom)
                {
                    bb = 1;
                }                              
            }

            bl = (ushort)(bl << 12);
            bt = (ushort)(bt << 8);
            br = (ushort)(br << 4);
            bb = (ushort)(bb << 0);

            return (UInt16)(bl | bt | br | bb);
        }

        /// <summary>
        /// nType is a WindowDirection value passed as int, and anything outside 0 to 3 leaves the
        /// window where it is. Positions use the parent's current outer Left, Top, Width and
        /// Height, not RestoreBounds, and parentWnd must not be null.
        /// </summary>
        public static void locationSettingWnd(int nType, Window wnd, Window parentWnd)
        {
            switch (nType)
            {
                // Left (0): below the parent, with left edges lined up.
                case (int)WindowDirection.Left:
                    wnd.Left = parentWnd.Left;
                    wnd.Top = parentWnd.Top + parentWnd.Height;
                    break;
                // Top (1): above the parent, with left edges lined up.
                case (int)WindowDirection.Top:
                    wnd.Left = parentWnd.Left;
                    wnd.Top = parentWnd.Top - wnd.Height;
                    break;
                // Right (2): to the parent's left, with tops lined up.
                case (int)WindowDirection.Right:
                    wnd.Left = parentWnd.Left - wnd.Width;
                    wnd.Top = parentWnd.Top;
                    break;
                // Bottom (3): to the parent's right, with tops lined up.
                case (int)WindowDirection.Bottom:
                    wnd.Left = parentWnd.Left + parentWnd.Width;
                    wnd.Top = parentWnd.Top;
                    break;
            }
        }

        //判断父窗口边框, 扩展边框和子窗口的交集  烟皿屮回
        public static bool isX(Window wnd, Window parentWnd)
        {
            // Returns true when wnd counts as colliding: it overlaps the parent shrunk by 10
            // horizontally and 30 vertically, covers one of the parent's outer corners, or crosses
            // the screen rectangle's edges.
            double w_screen = SystemParameters.PrimaryScreenWidth;
            double h_screen = SystemParameters.WorkArea.Height;

            // Built from the current Left, Top, Width and Height, so the live position is tested,
            // not RestoreBounds.
            var wndRect = new Rect(new Point(wnd.Left, wnd.Top),
                new Size(wnd.Width, wnd.Height));

            Rect parentRect = parentWnd.RestoreBounds;
            parentRect.Inflate(-10, -30);// 向内缩偏移量

            if (wndRect.IntersectsWith(parentRect))
            {
                return true;
            }
            //是否有点在父窗口内
            Point tl = new Point(parentWnd.Left, parentWnd.Top);
            // The corners come from the parent's full outer bounds. A window covering a corner can
            // miss the shrunk rectangle yet still overlap the parent's margin, and this check
            // catches that case.
            Point tr = new Point(parentWnd.Left + parentWnd.Width, parentWnd.Top);
            Point br = new Point(parentWnd.Left + parentWnd.Width, parentWnd.Top + parentWnd.Height);
            Point bl = new Point(parentWnd.Left, parentWnd.Top + parentWnd.Height);

            if (PtInRect(wndRect, tl) ||
                PtInRect(wndRect, tr) ||
                PtInRect(wndRect, br) ||
                PtInRect(wndRect, bl))
            {
                return true;
            }

            // Finally, any part beyond the primary screen width or the work-area height counts as
            // a collision, using the same edges as IsOutSet.
            if (wnd.Left < 0)
                return true;
            if (wnd.Top < 0)
                return true;
            if ((wnd.Left + wnd.Width) > w_screen)
                return true;
            if ((wnd.Top + wnd.Height) > h_screen)
                return true;

            return false;
        }

        //判断点在矩形内
        public static bool PtInRect(Rect r, Point pt)
        {
            // Strict on all four sides, so a point lying on an edge is outside. Rect.Contains,
            // used in ptInGrid, counts edges as inside.
            if (pt.X > r.Left && pt.X < r.Right && pt.Y > r.Top && pt.Y < r.Bottom)
            {
                return true;
            }
            return false;
        }

        public static bool ptInGrid(Grid g, POINT pt)
        {
            // Converting the screen origin into grid coordinates and negating it gives the grid's
            // top-left relative to the screen origin, which holds while the grid has no scale or
            // rotation. The rectangle then covers the grid's area, and pt is tested against it
            // with edges included.
            Point pos = g.PointFromScreen(new Point(0, 0));

            pos.X *= -1;
            pos.Y *= -1;

            Rect r = new Rect(pos.X, pos.Y, g.ActualWidth, g.ActualHeight);

            Point p = new Point(pt.x, pt.y);

            return r.Contains(p);
        }

        public static void InsertToDesktop(Window wnd)
        {
            // The handle is zero until the native window is created, so this must run after that
            // point, for example from SourceInitialized onward.
            InsertToDesktop(new WindowInteropHelper(wnd).Handle);
        }

        public static void InsertToDesktop(IntPtr handle)
        {
         
            // desktopPtr starts at zero, so this first lookup always runs: Progman, then its
            // SHELLDLL_DefView child, then the SysListView32 titled FolderView. A zero handle
            // partway makes the next FindWindowEx search top-level windows instead.
            IntPtr desktopPtr = IntPtr.Zero;
            if (desktopPtr == IntPtr.Zero)
                desktopPtr = FindWindowEx(FindWindowEx(FindWindow("Progman", "Program Manager"), IntPtr.Zero, "SHELLDLL_DefView", ""), IntPtr.Zero, "SysListView32", "FolderView");
            if (desktopPtr == IntPtr.Zero)
            {
                // Fallback when the view is not found under Progman: walk the top-level WorkerW
                // windows, passing the last one found as childAfter, until one has a
                // SHELLDLL_DefView child or the walk runs out at zero.
                IntPtr progman = FindWindowEx(IntPtr.Zero, IntPtr.Zero, "WorkerW", string.Empty);
                IntPtr shellp = FindWindowEx(progman, IntPtr.Zero, "SHELLDLL_DefView", string.Empty);
                while (shellp == IntPtr.Zero && progman != IntPtr.Zero)
                {
                    progman = FindWindowEx(IntPtr.Zero, progman, "WorkerW", string.Empty);
                    System.Console.WriteLine("handle is {0}", progman);
                    shellp = FindWindowEx(progman, IntPtr.Zero, "SHELLDLL_DefView", string.Empty);
                }
                // If the walk ran out, shellp is zero here, so this searches the top-level windows
                // for a SysListView32.
                desktopPtr = FindWindowEx(shellp, IntPtr.Zero, "SysListView32", null);
            }

            Int32 result = 0;

            // Makes the found view the window's owner rather than its parent, so the window stays
            // top-level. The return is the previous owner value and is logged with both handles.
            result = SetWindowLong(handle, GWL_HWNDPARENT, desktopPtr);

            LogHelper.WriteLog(String.Format("InsertToDesktop {0} {1}={2}", handle, desktopPtr, result));
        }

        public static void UnInsertToDesktop(Window wnd)
        {
            UnInsertToDesktop(new WindowInteropHelper(wnd).Handle);
        }

        public static void UnInsertToDesktop(IntPtr handle)
        {
            // A zero owner removes the ownership that InsertToDesktop set.
            SetWindowLong(handle, GWL_HWNDPARENT, IntPtr.Zero);
        }


        public static void InsertToDesktopEX(Window wnd)
        {
            InsertToDesktopEX(new WindowInteropHelper(wnd).Handle);
        }

        public static void InsertToDesktopEX(IntPtr handle)
        {

            // Same desktop-view search as InsertToDesktop, but the result becomes the true parent
            // through SetParent, so the window turns into a child inside the desktop view.
            IntPtr desktopPtr = IntPtr.Zero;
            if (desktopPtr == IntPtr.Zero)
                desktopPtr = FindWindowEx(FindWindowEx(FindWindow("Progman", "Program Manager"), IntPtr.Zero, "SHELLDLL_DefView", ""), IntPtr.Zero, "SysListView32", "FolderView");
            if (desktopPtr == IntPtr.Zero)
            {
                IntPtr progman = FindWindowEx(IntPtr.Zero, IntPtr.Zero, "WorkerW", string.Empty);
                IntPtr shellp = FindWindowEx(progman, IntPtr.Zero, "SHELLDLL_DefView", string.Empty);
                while (shellp == IntPtr.Zero && progman != IntPtr.Zero)
                {
                    progman = FindWindowEx(IntPtr.Zero, progman, "WorkerW", string.Empty);
                    System.Console.WriteLine("handle is {0}", progman);
                    shellp = FindWindowEx(progman, IntPtr.Zero, "SHELLDLL_DefView", string.Empty);
                }
                desktopPtr = FindWindowEx(shellp, IntPtr.Zero, "SysListView32", null);
            }

            Int32 result = 0;
            // SetParent returns the previous parent, or zero on failure; the value is logged in
            // hex.
            result = SetParent(handle, desktopPtr).ToInt32();

            LogHelper.WriteLog(String.Format("InsertToDesktop {0:X} {1:X}={2:X}", handle, desktopPtr, result));
        }

        public static void UnInsertToDesktopEX(Window wnd)
        {
            UnInsertToDesktopEX(new WindowInteropHelper(wnd).Handle);
        }

        public static void UnInsertToDesktopEX(IntPtr handle)
        {
            // A zero parent makes the desktop window the parent again, which undoes
            // InsertToDesktopEX.
            SetParent(handle, IntPtr.Zero);
        }

        //跟踪打开window
        static Hashtable hashWin = new Hashtable();

        /// <summary>
        /// Shows a single instance per window type. hashWin maps the Type to a WeakReference so a
        /// closed window can be collected, and repeated calls reuse a live instance and activate
        /// it.
        /// </summary>
        internal static void ShowWindow<T>() where T : Window
        {
            var winT = typeof(T);
            WeakReference weakref = null;
            if (hashWin.ContainsKey(winT))
            {
                weakref = (WeakReference)hashWin[winT];
            }
            else
            {
                // First call for this type: the instance is held only weakly, so it may already
                // have been collected by the check below.
                weakref = new WeakReference(Activator.CreateInstance<T>());
                hashWin.Add(winT, weakref);
            }
            Window win = null;
            // The target was collected, so a new instance goes into the same WeakReference and the
            // table entry stays.
            if (!weakref.IsAlive)
            {
                win = Activator.CreateInstance<T>();
                weakref.Target = win;
            }
            else
            {
                win = weakref.Target as Window;
                if (win == null)
                    return;
                // A window that was closed or never shown has no live presentation source or is
                // not loaded. A closed WPF Window cannot be shown again, so a fresh instance takes
                // its place.
                var src = PresentationSource.FromVisual(win);
                if (src == null || src.IsDisposed || !win.IsLoaded)
                {
                    weakref.Target = null;
                    win = Activator.CreateInstance<T>();
                    weakref.Target = win;
                }
            }

            if (win != null)
            {
                try
                {
                    win.Show();
                    win.Activate();
                }
                catch (Exception)
                {
                    // If Show or Activate throws, the type's entry is removed so the next call
                    // starts over with a new reference.
                    hashWin.Remove(winT);
                }
            }
        }
        internal static void TryRelayout(Window curr)
        {
            // For each other tracked live window whose Left, truncated to int, is within 20 of
            // curr's, moves curr 30 right and 30 down. curr.Left changes inside the loop, so later
            // checks use the moved position. With another window at Left 100 and curr at 110, curr
            // moves to 140 and the gap becomes 40.
            foreach (var item in hashWin.Values)
            {
                WeakReference weak = (WeakReference)item;
                if (weak.IsAlive)
                {
                    if (weak.Target != curr
                        && Math.Abs((int)(weak.Target as Window).Left - (int)curr.Left) < 20)
                    {
                        curr.Left += 30;
                        curr.Top += 30;
                    }
                }
            }
        }

        private bool hasChangePrimaryScreenOrientation()
        {
            return true;
        }

        internal static void SetExPopupStyle(Window mainWindow)
        {

            // Two read-modify-write passes on the same extended-style index. The first clears
            // WS_EX_APPWINDOW and sets WS_EX_WINDOWEDGE; the second re-reads, so it builds on that
            // result, then clears WS_EX_ACCEPTFILES and sets WS_EX_TOOLWINDOW. All other bits are
            // kept.
            WindowInteropHelper helper = new WindowInteropHelper(mainWindow);
            int exStyle = WindowsStyleAPI.GetWindowLong(helper.Handle, -20);
            exStyle &= ~(int)WindowsStyleAPI.ExtendedWindowStyles.WS_EX_APPWINDOW;
            exStyle |= unchecked((int)WindowsStyleAPI.ExtendedWindowStyles.WS_EX_WINDOWEDGE);
            WindowsStyleAPI.SetWindowLong(helper.Handle, -20, (IntPtr)exStyle);

            int toolExStyle = WindowsStyleAPI.GetWindowLong(helper.Handle, -20);
            toolExStyle &= ~(int)WindowsStyleAPI.ExtendedWindowStyles.WS_EX_ACCEPTFILES;
            toolExStyle |= (int)WindowsStyleAPI.ExtendedWindowStyles.WS_EX_TOOLWINDOW;
            WindowsStyleAPI.SetWindowLong(helper.Handle, -20, (IntPtr)toolExStyle);

        }

        internal static void SetExStyle(Window mainWindow)
        {

            // Adds WS_EX_TOOLWINDOW while keeping the other extended-style bits; a tool window is
            // left off the taskbar.
            WindowInteropHelper helper = new WindowInteropHelper(mainWindow);

            int exStyle = WindowsStyleAPI.GetWindowLong(helper.Handle, -20);
            exStyle |= (int)WindowsStyleAPI.ExtendedWindowStyles.WS_EX_TOOLWINDOW;
            WindowsStyleAPI.SetWindowLong(helper.Handle, -20, (IntPtr)exStyle);

        }

        /// <summary>
        /// OR-ing in style allows several flags at once, and setting a bit that is already set
        /// changes nothing.
        /// </summary>
        internal static void SetExStyle(IntPtr handle, WindowsStyleAPI.ExtendedWindowStyles style)
        {
            int exStyle = WindowsStyleAPI.GetWindowLong(handle, -20);
            exStyle |= (int)style;
            WindowsStyleAPI.SetWindowLong(handle, -20, (IntPtr)exStyle);
        }
        /// <summary>
        /// Clears only the bits in style; clearing a bit that is already unset leaves the value as
        /// it was.
        /// </summary>
        internal static void UnSetExStyle(IntPtr handle, WindowsStyleAPI.ExtendedWindowStyles style)
        {
            int exStyle = WindowsStyleAPI.GetWindowLong(handle, -20);
            exStyle &= ~(int)style;
            WindowsStyleAPI.SetWindowLong(handle, -20, (IntPtr)exStyle);
        }

        internal static bool ContainPop()
        {
            // True when any of four window types opened through ShowWindow is alive and loaded.
            // The types are checked in order, stopping at the first hit; windows opened any other
            // way are not seen.
            bool bContain = false;
            bContain = ContainWindow<PopWindow>();
            if (bContain)
                return true;
            bContain = ContainWindow<WSkinMng>();
            if (bContain)
                return true;
            bContain = ContainWindow<WProcessAcc>();
            if (bContain)
                return true;
            bContain = ContainWindow<SpeedBall.Widget.WRightMenu>();
            if (bContain)
                return true;
            return bContain;
        }
        private static bool ContainWindow<T>() where T : Window
        {
            // Reads hashWin without creating anything. It returns false if the type was never
            // shown, its instance was collected, or the instance is not loaded.
            var winT = typeof(T);
            WeakReference weakref = null;
            if (hashWin.ContainsKey(winT))
            {
                weakref = (WeakReference)hashWin[winT];
            }
            else
            {
                return false;
            }
            Window win = null;
            if (!weakref.IsAlive)
            {
                return false;
            }
            else
            {
                win = weakref.Target as Window;
                if (win == null)
                    return false;
                if (!win.IsLoaded)
                {
                    return false;
                }
                return true;
            }
        }
        //横竖
        enum ScreenOrientation
        {
            portrait = 0,
            landscape,
        }

        /// <summary>
        /// Values 0 to 3 are what locationSettingWnd receives as nType, cast to int.
        /// </summary>
        enum WindowDirection
        {
            Left = 0,
            Top,
            Right,
            Bottom,
        }
    }
}
