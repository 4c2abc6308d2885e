using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace RCFgui_Test
{
    /// <summary>
    /// Shows a station message and offers what the message asks for. The result tells the caller
    /// which (MainForm.RadioClient_Info and RadioClient_Auth): OK closes; Cancel activates a
    /// reserved slot (a message about reserved slots); Retry requests the permission the message
    /// names, kept in the Request flags; and on a "Not Authorized" message No requests TX
    /// permission and Ignore asks in chat to tune.
    /// </summary>
    public class SystemMessageDialog : Form
    {
        /// <summary>
        /// What the last message named; Retry requests the first one set, in this order.
        /// </summary>
        public static bool ClubRequest { get; private set; }
        public static bool AmpRequest { get; private set; }
        public static bool RotatorRequest { get; private set; }
        public static bool SwitchRequest { get; private set; }
        public static bool TunerRequest { get; private set; }

        private DialogResult _result = DialogResult.OK;
        private FlowLayoutPanel _buttons = new FlowLayoutPanel { AutoSize = true, WrapContents = false };

        private SystemMessageDialog(string title, string text)
        {
            Text = title;
            TableLayoutPanel panel = new TableLayoutPanel { ColumnCount = 1, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            panel.Controls.Add(new Label { Name = "message", Text = text, AutoSize = true, MaximumSize = new System.Drawing.Size(400, 0) });
            panel.Controls.Add(_buttons);
            Controls.Add(panel);
            CancelButton = AcceptButton = AddButton("OK", DialogResult.OK);
            if (ClubRequest) AddButton("Request Club Membership", DialogResult.Retry);
            else if (AmpRequest || RotatorRequest || SwitchRequest || TunerRequest) AddButton("Request Permission", DialogResult.Retry);
            if (title == "Not Authorized")
            {
                AddButton("Request TX Permission", DialogResult.No);
                AddButton("Ask To Tune", DialogResult.Ignore);
            }
            if (Regex.IsMatch(text, @"reserved slot", RegexOptions.IgnoreCase)) AddButton("Activate Reserved Slot", DialogResult.Cancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        /// <summary>
        /// A button that closes the dialog with result. Closing it otherwise gives OK.
        /// </summary>
        private Button AddButton(string text, DialogResult result)
        {
            Button button = new Button { Text = text, AutoSize = true, Tag = result };
            button.Click += delegate { _result = result; Close(); };
            _buttons.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// May be called from any thread: the dialog is shown on the owner's thread, and the call
        /// waits for the answer.
        /// </summary>
        public static DialogResult ShowMessage(Control owner, string title, string text)
        {
            if (owner != null && owner.InvokeRequired)
                return (DialogResult)owner.Invoke(new Func<DialogResult>(delegate { return ShowMessage(owner, title, text); }));
            text = text ?? "";
            ClubRequest = Regex.IsMatch(text, @"\bclub", RegexOptions.IgnoreCase);
            AmpRequest = Regex.IsMatch(text, @"\bamp(lifier)?\b", RegexOptions.IgnoreCase);
            RotatorRequest = Regex.IsMatch(text, @"\brotator", RegexOptions.IgnoreCase);
            SwitchRequest = Regex.IsMatch(text, @"\bswitch", RegexOptions.IgnoreCase);
            TunerRequest = Regex.IsMatch(text, @"\btuner", RegexOptions.IgnoreCase);
            using (SystemMessageDialog dlg = new SystemMessageDialog(title, text))
            {
                dlg.ShowDialog(owner);
                return dlg._result;
            }
        }
    }
}
