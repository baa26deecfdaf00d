/*
 * An abstract Windows Forms button that tracks its own pressed and hover state from raw mouse
 * messages and leaves the look of each state to derived classes. WndProc turns left-button and
 * mouse-move messages into a change of buttonStatus and calls Invalidate; OnPaint then reads that
 * state. OnPaint draws the background through the matching abstract hook, then the image and text,
 * placed according to TextImageRelation. A non-None ButtonLockStatus overrides the tracked state,
 * and a disabled control paints as Invalid. In toggle mode, a left press flips between Normal and
 * Pushed, and hover tracking is switched off.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace NORVATIA.PalletGUI
{

    /// <summary>
    /// 拡張ボタンコントロールクラス
    /// </summary>
    public abstract class CustomButtonBase : System.Windows.Forms.Control
    {
        /// <summary>
        /// ボタンの状態
        /// </summary>
        public enum ButtonStatus
        {
            /// <summary>
            /// None is the default of both enum fields: the lock value meaning no lock, and the
            /// tracked state before any mouse input. No draw hook handles it, so no state
            /// background is painted while it is in effect.
            /// </summary>
            None,
            Invalid,
            Normal,
            RollOver,
            Pushed,
        }




        /// <summary>
        /// Click は WndProc が WM_LBUTTONUP で発生させるため、Control 標準のクリックを止めます。
        /// </summary>
        protected CustomButtonBase()
        {
            SetStyle(ControlStyles.StandardClick, false);
        }


        #region プロパティ



        /// <summary>
        /// ボタンのテキスト。
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                // Every property setter here ends with Invalidate, so a change shows on the next
                // paint without the caller having to refresh.
                Invalidate();
            }
        }

        /// <summary>
        /// ボタンにステータスをロックし、特定のステータスを表示させます。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(typeof(ButtonStatus), "None")]
        [Category("拡張設定")]
        [Description("ボタンのステータスをロックし、特定の状態を表示させます。")]
        public virtual ButtonStatus ButtonLockStatus
        {
            get	{ return buttonLockStatus; }
            set
            {
                // Any value other than None replaces the tracked state when painting, even when
                // the control is disabled; setting None again returns to normal tracking.
                buttonLockStatus = value;
                Invalidate();
            }
        }

        /// <summary>
        /// ボタンに表示するイメージを指定します。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(null)]
        [Category("拡張設定")]
        [Description("ボタンに表示するイメージを設定します。")]
        public virtual Image ImageIcon
        {
            get	{ return imageIcon; }
            set
            {
                // Null means no image; both the layout and the drawing then skip the image and
                // reserve no space for it.
                imageIcon = value;
                Invalidate();
            }
        }

        /// <summary>
        /// ボタンに表示するイメージのオフセットを指定します。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(typeof(Point), "0,0")]
        [Category("拡張設定")]
        [Description("ボタンに表示するイメージ画像のオフセット値を設定します。")]
        public virtual Point ImageIconOffset
        {
            get	{ return pointIconOffset; }
            set
            {
                // The offset shifts the computed image position and also enlarges the space
                // reserved before the text, because cx and cy start from it.
                pointIconOffset = value;
                Invalidate();
            }
        }

        /// <summary>
        /// ボタンのテキストとイメージの相対場所を指定します。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(null)]
        [Category("拡張設定")]
        [Description("ボタンのテキストに対して相対的なイメージの場所を指定します。")]
        public virtual TextImageRelation TextImageRelation
        {
            get	{ return textImageRelation; }
            set
            {
                // The backing field starts at zero, which is TextImageRelation.Overlay, so an
                // unset control centres both the image and the text.
                textImageRelation = value;
                Invalidate();
            }
        }

        /// <summary>
        /// ボタンのテキストに影をつけて表示する場合にチェックします。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        [Category("拡張設定")]
        [Description("ボタンのテキストを表示する際に影を付けるかどうか指定します。")]
        public virtual bool TextShadow
        {
            get	{ return textShadow; }
            set
            {
                textShadow = value;
                Invalidate();
            }
        }

        /// <summary>
        /// ボタンをトグルモードにするか設定します。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        [Category("拡張設定")]
        [Description("ボタンをトグルモードにするかどうか設定します。")]
        public virtual bool ButtonToggleMode
        {
            get { return buttonToggleMode; }
            set
            {
                // This switch changes how WndProc reacts to input, not how the control is drawn;
                // hover and leave messages are ignored while it is on.
                buttonToggleMode = value;
                Invalidate();
            }
        }

        /// <summary>
        /// ボタンの背景色
        /// </summary>
        [Browsable(false)]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // BackColor is also passed to ControlPaint.DrawImageDisabled as the background for
                // the greyed image, so a change here affects how a disabled image looks.
                base.BackColor = value;
                Invalidate();
            }
        }



        #endregion




        #region ボタンの状態別の描画内容
        /// <summary>
        /// Normal状態の描画
        /// </summary>
        protected abstract void OnDrawButtonStateNormal(Graphics g);

        /// <summary>
        /// RollOver状態の描画
        /// </summary>
        protected abstract void OnDrawButtonStateRollOver(Graphics g);

        /// <summary>
        /// Pushed状態の描画
        /// </summary>
        protected abstract void OnDrawButtonStatePushed(Graphics g);

        /// <summary>
        /// Invalid状態の描画
        /// </summary>
        protected abstract void OnDrawButtonStateInvalid(Graphics g);
        #endregion




        #region Privateメソッド



        /// <summary>
        /// ボタンの状態を描画。
        /// </summary>
        void _DrawButtonState( Graphics g, ButtonStatus state )
        {
            // 指定がある場合には指定ステータスを最優先で描画。
            if (ButtonLockStatus != ButtonStatus.None)
            {
                // The lock is checked first, so a locked Pushed still paints as Pushed when
                // Enabled is false.
                state = ButtonLockStatus;
            }
            else
            {
                // 指定が無く、ボタンの状態がEnabled = falseの場合にはInvalid状態を描画する。
                if (Enabled == false)
                {
                    state = ButtonStatus.Invalid;
                }
            }

            // None, whether tracked or locked, matches no case, so nothing is drawn for the state.
            switch (state)
            {
                case ButtonStatus.Invalid:
                    OnDrawButtonStateInvalid( g );
                    break;

                case ButtonStatus.Normal:
                    OnDrawButtonStateNormal( g );
                    break;

                case ButtonStatus.RollOver:
                    OnDrawButtonStateRollOver( g );
                    break;

                case ButtonStatus.Pushed:
                    OnDrawButtonStatePushed( g );
                    break;
            }
        }


        /// <summary>
        /// イメージとテキストのレイアウトを設定します。
        /// </summary>
        /// <param name="ptImage">イメージの座標を格納する変数。</param>
        /// <param name="rcText">テキストの座標を格納する変数。</param>
        /// <param name="strFormat">テキストの描画フォーマットを格納する変数。</param>
        void _GetImageTextXY(ref Point ptImage, ref Rectangle rcText, ref StringFormat strFormat)
        {
            // イメージの場所を決める。
            int cx, cy;
            // cx and cy start as the offset and, when an image exists, grow by its size; the text
            // cases use them as the width or height taken up by the image.
            cx = ImageIconOffset.X;
            cy = ImageIconOffset.Y;
            ptImage.X = cx;
            ptImage.Y = cy;

            // The text rectangle is zeroed first, so it stays empty if Text is null or the
            // relation matches no case.
            rcText.X = rcText.Y = 0;
            rcText.Width = rcText.Height = 0;

            if (ImageIcon != null)
            {
                cx += ImageIcon.Width;
                cy += ImageIcon.Height;

                switch (TextImageRelation)
                {
                    case TextImageRelation.Overlay:
                        // Example for Overlay, with a 100x40 control, a 16x16 image and a zero
                        // offset: X = (100-16)/2 = 42 and Y = (40-16)/2 = 12.
                        ptImage.X += (Width - ImageIcon.Width) / 2;	// 横中央に配置
                        ptImage.Y += (Height - ImageIcon.Height) / 2; // 縦中央に配置
                        break;

                    case TextImageRelation.ImageAboveText:
                        ptImage.X += (Width - ImageIcon.Width) / 2;	// 横中央に配置
                        ptImage.Y += frameSpace; // 上から6pxで配置
                        break;

                    case TextImageRelation.TextAboveImage:
                        ptImage.X += (Width - ImageIcon.Width) / 2;	// 横中央に配置
                        ptImage.Y += Height - (frameSpace + ImageIcon.Height);// 下辺から6pxで配置
                        break;

                    case TextImageRelation.ImageBeforeText:
                        // Same 100x40 control and 16x16 image, but ImageBeforeText: the image sits
                        // at (6, 12), that is, frameSpace from the left and centred vertically.
                        ptImage.X += frameSpace;
                        ptImage.Y += (Height - ImageIcon.Height) / 2;
                        break;

                    case TextImageRelation.TextBeforeImage:
                        ptImage.X += Width - (frameSpace + ImageIcon.Width);// 右辺から6pxで配置
                        ptImage.Y += (Height - ImageIcon.Height) / 2;	// 縦中央に配置
                        break;
                }
            }


            // Each case keeps a frameSpace margin on all sides and cuts the image's cx or cy out
            // of the side the image occupies; alignment is written into the caller's StringFormat.
            if (Text != null)
            {
                switch (TextImageRelation)
                {
                    case TextImageRelation.Overlay:
                        strFormat.Alignment = StringAlignment.Center;
                        strFormat.LineAlignment = StringAlignment.Center;
                        rcText.X = frameSpace;
                        rcText.Y = frameSpace;
                        rcText.Width = Width - frameSpace * 2;
                        rcText.Height = Height - frameSpace * 2;
                        break;

                    case TextImageRelation.ImageAboveText:
                        strFormat.Alignment = StringAlignment.Center;
                        strFormat.LineAlignment = StringAlignment.Near;
                        rcText.X = frameSpace;
                        // The text begins below the image, and the Near line alignment keeps it at
                        // the top of the remaining area.
                        rcText.Y = frameSpace + cy;
                        rcText.Width = Width - frameSpace * 2;
                        rcText.Height = Height - (frameSpace * 2 + cy);
                        break;

                    case TextImageRelation.TextAboveImage:
                        strFormat.Alignment = StringAlignment.Center;
                        strFormat.LineAlignment = StringAlignment.Near;
                        rcText.X = frameSpace;
                        rcText.Y = frameSpace;
                        rcText.Width = Width - frameSpace * 2;
                        // Here the text keeps the top margin, and its height shrinks by cy so it
                        // stops before the image at the bottom.
                        rcText.Height = Height - (frameSpace * 2 + cy);
                        break;

                    case TextImageRelation.ImageBeforeText:
                        strFormat.Alignment = StringAlignment.Near;
                        strFormat.LineAlignment = StringAlignment.Center;
                        // With the 100x40 control and 16x16 image, the text rectangle is X = 22, Y
                        // = 6, Width = 100-(12+16) = 72 and Height = 28.
                        rcText.X = frameSpace + cx;
                        rcText.Y = frameSpace;
                        rcText.Width = Width - (frameSpace * 2 + cx);
                        rcText.Height = Height - frameSpace * 2;
                        break;

                    case TextImageRelation.TextBeforeImage:
                        strFormat.Alignment = StringAlignment.Near;
                        strFormat.LineAlignment = StringAlignment.Center;
                        rcText.X = frameSpace;
                        rcText.Y = frameSpace;
                        // The text stays at the left margin, and its width loses cx so it ends
                        // before the right-hand image.
                        rcText.Width = Width - (frameSpace * 2 + cx);
                        rcText.Height = Height - frameSpace * 2;
                        break;
                }
            }
        }


        /// <summary>
        /// ボタンのテキスト、及びイメージを描画
        /// </summary>
        void _DrawTextAndImage(Graphics g)
        {
            Point pt = new Point();
            Rectangle rc = new Rectangle();
            // This StringFormat is created and owned here; _GetImageTextXY only sets its
            // alignments, and it is disposed at the end of this method.
            StringFormat sf = new StringFormat();


            _GetImageTextXY( ref pt, ref rc, ref sf);

            if( ImageIcon != null )
            {
                if (Enabled)
                {
                    g.DrawImage(
                        ImageIcon,
                        pt.X, pt.Y,
                        ImageIcon.Width, ImageIcon.Height
                        );
                }
                else
                {
                    // A disabled control draws the image greyed out instead of plainly, using
                    // BackColor as the background.
                    ControlPaint.DrawImageDisabled(g, ImageIcon, pt.X, pt.Y, BackColor);
                }
            }

            if( Text != null )
            {
                // A derived class that draws the text itself returns true, which skips both the
                // shadow and the default text.
                if( OnDrawButtonText( g, rc, sf ) == false )
                {
                    if( TextShadow )
                    {
                        // The shadow is the same text drawn in black one pixel down and to the
                        // right, before the main text so that it lies underneath.
                        rc.Offset(1, 1);
                        using (SolidBrush brush = new SolidBrush(Color.Black))
                            g.DrawString(Text, Font, brush, rc, sf);
                        // The offset is undone so the main text lands in the laid-out rectangle.
                        rc.Offset(-1, -1);
                    }

                    // A disabled control draws its text in grey whatever ForeColor is set.
                    using (SolidBrush brush = new SolidBrush(Enabled ? ForeColor : Color.Gray))
                        g.DrawString(Text, Font, brush, rc, sf);
                }
            }
            sf.Dispose();
        }


        /// <summary>
        /// ボタンにフォーカスが当たっている場合、フォーカスを描画
        /// </summary>
        void _DrawFocus(Graphics g)
        {
        }
        #endregion


        #region プライベートフィールド
        /// <summary>
        /// フレームスペース
        /// </summary>
        const int frameSpace = 6;

        /// <summary>
        /// ボタンの状態変数
        /// </summary>
        ButtonStatus buttonStatus;

        /// <summary>
        /// ボタンのステータスロック
        /// </summary>
        ButtonStatus buttonLockStatus;

        /// <summary>
        /// ボタンのイメージ
        /// </summary>
        Image		imageIcon;

        /// <summary>
        /// ボタンのイメージオフセット
        /// </summary>
        Point	pointIconOffset;

        /// <summary>
        /// ボタンのイメージ・テキストの相対場所
        /// </summary>
        TextImageRelation	textImageRelation;

        /// <summary>
        /// テキストの影付加
        /// </summary>
        bool textShadow;

        /// <summary>
        /// ボタンのトグルモード有効
        /// </summary>
        bool buttonToggleMode;
        #endregion



        /// <summary>
        /// メッセージ処理コマンド
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case UTY.WM_LBUTTONDOWN:
                    if (ButtonToggleMode)
                    {
                        // トグルモードの場合はトグルで状態を変える。
                        if (buttonStatus == ButtonStatus.Normal)
                        {
                            // The toggle only flips between Normal and Pushed; any other state,
                            // including the initial None, is left as it is until ResetButtonStatus
                            // sets Normal.
                            buttonStatus = ButtonStatus.Pushed;
                        }
                        else if (buttonStatus == ButtonStatus.Pushed)
                        {
                            buttonStatus = ButtonStatus.Normal;
                        }

                        Invalidate();
                    }
                    else
                    {
                        // Without toggle mode a press only counts from RollOver, which
                        // WM_MOUSEMOVE sets when the pointer enters; a press in any other state
                        // leaves the state unchanged.
                        if (buttonStatus == ButtonStatus.RollOver)
                        {
                            buttonStatus = ButtonStatus.Pushed;
                            Invalidate();
                        }
                    }

                    break;

                case UTY.WM_LBUTTONUP:
                    if (ButtonToggleMode == false && buttonStatus == ButtonStatus.Pushed)
                    {
                        // Pushed falls back to RollOver on release; if the pointer had already
                        // left, WM_MOUSEMOVE would have set Normal first.
                        buttonStatus = ButtonStatus.RollOver;
                        Invalidate();
                    }

                    // Click is raised on a button-up whose wParam has zero upper 16 bits and whose
                    // pointer is still inside the control; a release outside cancels it. The
                    // current state is not checked here.
                    if ((int)m.WParam >> 16 == 0 && ClientRectangle.Contains(UTY.LParamToMousePoint(m.LParam)))
                    {
                        OnClick(EventArgs.Empty);
                    }

                    break;

                case UTY.WM_MOUSEMOVE:
                    if (ButtonToggleMode == false)
                    {
                        Point pt = UTY.LParamToMousePoint(m.LParam);
                        ButtonStatus	now = buttonStatus;

                        // Capturing the mouse keeps move messages coming after the pointer leaves,
                        // so the else branch can reset to Normal and release capture. While
                        // already captured inside the control, now keeps the current state, so
                        // Pushed survives dragging within the button. Re-entering after leaving
                        // captures again and gives RollOver, not Pushed.
                        if (ClientRectangle.Contains(pt.X, pt.Y))
                        {
                            // マウスがコントロール内にある場合はキャプチャ。
                            if (Capture == false)
                            {
                                Capture = true;

                                now = ButtonStatus.RollOver;
                            }
                        }
                        else
                        {
                            Capture = false;
                            now = ButtonStatus.Normal;
                        }
                        // The control repaints only when the state actually changes, not on every
                        // mouse move.
                        if (now != buttonStatus)
                        {
                            buttonStatus = now;
                            Invalidate();
                        }
                    }

                    break;

                case UTY.WM_MOUSELEAVE:
                    if (ButtonToggleMode == false)
                    {
                        Capture = false;
                        // The leave message resets the state to Normal and releases capture,
                        // whatever the state was before.
                        buttonStatus = ButtonStatus.Normal;
                        Invalidate();
                    }

                    break;
            }

            // The base handler always runs afterwards, so the standard Control mouse events and
            // focus handling still happen; its own Click is off (StandardClick), so one press
            // gives one Click.
            base.WndProc(ref m);
        }


        /// <summary>
        /// OnPaintイベント。
        /// ボタンを各種状態数に応じた方法で描画する。
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;

            // The order sets the layering: the state background is painted first, and the text and
            // image are drawn over it.
            _DrawButtonState( g, buttonStatus );	// ボタンのステータスを描画
            _DrawFocus( g );						// フォーカス
            _DrawTextAndImage( g );					// テキストおよびイメージ
        }


        /// <summary>
        /// ボタンが選択された際の描画を行います。
        /// 派生クラスでボタンの選択中の描画を変更する場合はこの関数をオーバーライドしてください。
        /// </summary>
        protected virtual void OnDrawButtonFocused(Graphics g)
        {
        }


        /// <summary>
        /// 派生クラスでテキストの描画処理を変更する場合はこの関数をオーバーライドしてください。
        /// </summary>
        /// <returns>テキスト描画処理を行った場合にはtrue、行わなかった場合にはfalseを返します。</returns>
        protected virtual bool OnDrawButtonText(Graphics g, Rectangle rcText, StringFormat strFormat)
        {
            // The default false tells _DrawTextAndImage to draw the text, and the optional shadow,
            // itself.
            return false;
        }


        /// <summary>
        /// 現在のボタンのステータスを取得します。
        /// </summary>
        public ButtonStatus GetButtonStatus()
        {
            // This is the tracked state only; it does not reflect ButtonLockStatus or the Invalid
            // state used for a disabled control.
            return buttonStatus;
        }


        /// <summary>
        /// ボタンのステータスを通常の状態にリセットします。
        /// </summary>
        public void ResetButtonStatus()
        {
            // The state is set to Normal, which in toggle mode gives the first press a state to
            // flip from.
            buttonStatus = ButtonStatus.Normal;
            Invalidate();
        }

    }
}
