using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace CalneTia.Tests
{
    /// <summary>Reaches a form's controls as a user would, and answers the message boxes it shows.</summary>
    public static class Dialogs
    {
        public static T Control<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        public static void Click(object form, string button)
        {
            Control<Button>(form, button).PerformClick();
        }

        /// <summary>Runs the action, answering every message box it shows, and waits for at least
        /// that many boxes (some come later, from async loads); returns their texts.</summary>
        public static List<string> Answer(DialogResult answer, Action action, int boxes = 0)
        {
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                        box.DialogResult = answer;
                    }
                };
                timer.Start();
                action();
                Machine.Until(() => texts.Count >= boxes);
            }
            return texts;
        }
    }
}
