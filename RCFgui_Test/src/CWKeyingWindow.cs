/*
 * Sends CW text to the station through RadioClient.SendCWString and echoes it into a read-only
 * sent box. The constructor loads the macro buttons, the operator fields and the send-as-typed
 * setting from their files while _loading stops the change handlers from writing back. Init hooks
 * Connected and Disconnected, so the send controls are enabled only while connected. Macros are
 * expanded at click time from CWdetails.txt, which details_TextChanged rewrites on each change to
 * a field. UpdateTextBoxInQueue and EnableSending re-post themselves with BeginInvoke when called
 * off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using IXVALIN;

namespace RCFgui_Test
{
    /// <summary>
    /// Dockable CW keyer: typed text and macros go to the station as CW text, and everything sent
    /// (the paddle's decoded text too) is shown in the sent box.
    /// Files: CWmacros.txt holds a macro a line as "label,text"; the text may use {MYCALL},
    /// {DXCALL}, {NAME}, {QTH}, {RST} and {RIG}, fields 0-5 of CWdetails.txt, whose fields 0-1 the
    /// DX spots window edits and fields 2-5 this window. CWsettings.txt holds whether typed text
    /// goes word by word as it is typed (else on Enter).
    /// </summary>
    public class CWKeyingWindow : DockContent
    {
        /// <summary>
        /// Used only while CWmacros.txt does not exist, both for the buttons and as the starting
        /// text of the edit dialog. The lines use the same label,text form as the file.
        /// </summary>
        private static readonly string[] DefaultMacros = {
            "CQ,CQ CQ CQ DE {MYCALL} {MYCALL} {MYCALL} K",
            "Call,{DXCALL} DE {MYCALL} K",
            "Report,{DXCALL} DE {MYCALL} TNX FER CALL UR RST {RST} {RST} NAME {NAME} QTH {QTH} HW? {DXCALL} DE {MYCALL} K",
            "Rig,RIG {RIG} BK",
            "73,TNX FER QSO 73 {DXCALL} DE {MYCALL} SK",
        };
        /// <summary>
        /// Index i is replaced by field i of CWdetails.txt, so this order must match the file's
        /// field order.
        /// </summary>
        private static readonly string[] DetailTokens = { "{MYCALL}", "{DXCALL}", "{NAME}", "{QTH}", "{RST}", "{RIG}" };

        private RadioClient _client = null;
        private bool eventsAttached = false;
        /// <summary>
        /// Set while the constructor fills the controls from the files, so that writes nothing back.
        /// </summary>
        private bool _loading = false;

        public CWKeyingWindow()
        {
            // Set before InitializeComponent, because the designer code hooks TextChanged and
            // CheckedChanged and the loads below fire them.
            _loading = true;
            InitializeComponent();

            LoadMacros();
            LoadDetails();
            LoadSettings();
            // Cleared only after all three loads, so every edit from here on is saved.
            _loading = false;

            this.FormClosing += new FormClosingEventHandler(CWKeyingWindow_FormClosing);
        }

        private void CWKeyingWindow_FormClosing(object sender, FormClosingEventArgs e)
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

            // The saved size is cleared to 12 by the Reset Fonts menu.
            if (SettingsDatabase.DB != null)
            {
                float size = (float)Numeric.ToDouble(SettingsDatabase.DB.GetSetting("cwKeyingFontSize"));
                if (size > 0) SetTextFont(size);
            }

            if (_client != null)
            {
                _client.Connected += new EventHandler(_client_Connected);
                _client.Disconnected += new EventHandler(_client_Disconnected);
                eventsAttached = true;
                // Brings the controls to the current state at once, because Connected or
                // Disconnected may have fired before these handlers were attached.
                EnableSending(_client.IsConnected);
            }
        }

        public void RemoveEvents()
        {
            if (_client != null && eventsAttached)
            {
                eventsAttached = false;
                _client.Connected -= new EventHandler(_client_Connected);
                _client.Disconnected -= new EventHandler(_client_Disconnected);
            }
        }

        private void _client_Connected(object sender, EventArgs e)
        {
            EnableSending(true);
        }

        private void _client_Disconnected(object sender, EventArgs e)
        {
            EnableSending(false);
        }

        /// <summary>
        /// Adds text that has gone out to the sent box. Safe from any thread: MainApp calls it
        /// with the paddle's decoded text from the keyer's thread.
        /// </summary>
        public void UpdateTextBoxInQueue(string text)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                    textBoxSent.BeginInvoke(new StringParameterDelegate(UpdateTextBoxInQueue), new object[] { text });
                else
                    textBoxSent.AppendText(text);
            }
        }

        /// <summary>
        /// With serial keying the station's radio keys the paddle's elements, so its "CW Weight"
        /// slider (hidden from the radio panel) follows the paddle keyer's weight: set when the
        /// radio has one that differs. Sliders carry whole numbers, so 1.05 is 105. MainApp calls
        /// it from the keyer's thread before each element it sends; it touches no control.
        /// </summary>
        public void SetCwWeightIfNeedBe()
        {
            // Copied to a local, so the checks and calls below all use one client even if Init
            // replaces _client on the UI thread meanwhile.
            RadioClient client = _client;
            if (client == null || !client.IsConnected || !client.RadioState.HasSlider("CW Weight")) return;
            // CwSideTone.CwWeight is scaled by 100 and rounded, so 1.05 gives "105". It is
            // compared with the radio's value as a string.
            string weight = ((int)Math.Round(CwSideTone.CwWeight * 100)).ToString();
            // The weight is set only when the values differ, so repeated calls before each element
            // don't resend an unchanged weight.
            if (client.GetSlider("CW Weight") != weight)
                client.SetSlider("CW Weight", weight);
        }

        private void SendCw(string text)
        {
            // Empty text, no client or no connection sends nothing and echoes nothing.
            if (text.Length > 0 && _client != null && _client.IsConnected)
            {
                _client.SendCWString(text);
                // The trailing space separates successive sends in the sent box, which gets no
                // line breaks.
                UpdateTextBoxInQueue(text + " ");
            }
        }

        private void buttonSend_Click(object sender, EventArgs e)
        {
            // Trimmed, so a space-triggered "CQ " sends "CQ". The box is cleared even when nothing
            // was sent.
            SendCw(textBoxSend.Text.Trim());
            textBoxSend.Clear();
        }

        private void textBoxSend_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter always sends. Space sends the word typed so far only while Send as typed is
            // checked, which gives word-by-word sending.
            if (e.KeyCode == Keys.Enter || (e.KeyCode == Keys.Space && checkBoxAsTyped.Checked))
            {
                // Keeps the Enter or Space out of the box, so the cleared box starts empty for the
                // next word.
                e.SuppressKeyPress = true;
                buttonSend_Click(sender, EventArgs.Empty);
            }
        }

        private void buttonMacro_Click(object sender, EventArgs e)
        {
            // The button's Tag holds the text after the first comma of its macro line, set in
            // LoadMacros.
            SendCw(ExpandMacro((string)((Button)sender).Tag));
        }

        /// <summary>
        /// Replaces each {TOKEN} by its CWdetails.txt field, read now, since the DX spots window
        /// may have changed the calls.
        /// </summary>
        private string ExpandMacro(string text)
        {
            string[] flds = ReadDetails();
            for (int i = 0; i < DetailTokens.Length; i++)
                text = text.Replace(DetailTokens[i], flds[i]);
            // Only the ends are trimmed, which removes spaces left where an empty token started or
            // ended the macro.
            return text.Trim();
        }

        private delegate void BoolParameterDelegate(bool enable);
        private void EnableSending(bool enable)
        {
            // The call is re-posted to the UI thread only when the window is live and is being
            // called from another thread.
            if (IsSafeToInvoke && InvokeRequired)
                BeginInvoke(new BoolParameterDelegate(EnableSending), new object[] { enable });
            else
            {
                textBoxSend.Enabled = enable;
                buttonSend.Enabled = enable;
                // Disabling the panel disables every macro button in it.
                panelMacros.Enabled = enable;
            }
        }

        #region Files

        /// <summary>
        /// One button a macro line of CWmacros.txt, or the default macros while there is no file.
        /// </summary>
        private void LoadMacros()
        {
            // The file's lines replace the defaults entirely, so an existing but empty file gives
            // no buttons.
            string[] lines = File.Exists(MainApp.CWMacroFile) ? File.ReadAllLines(MainApp.CWMacroFile) : DefaultMacros;
            // Clearing first lets an edit rebuild the buttons without duplicating them.
            panelMacros.Controls.Clear();
            foreach (string line in lines)
            {
                int comma = line.IndexOf(',');
                // Blank lines, lines without a comma and lines starting with a comma (no label)
                // are skipped.
                if (comma < 1) continue;
                Button b = new Button();
                b.AutoSize = true;
                b.Text = line.Substring(0, comma);
                // Only the first comma splits, so the macro text may hold commas: "Call,A,B" gives
                // label "Call" and text "A,B".
                b.Tag = line.Substring(comma + 1);
                b.Click += new EventHandler(buttonMacro_Click);
                panelMacros.Controls.Add(b);
            }
        }

        private void editMacrosToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog starts with the file's text, or with the defaults joined by line breaks
            // when there is no file, so the first OK writes the defaults out.
            string text = String.Join(Environment.NewLine, File.Exists(MainApp.CWMacroFile) ? File.ReadAllLines(MainApp.CWMacroFile) : DefaultMacros);
            using (Form dlg = new Form())
            {
                TextBox box = new TextBox();
                box.Multiline = true;
                box.ScrollBars = ScrollBars.Both;
                box.WordWrap = false;
                box.Dock = DockStyle.Fill;
                box.Text = text;
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Dock = DockStyle.Bottom;
                dlg.Text = "CW Macros (label,text a line)";
                dlg.Size = new Size(560, 300);
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.Controls.Add(box);
                dlg.Controls.Add(ok);
                // Only OK saves. The whole text is written as it stands and the buttons are
                // rebuilt from it, while any other way of closing discards the edit.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    File.WriteAllText(MainApp.CWMacroFile, box.Text);
                    LoadMacros();
                }
            }
        }

        /// <summary>
        /// The six fields of CWdetails.txt, missing ones empty.
        /// </summary>
        private string[] ReadDetails()
        {
            // Starting with six empty fields lets callers index 0-5 whatever the file holds.
            string[] flds = new string[6] { "", "", "", "", "", "" };
            if (File.Exists(MainApp.CWUserDetailsFile))
            {
                string[] read = File.ReadAllText(MainApp.CWUserDetailsFile).Split(',');
                // At most six fields are copied, so "A,B" fills fields 0-1 and leaves 2-5 empty,
                // and any seventh or later field is ignored.
                Array.Copy(read, flds, Math.Min(read.Length, 6));
            }
            return flds;
        }

        private void LoadDetails()
        {
            string[] flds = ReadDetails();
            textBoxName.Text = flds[2];
            textBoxQth.Text = flds[3];
            textBoxRst.Text = flds[4];
            textBoxRig.Text = flds[5];
        }

        /// <summary>
        /// Writes fields 2-5 and keeps fields 0-1 as the file has them, always six fields, as the
        /// DX spots window expects.
        /// </summary>
        private void details_TextChanged(object sender, EventArgs e)
        {
            // Setting the boxes' text in LoadDetails fires this handler. Without this check it
            // would rewrite the file from boxes that are only partly filled.
            if (_loading) return;
            // Read afresh, so calls the DX spots window wrote since loading are kept.
            string[] flds = ReadDetails();
            // Commas are removed because each one would shift every later field when the file is
            // split.
            flds[2] = textBoxName.Text.Replace(",", "");
            flds[3] = textBoxQth.Text.Replace(",", "");
            flds[4] = textBoxRst.Text.Replace(",", "");
            flds[5] = textBoxRig.Text.Replace(",", "");
            File.WriteAllText(MainApp.CWUserDetailsFile, String.Join(",", flds));
        }

        private void LoadSettings()
        {
            if (File.Exists(MainApp.CWSettingsFile))
                checkBoxAsTyped.Checked = Numeric.ToBool(File.ReadAllText(MainApp.CWSettingsFile).Split(',')[0].Trim());
        }

        private void checkBoxAsTyped_CheckedChanged(object sender, EventArgs e)
        {
            if (_loading) return;
            File.WriteAllText(MainApp.CWSettingsFile, checkBoxAsTyped.Checked.ToString());
        }

        #endregion

        private void SetTextFont(float size)
        {
            // Each box keeps its font family and takes the new size, so both boxes stay the same
            // size.
            textBoxSent.Font = new Font(textBoxSent.Font.FontFamily, size);
            textBoxSend.Font = new Font(textBoxSend.Font.FontFamily, size);
        }

        /// <summary>
        /// Ctrl+wheel sizes the text and saves the size.
        /// </summary>
        private void textBox_MouseWheel(object sender, MouseEventArgs e)
        {
            // Without Ctrl the wheel does nothing here, and without the settings database the size
            // is not changed.
            if ((Control.ModifierKeys & Keys.Control) == 0 || SettingsDatabase.DB == null) return;
            // The size moves one point per wheel event whatever Delta is, clamped to 6-48, so 12
            // up gives 13 and 48 up stays 48. It is read from the sent box and applied to both
            // boxes.
            float size = Math.Max(6f, Math.Min(48f, textBoxSent.Font.Size + Math.Sign(e.Delta)));
            SetTextFont(size);
            SettingsDatabase.DB.SaveSetting("cwKeyingFontSize", size.ToString());
        }

        /// <summary>
        /// True while the window is neither disposed nor disposing and has a handle. Any exception
        /// from these checks counts as false.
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

        private delegate void StringParameterDelegate(string data);

        #region Component Designer generated code

        /// <summary>
        /// Adds a caption and its box to the details row and hooks the box to details_TextChanged,
        /// so every field edit rewrites CWdetails.txt.
        /// </summary>
        private Label AddDetail(string text, TextBox box, string name)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Margin = new Padding(3, 6, 0, 0);
            label.Text = text;
            box.Name = name;
            box.Size = new Size(70, 20);
            box.TextChanged += new EventHandler(this.details_TextChanged);
            this.panelDetails.Controls.Add(label);
            this.panelDetails.Controls.Add(box);
            return label;
        }

        /// <summary>
        /// Docking runs from the last control added, so the window reads top to bottom as: details
        /// row, macro panel (right-click for Edit Macros), sent box filling the middle, and the
        /// send row at the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.panelDetails = new FlowLayoutPanel();
            this.textBoxName = new TextBox();
            this.textBoxQth = new TextBox();
            this.textBoxRst = new TextBox();
            this.textBoxRig = new TextBox();
            this.checkBoxAsTyped = new CheckBox();
            this.panelMacros = new FlowLayoutPanel();
            this.contextMenuMacros = new ContextMenuStrip(this.components);
            this.editMacrosToolStripMenuItem = new ToolStripMenuItem();
            this.textBoxSent = new TextBox();
            this.panelSend = new TableLayoutPanel();
            this.textBoxSend = new TextBox();
            this.buttonSend = new Button();
            this.SuspendLayout();
            // 
            // panelDetails
            // 
            this.panelDetails.AutoSize = true;
            this.panelDetails.Dock = DockStyle.Top;
            this.panelDetails.Name = "panelDetails";
            this.panelDetails.TabIndex = 0;
            AddDetail("Name", this.textBoxName, "textBoxName");
            AddDetail("QTH", this.textBoxQth, "textBoxQth");
            AddDetail("RST", this.textBoxRst, "textBoxRst");
            AddDetail("Rig", this.textBoxRig, "textBoxRig");
            // 
            // checkBoxAsTyped
            // 
            this.checkBoxAsTyped.AutoSize = true;
            this.checkBoxAsTyped.Margin = new Padding(8, 5, 0, 0);
            this.checkBoxAsTyped.Name = "checkBoxAsTyped";
            this.checkBoxAsTyped.Text = "Send as typed";
            this.checkBoxAsTyped.CheckedChanged += new EventHandler(this.checkBoxAsTyped_CheckedChanged);
            this.panelDetails.Controls.Add(this.checkBoxAsTyped);
            // 
            // panelMacros
            // 
            this.panelMacros.AutoSize = true;
            this.panelMacros.ContextMenuStrip = this.contextMenuMacros;
            this.panelMacros.Dock = DockStyle.Top;
            this.panelMacros.MinimumSize = new Size(0, 30);
            this.panelMacros.Name = "panelMacros";
            this.panelMacros.TabIndex = 1;
            // 
            // contextMenuMacros
            // 
            this.contextMenuMacros.Items.AddRange(new ToolStripItem[] { this.editMacrosToolStripMenuItem });
            this.contextMenuMacros.Name = "contextMenuMacros";
            // 
            // editMacrosToolStripMenuItem
            // 
            this.editMacrosToolStripMenuItem.Name = "editMacrosToolStripMenuItem";
            this.editMacrosToolStripMenuItem.Text = "Edit Macros...";
            this.editMacrosToolStripMenuItem.Click += new EventHandler(this.editMacrosToolStripMenuItem_Click);
            // 
            // textBoxSent
            // 
            this.textBoxSent.BackColor = SystemColors.Window;
            this.textBoxSent.Dock = DockStyle.Fill;
            this.textBoxSent.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxSent.Multiline = true;
            this.textBoxSent.Name = "textBoxSent";
            this.textBoxSent.ReadOnly = true;
            this.textBoxSent.ScrollBars = ScrollBars.Vertical;
            this.textBoxSent.TabIndex = 2;
            this.textBoxSent.MouseWheel += new MouseEventHandler(this.textBox_MouseWheel);
            // 
            // panelSend
            // 
            this.panelSend.ColumnCount = 2;
            this.panelSend.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.panelSend.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70F));
            this.panelSend.Controls.Add(this.textBoxSend, 0, 0);
            this.panelSend.Controls.Add(this.buttonSend, 1, 0);
            this.panelSend.Dock = DockStyle.Bottom;
            this.panelSend.Name = "panelSend";
            this.panelSend.RowCount = 1;
            this.panelSend.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            this.panelSend.Size = new Size(600, 32);
            this.panelSend.TabIndex = 3;
            // 
            // textBoxSend
            // 
            this.textBoxSend.CharacterCasing = CharacterCasing.Upper;
            this.textBoxSend.Dock = DockStyle.Fill;
            this.textBoxSend.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxSend.Name = "textBoxSend";
            this.textBoxSend.TabIndex = 0;
            this.textBoxSend.KeyDown += new KeyEventHandler(this.textBoxSend_KeyDown);
            this.textBoxSend.MouseWheel += new MouseEventHandler(this.textBox_MouseWheel);
            // 
            // buttonSend
            // 
            this.buttonSend.Dock = DockStyle.Fill;
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.TabIndex = 1;
            this.buttonSend.Text = "Send";
            this.buttonSend.Click += new EventHandler(this.buttonSend_Click);
            // 
            // CWKeyingWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(600, 239);
            this.Controls.Add(this.textBoxSent);
            this.Controls.Add(this.panelSend);
            this.Controls.Add(this.panelMacros);
            this.Controls.Add(this.panelDetails);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "CWKeyingWindow";
            this.Text = "CW Keying";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Holds the macro context menu so that Dispose releases it.
        /// </summary>
        private IContainer components = null;
        private FlowLayoutPanel panelDetails;
        private TextBox textBoxName;
        private TextBox textBoxQth;
        private TextBox textBoxRst;
        private TextBox textBoxRig;
        private CheckBox checkBoxAsTyped;
        private FlowLayoutPanel panelMacros;
        private ContextMenuStrip contextMenuMacros;
        private ToolStripMenuItem editMacrosToolStripMenuItem;
        private TextBox textBoxSent;
        private TableLayoutPanel panelSend;
        private TextBox textBoxSend;
        private Button buttonSend;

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
