/*
 * Declares P/Invoke entry points into gdi32.dll for copying pixel blocks, making solid brushes and
 * memory device contexts, selecting GDI objects, freeing them, and drawing ANSI text. The handles
 * that CreateSolidBrush and CreateCompatibleDC return belong to the caller, who must free them
 * with DeleteObject or DeleteDC. SetLastError lets a failed call be looked up with
 * Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NORVATIA.PalletGUI
{
	internal class GDI32
	{
		[DllImport("gdi32.dll", EntryPoint = "BitBlt", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern bool BitBlt(IntPtr hdcDst, int xDst, int yDst, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rasterOp);

		[DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern IntPtr CreateSolidBrush(int crColor);

		[DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

		[DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObj);

		[DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern int DeleteDC(IntPtr hDC);

		[DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern int DeleteObject(IntPtr hObj);

		/// <summary>
		/// The string is marshalled as single-byte ANSI text, so cbString is its count of
		/// characters.
		/// </summary>
		[DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern bool TextOutA(IntPtr hDC, int nXStart, int nYStart, string lpString, int cbString);

		/// <summary>
		/// Pass this as rasterOp so that source pixels overwrite the destination unchanged.
		/// </summary>
		public const int SRCCOPY = 0xCC0020;//BitBlt rater-opperation
	}
}
