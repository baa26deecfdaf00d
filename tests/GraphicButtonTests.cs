using System;
using System.Drawing;
using System.Windows.Forms;
using NORVATIA.PalletGUI;
using Xunit;

namespace Tests
{
    [Collection("Registry")]
    public class GraphicButtonTests
    {
        const int WM_MOUSEMOVE = 0x0200, WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202, WM_MOUSELEAVE = 0x02A3;

        /// <summary>A GraphicButton that takes window messages straight into its WndProc.</summary>
        class Probe : GraphicButton
        {
            public int Clicks;
            public Probe() { Size = new Size(100, 40); Click += (s, e) => Clicks++; }
            public void Send(int msg, int x = 10, int y = 10)
            {
                Message m = Message.Create(Handle, msg, IntPtr.Zero, (IntPtr)((y << 16) | x));
                WndProc(ref m);
            }
        }

        [Fact]
        public void OnePressGivesOneClickAndSetsTheFormsDialogResult()
        {
            Ui.Run(() =>
            {
                using (Form form = new Form())
                {
                    Probe button = new Probe { DialogResult = DialogResult.Retry };
                    form.Controls.Add(button);
                    form.Show();
                    button.Send(WM_MOUSEMOVE);
                    button.Send(WM_LBUTTONDOWN);
                    button.Send(WM_LBUTTONUP);
                    Application.DoEvents();
                    Assert.Equal(1, button.Clicks);
                    Assert.Equal(DialogResult.Retry, form.DialogResult);
                    form.DialogResult = DialogResult.None;
                    button.PerformClick();
                    Assert.Equal(2, button.Clicks);
                    Assert.Equal(DialogResult.Retry, form.DialogResult);
                }
            });
        }
    }
}
