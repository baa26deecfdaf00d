/*
 * Runs a body on its own STA thread with a WinForms timer. Every 100 ms the timer finds a visible
 * message box by its private msgbox_text field, keeps the text and closes the box with the chosen
 * answer. Exceptions from the body are rethrown on the caller's thread. Button fetches a form's
 * private button field by name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NORVATIA.PalletGUI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs WinForms code on a thread of its own and answers the message boxes it opens
    /// (Mono's MessageBox is a modal form), keeping their texts.
    /// </summary>
    internal static class Ui
    {
        public static List<string> Run(Action body, DialogResult answer = DialogResult.OK)
        {
            List<string> boxes = new List<string>();
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // The timer ticks on this thread only while a message loop runs, such as a modal
                // box or DoEvents.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text == null || !open.Visible) continue;
                        boxes.Add((string)text.GetValue(open));
                        open.DialogResult = answer;
                        // One box is answered per tick; the next one waits 100 ms.
                        break;
                    }
                };
                timer.Start();
                try { body(); }
                catch (Exception ex) { error = ex; }
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A body stuck for two minutes fails the test instead of hanging it.
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "UI thread did not finish");
            if (error != null) throw new Exception("UI thread failed", error);
            return boxes;
        }

        public static GraphicButton Button(Form form, string name)
        {
            return (GraphicButton)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
