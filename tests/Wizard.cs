using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CtrlSetup;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CtrlSetup.Tests
{
    /// <summary>
    /// Runs Program.Main on its own UI thread, as the exe does, and drives the wizard's controls.
    /// </summary>
    internal sealed class Wizard : IDisposable
    {
        public FormCtrlSetup Form;
        private Thread thread;

        public static Wizard Start(params string[] args)
        {
            var w = new Wizard();
            MethodInfo main = typeof(FormCtrlSetup).Assembly.GetType("CtrlSetup.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            w.thread = new Thread(() => main.Invoke(null, new object[] { args }));
            w.thread.SetApartmentState(ApartmentState.STA);
            w.thread.Start();
            w.Form = WaitFor(() => Application.OpenForms.OfType<FormCtrlSetup>().FirstOrDefault(), 20000);
            WaitFor(() => w.Form.IsHandleCreated && w.Ui(() => w.Form.Text.Contains("Step")), 20000);
            return w;
        }

        public static T WaitFor<T>(Func<T> get, int timeout = 30000)
        {
            int start = Environment.TickCount;
            while (true)
            {
                T value = get();
                if (value != null && !value.Equals(false))
                    return value;
                if (Environment.TickCount - start > timeout)
                    Assert.Fail("timed out waiting; open boxes: " + string.Join(" | ", Application.OpenForms.Cast<Form>()
                        .Where(f => f.GetType().Name == "MessageBoxForm").Select(f => f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f))));
                Thread.Sleep(50);
            }
        }

        public T Ui<T>(Func<T> f) => (T)Form.Invoke(f);

        public Control Find(string name) => Form.Controls.Find(name, true).Single();

        public string Text(string name) => Ui(() => Find(name).Text);

        public string Title => Ui(() => Form.Text);

        /// <summary>Clicks without waiting, since a click may open a modal box.</summary>
        public void Click(string name) => Form.BeginInvoke(new Action(() => ((Button)Find(name)).PerformClick()));

        public void Check(string name) => Form.BeginInvoke(new Action(() => ((RadioButton)Find(name)).Checked = true));

        /// <summary>Waits for a message box, answers it with the named button and returns its text.</summary>
        public static string Answer(string button, int timeout = 30000)
        {
            Form box = WaitFor(() => Application.OpenForms.Cast<Form>()
                .FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated && f.Visible), timeout);
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.Invoke(new Action(() => box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick()));
            WaitModalEnd(box);
            return text;
        }

        /// <summary>Waits for a dialog of the given type and runs an action on its UI thread, without waiting.</summary>
        public static void OnDialog<T>(Action<T> action) where T : Form
        {
            T dlg = WaitFor(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.IsHandleCreated && f.Visible));
            dlg.BeginInvoke(new Action(() => action(dlg)));
        }

        /// <summary>
        /// Waits until the dialog's modal loop has ended: a close that this loop took in would end it
        /// instead of the wizard's own loop, and the wizard would never return from Application.Run.
        /// </summary>
        private static void WaitModalEnd(Form dlg)
        {
            FieldInfo modal = typeof(Form).GetField("is_modal", BindingFlags.NonPublic | BindingFlags.Instance);
            WaitFor(() => !(bool)modal.GetValue(dlg));
        }

        /// <summary>Closes the wizard, and first any box that a failed test left open.</summary>
        public void Dispose()
        {
            for (int i = 0; i < 60 && thread.IsAlive; i++)
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f != Form && f.IsHandleCreated && f.Visible)
                        f.BeginInvoke(new Action(() => f.Close()));
                }
                if (i % 10 == 0 && !Form.IsDisposed)
                    Form.BeginInvoke(new Action(() => Form.Close()));
                thread.Join(500);
            }

        }
    }
}
