/*
 * Turns a RadioClient's events into timestamped lines appended to a read-only text box. Init
 * subscribes the handlers and RemoveEvents unsubscribes them, both keyed on the eventsAttached
 * flag, so a repeated Init or a close after RemoveEvents never doubles or repeats a detach.
 * Handlers may run off the UI thread, so every write goes through AppendToTextBox or Clear, which
 * re-post themselves with BeginInvoke when another thread calls them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using IXVALIN;

namespace RCFgui_Test
{
    /// <summary>
    /// Dockable log of the station's activity: connection and login, the station's info, warnings
    /// and errors, who opened, uses or closed the radio, who tuned last and each TX transition,
    /// one timestamped line each.
    /// </summary>
    public class ActivityLogWindow : DockContent
    {
        /// <summary>
        /// The client last given to Init. It stays set after RemoveEvents; only eventsAttached says
        /// whether handlers are on it.
        /// </summary>
        private RadioClient _client = null;
        /// <summary>
        /// True from the subscribe in Init until the next RemoveEvents, so each subscribe is paired
        /// with exactly one unsubscribe.
        /// </summary>
        private bool eventsAttached = false;

        public ActivityLogWindow()
        {
            InitializeComponent();

            // Closing the window detaches it, so the client no longer calls handlers on a window
            // that is going away.
            this.FormClosing += new FormClosingEventHandler(ActivityLogWindow_FormClosing);
        }

        private void ActivityLogWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            RemoveEvents();
        }

        public void Init(RadioClient client)
        {
            // A second Init detaches from the previous client first.
            RemoveEvents();

            _client = client;
            // The updates need a window handle, which an auto-hidden window on Mono only gets
            // when it is shown. Its controls still have none, and on Mono a control without one
            // never reports InvokeRequired, so the updates ask the window.
            if (!IsHandleCreated) CreateHandle();
            if (_client != null)
            {
                _client.Connected += new EventHandler(_client_Connected);
                _client.Disconnected += new EventHandler(_client_Disconnected);
                _client.ValidLogin += new EventHandler(_client_ValidLogin);
                _client.InvalidLogin += new EventHandler(_client_InvalidLogin);
                _client.Info += new ItemDataEventHandler(_client_Info);
                _client.Warning += new ItemDataEventHandler(_client_Warning);
                _client.Error += new ItemDataEventHandler(_client_Error);
                _client.RadioOpen += new ItemDataEventHandler(_client_RadioOpen);
                _client.RadioInUse += new ItemDataEventHandler(_client_RadioInUse);
                _client.RadioClosed += new ItemDataEventHandler(_client_RadioClosed);
                _client.LastTuner += new ItemDataEventHandler(_client_LastTuner);
                _client.Transition += new ItemDataEventHandler(_client_Transition);
                eventsAttached = true;
            }
        }

        public void RemoveEvents()
        {
            if (_client != null && eventsAttached)
            {
                // The flag is cleared before unsubscribing, so a further call returns at once.
                eventsAttached = false;

                // Each -= builds a new delegate, but removal matches by target and method, so it
                // removes the handler that Init added.
                _client.Connected -= new EventHandler(_client_Connected);
                _client.Disconnected -= new EventHandler(_client_Disconnected);
                _client.ValidLogin -= new EventHandler(_client_ValidLogin);
                _client.InvalidLogin -= new EventHandler(_client_InvalidLogin);
                _client.Info -= new ItemDataEventHandler(_client_Info);
                _client.Warning -= new ItemDataEventHandler(_client_Warning);
                _client.Error -= new ItemDataEventHandler(_client_Error);
                _client.RadioOpen -= new ItemDataEventHandler(_client_RadioOpen);
                _client.RadioInUse -= new ItemDataEventHandler(_client_RadioInUse);
                _client.RadioClosed -= new ItemDataEventHandler(_client_RadioClosed);
                _client.LastTuner -= new ItemDataEventHandler(_client_LastTuner);
                _client.Transition -= new ItemDataEventHandler(_client_Transition);
            }
        }

        /// <summary>
        /// Empties the log; the main form calls it when the radio window closes.
        /// </summary>
        public void Clear()
        {
            // The call is re-posted to the UI thread only when the window is live and is being
            // called from another thread. Otherwise the box is cleared where the call is made.
            if (IsSafeToInvoke && InvokeRequired)
                BeginInvoke(new FuncParameterDelegate(Clear));
            else
                textBox.Clear();
        }

        /// <summary>
        /// Each handler turns one client event into a log line. Events without data log fixed text.
        /// </summary>
        private void _client_Connected(object sender, EventArgs e) { AppendLog("Connected"); }
        private void _client_Disconnected(object sender, EventArgs e) { AppendLog("Disconnected"); }
        private void _client_ValidLogin(object sender, EventArgs e) { AppendLog("Logged in"); }
        private void _client_InvalidLogin(object sender, EventArgs e) { AppendLog("Invalid login"); }
        private void _client_Info(object sender, ItemDataEventArgs e) { AppendLog("Info: " + e.Data); }
        private void _client_Warning(object sender, ItemDataEventArgs e) { AppendLog("Warning: " + e.Data); }
        private void _client_Error(object sender, ItemDataEventArgs e) { AppendLog("Error: " + e.Data); }
        private void _client_RadioOpen(object sender, ItemDataEventArgs e) { AppendLog("Radio open: " + e.Data); }
        /// <summary>
        /// Item and Data are both shown, separated by a space.
        /// </summary>
        private void _client_RadioInUse(object sender, ItemDataEventArgs e) { AppendLog("Radio in use: " + e.Item + " " + e.Data); }
        private void _client_RadioClosed(object sender, ItemDataEventArgs e) { AppendLog("Radio closed: " + e.Data); }
        private void _client_LastTuner(object sender, ItemDataEventArgs e) { AppendLog("Last tuned by: " + e.Data); }
        /// <summary>
        /// Item names what switched and Data holds its state as read by Numeric.ToBool. For
        /// example, Item "TX" with a true value logs "TX on".
        /// </summary>
        private void _client_Transition(object sender, ItemDataEventArgs e) { AppendLog(e.Item + (Numeric.ToBool(e.Data) ? " on" : " off")); }

        private void AppendLog(string line)
        {
            // The prefix is the local time as 24-hour HH:mm:ss plus two spaces, so a line at
            // 14:05:09 reads "14:05:09  Connected".
            AppendToTextBox(DateTime.Now.ToString("HH:mm:ss") + "  " + line + Environment.NewLine);
        }

        /// <summary>
        /// True while the window is neither disposed nor disposing and has a handle, the state in
        /// which BeginInvoke can post. Any exception from these checks counts as false.
        /// </summary>
        public bool IsSafeToInvoke
        {
            get
            {
                try
                {
                    return !this.IsDisposed && !this.Disposing && this.IsHandleCreated;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        private delegate void FuncParameterDelegate();
        private delegate void StringParameterDelegate(string data);
        /// <summary>
        /// Called off the UI thread, it re-posts itself with the same text. BeginInvoke does not
        /// wait, and lines posted from one thread are appended in the order they were posted. On a
        /// disposed or handle-less window the text is dropped.
        /// </summary>
        private void AppendToTextBox(string data)
        {
            if (IsSafeToInvoke)
            {
                // The window is asked rather than the text box, as the note in Init explains.
                if (InvokeRequired)
                    textBox.BeginInvoke(new StringParameterDelegate(AppendToTextBox), new object[] { data });
                else
                    textBox.AppendText(data);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds one read-only, vertically scrolling multiline text box that fills the window.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox = new TextBox();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.BackColor = SystemColors.Window;
            this.textBox.Dock = DockStyle.Fill;
            this.textBox.Location = new Point(0, 0);
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.ScrollBars = ScrollBars.Vertical;
            this.textBox.Size = new Size(467, 239);
            this.textBox.TabIndex = 0;
            // 
            // ActivityLogWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(467, 239);
            this.Controls.Add(this.textBox);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ActivityLogWindow";
            this.Text = "Activity Log";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Never assigned, so Dispose leaves the text box to base.Dispose, which disposes child
        /// controls.
        /// </summary>
        private IContainer components = null;
        private TextBox textBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
