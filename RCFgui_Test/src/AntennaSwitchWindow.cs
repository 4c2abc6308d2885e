/*
 * A dockable window that shows one toggle button per switch position reported by a RadioClient and
 * sends button clicks back to that client. Init subscribes to the client's events, and each
 * handler hands its data to a method that re-posts itself onto the UI thread through BeginInvoke.
 * Those methods then rebuild the buttons, retitle the window, or set one button's checked state. A
 * click never toggles a button locally: it asks the client for the opposite state and waits for
 * the SwitchButton event to echo it back. The button panel stays hidden, leaving the label behind
 * it visible, until SwitchEnabled arrives, and it is hidden again on disconnect, close or detach.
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
    /// Holds one RadioClient in _client. eventsAttached records whether this window's handlers are
    /// subscribed to it, so they are added and removed only once.
    /// </summary>
    public class AntennaSwitchWindow : DockContent
    {
        // *************************************
        // Constructors
        // *************************************

        public AntennaSwitchWindow()
        {
            InitializeComponent();

            // The panel starts hidden. Because panelContainer was added first it sits in front of
            // label1, so hiding it lets the label's text show through.
            DisableGUI();

            // Unsubscribing when the window closes stops the client from calling into a closing
            // window.
            this.FormClosing += new FormClosingEventHandler(AntennaSwitchWindow_FormClosing);
            this.Resize += new EventHandler(AntennaSwitchWindow_Resize);
        }
        void AntennaSwitchWindow_Resize(object sender, EventArgs e)
        {
            // Suspending layout batches all the font changes below into one layout pass at
            // ResumeLayout.
            this.SuspendLayout();

            int w = this.Width;
            int h = this.Height;

            // A window taller than it is wide stacks the buttons top-down. Any other shape, a
            // square one included, lays them out left to right.
            if (w < h)
            {
                if (FlowDirection != System.Windows.Forms.FlowDirection.TopDown)
                    FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            }
            else
            {
                if (FlowDirection != System.Windows.Forms.FlowDirection.LeftToRight)
                    FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            }

            // The first band whose width or height limit is hit wins. For example, 250x60 fails
            // the first two bands but has height under 100, so it gets 10pt. Each button keeps its
            // style, bold while checked.
            if (w < 50 || h < 25)
            {
                foreach (Control c in panelContainer.Controls)
                {
                    Utils.SetFont(c, new Font(FontFamily.GenericSansSerif, 6f, c.Font.Style));
                }
            }
            else if (w < 100 || h < 50)
            {
                foreach (Control c in panelContainer.Controls)
                {
                    Utils.SetFont(c, new Font(FontFamily.GenericSansSerif, 8f, c.Font.Style));
                }
            }
            else if (w < 200 || h < 100)
            {
                foreach (Control c in panelContainer.Controls)
                {
                    Utils.SetFont(c, new Font(FontFamily.GenericSansSerif, 10f, c.Font.Style));
                }
            }
            else if (w < 300 || h < 150)
            {
                foreach (Control c in panelContainer.Controls)
                {
                    Utils.SetFont(c, new Font(FontFamily.GenericSansSerif, 12f, c.Font.Style));
                }
            }
            else
            {
                foreach (Control c in panelContainer.Controls)
                {
                    Utils.SetFont(c, new Font(FontFamily.GenericSansSerif, 14f, c.Font.Style));
                }
            }

            this.ResumeLayout();
        }
        void AntennaSwitchWindow_FormClosing(object sender, FormClosingEventArgs e)
        {            
            // Also hides the panel, through the DisableGUI call at the end of RemoveEvents.
            RemoveEvents();
        }

        public void Init(RadioClient client)
        {
            // Detaching runs while _client still holds the previous client. Calling Init again,
            // even with a different client, therefore drops the old handlers before the new ones
            // are added, and it hides the panel until that client sends SwitchEnabled.
            RemoveEvents();

            _client = client;
            // The updates need a window handle, which an auto-hidden window on Mono only gets
            // when it is shown.
            if (!IsHandleCreated) CreateHandle();

            if (!eventsAttached)
            {
                // These handlers run on the client's thread. Each one passes its work to a method
                // that marshals onto the UI thread.
                _client.Disconnected += new EventHandler(_client_Disconnected);

                _client.SwitchEnabled += new ItemDataEventHandler(_client_SwitchEnabled);
                _client.SwitchName += new ItemDataEventHandler(_client_SwitchName);
                _client.SwitchButtons += new ItemDataEventHandler(_client_SwitchButtons);
                _client.SwitchButton += new ItemDataEventHandler(_client_SwitchButton);
                eventsAttached = true;
            }
        }
        void _client_SwitchName(object sender, ItemDataEventArgs e)
        {
            SetName(e.Item, e.Data);
        }
        void _client_Disconnected(object sender, EventArgs e)
        {
            DisableGUI();
        }
        void _client_SwitchEnabled(object sender, ItemDataEventArgs e)
        {
            EnableGUI();
        }

        void _client_SwitchButton(object sender, ItemDataEventArgs e)
        {
            SetButton(e.Item, e.Data);
            // item - the button pressed name
            // data - the on-off state
        }
        void _client_SwitchButtons(object sender, ItemDataEventArgs e)
        {
            ParseButtons(e.Data);
        }
        /// <summary>
        /// True only while the window has a live handle, which BeginInvoke needs. SetName,
        /// ParseButtons and SetButton silently drop updates while this is false, and any exception
        /// thrown during the check also counts as false.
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
        private void EnableGUI()
        {
            // When called from a client event thread, this method posts itself to the UI thread,
            // and the posted call then takes the else branch.
            if (InvokeRequired)
            {
                // if the caller called BeginInvoke, then InvokeRequired will have returned true
                BeginInvoke(new FuncParameterDelegate(EnableGUI));
            }
            else
            {
                panelContainer.Enabled = true;
                panelContainer.Visible = true;
            }
        }
        private void DisableGUI()
        {
            if (InvokeRequired)
            {
                // if the caller called BeginInvoke, then InvokeRequired will actually return true
                BeginInvoke(new FuncParameterDelegate(DisableGUI));
            }
            else
            {
                panelContainer.Enabled = false;
                panelContainer.Visible = false;
                // Resetting the title discards the switch name that SetName added.
                this.Text = "Switch";
            }
        }
        public void RemoveEvents()
        {
            if (_client != null && eventsAttached)
            {
                // Clearing the flag first lets a later Init subscribe again. Removing handlers
                // with newly created delegates still works, because delegate equality compares the
                // target and the method.
                eventsAttached = false;

                _client.Disconnected -= new EventHandler(_client_Disconnected);
                _client.SwitchEnabled -= new ItemDataEventHandler(_client_SwitchEnabled);
                _client.SwitchName -= new ItemDataEventHandler(_client_SwitchName);
                _client.SwitchButtons -= new ItemDataEventHandler(_client_SwitchButtons);
                _client.SwitchButton -= new ItemDataEventHandler(_client_SwitchButton);
            }

            // Runs even when nothing was attached, so every call leaves the panel hidden.
            DisableGUI();
        }

        // *************************************
        // Constructors/Destructors
        // *************************************

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AntennaSwitchWindow));
            this.label1 = new Label();
            this.panelContainer = new FlowLayoutPanel();
            SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = DockStyle.Fill;
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(232, 99);
            this.label1.TabIndex = 1;
            this.label1.Text = "Not Available On Remote";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panelContainer
            // 
            this.panelContainer.Dock = DockStyle.Fill;
            this.panelContainer.Location = new Point(0, 0);
            this.panelContainer.Name = "panelContainer";
            this.panelContainer.Size = new Size(232, 99);
            this.panelContainer.TabIndex = 0;
            // 
            // AntennaSwitchWindow
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(232, 99);
            this.Controls.Add(this.panelContainer);
            this.Controls.Add(this.label1);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AntennaSwitchWindow";
            this.Text = "Switches";
            ResumeLayout(false);
        }

        #endregion
        // *************************************
        // Controls and Member Variables
        // *************************************

        private Label label1;
        private bool eventsAttached = false;
        private RadioClient _client = null;
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private FlowLayoutPanel panelContainer;
        /// <summary>
        /// Passes straight through to the panel, and the Resize handler reads and writes it.
        /// </summary>
        public FlowDirection FlowDirection
        {
            get { return panelContainer.FlowDirection; }
            set { panelContainer.FlowDirection = value; }
        }

        private delegate void ObjectEventArgsParameterDelegate(object sender, EventArgs e);
        private delegate void StringStringParameterDelegate(string item, string data);
        private delegate void StringParameterDelegate(string data);
        /// <summary>
        /// Only data goes into the title: data "A" gives "Switch (A)".
        /// </summary>
        private void SetName(string item, string data)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new StringStringParameterDelegate(SetName), new object[] { item, data });
                }
                else
                {
                    this.Text = "Switch (" + data + ")";
                }
            }
        }
        /// <summary>
        /// Data is a list of names split by CommaSeparatedValues.Split, and each name becomes one
        /// button-style check box. For example, "A,B" gives buttons A and B, both unchecked.
        /// </summary>
        public void ParseButtons(string data)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new StringParameterDelegate(ParseButtons), new object[] { data });
                }
                else
                {
                    // Every rebuilt button starts unchecked until the station sends its state. The
                    // old buttons are released with their fonts.
                    Control[] old = new Control[panelContainer.Controls.Count];
                    // The controls are copied before Clear, so they are disposed from a separate
                    // array rather than from the live collection they are being removed from.
                    panelContainer.Controls.CopyTo(old, 0);
                    panelContainer.Controls.Clear();
                    foreach (Control c in old)
                    {
                        c.Dispose();
                        c.Font.Dispose();
                    }
                    string[] names = CommaSeparatedValues.Split(data);
                    foreach (string name in names)
                    {
                        CheckBox chk = new CheckBox();
                        chk.Appearance = Appearance.Button;
                        chk.FlatAppearance.CheckedBackColor = Color.LightGreen;
                        chk.BackColor = Color.LightSalmon;
                        chk.FlatStyle = FlatStyle.Flat;
                        // With AutoCheck off, a click leaves the state alone, and only SetButton
                        // changes it once the client reports the new state.
                        chk.AutoCheck = false;
                        chk.Checked = false;
                        chk.Text = name;
                        chk.AutoSize = true;
                        // This starting size is replaced when the Resize handler is called at the
                        // end of the rebuild.
                        chk.Font = new Font(FontFamily.GenericSansSerif, 12f);
                        chk.Click += new EventHandler(switchButton_Click);
                        panelContainer.Controls.Add(chk);
                    }
                    
                    // Gives the new buttons the flow direction and font size that match the
                    // current window size.
                    AntennaSwitchWindow_Resize(this, EventArgs.Empty);
                }
            }
        }
        public void SetButton(string item, string data)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new StringStringParameterDelegate(SetButton), new object[] { item, data });
                }
                else
                {
                    this.SuspendLayout();

                    foreach (Control c in panelContainer.Controls)
                    {
                        CheckBox chk = c as CheckBox;

                        // Buttons are matched by their text, so every button with that text is
                        // updated, and an item that matches no button changes nothing.
                        if (chk != null && chk.Text == item)
                        {
                            // Data is converted by Numeric.ToBool.
                            chk.Checked = Numeric.ToBool(data);
                            // Mono paints CheckedBackColor on the focused button, not on the checked
                            // one, so both colours follow the state.
                            chk.BackColor = chk.FlatAppearance.CheckedBackColor = chk.Checked ? Color.LightGreen : Color.LightSalmon;
                            // Only the style of these fonts lasts: the Resize call below replaces
                            // the size with the one for the window's size band and keeps Bold or
                            // Regular.
                            if (chk.Checked)
                                Utils.SetFont(chk, new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold));
                            else
                                Utils.SetFont(chk, new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Regular));
                        }
                    }

                    this.ResumeLayout();
                    // Reapplies orientation and the size-based font to every button after the
                    // state change, keeping the bold of the checked ones.
                    AntennaSwitchWindow_Resize(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Sends the opposite of the button's current state. A checked button sends
        /// Numeric.FromBool(false), and its look changes only when the client's SwitchButton event
        /// comes back.
        /// </summary>
        void switchButton_Click(object sender, EventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            // Clicks are ignored while no client is set or the client is not connected.
            if (chk != null && _client != null && _client.IsConnected)
                _client.SetSwitchButton(chk.Text, Numeric.FromBool(!chk.Checked));
        }
    }
}
