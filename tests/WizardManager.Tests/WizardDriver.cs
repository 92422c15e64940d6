using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

// Every test opens a modal dialog on the runner's thread.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WizardManager.Tests
{
    /// <summary>
    /// Drives the wizard as a user would while ShowDialog runs: on each timer tick it closes an
    /// open message box (noting its caption), or else takes the next step on the wizard.
    /// </summary>
    internal sealed class WizardDriver
    {
        private readonly Queue<Action<Form>> steps = new Queue<Action<Form>>();

        internal readonly List<string> MessageBoxes = new List<string>();

        internal readonly List<string> Titles = new List<string>();

        internal WizardDriver Step(Action<Form> step)
        {
            steps.Enqueue(step);
            return this;
        }

        internal WizardDriver Click(string button)
        {
            return Step(wizard => Find<Button>(wizard, button).PerformClick());
        }

        internal WizardDriver Next(Action<Form> fill)
        {
            return Step(fill).Click("btnNext");
        }

        internal static T Find<T>(Form wizard, string name) where T : Control
        {
            return (T)wizard.Controls.Find(name, true).Single();
        }

        internal static void Type(Form wizard, string name, string text)
        {
            Find<TextBox>(wizard, name).Text = text;
        }

        internal static void Check(Form wizard, string name, bool check)
        {
            Control control = Find<Control>(wizard, name);
            if (control is RadioButton) ((RadioButton)control).Checked = check;
            else ((CheckBox)control).Checked = check;
        }

        internal static void Select(Form wizard, string name, object item)
        {
            Find<ComboBox>(wizard, name).SelectedItem = item;
        }

        internal static void AddRow(Form wizard, string property, string name, string type, bool isProperty)
        {
            DataGridView grid = Find<DataGridView>(wizard, "dgvData");
            DataGridViewRow row = grid.Rows[grid.Rows.Add()];
            row.Cells["PropertyName"].Value = property;
            row.Cells["DataName"].Value = name;
            row.Cells["DataType"].Value = type;
            row.Cells["IsProperty"].Value = isProperty;
        }

        internal bool Run(Func<bool> show)
        {
            DateTime deadline = DateTime.Now.AddSeconds(60);
            bool busy = false;
            Timer timer = new Timer();
            timer.Interval = 20;
            timer.Tick += delegate
            {
                List<Form> forms = Application.OpenForms.Cast<Form>().ToList();
                Form wizard = forms.FirstOrDefault(f => f.Name == "Wizard");
                Form box = forms.FirstOrDefault(f => f != wizard && f.Visible);
                if (box != null)
                {
                    MessageBoxes.Add(box.Text);
                    box.Close();
                    return;
                }
                if (wizard == null || !wizard.Visible || busy)
                    return;
                Titles.Add(Find<Label>(wizard, "lblTitle").Text);
                if (steps.Count > 0)
                {
                    // Taken from the message loop rather than inside the tick, so that the timer
                    // goes on ticking while the step waits in a message box.
                    Action<Form> step = steps.Dequeue();
                    busy = true;
                    wizard.BeginInvoke((Action)(() => { step(wizard); busy = false; }));
                }
                else if (DateTime.Now > deadline)
                    wizard.Close();
            };
            timer.Start();
            try
            {
                return show();
            }
            finally
            {
                timer.Dispose();
            }
        }
    }
}
