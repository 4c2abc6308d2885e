/*
 * Offers a check box, a virtual port from COM1 to COM16, a physical port from the machine's
 * current serial ports, and a baud rate. They start at "Disabled", "Disabled" and 38400, and are
 * then overwritten by any values in the saved file. The caller reads the four properties after the
 * dialog closes. No OK handler is passed, so OK just closes the dialog with DialogResult.OK.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IXVALIN;

namespace RCFgui_Test.Dialogs
{
    /// <summary>
    /// Picks the ports for K3 CAT emulation. MainForm writes externalcat.xml from these properties,
    /// where "Disabled" leaves a port out; the dialog starts from that file.
    /// </summary>
    public class CATEmulationDialog : Form
    {
        private CheckBox _enabled = new CheckBox { Name = "enabled", Text = "Enable Elecraft K3 Emulation", AutoSize = true };
        private ComboBox _virtualPort = new ComboBox { Name = "virtualPort" };
        private ComboBox _serialPort = new ComboBox { Name = "serialPort" };
        private ComboBox _serialRate = new ComboBox { Name = "serialRate", DropDownStyle = ComboBoxStyle.DropDownList };

        public CATEmulationDialog()
        {
            Text = "Elecraft K3 Emulation";
            _virtualPort.Items.Add("Disabled");
            for (int i = 1; i <= 16; i++)
                _virtualPort.Items.Add("COM" + i);
            _serialPort.Items.Add("Disabled");
            _serialPort.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            _serialRate.Items.AddRange(new object[] { "4800", "9600", "19200", "38400", "57600", "115200" });
            _virtualPort.Text = _serialPort.Text = "Disabled";
            _serialRate.SelectedItem = "38400";
            if (File.Exists(MainApp.ExternalCATFile))
            {
                RadioConfig cfg = new RadioConfig(MainApp.ExternalCATFile);
                _enabled.Checked = cfg.GetBool("CATEmulationEnabled");
                // Text is set rather than SelectedItem, so a saved port that is not in the list,
                // such as COM20, still shows in the editable box.
                if (cfg.VirtualSerialPort.Length > 0) _virtualPort.Text = cfg.VirtualSerialPort;
                if (cfg.SerialPort.Length > 0) _serialPort.Text = cfg.SerialPort;
                // The rate box is a drop-down list, so only a saved rate matching one of its six
                // entries is selected. For example, a saved 2400 leaves 38400 selected.
                if (_serialRate.Items.Contains(cfg.SerialBaudRate.ToString())) _serialRate.SelectedItem = cfg.SerialBaudRate.ToString();
            }

            DialogLayout.Build(this, "OK", null,
                null, _enabled,
                "Virtual Serial Port", _virtualPort,
                "Serial Port", _serialPort,
                "Baud Rate", _serialRate);
        }

        public bool CATEmulationEnabled
        {
            get { return _enabled.Checked; }
        }

        /// <summary>
        /// An empty port is "Disabled", as MainApp skips a port with an empty name.
        /// </summary>
        public string VirtualSerialPort
        {
            get { return _virtualPort.Text.Trim().Length > 0 ? _virtualPort.Text.Trim() : "Disabled"; }
        }

        public string SerialPort
        {
            get { return _serialPort.Text.Trim().Length > 0 ? _serialPort.Text.Trim() : "Disabled"; }
        }

        public int SerialRate
        {
            // The selection starts at 38400, and the drop-down list takes no typed text, so the
            // string parsed here is one of the six listed rates.
            get { return Numeric.ToInt(Convert.ToString(_serialRate.SelectedItem)); }
        }
    }
}
