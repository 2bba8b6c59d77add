using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ApplicationFramework.Tests
{
    /// <summary>
    /// Answers the message boxes that code shows, as a user would: a timer started before them
    /// ticks in their modal loop, where Mono's MessageBoxForm is one of the open forms.
    /// SeltaLia's tests compile this file too.
    /// </summary>
    public static class DialogAnswerer
    {
        static readonly FieldInfo s_messageField = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
                                                                     .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Runs the code, answering its dialogs in turn with answers (then OK); returns each as "caption|text".</summary>
        public static string[] Answer(Action run, params DialogResult[] answers)
        {
            List<string> dialogs = new List<string>();
            List<Form> answered = new List<Form>();
            // To centre a dialog, Mono walks down the windows under the pointer, and loops for ever
            // when one goes away during the walk (as those of another test process do when it
            // ends): the pointer waits in a corner that no window covers.
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            Cursor.Position = new Point(screen.Right - 1, screen.Bottom - 1);
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    foreach (Form form in new ArrayList(Application.OpenForms))
                    {
                        if (form.GetType() != s_messageField.DeclaringType || answered.Contains(form))
                            continue;
                        answered.Add(form);
                        dialogs.Add(form.Text + "|" + s_messageField.GetValue(form));
                        form.DialogResult = dialogs.Count <= answers.Length ? answers[dialogs.Count - 1] : DialogResult.OK;
                    }
                };
                timer.Start();
                run();
            }
            return dialogs.ToArray();
        }
    }
}
