using System;
using System.Windows.Forms;

namespace RCFgui_Test
{
    /// <summary>
    /// A progress bar with a line of text. Every member may be called from any thread: off the
    /// dialog's thread the call is posted to it. Simulate moves the bar by itself, wrapping at the
    /// end, while the length of the work is unknown.
    /// </summary>
    public class ProgressDialog : Form
    {
        private Label _info = new Label { Name = "info", AutoSize = true, MaximumSize = new System.Drawing.Size(300, 0) };
        private ProgressBar _bar = new ProgressBar { Name = "bar", Width = 300 };
        private Timer _simulate = new Timer { Interval = 100 };
        private int _simulateStep = 1;

        public ProgressDialog(Form owner, FormStartPosition position)
        {
            Owner = owner;
            StartPosition = position;
            Text = "Please Wait";
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            panel.Controls.Add(_info);
            panel.Controls.Add(_bar);
            Controls.Add(panel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _simulate.Tick += delegate { _bar.Value = (_bar.Value + _simulateStep >= _bar.Maximum) ? _bar.Minimum : _bar.Value + _simulateStep; };
            FormClosed += delegate { _simulate.Stop(); };
        }

        /// <summary>
        /// Runs action on the dialog's thread, without waiting when that is another thread. A
        /// dialog already closed ignores the call.
        /// </summary>
        private void Run(MethodInvoker action)
        {
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(action);
                }
                catch (InvalidOperationException) { }
            }
            else action();
        }

        public void SetInfo(string text)
        {
            Run(delegate { _info.Text = text; });
        }

        public void SetMax(int max)
        {
            Run(delegate { _bar.Maximum = max; });
        }

        /// <summary>
        /// A value past the maximum shows a full bar.
        /// </summary>
        public void Value(int value)
        {
            Run(delegate { _bar.Value = Math.Max(_bar.Minimum, Math.Min(_bar.Maximum, value)); });
        }

        public void Increment(int step)
        {
            Run(delegate { _bar.Increment(step); });
        }

        /// <summary>
        /// The step the simulation adds every 100 ms.
        /// </summary>
        public void Simulate(int step)
        {
            Run(delegate { _simulateStep = step; });
        }

        public void SimulateStart()
        {
            Run(delegate { _simulate.Start(); });
        }

        public void SimulateStop()
        {
            Run(delegate { _simulate.Stop(); });
        }

        public void CloseSafe()
        {
            Run(delegate { Close(); });
        }
    }
}
