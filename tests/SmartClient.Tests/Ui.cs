// Test helper: watches the windows that the code under test opens on this thread. Each message box is
// answered (next of Answers, else Yes) and its text kept; queued steps run, one per tick, once their
// form is shown and no message box is open.
// Also linked into BoxCloser, which drives SmartClient.exe's login window in a child process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SmartClient.Tests
{
    public sealed class Ui : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 100 };
        private readonly HashSet<Form> _answered = new HashSet<Form>();
        private readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> _steps = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        private readonly System.Diagnostics.Stopwatch _watch = System.Diagnostics.Stopwatch.StartNew();
        private bool _inStep;
        private readonly List<Exception> _stepErrors = new List<Exception>();

        /// <summary>Past this the watched windows are closed, so that a stuck test fails instead of hanging.</summary>
        public static readonly TimeSpan Limit = TimeSpan.FromSeconds(40);

        public Ui()
        {
            _timer.Tick += Tick;
            _timer.Start();
        }

        public Queue<DialogResult> Answers { get; } = new Queue<DialogResult>();
        public List<string> Boxes { get; } = new List<string>();
        public event Action<string> BoxShown;

        /// <summary>Runs step on the first shown form of type T (after the steps queued before it).</summary>
        public Ui Do<T>(Action<T> step) where T : Form
        {
            _steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => step((T)f)));
            return this;
        }

        /// <summary>Runs step on the first shown form that fits (such as a dialog of the framework, whose
        /// type is not public).</summary>
        public Ui Do(Func<Form, bool> when, Action<Form> step)
        {
            _steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(when, step));
            return this;
        }

        public int PendingSteps { get { return _steps.Count; } }

        private static bool IsMessageBox(Form f) { return f.GetType().FullName.Contains("MessageBox"); }

        private void Tick(object sender, EventArgs e)
        {
            List<Form> forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible && !f.IsDisposed).ToList();
            if (_watch.Elapsed > Limit)
            {
                forms.ForEach(f => f.DialogResult = DialogResult.Abort);
                return;
            }
            foreach (Form box in forms.Where(IsMessageBox))
            {
                if (!_answered.Add(box)) continue;
                string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box) ?? box.Text;
                Boxes.Add(text);
                BoxShown?.Invoke(text);
                box.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.Yes;
                return;
            }
            if (_inStep || _steps.Count == 0 || forms.Any(f => IsMessageBox(f) && !f.IsDisposed && f.Visible)) return;
            var next = _steps.Peek();
            Form target = forms.LastOrDefault(next.Key);
            if (target == null) return;
            _steps.Dequeue();
            _inStep = true;
            // Run outside the tick, so that the timer goes on ticking while the step shows a message box.
            target.BeginInvoke(new Action(() =>
            {
                try { next.Value(target); }
                catch (Exception ex) { _stepErrors.Add(ex); }
                finally { _inStep = false; }
            }));
        }

        /// <summary>Fills the login form (a null unit leaves the box as it is) and presses OK.</summary>
        public static void Login(global::SmartClient.Login.LoginForm form, string unit, string user, string password)
        {
            if (unit != null)
                ((RenleRix.Common.ControlLibrary.ExTreeListComboBoxEdit)form.Controls["cmbBoxTreeList"]).SetDefaultVaulesByID(unit);
            form.Controls["txtUserName"].Text = user;
            form.Controls["txtPassword"].Text = password;
            ((Button)form.Controls["btnOk"]).PerformClick();
        }

        /// <summary>Clicks the shell menu's item of that name (the command it invokes).</summary>
        public static void Click(Form shell, string item)
        {
            shell.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>())
                .Single(i => i.Name == item).PerformClick();
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
            if (_stepErrors.Count > 0)
                throw new AggregateException("A step failed", _stepErrors);
        }
    }
}
