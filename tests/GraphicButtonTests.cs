/*
 * Drives GraphicButton through raw mouse messages and checks its status, its drawing and its
 * clicks. Each test runs inside WithButton, which puts a Probe on a shown form on the STA thread
 * of Ui.Run. Probe feeds messages straight to WndProc with Send, renders itself with Draw and
 * samples one base pixel with Shade. Layout is checked by calling the private _GetImageTextXY
 * through reflection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NORVATIA.PalletGUI;
using TextImageRelation = NORVATIA.PalletGUI.TextImageRelation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Sharing this collection name with UninstallerTests makes xUnit run the two classes one after
    /// the other, never at once.
    /// </summary>
    [Collection("Registry and forms")]
    public class GraphicButtonTests
    {
        /// <summary>
        /// Standard Win32 message numbers for mouse move, left button down, left button up and
        /// mouse leave.
        /// </summary>
        const int WM_MOUSEMOVE = 0x0200, WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202, WM_MOUSELEAVE = 0x02A3;

        /// <summary>A GraphicButton that takes window messages straight into its WndProc.</summary>
        class Probe : GraphicButton
        {
            public int Clicks;
            /// <summary>
            /// Every Click, from the mouse or from PerformClick, adds one to Clicks; the 100 by 40
            /// size keeps the default point (10, 10) inside the button.
            /// </summary>
            public Probe() { Size = new Size(100, 40); Click += (s, e) => Clicks++; }
            public void Send(int msg, int x = 10, int y = 10)
            {
                // lParam carries the client point as y in the high 16 bits and x in the low ones:
                // (10, 10) gives 0x000A000A and (300, 10) gives 0x000A012C.
                Message m = Message.Create(Handle, msg, IntPtr.Zero, (IntPtr)((y << 16) | x));
                // WndProc runs synchronously, so the button's status has already changed by the
                // time Send returns.
                WndProc(ref m);
            }
            public Bitmap Draw()
            {
                Bitmap bitmap = new Bitmap(Width, Height);
                // DrawToBitmap paints the control as it looks now, so the picture follows the
                // current status and Enabled.
                DrawToBitmap(bitmap, new Rectangle(0, 0, Width, Height));
                return bitmap;
            }
            /// <summary>Brightness of the base just below the middle, clear of the text.</summary>
            public float Shade()
            {
                // For the 40-high probe this samples (8, 30); GetBrightness gives a value from 0
                // to 1, and the bitmap is disposed after the read.
                using (Bitmap bitmap = Draw()) return bitmap.GetPixel(8, Height * 3 / 4).GetBrightness();
            }
        }

        /// <summary>Runs the body with a probe button on a shown form.</summary>
        static void WithButton(Action<Probe, Form> body)
        {
            Ui.Run(() =>
            {
                using (Form form = new Form())
                {
                    Probe button = new Probe();
                    form.Controls.Add(button);
                    // Show gives the form and the button their windows before the body runs;
                    // leaving the using disposes the form together with the button on it.
                    form.Show();
                    body(button, form);
                }
            });
        }

        [Fact]
        public void OnePressGivesOneClickAndSetsTheFormsDialogResult()
        {
            WithButton((button, form) =>
            {
                button.DialogResult = DialogResult.Retry;
                button.Send(WM_MOUSEMOVE);
                button.Send(WM_LBUTTONDOWN);
                button.Send(WM_LBUTTONUP);
                // Application.DoEvents runs any messages still queued on this thread before the
                // counts are read.
                Application.DoEvents();
                Assert.Equal(1, button.Clicks);
                Assert.Equal(DialogResult.Retry, form.DialogResult);
                // Clearing DialogResult shows that PerformClick sets it again on its own.
                form.DialogResult = DialogResult.None;
                button.PerformClick();
                Assert.Equal(2, button.Clicks);
                Assert.Equal(DialogResult.Retry, form.DialogResult);
                // A press released outside the button is no click.
                button.Send(WM_LBUTTONDOWN);
                // x = 300 is beyond the 100-wide button.
                button.Send(WM_LBUTTONUP, 300, 10);
                Assert.Equal(2, button.Clicks);
            });
        }

        [Fact]
        public void StateFollowsTheMouseAndShadesTheColourBase()
        {
            WithButton((button, form) =>
            {
                PropertyDescriptor designer = TypeDescriptor.GetProperties(button)["ButtonColor"];
                foreach (GraphicButton.ButtonColorMode colour in new[] { GraphicButton.ButtonColorMode.Blue, GraphicButton.ButtonColorMode.Red, GraphicButton.ButtonColorMode.Green, GraphicButton.ButtonColorMode.Orange })
                {
                    button.ButtonColor = colour;
                    // The designer leaves out a value equal to the default, so a new button must start with it.
                    Assert.True(designer.ShouldSerializeValue(button) || new GraphicButton().ButtonColor == colour, colour + " survives a designer save");
                    // Each colour starts from Normal, so its baseline shade is the normal base.
                    button.ResetButtonStatus();
                    float normal = button.Shade();
                    button.Send(WM_MOUSEMOVE);
                    Assert.Equal(CustomButtonBase.ButtonStatus.RollOver, button.GetButtonStatus());
                    Assert.True(button.Shade() > normal, colour + " roll-over is lighter");
                    button.Send(WM_LBUTTONDOWN);
                    Assert.Equal(CustomButtonBase.ButtonStatus.Pushed, button.GetButtonStatus());
                    Assert.True(button.Shade() < normal, colour + " pushed is darker");
                    button.Send(WM_LBUTTONUP);
                    Assert.Equal(CustomButtonBase.ButtonStatus.RollOver, button.GetButtonStatus());
                    button.Send(WM_MOUSELEAVE);
                    Assert.Equal(CustomButtonBase.ButtonStatus.Normal, button.GetButtonStatus());
                    button.Send(WM_MOUSEMOVE);
                    // Moving out to x = 300, with no leave message, is enough to return the button
                    // to Normal.
                    button.Send(WM_MOUSEMOVE, 300, 10);
                    Assert.Equal(CustomButtonBase.ButtonStatus.Normal, button.GetButtonStatus());
                    using (Bitmap drawn = button.Draw())
                    {
                        // Rounded corners: the corner shows the background, the edge below it the base.
                        Assert.Equal(drawn.GetPixel(0, 0), drawn.GetPixel(1, 1));
                        // (1, 20) is on the left edge at mid-height of the 40-high button, clear
                        // of the rounded corner.
                        Assert.NotEqual(drawn.GetPixel(0, 0), drawn.GetPixel(1, 20));
                    }
                }
                // The last colour set in the loop is Orange; disabled drawing must give equal red,
                // green and blue at the sample point.
                button.Enabled = false;
                using (Bitmap drawn = button.Draw())
                {
                    Color grey = drawn.GetPixel(8, button.Height * 3 / 4);
                    Assert.True(grey.R == grey.G && grey.G == grey.B, "disabled is grey");
                }
            });
        }

        [Fact]
        public void ToggleLatchesAndLockDrawsTheLockedStateWhateverTheMouseDoes()
        {
            WithButton((button, form) =>
            {
                button.ButtonColor = GraphicButton.ButtonColorMode.Blue;
                button.ButtonToggleMode = true;
                button.ResetButtonStatus();
                // In toggle mode one press and release latches Pushed, leaving the pointer keeps
                // it, and the next press alone returns the button to Normal.
                button.Send(WM_LBUTTONDOWN);
                button.Send(WM_LBUTTONUP);
                Assert.Equal(CustomButtonBase.ButtonStatus.Pushed, button.GetButtonStatus());
                float pushed = button.Shade();
                button.Send(WM_MOUSELEAVE);
                Assert.Equal(CustomButtonBase.ButtonStatus.Pushed, button.GetButtonStatus());
                button.Send(WM_LBUTTONDOWN);
                Assert.Equal(CustomButtonBase.ButtonStatus.Normal, button.GetButtonStatus());

                button.ButtonToggleMode = false;
                // A lock to Pushed with toggle off must give the very same pixel brightness as the
                // latched toggle, whether the pointer moves in or leaves.
                button.ButtonLockStatus = CustomButtonBase.ButtonStatus.Pushed;
                button.Send(WM_MOUSEMOVE);
                Assert.Equal(pushed, button.Shade());
                button.Send(WM_MOUSELEAVE);
                Assert.Equal(pushed, button.Shade());
            });
        }

        [Fact]
        public void ImageModeDrawsTheStateImagesAndMarksAreDrawnOver()
        {
            WithButton((button, form) =>
            {
                // Empty text keeps the centre (50, 20) free, so its pixel comes from the state
                // image alone.
                button.ButtonColor = GraphicButton.ButtonColorMode.None;
                button.Text = "";
                Bitmap red = new Bitmap(4, 4), blue = new Bitmap(4, 4);
                using (Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
                using (Graphics g = Graphics.FromImage(blue)) g.Clear(Color.Blue);
                button.ImageNormalState = red;
                button.ImageRollOverState = blue;
                button.ResetButtonStatus();
                // ToArgb is compared because Color.Red, a named colour, is not equal to the
                // unnamed colour that GetPixel returns.
                using (Bitmap drawn = button.Draw()) Assert.Equal(Color.Red.ToArgb(), drawn.GetPixel(50, 20).ToArgb());
                button.Send(WM_MOUSEMOVE);
                using (Bitmap drawn = button.Draw()) Assert.Equal(Color.Blue.ToArgb(), drawn.GetPixel(50, 20).ToArgb());

                button.ButtonMark = GraphicButton.ButtonDrawMark.Quit;
                // At 25 by 25 the mark covers the centre pixel (12, 12), which must be white over
                // the state image.
                button.Size = new Size(25, 25);
                using (Bitmap drawn = button.Draw()) Assert.Equal(Color.White.ToArgb(), drawn.GetPixel(12, 12).ToArgb());
            });
        }

        [Fact]
        public void IconAndTextArePlacedByTheirRelationAndDisabledTextUsesDisableForeColor()
        {
            // The private layout method is found by name; Invoke writes its three by-reference
            // results back into the args array.
            MethodInfo layout = typeof(CustomButtonBase).GetMethod("_GetImageTextXY", BindingFlags.NonPublic | BindingFlags.Instance);
            // For a 100 by 80 button and a 32-square icon, Overlay centres the icon at
            // ((100-32)/2, (80-32)/2) = (34, 24) inside a text box with 6-pixel margins. The
            // vertical relations split the height at 6 + 32 = 38 and 74 - 32 = 42. The horizontal
            // relations split the width at x 38 and 94 - 32 = 62.
            var expected = new[]
            {
                new { Relation = TextImageRelation.Overlay, Icon = new Point(34, 24), Text = new Rectangle(6, 6, 88, 68) },
                new { Relation = TextImageRelation.ImageAboveText, Icon = new Point(34, 6), Text = new Rectangle(6, 38, 88, 36) },
                new { Relation = TextImageRelation.TextAboveImage, Icon = new Point(34, 42), Text = new Rectangle(6, 6, 88, 36) },
                new { Relation = TextImageRelation.ImageBeforeText, Icon = new Point(6, 24), Text = new Rectangle(38, 6, 56, 68) },
                new { Relation = TextImageRelation.TextBeforeImage, Icon = new Point(62, 24), Text = new Rectangle(6, 6, 56, 68) },
            };
            WithButton((button, form) =>
            {
                button.Size = new Size(100, 80);
                button.ImageIcon = new Bitmap(32, 32);
                foreach (var e in expected)
                {
                    button.TextImageRelation = e.Relation;
                    // Fresh args on each pass keep a result from the previous relation out of the
                    // next check.
                    object[] args = { new Point(), new Rectangle(), new StringFormat() };
                    layout.Invoke(button, args);
                    Assert.Equal(e.Icon, (Point)args[0]);
                    Assert.Equal(e.Text, (Rectangle)args[1]);
                }

                // With no icon, a 40-point bold W fills many pixels, so some of them come out
                // exactly DisableForeColor.
                button.ImageIcon = null;
                button.Text = "W";
                button.Font = new Font(FontFamily.GenericSansSerif, 40, FontStyle.Bold);
                button.DisableForeColor = Color.FromArgb(0, 0, 255);
                button.Enabled = false;
                // The search walks all 8000 pixels row by row, with x = i % 100 and y = i / 100,
                // for one that is exactly blue.
                using (Bitmap drawn = button.Draw())
                    Assert.Contains(Enumerable.Range(0, 100 * 80).Select(i => drawn.GetPixel(i % 100, i / 100)), c => c.ToArgb() == Color.Blue.ToArgb());
            });
        }
    }
}
