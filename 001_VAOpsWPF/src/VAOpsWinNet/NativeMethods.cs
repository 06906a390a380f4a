/*
 * Gathers P/Invoke declarations for user32 window, focus and coordinate calls, with the message,
 * flag and style values passed to them and the RECT and POINT layouts they fill. Every member is
 * static and none holds state, so the calls may be made in any order.
 */
using System;
using System.Runtime.InteropServices;

namespace VAOpsWinNet
{
    /// <summary>
    /// The user32 calls and constants the pages use.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Sent to a window, this message returns its UI state bits; UISF_HIDEFOCUS set in the
        /// result means focus rectangles are hidden.
        /// </summary>
        public const int WM_QUERYUISTATE = 0x0129;
        public const int UISF_HIDEFOCUS = 0x1;
        public const uint GA_PARENT = 1;
        /// <summary>
        /// Window style bits; each is one flag within a window's style value, so they are tested
        /// with a bitwise AND.
        /// </summary>
        public const uint WS_VISIBLE = 0x10000000;
        public const uint WS_CHILD = 0x40000000;

        /// <summary>
        /// Sequential layout keeps the four ints in Win32 RECT order, so user32 can fill the struct
        /// directly through an out parameter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public int X { get { return Left; } }
            public int Y { get { return Top; } }
            /// <summary>
            /// Right and Bottom are exclusive edges: Left 10 and Right 110 give a width of 100.
            /// </summary>
            public int Width { get { return Right - Left; } }
            public int Height { get { return Bottom - Top; } }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// System.Drawing.Point is two ints, X then Y, so it is passed by value with the same
        /// layout as a Win32 POINT.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(System.Drawing.Point point);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsChild(IntPtr hWndParent, IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetAncestor(IntPtr hWnd, uint flags);

        [DllImport("user32.dll")]
        public static extern IntPtr GetNextDlgTabItem(IntPtr hDlg, IntPtr hCtl, [MarshalAs(UnmanagedType.Bool)] bool previous);

        /// <summary>
        /// The high bit of the result, which makes the short negative, is set while the key is
        /// down.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern short GetKeyState(int virtualKey);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetClientRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ScreenToClient(IntPtr hWnd, ref POINT point);
    }
}
