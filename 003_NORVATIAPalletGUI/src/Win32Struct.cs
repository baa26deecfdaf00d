using System;
using System.Runtime.InteropServices;

namespace NORVATIA.PalletGUI
{
	/// <summary>
	/// Win32 RECT (USER32.FillRect, GetClientRect).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	/// <summary>
	/// Win32 POINT (USER32.ClientToScreen).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct POINT
	{
		public int x;
		public int y;
	}
}
