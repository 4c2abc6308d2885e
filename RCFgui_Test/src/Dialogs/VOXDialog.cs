using System;
using System.IO;
using System.Windows.Forms;
using ObviTix;

namespace RCFgui_Test.Dialogs
{
    /// <summary>
    /// Edits voxsettings.txt, "enabled,delayMs,gain", as MainApp.VoxEnabled, VoxDelay and VoxGain
    /// read it, and applies it to the audio device at once.
    /// </summary>
    public class VOXDialog : Form
    {
        private VoipAudioDevice _device;
        private CheckBox _enabled = new CheckBox { Name = "enabled", Text = "VOX Enabled", AutoSize = true };
        private TextBox _delay = new TextBox { Name = "delay" };
        private TextBox _gain = new TextBox { Name = "gain" };

        public VOXDialog(VoipAudioDevice device)
        {
            _device = device;
            Text = "VOX Settings";
            // The device holds what MainApp loaded from the file, or what this dialog saved last.
            _enabled.Checked = device.VoiceDetection;
            _delay.Text = device.VoiceDelay.ToString();
            _gain.Text = device.VoiceGain.ToString();

            DialogLayout.Build(this, "OK", ok_Click,
                null, _enabled,
                "Delay (ms)", _delay,
                "Threshold (0-1)", _gain);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // A field that does not parse gets the reader's default: 1000 ms and 0.5.
            int delay;
            float gain;
            if (!Int32.TryParse(_delay.Text.Trim(), out delay)) delay = 1000;
            if (!float.TryParse(_gain.Text.Trim(), out gain)) gain = 0.5f;
            File.WriteAllText(MainApp.VoxSettingsFile, _enabled.Checked.ToString() + "," + delay.ToString() + "," + gain.ToString());
            _device.VoiceDetection = _enabled.Checked;
            _device.VoiceDelay = delay;
            _device.VoiceGain = gain;
            DialogResult = DialogResult.OK;
        }
    }
}
