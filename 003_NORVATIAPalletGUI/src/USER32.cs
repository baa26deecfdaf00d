/*
 * Declares Win32 user32.dll entry points for this assembly: message sending, device contexts,
 * window geometry and painting, window styles and system-menu edits. Every declaration sets
 * SetLastError, so after a failing call Marshal.GetLastWin32Error returns the Win32 error code.
 * CharSet.Auto selects the Unicode variants on current Windows.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace NORVATIA.PalletGUI
{
	/// <summary>
	/// Holds only static externs; callers pass raw window handles and must release what they
	/// receive.
	/// </summary>
	internal class USER32
	{	// API & Macro
		[DllImport("user32.dll", SetLastError=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// Each DC obtained from GetDC or GetWindowDC must be returned with ReleaseDC for the same
		/// window handle, or the DC leaks.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern IntPtr GetDC(IntPtr hwnd);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern IntPtr ReleaseDC(IntPtr hwnd, IntPtr hDC);
		/// <summary>
		/// Unlike GetDC, the DC returned here covers the whole window, including the nonclient area
		/// such as borders and title bar.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern IntPtr GetWindowDC(IntPtr handle);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern int FillRect(IntPtr hDC, ref RECT rcRect, IntPtr hBrush);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool ClientToScreen(IntPtr hwnd, ref POINT lpPoint);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern IntPtr GetParent(IntPtr hwnd);
		[DllImport("user32.dll", SetLastError=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool GetWindowRect(IntPtr hwnd, [In, Out] ref Rectangle rect);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool ValidateRect(IntPtr hwnd, ref Rectangle rect);
		/// <summary>
		/// maxCount is the buffer length in characters; the result is the number of characters
		/// copied, or 0 on failure.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern int GetClassName(IntPtr hwnd, char[] className, int maxCount);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern IntPtr GetWindow(IntPtr hwnd, int uCmd);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool IsWindowVisible(IntPtr hwnd);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern int GetClientRect(IntPtr hwnd, ref RECT lpRect);
		/// <summary>
		/// This overload writes into a System.Drawing.Rectangle; the one above writes into RECT.
		/// </summary>
		[DllImport("user32.dll", SetLastError=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern int GetClientRect(IntPtr hwnd, [In, Out] ref Rectangle rect);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool MoveWindow(IntPtr hwnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool UpdateWindow(IntPtr hwnd);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool InvalidateRect(IntPtr hwnd, ref Rectangle rect, bool bErase);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool DestroyWindow(IntPtr hwnd);
		/// <summary>
		/// index selects the window value, such as the style or extended style; SetWindowLong
		/// returns the previous value.
		/// </summary>
		[DllImport("user32.dll", SetLastError=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern int GetWindowLong(IntPtr hwnd, int index);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern int SetWindowLong(IntPtr hwnd, int index, int newLong);
		/// <summary>
		/// With bRevert 0 this returns the current system menu, which can then be edited with
		/// RemoveMenu and EnableMenuItem; a nonzero value resets the menu to its default.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern IntPtr GetSystemMenu(IntPtr hWnd, int bRevert);
		/// <summary>
		/// wFlags decides whether nPosition is read as a zero-based position or as a command
		/// identifier.
		/// </summary>
		[DllImport("user32.dll", SetLastError=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool RemoveMenu(IntPtr hMenu, int nPosition, int wFlags);
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool EnableMenuItem(IntPtr hMenu, int nPosition, int wFlags);
	}
}
