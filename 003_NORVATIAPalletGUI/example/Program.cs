/*
 * Builds a black 560 by 250 form of GraphicButtons and shows it modally. The buttons cover each
 * colour style, image mode, the four marks, icon and text in every TextImageRelation, toggle, lock
 * and a DialogResult. Add places each button, puts it on the form and only then resets its status.
 * Fill makes the square solid-colour bitmaps that serve as state images and icons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NORVATIA.PalletGUI;

namespace GraphicButtonExample
{
    /// <summary>
    /// A form of GraphicButtons: the four colour styles and a disabled one, image mode, the marks,
    /// icon and text in each TextImageRelation, toggle, lock, and OK, whose DialogResult closes the form.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms expects the thread that shows forms to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Form form = new Form { Text = "GraphicButton example", ClientSize = new Size(560, 250), BackColor = Color.Black };
            GraphicButton.ButtonColorMode[] colours = { GraphicButton.ButtonColorMode.Blue, GraphicButton.ButtonColorMode.Red, GraphicButton.ButtonColorMode.Green, GraphicButton.ButtonColorMode.Orange };
            // x = 10 + 110 * i puts the four 100-wide buttons at 10, 120, 230 and 340, 10 pixels
            // apart; the disabled one continues the row at 450.
            for (int i = 0; i < colours.Length; i++)
                Add(form, new GraphicButton { ButtonColor = colours[i], Text = colours[i].ToString() }, 10 + 110 * i, 10, 100, 30);
            Add(form, new GraphicButton { ButtonColor = GraphicButton.ButtonColorMode.Blue, Text = "Disabled", Enabled = false }, 450, 10, 100, 30);

            // With ButtonColor None the button takes its look from the four state images, here 8
            // by 8 fills.
            Add(form, new GraphicButton
            {
                ButtonColor = GraphicButton.ButtonColorMode.None, Text = "Images", ForeColor = Color.White,
                ImageNormalState = Fill(Color.DarkSlateGray), ImageRollOverState = Fill(Color.Teal),
                ImagePushedState = Fill(Color.Navy), ImageInvalidState = Fill(Color.Gray),
            }, 10, 50, 100, 30);
            GraphicButton.ButtonDrawMark[] marks = { GraphicButton.ButtonDrawMark.Quit, GraphicButton.ButtonDrawMark.Normal, GraphicButton.ButtonDrawMark.Minimize, GraphicButton.ButtonDrawMark.Maximize };
            // The 25-square mark buttons sit at x 120, 155, 190 and 225, two pixels into the
            // 30-high row that starts at y 50.
            for (int i = 0; i < marks.Length; i++)
                Add(form, new GraphicButton { ButtonColor = GraphicButton.ButtonColorMode.Red, ButtonMark = marks[i] }, 120 + 35 * i, 52, 25, 25);

            // Enum.GetValues returns the five relations in value order, so the 100-square buttons
            // land at x 10 to 450 and only the first, Overlay, draws an edge round its text.
            Array relations = Enum.GetValues(typeof(NORVATIA.PalletGUI.TextImageRelation));
            for (int i = 0; i < relations.Length; i++)
                Add(form, new GraphicButton
                {
                    ButtonColor = GraphicButton.ButtonColorMode.Blue, Text = relations.GetValue(i).ToString(), ImageIcon = Fill(Color.Gold, 24),
                    TextImageRelation = (NORVATIA.PalletGUI.TextImageRelation)relations.GetValue(i), TextEdgeDraw = i == 0, TextEdgeColor = Color.Black,
                }, 10 + 110 * i, 90, 100, 100);

            Add(form, new GraphicButton { ButtonColor = GraphicButton.ButtonColorMode.Green, Text = "Toggle", ButtonToggleMode = true }, 10, 205, 100, 30);
            Add(form, new GraphicButton { ButtonColor = GraphicButton.ButtonColorMode.Orange, Text = "Locked", ButtonLockStatus = CustomButtonBase.ButtonStatus.Pushed }, 120, 205, 100, 30);
            Add(form, new GraphicButton { ButtonColor = GraphicButton.ButtonColorMode.Blue, Text = "OK", DialogResult = DialogResult.OK }, 450, 205, 100, 30);
            // ShowDialog returns only once the form is closed, and Main ends right after.
            form.ShowDialog();
        }

        static void Add(Form form, GraphicButton button, int x, int y, int width, int height)
        {
            button.Bounds = new Rectangle(x, y, width, height);
            form.Controls.Add(button);
            button.ResetButtonStatus();
        }

        static Bitmap Fill(Color colour, int size = 8)
        {
            Bitmap bitmap = new Bitmap(size, size);
            // The Graphics is disposed here; the bitmap goes to a button and is never disposed in
            // this program.
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(colour);
            return bitmap;
        }
    }
}
