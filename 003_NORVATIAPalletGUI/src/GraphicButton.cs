/*
 * Draws a Windows Forms button either from per-state images or, when a color mode is chosen, as a
 * rounded two-tone gradient face with an optional white window-control glyph, and copies its
 * DialogResult to the owning form on click. Each state override (normal, roll-over, pushed,
 * invalid) first tries its matching image, falls back to the gradient face when a color mode is
 * set, adds a translucent white or black wash for roll-over and pushed, and then draws the mark on
 * top. Text is filled as an outlined path instead of being drawn by the default text renderer.
 * Each appearance property setter calls Invalidate so the next paint picks up the change, and the
 * mark and text drawers restore the Graphics modes they alter before returning.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace NORVATIA.PalletGUI
{
	/// <summary>
	/// Implements IButtonControl so a form can use it as its accept or cancel button; the toolbox
	/// shows the standard Button bitmap for it.
	/// </summary>
	[ToolboxBitmapAttribute(typeof(Button))]
	public class GraphicButton : NORVATIA.PalletGUI.CustomButtonBase, System.Windows.Forms.IButtonControl
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// ボタンの描画に利用する色情報を表します。
		/// </summary>
		public enum ButtonColorMode : int
		{
			/// <summary>ボタンを描画しない</summary>
			None = 0,
			/// <summary>MetroStyle blue</summary>
			Blue,
			/// <summary>MetroStyle red</summary>
			Red,
			/// <summary>MetroStyle green</summary>
			Green,
			/// <summary>MetroStyle orange</summary>
			Orange,
		}
		/// <summary>
		/// ボタンの描画に利用するスタイルを表します。
		/// </summary>
		public enum ButtonDrawMark : int
		{
			/// <summary>ボタンを描画しない</summary>
			None = 0,
			/// <summary>×</summary>
			Quit,
			/// <summary>□</summary>
			Normal,
			/// <summary>－</summary>
			Minimize,
			/// <summary>∧</summary>
			Maximize,
		}
		/// <summary>ボタン角の半径(px)</summary>
		private const int buttonRound = 5;
		/// <summary>ボタンを描画する色モード</summary>
		private GraphicButton.ButtonColorMode buttonColorMode = GraphicButton.ButtonColorMode.None;
		/// <summary>ボタンを描画するマーク</summary>
		private GraphicButton.ButtonDrawMark buttonDrawMark = GraphicButton.ButtonDrawMark.None;
		/// <summary>ボタンのリソース画像（通常時）</summary>
		private Image imageNormal = null;
		/// <summary>ボタンのリソース画像（ロールオーバー時</summary>
		private Image imageRollOver = null;
		/// <summary>ボタンのリソース画像（押したとき）</summary>
		private Image imagePushed = null;
		/// <summary>ボタンのリソース画像（無効時）</summary>
		private Image imageInvalid = null;
		/// <summary>ボタンを押した時にForm.DialogResultを設定する値</summary>
		private DialogResult dialogResult;
		
		/// <summary>テキストを輪郭取る設定</summary>
		private bool textEdgeDraw = false;
		/// <summary>テキスト輪郭サイズ</summary>
		private int textEdgeSize = 2;
		/// <summary>テキスト輪郭色</summary>
		private Color textEdgeColor = Color.White;
		/// <summary>ボタン無効化時の文字色</summary>
		private Color disabledForeColor = Color.FromArgb(127,127,127);
	
		public GraphicButton()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The container is disposed only on an explicit Dispose, never on the finalizer path,
			// where other managed objects may already be gone.
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
		#region プロパティ
		/// <summary>
		/// Formの DialogResult の値を指定します。
		/// </summary>
		[BrowsableAttribute(false), DefaultValueAttribute(DialogResult.None)]
		public virtual DialogResult DialogResult 
		{
			get
			{
				return this.dialogResult;
			}
			set
			{
				// Rejects values outside DialogResult, e.g. (DialogResult)99, with
				// InvalidEnumArgumentException, so OnClick can only copy a defined value onto the
				// form.
				if (!Enum.IsDefined(typeof(System.Windows.Forms.DialogResult),  value)) 
				{
					throw new System.ComponentModel.InvalidEnumArgumentException("value", unchecked((int) value), typeof(DialogResult));
				}
				this.dialogResult = value;
			}
		}
		/// <summary>
		/// 描画するボタンスタイルの色を指定します。None の時は指定されたボタン画像が表示されます。
		/// </summary>
		/// <remarks>Emptyに変更しても描画されないので、値を明示しようにしておく</remarks>
		[CategoryAttribute("拡張設定"), Description("描画するボタンスタイルの色を指定します。None の時は指定されたボタン画像が表示されます。"), BrowsableAttribute(true),DefaultValueAttribute(ButtonColorMode.None)]
		public virtual GraphicButton.ButtonColorMode ButtonColor
		{
			get
			{
				return this.buttonColorMode;
			}
			set
			{
				// Choosing Blue, Red, Green or Orange makes _DrawButtonImage return false, so the
				// per-state images are ignored; choosing None switches back to them.
				this.buttonColorMode = value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// Disable ForeColor
		/// </summary>
		[CategoryAttribute("拡張設定"), Description("Disable ForeColor"), BrowsableAttribute(true)]
		public virtual Color DisableForeColor
		{
			get
			{
				return this.disabledForeColor;
			}
			set
			{
				this.disabledForeColor = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// ボタンに描画するマークを指定します。
		/// </summary>
		/// <remarks>Emptyに変更しても描画されないので、値を明示しようにしておく</remarks>
		[CategoryAttribute("拡張設定"), Description("ボタンに描画するマークを指定します。"), BrowsableAttribute(true),DefaultValueAttribute(ButtonDrawMark.None)]
		public virtual GraphicButton.ButtonDrawMark ButtonMark
		{
			get
			{
				return this.buttonDrawMark;
			}
			set
			{
				this.buttonDrawMark = value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// ボタンが通常状態の画像を指定します。
		/// </summary>
		[CategoryAttribute("拡張設定"), Description("ボタンが通常状態の画像を指定します。"), BrowsableAttribute(true),DefaultValueAttribute(null)]
		public virtual Image ImageNormalState
		{
			get
			{
				return this.imageNormal;
			}
			set
			{
				this.imageNormal = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// カーソルがボタンの上に来たときの画像を指定します。
		/// </summary>
		[CategoryAttribute("拡張設定"), Description("カーソルがボタンの上に来たときの画像を指定します。"), BrowsableAttribute(true), DefaultValueAttribute(null)]
		public virtual Image ImageRollOverState
		{
			get
			{
				return this.imageRollOver;
			}
			set
			{
				this.imageRollOver = value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// ボタンを押したときの画像を指定します。
		/// </summary>
		[CategoryAttribute("拡張設定"), Description("ボタンを押したときの画像を指定します。"), BrowsableAttribute(true), DefaultValueAttribute(null)]
		public virtual Image ImagePushedState
		{
			get
			{
				return this.imagePushed;
			}
			set
			{
				this.imagePushed = value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// ボタンが無効状態の時の画像を指定します。
		/// </summary>
		[CategoryAttribute("拡張設定"), Description("ボタンが無効状態の時の画像を指定します。"), BrowsableAttribute(true), DefaultValueAttribute(null)]
		public virtual Image ImageInvalidState
		{
			get
			{
				return this.imageInvalid;
			}
			set
			{
				this.imageInvalid = value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// ボタンに描画するテキストを縁取って描画するかどうかを指定します。
		/// </summary>
		[CategoryAttribute("拡張設定"), Description("ボタンに描画するテキストを縁取って描画するかどうかを指定します。"), BrowsableAttribute(true),DefaultValueAttribute(false)]
		public virtual bool TextEdgeDraw
		{
			get
			{
				return this.textEdgeDraw;
			}
			set
			{
				this.textEdgeDraw = value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// ボタンに描画するテキストを縁取るサイズを指定します。
		/// </summary>
		[CategoryAttribute("拡張設定"), Description("ボタンに描画するテキストを縁取るサイズを指定します。"), BrowsableAttribute(true),DefaultValueAttribute(2)]
		public virtual int TextEdgeSize
		{
			get
			{
				return this.textEdgeSize;
			}
			set
			{
				this.textEdgeSize = value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// ボタンに描画するテキストを縁取るカラーを指定します。
		/// </summary>
		[CategoryAttribute("拡張設定"), Description("ボタンに描画するテキストを縁取るカラーを指定します。"), BrowsableAttribute(true),DefaultValueAttribute(typeof(Color), "White")]
		public virtual Color TextEdgeColor
		{
			get
			{
				return this.textEdgeColor;
			}
			set
			{
				this.textEdgeColor = value;
				this.Invalidate();
			}
		}
		#endregion

		#region プライベートメソッド
		/// <summary>
		/// ボタンの色情報を返します。
		/// </summary>
		private Color[] _GetButtonFrameColors(GraphicButton.ButtonColorMode mode)
		{
			// A disabled button gets the gray default palette whatever mode is passed, because the
			// mode is overwritten before the switch.
			if (!this.Enabled)
				mode = ButtonColorMode.None;
			// Each palette has four colors matched to the blend positions 0, 0.5, 0.5, 1 in
			// _DrawButtonBase: the first pair shades the top half, the second pair the bottom
			// half, with a hard step at the middle. Undefined enum values fall to the gray
			// default.
			switch (mode)
			{
					#region MetroStyleGradationColor
				case ButtonColorMode.Blue:
					return new Color[]{Color.FromArgb(077,115,195), Color.FromArgb(077,115,195), Color.FromArgb(069,112,173), Color.FromArgb(040,091,147)};
				case ButtonColorMode.Red:
					return new Color[]{Color.FromArgb(195,098,077), Color.FromArgb(195,098,077), Color.FromArgb(171,075,067), Color.FromArgb(149,046,042)};
				case ButtonColorMode.Green:
					return new Color[]{Color.FromArgb(077,195,088), Color.FromArgb(077,195,088), Color.FromArgb(068,171,067), Color.FromArgb(47,149,42)};
				case ButtonColorMode.Orange:
					return new Color[]{Color.FromArgb(253,171,018), Color.FromArgb(253,171,018), Color.FromArgb(225,145,038), Color.FromArgb(194,102,000)};
				default:
					return new Color[]{Color.FromArgb(136,136,136), Color.FromArgb(136,136,136), Color.FromArgb(119,119,119), Color.FromArgb(95,95,95)};
					#endregion
			}
		}
		/// <summary>
		/// Returns the inner face palette, painted 1 px inside the frame palette; it follows the
		/// same disabled and default rules as _GetButtonFrameColors.
		/// </summary>
		private Color[] _GetButtonBaseColors(GraphicButton.ButtonColorMode mode)
		{
			if (!this.Enabled)
				mode = ButtonColorMode.None;
			switch (mode)
			{
					#region MetroStyleGradationColor
				case ButtonColorMode.Blue:
					return new Color[]{Color.FromArgb(131,194,237), Color.FromArgb(085,147,222), Color.FromArgb(057,128,210), Color.FromArgb(044,085,177)};
				case ButtonColorMode.Red:
					return new Color[]{Color.FromArgb(236,128,137), Color.FromArgb(222,092,085), Color.FromArgb(208,063,056), Color.FromArgb(179,069,045)};
				case ButtonColorMode.Green:
					return new Color[]{Color.FromArgb(146,236,128), Color.FromArgb(090,222,085), Color.FromArgb(062,208,056), Color.FromArgb(045,179,58)};
				case ButtonColorMode.Orange:
					return new Color[]{Color.FromArgb(255,169,105), Color.FromArgb(255,163,052), Color.FromArgb(255,143,008), Color.FromArgb(227,153,000)};
				default:
					return new Color[]{Color.FromArgb(182,182,182), Color.FromArgb(153,153,153), Color.FromArgb(132,132,132), Color.FromArgb(112,112,112)};
					#endregion
			}
		}

		/// <summary>
		/// ボタンの大きさを設定します。
		/// </summary>
		private void _SetButtonSize()
		{
			// Sizes the control to the normal image, or to the invalid image when no normal image
			// is set; with neither image the size is left unchanged.
			Image img = this.ImageNormalState != null ? this.ImageNormalState : this.ImageInvalidState;
			if (img != null)
			{
				this.Width = img.Width;
				this.Height = img.Height;
			}
		}

		/// <summary>
		/// ボタン画像をコントロールに描画します。
		/// </summary>
		private bool _DrawButtonImage(System.Drawing.Graphics g, Image img)
		{
			// Returns false only when a color mode is set, which tells the caller to draw the
			// gradient face. With mode None it returns true even when img is null, so a missing
			// image leaves that state unpainted instead of falling back to the face.
			if (this.ButtonColor != ButtonColorMode.None)
				return false;
			if (img != null)
				g.DrawImage(img, 0, 0, this.Width, this.Height);
			return true;
		}
		/// <summary>
		/// ボタン下地をコントロールに描画します。
		/// </summary>
		private void _DrawButtonBase(System.Drawing.Graphics g, GraphicButton.ButtonColorMode mode)
		{
			Color[] frameColors = this._GetButtonFrameColors(mode);
			Color[] baseColors = this._GetButtonBaseColors(mode);
			if (frameColors == null || baseColors == null)
				return;

			// Draws three nested layers: the frame gradient on the full client rect, the face
			// gradient 1 px inside it, then a half-transparent white rounded outline 1 px further
			// in. For example, a 30x20 button gets the frame at (0,0) 30x20, the face at (1,1)
			// 28x18 and the ring at (2,2) 26x16.
			Rectangle r = base.ClientRectangle;
			// Black and White are only placeholders; InterpolationColors replaces them with the
			// four palette colors.
			using (LinearGradientBrush lgb = new LinearGradientBrush(r, Color.Black, Color.White, LinearGradientMode.Vertical))
			{
				ColorBlend cb = new ColorBlend();
				cb.Positions = new float[]{0, 0.5f, 0.5f, 1};
				cb.Colors = frameColors;
				lgb.InterpolationColors = cb;
				UTY.FillRoundRectangle(g, lgb, r, buttonRound);
				// Draws a rectangle of height 1 with its top row one pixel above the middle, so it
				// covers two rows. For a 20 px high rect these are rows 9 and 10, from x = 1 to
				// Width - 2, in the top color.
				using (Pen seam = new Pen(frameColors[0]))
					g.DrawRectangle(seam, new Rectangle(r.Left + 1, r.Top + r.Height / 2 - 1, r.Width - 3, 1));
			}
			r.Inflate(-1, -1);
			using (LinearGradientBrush lgb = new LinearGradientBrush(r, Color.Black, Color.White, LinearGradientMode.Vertical))
			{
				ColorBlend cb = new ColorBlend();
				cb.Positions = new float[]{0, 0.5f, 0.5f, 1};
				cb.Colors = baseColors;
				lgb.InterpolationColors = cb;
				UTY.FillRoundRectangle(g, lgb, r, buttonRound);
				using (Pen seam = new Pen(baseColors[1]))
					g.DrawRectangle(seam, new Rectangle(r.Left + 1, r.Top + r.Height / 2 - 1, r.Width - 3, 1));
			}
			r.Inflate(-1, -1);
			using (Pen ring = new Pen(Color.FromArgb(127, 255, 255, 255)))
				UTY.DrawRoundRectangle(g, ring, r, buttonRound);
		}
		/// <summary>
		/// ボタンにマークを描画します。
		/// </summary>
		private void _DrawButtonMark(System.Drawing.Graphics g, GraphicButton.ButtonDrawMark mark)
		{
			// Positions are fixed pixel offsets from the client edges, so the glyphs scale only
			// loosely with the button size. For a 24x24 button the Quit cross runs from (5,5) to
			// (18,18).
			if (mark == ButtonDrawMark.None)
				return;
			
			// Saves smoothing and pixel-offset modes so they can be put back at the end; otherwise
			// anti-aliasing would leak into later drawing on the same Graphics.
			SmoothingMode current_sm = g.SmoothingMode;
			PixelOffsetMode current_pom = g.PixelOffsetMode;

			Rectangle r = base.ClientRectangle;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.PixelOffsetMode = PixelOffsetMode.Half;
			Pen p = new Pen(Color.White);
			p.StartCap = LineCap.Round;
			p.EndCap = LineCap.Round;
			p.Width = 3f;

			switch (mark)
			{
				case ButtonDrawMark.Quit:
					g.DrawLine(p, new Point(r.Left + 5, r.Top + 5), new Point(r.Right - 6, r.Bottom - 6));
					g.DrawLine(p, new Point(r.Left + 5, r.Bottom - 6), new Point(r.Right - 6, r.Top + 5));
					break;
				case ButtonDrawMark.Normal:
					// Two overlapping rounded squares, each 3/5 of the client size minus 2. For a
					// 25x25 button, w = h = 13, r1 sits upper-right at (8,4) and r2 lower-left at
					// (4,8).
					int w = r.Width * 3 / 5 - 2;
					int h = r.Height * 3 / 5 - 2;
					// The 3 px pen is disposed and replaced by a 2 px pen for the thinner outlines
					// of this glyph.
					p.Dispose();
					p = new Pen(Color.White, 2);
					Rectangle r1 = new Rectangle(r.Right - w - 4, r.Top + 4, w, h);
					Rectangle r2 = new Rectangle(r.Left + 4, r.Bottom - h - 4, w, h);
					// The face is rendered into an offscreen bitmap and its r2 region copied to
					// r2's position. This fills the lower-left square with the face, hiding the
					// part of r1's outline it overlaps, before r2 itself is outlined; drawing r1
					// first is what makes the overlap look stacked.
					Bitmap newimg = new Bitmap(this.Width, this.Height);
					using (Graphics gg = Graphics.FromImage(newimg))
					{
						this._DrawButtonBase(gg, this.buttonColorMode);
					}
					UTY.DrawRoundRectangle(g, p, r1, 3);
					g.DrawImage(newimg, r2.Left, r2.Top, r2, GraphicsUnit.Pixel);
					newimg.Dispose();
					UTY.DrawRoundRectangle(g, p, r2, 3);
					break;
				case ButtonDrawMark.Minimize:
					g.DrawLine(p, new Point(r.Left + 8, r.Bottom - 9), new Point(r.Right - 6, r.Top + 5));
					g.DrawLine(p, new Point(r.Left + 8, r.Bottom - 9), new Point(r.Left + 8, r.Top + 6));
					g.DrawLine(p, new Point(r.Left + 8, r.Bottom - 9), new Point(r.Right - 7, r.Bottom - 9));
					// The pen narrows to 2 px for the last two strokes; the first three strokes
					// keep the 3 px width.
					p.Width = 2f;
					g.DrawLine(p, new Point(r.Left + 4, r.Top + 7), new Point(r.Left + 4, r.Bottom - 6));
					g.DrawLine(p, new Point(r.Left + 5, r.Bottom - 5), new Point(r.Right - 8, r.Bottom - 5));
					break;
				case ButtonDrawMark.Maximize:
					g.DrawLine(p, new Point(r.Left + 5, r.Bottom - 6), new Point(r.Right - 9, r.Top + 8));
					g.DrawLine(p, new Point(r.Right - 9, r.Bottom - 7), new Point(r.Right - 9, r.Top + 8));
					g.DrawLine(p, new Point(r.Left + 6, r.Top + 8), new Point(r.Right - 9, r.Top + 8));
					// Same pattern as Minimize: three 3 px strokes, then two 2 px strokes.
					p.Width = 2f;
					g.DrawLine(p, new Point(r.Left + 7, r.Top + 4), new Point(r.Right - 6, r.Top + 4));
					g.DrawLine(p, new Point(r.Right - 5, r.Top + 5), new Point(r.Right - 5, r.Bottom - 8));
					break;
			}
			p.Dispose();
			g.SmoothingMode = current_sm;
			g.PixelOffsetMode = current_pom;
		}
		#endregion

		#region ボタン描画
		/// <summary>
		/// ボタンサイズ変更時に描画します。
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// サイズ変化の後描画が入らないので紐付け
			this.Invalidate();
		}

		/// <summary>
		/// ボタン描画時（通常）の描画処理
		/// </summary>
		/// <param name="g">描画オブジェクト</param>
		protected override void OnDrawButtonStateNormal(Graphics g)
		{
			// Draws the image first, the gradient face only when a color mode is set, and the mark
			// last so it sits on top of either.
			if (!this._DrawButtonImage(g, this.ImageNormalState))
				this._DrawButtonBase(g, this.buttonColorMode);
			this._DrawButtonMark(g, this.buttonDrawMark);
		}
		/// <summary>
		/// ボタン描画時（ロールオーバー）の描画処理
		/// </summary>
		/// <param name="g">描画オブジェクト</param>
		protected override void OnDrawButtonStateRollOver(Graphics g)
		{
			if (!this._DrawButtonImage(g, this.ImageRollOverState))
			{
				this._DrawButtonBase(g, this.buttonColorMode);
				// A white wash at alpha 63 over the same rounded shape lightens the face for
				// roll-over; it is applied only to the gradient face, never to images.
				using (SolidBrush light = new SolidBrush(Color.FromArgb(63, 255, 255, 255)))
					UTY.FillRoundRectangle(g, light, ClientRectangle, buttonRound);
			}
			this._DrawButtonMark(g, this.buttonDrawMark);
		}
		/// <summary>
		/// ボタン描画時（押下）の描画処理
		/// </summary>
		/// <param name="g">描画オブジェクト</param>
		protected override void OnDrawButtonStatePushed(Graphics g)
		{
			if (!this._DrawButtonImage(g, this.ImagePushedState))
			{
				this._DrawButtonBase(g, this.buttonColorMode);
				// A black wash at alpha 63 darkens the face for the pushed state; images are left
				// as they are.
				using (SolidBrush dark = new SolidBrush(Color.FromArgb(63, 0, 0, 0)))
					UTY.FillRoundRectangle(g, dark, ClientRectangle, buttonRound);
			}
			this._DrawButtonMark(g, this.buttonDrawMark);
		}
		/// <summary>
		/// ボタン描画時（無効）の描画処理
		/// </summary>
		/// <param name="g">描画オブジェクト</param>
		protected override void OnDrawButtonStateInvalid(Graphics g)
		{
			if (!this._DrawButtonImage(g, this.ImageInvalidState))
				this._DrawButtonBase(g, GraphicButton.ButtonColorMode.None);
			this._DrawButtonMark(g, this.buttonDrawMark);
		}
		/// <summary>
		/// ボタンのテキスト（Button.Text描画イベント）に描画します。
		/// </summary>
		/// <param name="g">描画オブジェクト</param>
		/// <param name="rcText">テキスト描画位置</param>
		/// <param name="strFormat">描画スタイル</param>
		/// <returns>文字列描画完了したら true 既定の描画処理を実行する時は false</returns>
		protected override bool OnDrawButtonText(Graphics g, Rectangle rcText, StringFormat strFormat)
		{
			// Saves smoothing, pixel-offset and text-rendering modes, then restores them before
			// returning. The glyph path uses Font.Height, the line spacing in pixels, as its em
			// size.
			SmoothingMode	current_sm = g.SmoothingMode;
			PixelOffsetMode	current_pom = g.PixelOffsetMode;
			TextRenderingHint current_trh = g.TextRenderingHint;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.TextRenderingHint = TextRenderingHint.AntiAlias;
			// 文字列を描画
			using (GraphicsPath gp =new GraphicsPath())
			{
				// ※フォントサイズを適切に指定する事
				gp.AddString(this.Text, this.Font.FontFamily, (int)this.Font.Style, this.Font.Height, rcText, strFormat);
				// The edge is stroked before the fill, so the fill covers the inner half of the
				// pen and only the outer half shows. With TextEdgeSize 2, about 1 px of edge
				// appears outside each glyph.
				if (this.TextEdgeDraw)
					using (Pen edge = new Pen(this.TextEdgeColor, this.TextEdgeSize))
						g.DrawPath(edge, gp);
				// Disabled text is filled with DisableForeColor rather than ForeColor; the edge
				// color does not change with Enabled.
				if (this.Enabled) {
					using (SolidBrush fill = new SolidBrush(this.ForeColor))
						g.FillPath(fill, gp);
				}
				else {
					using (SolidBrush fill = new SolidBrush(this.DisableForeColor))
						g.FillPath(fill, gp);
				}
			}
			g.SmoothingMode = current_sm;
			g.PixelOffsetMode = current_pom;
			g.TextRenderingHint = current_trh;
			return true;	// 既定の描画処理をキャンセル
		}
		/// <summary>
		/// ボタンの Focus状態を描画します。
		/// </summary>
		/// <param name="g">描画オブジェクト</param>
		protected override void OnDrawButtonFocused(Graphics g)
		{
			// The focus rectangle is inset 5 px on every side; a 40x24 button gives a 30x14
			// rectangle at (5,5).
			Rectangle r = new Rectangle(5, 5, this.Width - 10, this.Height - 10);
			ControlPaint.DrawFocusRectangle(g, r, this.ForeColor, this.BackColor);
		}
		#endregion

		/// <summary>
		///  ボタンをクリックした時の処理
		///  DialogResultを (親)Form に通知します。
		///  ボタンの状態変化をアクセシビリティクライアントに通知します。
		/// </summary>
		protected override void OnClick(System.EventArgs e)
		{
			// Writes DialogResult onto the owning form before Click is raised; on a modal dialog a
			// value other than None closes it. None is written too, which overwrites any result
			// set earlier. With no owning form nothing is set.
			Form f = this.FindForm();
			if (f != null)
				f.DialogResult = this.dialogResult;
			// ボタンの状態を更新する
			base.AccessibilityNotifyClients(AccessibleEvents.StateChange, -1);
			base.AccessibilityNotifyClients(AccessibleEvents.NameChange, -1);
			// 親クラス呼び出し
			base.OnClick(e);
		}
		/// <summary>
		/// 既定のボタンであるかどうかの通知を受け取ります。何も処理しません。
		/// </summary>
		/// <param name="value">既定のボタンであれば true</param>
		public virtual void NotifyDefault(bool value)
		{

		}
		/// <summary>
		/// ボタンのClickイベントを発生させます。
		/// </summary>
		public void PerformClick()
		{
			// Goes straight to OnClick with no Enabled or Visible check, so the form's
			// DialogResult is set and Click is raised in any state.
			this.OnClick(EventArgs.Empty);
		}
	}
}
