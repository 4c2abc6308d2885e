using System;
using System.IO;
using System.Windows.Forms;
using IXVALIN;
using NAudio.Wave;

namespace RCFgui_Test.Dialogs
{
    /// <summary>
    /// Edits voip.txt, "output,input,volume,mic,directSound", as VoipControl.LoadVoipDeviceConfig
    /// and MainApp.IsUsingDirectSound read it. OK means the devices are to be reloaded; Ignore that
    /// the DirectSound choice changed, which takes a restart.
    /// </summary>
    public class VoipDeviceDialog : Form
    {
        private ComboBox _outputs = new ComboBox { Name = "outputs", DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
        private ComboBox _inputs = new ComboBox { Name = "inputs", DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
        private NumericUpDown _volume = new NumericUpDown { Name = "volume", Maximum = 100, Value = 10 };
        private NumericUpDown _mic = new NumericUpDown { Name = "mic", Maximum = 200, Value = 10 };
        private CheckBox _directSound = new CheckBox { Name = "directSound", Text = "Use DirectSound", AutoSize = true };
        private bool _wasDirectSound = false;

        public VoipDeviceDialog()
        {
            Text = "Audio Device Settings";
            for (int i = 0; i < WaveOut.DeviceCount; i++)
                _outputs.Items.Add(WaveOut.GetCapabilities(i).ProductName);
            for (int i = 0; i < WaveIn.DeviceCount; i++)
                _inputs.Items.Add(WaveIn.GetCapabilities(i).ProductName);
            if (_outputs.Items.Count > 0) _outputs.SelectedIndex = 0;
            if (_inputs.Items.Count > 0) _inputs.SelectedIndex = 0;

            // The fields are read as VoipControl reads them: a similar name selects its device, and
            // a level out of range keeps the default.
            if (File.Exists(MainApp.VoipDevicesFile))
            {
                string[] data = File.ReadAllText(MainApp.VoipDevicesFile).Split(',');
                if (data.Length > 0 && _outputs.Items.Count > 0) _outputs.SelectedIndex = FindComboBoxIndexBySimilarString(_outputs, data[0]);
                if (data.Length > 1 && _inputs.Items.Count > 0) _inputs.SelectedIndex = FindComboBoxIndexBySimilarString(_inputs, data[1]);
                if (data.Length > 2 && Numeric.ToInt(data[2]) >= _volume.Minimum && Numeric.ToInt(data[2]) <= _volume.Maximum) _volume.Value = Numeric.ToInt(data[2]);
                if (data.Length > 3 && Numeric.ToInt(data[3]) >= _mic.Minimum && Numeric.ToInt(data[3]) <= _mic.Maximum) _mic.Value = Numeric.ToInt(data[3]);
                if (data.Length > 4) _directSound.Checked = Numeric.ToBool(data[4]);
            }
            _wasDirectSound = _directSound.Checked;

            DialogLayout.Build(this, "OK", ok_Click,
                "Speaker", _outputs,
                "Microphone", _inputs,
                "Volume", _volume,
                "Mic Level", _mic,
                null, _directSound);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // The file is split on every comma, so commas in device names are written as spaces;
            // the device lookup compares them so (VoipAudioDevice.GetWaveOutDevice).
            File.WriteAllText(MainApp.VoipDevicesFile,
                Convert.ToString(_outputs.SelectedItem).Replace(',', ' ') + "," +
                Convert.ToString(_inputs.SelectedItem).Replace(',', ' ') + "," +
                _volume.Value.ToString() + "," + _mic.Value.ToString() + "," + _directSound.Checked.ToString());
            DialogResult = (_directSound.Checked != _wasDirectSound) ? DialogResult.Ignore : DialogResult.OK;
        }

        /// <summary>
        /// The item that best matches name, from strict to loose as VoipAudioDevice matches device
        /// names: exact, then prefix, then substring either way, commas read as spaces. No match
        /// gives 0.
        /// </summary>
        public static int FindComboBoxIndexBySimilarString(ComboBox box, string name)
        {
            name = (name ?? "").Replace(',', ' ');
            for (int pass = 0; pass < 3; pass++)
            {
                for (int i = 0; i < box.Items.Count; i++)
                {
                    string item = Convert.ToString(box.Items[i]).Replace(',', ' ');
                    if ((pass == 0 && item == name) ||
                        (pass == 1 && name.Length > 0 && (item.StartsWith(name) || name.StartsWith(item))) ||
                        (pass == 2 && name.Length > 0 && (item.Contains(name) || name.Contains(item))))
                        return i;
                }
            }
            return 0;
        }
    }
}
