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
            DialogLayout.Build(this, "Connect", null,
                "Host", _host,
                "Port", _port,
                "VoIP Port", _voipPort,
                "Name", _nickname,
                null, _unicode);
        }

        public string Host
        {
            get { return _host.Text.Trim(); }
        }

        /// <summary>
        /// A port that is not a number gives the default, as one in an rcforb:// link does.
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
