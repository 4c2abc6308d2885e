using System;
using System.Windows.Forms;

namespace RCFgui_Test.Dialogs
{
    /// <summary>
    /// Asks for a remote by address. The fields start at the command line's defaults
    /// (MainApp._cmdHost, _cmdPort, _cmdVoipPort, _cmdUnicode).
    /// </summary>
    public class NewConnectionDialog : Form
    {
        private TextBox _host = new TextBox { Name = "host", Text = "localhost", Width = 200 };
        private TextBox _port = new TextBox { Name = "port", Text = "4525", Width = 200 };
        private TextBox _voipPort = new TextBox { Name = "voipPort", Text = "4526", Width = 200 };
        private CheckBox _unicode = new CheckBox { Name = "unicode", Text = "Unicode", Checked = true, AutoSize = true };
        private TextBox _nickname = new TextBox { Name = "nickname", Width = 200 };

        public NewConnectionDialog()
        {
            Text = "New Connection";
            TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            table.Controls.Add(new Label { Text = "Host", AutoSize = true });
            table.Controls.Add(_host);
            table.Controls.Add(new Label { Text = "Port", AutoSize = true });
            table.Controls.Add(_port);
            table.Controls.Add(new Label { Text = "VoIP Port", AutoSize = true });
            table.Controls.Add(_voipPort);
            table.Controls.Add(new Label { Text = "Name", AutoSize = true });
            table.Controls.Add(_nickname);
            table.Controls.Add(new Label());
            table.Controls.Add(_unicode);
            Button ok = new Button { Text = "Connect", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        public string Host
        {
            get { return _host.Text.Trim(); }
        }

        /// <summary>
        /// A port that is not a number gives the default, as a command line's does (MainApp.cs:846).
        /// </summary>
        public int Port
        {
            get { int port; return Int32.TryParse(_port.Text.Trim(), out port) ? port : 4525; }
        }

        public int VoipPort
        {
            get { int port; return Int32.TryParse(_voipPort.Text.Trim(), out port) ? port : 4526; }
        }

        public bool Unicode
        {
            get { return _unicode.Checked; }
        }

        public string Nickname
        {
            get { return _nickname.Text.Trim(); }
        }
    }
}
