using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Message boxes are answered through Application.OpenForms, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PnPCommonMgd.Tests
{
    /// <summary>
    /// Answers each message box that a call shows, and records its caption and text.
    /// </summary>
    static class Boxes
    {
        public static List<string[]> Answer(DialogResult answer, Action call)
        {
            var seen = new List<string[]>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Mono's message box form keeps its text in this field.
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        seen.Add(new[] { form.Text, text?.GetValue(form) as string });
                        form.DialogResult = answer;
                        form.Close();
                    }
                };
                timer.Start();
                call();
            }
            return seen;
        }
    }
}
