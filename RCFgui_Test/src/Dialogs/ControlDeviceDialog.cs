/*
 * Fills three groups of controls, each starting from the local port names and fixed defaults.
 * Those defaults are then replaced with values read from whichever of the three files exists. On
 * OK, each group is written back as a small XML document with a Radio root. All three files are
 * written, so a device that was never set up still gets a file with its box unchecked. Cancel
 * writes nothing.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Security;
using System.Windows.Forms;
using IXVALIN;

namespace RCFgui_Test.Dialogs
{
    /// <summary>
    /// Sets up the serial devices MainApp attaches on connect: the remote head (remotehead.xml),
    /// the external PTT (externalptt.xml) and the external paddle (externalpad.xml), with the keys
    /// MainApp's RemoteHead*, ExternalPTT* and ExternalPAD* properties read.
    /// </summary>
    public class ControlDeviceDialog : Form
    {
        /// <summary>
        /// These are the input lines a PTT or paddle pin can be read from, and the same three names
        /// are what the files store.
        /// </summary>
        private static readonly string[] Pins = { "CTS", "DSR", "DCD" };
        private static readonly object[] Rates = { "4800", "9600", "19200", "38400", "57600", "115200" };

        private CheckBox _headEnabled = new CheckBox { Name = "headEnabled", Text = "Enable Remote Head (K3)", AutoSize = true };
        private ComboBox _headPort = new ComboBox { Name = "headPort" };
        private ComboBox _headRate = new ComboBox { Name = "headRate", DropDownStyle = ComboBoxStyle.DropDownList };
        private CheckBox _pttEnabled = new CheckBox { Name = "pttEnabled", Text = "Enable External PTT", AutoSize = true };
        private ComboBox _pttPort = new ComboBox { Name = "pttPort" };
        private ComboBox _pttPin = new ComboBox { Name = "pttPin", DropDownStyle = ComboBoxStyle.DropDownList };
        private CheckBox _pttRts = new CheckBox { Name = "pttRts", Text = "Use RTS", AutoSize = true };
        private CheckBox _padEnabled = new CheckBox { Name = "padEnabled", Text = "Enable External Paddle", AutoSize = true };
        private ComboBox _padPort = new ComboBox { Name = "padPort" };
        private ComboBox _padLeft = new ComboBox { Name = "padLeft", DropDownStyle = ComboBoxStyle.DropDownList };
        private ComboBox _padRight = new ComboBox { Name = "padRight", DropDownStyle = ComboBoxStyle.DropDownList };
        private CheckBox _padRts = new CheckBox { Name = "padRts", Text = "Use RTS", AutoSize = true };

        public ControlDeviceDialog()
        {
            Text = "Control Device Setup";
            // Each port box gets its own copy of the names. The boxes are editable, so a saved
            // port that is not in the list can still be shown through Text.
            foreach (ComboBox port in new ComboBox[] { _headPort, _pttPort, _padPort })
                port.Items.AddRange(SerialPort.GetPortNames());
            _headRate.Items.AddRange(Rates);
            _headRate.SelectedItem = "38400";
            foreach (ComboBox pin in new ComboBox[] { _pttPin, _padLeft, _padRight })
                pin.Items.AddRange(Pins);
            // MainApp's defaults: PTT on CTS, the paddle's left on DCD and right on DSR.
            _pttPin.SelectedItem = "CTS";
            _padLeft.SelectedItem = "DCD";
            _padRight.SelectedItem = "DSR";

            if (File.Exists(MainApp.RemoteHeadFile))
            {
                RadioConfig head = new RadioConfig(MainApp.RemoteHeadFile);
                _headEnabled.Checked = head.GetBool("EnableRemoteHead");
                _headPort.Text = head.SerialPort;
                // The head's rate is matched as text against the six entries, so a saved rate
                // outside them leaves 38400 selected.
                if (_headRate.Items.Contains(head.GetValue("SerialRate"))) _headRate.SelectedItem = head.GetValue("SerialRate");
            }
            if (File.Exists(MainApp.ExternalPTTFile))
            {
                XmlDoc ptt = new XmlDoc(MainApp.ExternalPTTFile);
                _pttEnabled.Checked = ptt.GetBool("EnableExternalPTT");
                _pttPort.Text = ptt.GetValue("SerialPort");
                _pttRts.Checked = ptt.GetBool("UseRTS");
                // PttPin is tried first, and SerialPin is used when PttPin is empty, so files with
                // either key load. The pin is only taken if it is one of the three names;
                // otherwise CTS stays.
                string pin = ptt.GetValue("PttPin").Length > 0 ? ptt.GetValue("PttPin") : ptt.GetValue("SerialPin");
                if (_pttPin.Items.Contains(pin)) _pttPin.SelectedItem = pin;
            }
            if (File.Exists(MainApp.ExternalPADFile))
            {
                XmlDoc pad = new XmlDoc(MainApp.ExternalPADFile);
                _padEnabled.Checked = pad.GetBool("EnableExternalPAD");
                _padPort.Text = pad.GetValue("SerialPort");
                _padRts.Checked = pad.GetBool("UseRTS");
                // The left and right pins are checked separately, so an unknown saved pin keeps
                // that side's default.
                if (_padLeft.Items.Contains(pad.GetValue("LeftPad"))) _padLeft.SelectedItem = pad.GetValue("LeftPad");
                if (_padRight.Items.Contains(pad.GetValue("RightPad"))) _padRight.SelectedItem = pad.GetValue("RightPad");
            }

            DialogLayout.Build(this, "OK", ok_Click,
                "Remote Head", _headEnabled,
                "Serial Port", _headPort,
                "Baud Rate", _headRate,
                "External PTT", _pttEnabled,
                "Serial Port", _pttPort,
                "PTT Pin", _pttPin,
                null, _pttRts,
                "External Paddle", _padEnabled,
                "Serial Port", _padPort,
                "Left Paddle Pin", _padLeft,
                "Right Paddle Pin", _padRight,
                null, _padRts);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // Port names are escaped because they come from free text and go straight into the
            // XML. The booleans write as True or False, and the rate and pins are fixed list
            // entries.
            Save(MainApp.RemoteHeadFile, "<EnableRemoteHead>" + _headEnabled.Checked + "</EnableRemoteHead><SerialPort>" + SecurityElement.Escape(_headPort.Text.Trim()) + "</SerialPort><SerialRate>" + _headRate.SelectedItem + "</SerialRate>");
            Save(MainApp.ExternalPTTFile, "<EnableExternalPTT>" + _pttEnabled.Checked + "</EnableExternalPTT><SerialPort>" + SecurityElement.Escape(_pttPort.Text.Trim()) + "</SerialPort><PttPin>" + _pttPin.SelectedItem + "</PttPin><UseRTS>" + _pttRts.Checked + "</UseRTS>");
            Save(MainApp.ExternalPADFile, "<EnableExternalPAD>" + _padEnabled.Checked + "</EnableExternalPAD><SerialPort>" + SecurityElement.Escape(_padPort.Text.Trim()) + "</SerialPort><LeftPad>" + _padLeft.SelectedItem + "</LeftPad><RightPad>" + _padRight.SelectedItem + "</RightPad><UseRTS>" + _padRts.Checked + "</UseRTS>");
            // Setting DialogResult closes the modal dialog with OK. The OK button has no
            // DialogResult of its own, because a handler was passed to the layout.
            DialogResult = DialogResult.OK;
        }

        private static void Save(string file, string body)
        {
            // Wraps body in an XML declaration and a Radio root element, then parses it through
            // XmlDoc before saving to file. An unescaped angle bracket or ampersand in a port name
            // would break this parse.
            XmlDoc.FromXML("<?xml version=\"1.0\" encoding=\"utf-8\" ?><Radio>" + body + "</Radio>").Save(file);
        }
    }
}
