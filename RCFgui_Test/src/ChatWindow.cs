/*
 * Shows the station's chat in a read-only box and sends the typed line through
 * RadioClient.SendChat. Init subscribes to the client's Chat event, guarded by eventsAttached so a
 * repeated Init or a close detaches only once. Each incoming line is timestamped and appended
 * through AppendToTextBox, which re-posts to the UI thread when needed, and it is spoken when the
 * speech engine is enabled. The font size comes from the settings at Init and changes with
 * Ctrl+wheel.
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
    /// Dockable chat of the station: shows what the station relays (every user's lines, ours
    /// included), sends the typed line on Enter or Send, and speaks each line when speech is on.
    /// </summary>
    public class ChatWindow : DockContent
    {
        private MainApp _app = null;
        private RadioClient _client = null;
        private SpeechEngine _tts = null;
        private bool eventsAttached = false;

        public ChatWindow()
        {
            InitializeComponent();

            this.FormClosing += new FormClosingEventHandler(ChatWindow_FormClosing);
        }

        private void ChatWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            RemoveEvents();
        }

        public void Init(MainApp app, RadioClient client, SpeechEngine speechEngine)
        {
            // A second Init detaches from the previous client first.
            RemoveEvents();

            // Init must come before any send or received line, since these fields are null until
            // then.
            _app = app;
            _client = client;
            _tts = speechEngine;

            // The saved size is cleared to 12 by the Reset Fonts menu.
            if (SettingsDatabase.DB != null)
            {
                float size = (float)Numeric.ToDouble(SettingsDatabase.DB.GetSetting("chatWindowZoom"));
                // A stored size of zero or less is ignored, leaving the designer's font.
                if (size > 0) textBoxChat.Font = new Font(textBoxChat.Font.FontFamily, size);
            }

            if (_client != null)
            {
                _client.Chat += new ItemDataEventHandler(_client_Chat);
                eventsAttached = true;
            }
        }

        public void RemoveEvents()
        {
            if (_client != null && eventsAttached)
            {
                eventsAttached = false;
                _client.Chat -= new ItemDataEventHandler(_client_Chat);
            }
        }

        /// <summary>
        /// Item is the user who wrote, Data the line.
        /// </summary>
        private void _client_Chat(object sender, ItemDataEventArgs e)
        {
            // Without a writer only the text shows: Item "A" with Data "hi" gives "A: hi", and an
            // empty Item gives just "hi".
            string line = String.IsNullOrEmpty(e.Item) ? e.Data : e.Item + ": " + e.Data;
            // Stamped to the minute, as 24-hour HH:mm.
            AppendToTextBox(DateTime.Now.ToString("HH:mm") + "  " + line + Environment.NewLine);
            if (_tts != null && _tts.IsSpeechEnabled)
                _tts.Say(String.IsNullOrEmpty(e.Item) ? e.Data : e.Item + " says, " + e.Data);
        }

        private void Send()
        {
            // Blank text or no connection does nothing, and the text stays in the box for another
            // try.
            if (textBoxSend.Text.Trim().Length > 0 && _client != null && _client.IsConnected)
            {
                _client.SendChat(textBoxSend.Text.Trim());
                textBoxSend.Clear();
            }
        }

        private void buttonSend_Click(object sender, EventArgs e)
        {
            Send();
        }

        private void textBoxSend_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Keeps the Enter key press from reaching the box.
                e.SuppressKeyPress = true;
                Send();
            }
        }

        /// <summary>
        /// Ctrl+wheel sizes the chat's font and saves the size.
        /// </summary>
        private void textBoxChat_MouseWheel(object sender, MouseEventArgs e)
        {
            if ((Control.ModifierKeys & Keys.Control) == 0 || SettingsDatabase.DB == null) return;
            // The size moves one point per wheel event, clamped to 6-48, and the new size is saved
            // at once.
            float size = Math.Max(6f, Math.Min(48f, textBoxChat.Font.Size + Math.Sign(e.Delta)));
            textBoxChat.Font = new Font(textBoxChat.Font.FontFamily, size);
            SettingsDatabase.DB.SaveSetting("chatWindowZoom", size.ToString());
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
        private void AppendToTextBox(string data)
        {
            if (IsSafeToInvoke)
            {
                // Checks the text box's own thread. When it differs, BeginInvoke posts the same
                // call back to that thread with the line.
                if (textBoxChat.InvokeRequired)
                    textBoxChat.BeginInvoke(new StringParameterDelegate(AppendToTextBox), new object[] { data });
                else
                    textBoxChat.AppendText(data);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// The chat box fills the window above a 30-pixel send row, whose text box takes the width
        /// left by a 70-pixel Send button.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxChat = new TextBox();
            this.panelSend = new TableLayoutPanel();
            this.textBoxSend = new TextBox();
            this.buttonSend = new Button();
            this.panelSend.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxChat
            // 
            this.textBoxChat.BackColor = SystemColors.Window;
            this.textBoxChat.Dock = DockStyle.Fill;
            this.textBoxChat.Location = new Point(0, 0);
            this.textBoxChat.Multiline = true;
            this.textBoxChat.Name = "textBoxChat";
            this.textBoxChat.ReadOnly = true;
            this.textBoxChat.ScrollBars = ScrollBars.Vertical;
            this.textBoxChat.Size = new Size(600, 172);
            this.textBoxChat.TabIndex = 1;
            this.textBoxChat.MouseWheel += new MouseEventHandler(this.textBoxChat_MouseWheel);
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
            this.panelSend.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.panelSend.Size = new Size(600, 30);
            this.panelSend.TabIndex = 0;
            // 
            // textBoxSend
            // 
            this.textBoxSend.Dock = DockStyle.Fill;
            this.textBoxSend.Name = "textBoxSend";
            this.textBoxSend.TabIndex = 0;
            this.textBoxSend.KeyDown += new KeyEventHandler(this.textBoxSend_KeyDown);
            // 
            // buttonSend
            // 
            this.buttonSend.Dock = DockStyle.Fill;
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.TabIndex = 1;
            this.buttonSend.Text = "Send";
            this.buttonSend.Click += new EventHandler(this.buttonSend_Click);
            // 
            // ChatWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(600, 202);
            this.Controls.Add(this.textBoxChat);
            this.Controls.Add(this.panelSend);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ChatWindow";
            this.Text = "Chat";
            this.panelSend.ResumeLayout(false);
            this.panelSend.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Never assigned, so the child controls are disposed by base.Dispose.
        /// </summary>
        private IContainer components = null;
        private TextBox textBoxChat;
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
