using System;
using System.IO;
using System.Windows.Forms;
using IXVALIN;

namespace RCFgui_Test.Dialogs
{
    /// <summary>
    /// Edits ipserver.txt, "enabled,port,version", as MainApp.IpServerEnabled, IpServerPort and
    /// IpServerVersion read it. The server starts with the next connection.
    /// </summary>
    public class IpServerDialog : Form
    {
        private CheckBox _enabled = new CheckBox { Name = "enabled", Text = "Enable HRD IP Server Emulation", AutoSize = true };
        private TextBox _port = new TextBox { Name = "port", Text = "7809" };
        private ComboBox _version = new ComboBox { Name = "version", DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };

        public IpServerDialog()
        {
            Text = "HRD IP Server Emulation";
            _version.Items.AddRange(new object[] { "4.4 and below", "4.5 and above" });
            _version.SelectedIndex = 0;
            if (File.Exists(MainApp.IpServerFile))
            {
                string[] settings = File.ReadAllText(MainApp.IpServerFile).Split(',');
                _enabled.Checked = Numeric.ToBool(settings[0]);
                if (settings.Length > 1) _port.Text = Numeric.ToInt(settings[1]).ToString();
                if (settings.Length > 2 && settings[2].Contains("v4")) _version.SelectedIndex = 1;
            }

            DialogLayout.Build(this, "OK", ok_Click,
                null, _enabled,
                "Port", _port,
                "HRD Version", _version);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // A port that is not a number gets the default 7809. The reader takes any version token
            // holding "v4" for 4.5 and above, so the older one is written without it.
            int port;
            if (!Int32.TryParse(_port.Text.Trim(), out port)) port = 7809;
            File.WriteAllText(MainApp.IpServerFile, _enabled.Checked.ToString() + "," + port.ToString() + "," + (_version.SelectedIndex == 1 ? "v45Above" : "44Below"));
            DialogResult = DialogResult.OK;
        }
    }
}
