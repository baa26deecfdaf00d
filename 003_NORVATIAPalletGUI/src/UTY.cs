/*
 * Static helpers that change a form's window style bits and system menu through USER32 wrappers,
 * plus small integer, string and mouse-coordinate utilities and GDI+ rounded-rectangle drawing.
 * The window helpers need a form whose handle already exists. The drawing helpers switch the
 * Graphics object to anti-aliasing and restore its earlier smoothing and pixel-offset modes before
 * returning.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace NORVATIA.PalletGUI
{
	internal class UTY
	{
		/// <summary>
		/// Win32 message identifiers for mouse moves, left-button press and release, and the mouse
		/// leaving the window.
		/// </summary>
		public const int WM_MOUSEMOVE   = 0x0200;
		public const int WM_LBUTTONDOWN = 0x0201;
		public const int WM_LBUTTONUP   = 0x0202;
		public const int WM_MOUSELEAVE  = 0x02A3;

		/// <summary>
		/// System Menu Enabled
		/// </summary>
		/// <param name="form"></param>
		/// <param name="enabled"></param>
		public static void SystemMenuEnabled(Form form, bool enabled)
		{
			const int WS_SYSMENU     = 0x00080000;
			const int WS_MINIMIZEBOX = 0x00020000;
			const int WS_MAXIMIZEBOX = 0x00010000;
			const int GWL_STYLE     = (-16);
			// The current style is read first so that only the three caption-button bits change
			// and every other style bit is kept.
			int  lStyle = USER32.GetWindowLong(form.Handle, GWL_STYLE);

			int tgStyle = WS_SYSMENU | WS_MINIMIZEBOX | WS_MAXIMIZEBOX;
			
			if(enabled == true) 
				lStyle |= tgStyle;
			else
                lStyle &= ~tgStyle;

			USER32.SetWindowLong(form.Handle, GWL_STYLE, lStyle); 
		}

		/// <summary>
		/// System Menu Setting
		/// </summary>
		/// <param name="form"></param>
		/// <param name="blMin"></param>
		/// <param name="blMax"></param>
		/// <param name="blClose"></param>
		public static void SystemMenuSetting(Form form, bool blMin, bool blMax, bool blClose)
		{
			const int SC_MOVE		= 61456;
			const int MF_BYCOMMAND  = 0x00000000;
			const int SC_SIZE		= 61440;
			const int SC_MINIMIZE   = 61472;
			const int SC_MAXIMIZE   = 61488;
			const int SC_CLOSE      = 61536;

			// Passing 0 asks for the window's own system menu so it can be edited.
			IntPtr hMenu = USER32.GetSystemMenu(form.Handle, 0);
			// Move and Size are removed whatever the flags say, so the window cannot be moved or
			// resized from its system menu.
			USER32.RemoveMenu(hMenu, SC_MOVE, MF_BYCOMMAND);
			USER32.RemoveMenu(hMenu, SC_SIZE, MF_BYCOMMAND); //drag size
						
			if(blMin == false) 
				USER32.RemoveMenu(hMenu, SC_MINIMIZE, MF_BYCOMMAND); // remove min default button

			if(blMax == false)
				USER32.RemoveMenu(hMenu, SC_MAXIMIZE, MF_BYCOMMAND); // remove max default button

			if(blClose == false) 
				USER32.RemoveMenu(hMenu, SC_CLOSE, MF_BYCOMMAND); // remove close default button

		}

		public static int Max(int left, int right)
		{
			return (left < right)? right : left;
		}
		
		public static int Min(int left, int right)
		{
			return (left > right)? right : left;
		}

		public static int CountChar(string str, char ch)
		{
			int  n=0;
			int  i=0;

			// Each search starts one past the last hit, so "a,,b" with ',' gives 2, and an empty
			// string gives 0.
			while((i=str.IndexOf(ch,i))>=0)
			{
				n++;
				i++;
			}
			return n;
		}

		public static void ResizeRectangle(ref Rectangle rect, int width, int height)
		{
			rect.Width = rect.Width + width;
			rect.Height = rect.Height + height;
		}

		public static Point LParamToMousePoint(IntPtr LParam)
		{
			// The low 16 bits hold x and the high 16 bits hold y, so an lParam of 0x00500020 gives
			// (32, 80).
			return new Point(((int)LParam & 0xFFFF), (int)((uint)(int)LParam>>0x10));
		}

		public static StringFormat StringFormat(StringAlignment align, StringAlignment lineAlign)
		{
			StringFormat format = new StringFormat();
			format.Alignment = align;
			format.LineAlignment =  lineAlign;
			return format;
		}

		public static GraphicsPath CreateRectanglePath(Rectangle rect, int r)
		{
			GraphicsPath path = new GraphicsPath();
			// The rectangle is a copy, so shrinking it by one pixel per side does not change the
			// caller's value.
			rect.Inflate( -1, -1);
			path.AddLine(rect.Left + r, rect.Top, rect.Right - r, rect.Top);
			// AddArc takes the size of a bounding box, so the radius is doubled to a diameter.
			r *= 2;
			int left = rect.Left;
			int top = rect.Top;
			int right = rect.Right - r;
			int bottom = rect.Bottom - r;
			path.AddArc(right, top, r, r, 270, 90);
			path.AddArc(right, bottom, r, r, 0, 90);
			path.AddArc(left, bottom, r, r, 90, 90);
			path.AddArc(left, top, r, r, 180, 90);
			// The caller owns the returned path and must dispose it.
			return path;
		}

		public static void DrawRoundRectangle(Graphics g, Pen pen, Rectangle rect, int r)
		{
			if(g == null || pen == null) return;
			SmoothingMode oldSmoothing = g.SmoothingMode;
			PixelOffsetMode oldOffset = g.PixelOffsetMode;
			GraphicsPath path = new GraphicsPath();
            
			// A radius below 1 is raised to 1 so the arcs always have a size.
			if(r < 1) r = 1;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.PixelOffsetMode = PixelOffsetMode.HighSpeed;
			// The pen is drawn on the right and bottom edges, so shrinking the size by one keeps
			// the outline inside the rectangle. For example, (0,0,100,50) with r=5 becomes 99 by
			// 49, with a top line from x=5 to x=94.
			rect.Width -= 1;
			rect.Height -= 1;
			path.AddLine(rect.Left + r, rect.Top, rect.Right - r, rect.Top);

			r *= 2;

			path.AddArc(rect.Right - r, rect.Top, r, r, 270, 90);
			path.AddArc(rect.Right - r, rect.Bottom - r, r, r, 0, 90);
			path.AddArc(rect.Left, rect.Bottom - r, r, r, 90, 90);
			path.AddArc(rect.Left, rect.Top, r, r, 180, 90);

			g.DrawPath(pen, path);
			path.Dispose();
			g.SmoothingMode = oldSmoothing;
			g.PixelOffsetMode = oldOffset;
		}

		public static void FillRoundRectangle(Graphics g, Brush brush, Rectangle rect, int r)
		{
			if(g == null || brush == null) return;
			SmoothingMode oldSmoothing = g.SmoothingMode;
			PixelOffsetMode oldOffset = g.PixelOffsetMode;
			GraphicsPath path = new GraphicsPath();

			if(r < 1) r = 1;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			// Unlike DrawRoundRectangle, this moves all four edges inward, so the fill sits one
			// pixel inside the outline.
			rect.Inflate(-1, -1);
			r *= 2;

			path.AddArc(rect.Right - r, rect.Top, r, r, 270, 90);
			path.AddArc(rect.Right - r, rect.Bottom - r, r, r, 0, 90);
			path.AddArc(rect.Left, rect.Bottom - r, r, r, 90, 90);
			path.AddArc(rect.Left, rect.Top, r, r, 180, 90);


			g.FillPath(brush, path);
			path.Dispose();
			g.SmoothingMode = oldSmoothing;
			g.PixelOffsetMode = oldOffset;
		}

		public static void SetPixel(Graphics g, int x, int y, Color col)
		{
			// GDI+ has no pixel call on Graphics, so a 1×1 rectangle is filled instead.
			using (SolidBrush brush = new SolidBrush(col))
				g.FillRectangle(brush, new Rectangle(new Point(x, y), new Size(1,1)));
		}
	}
}
