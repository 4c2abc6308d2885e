/*
 * Loads the saved rate and volume into two spinners, clamped to their ranges. On OK, it writes the
 * two values back as a comma-separated pair; Cancel leaves the file as it was.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IXVALIN;

namespace RCFgui_Test.Dialogs
{
    /// <summary>
    /// Edits ttsconfig.txt, "rate,volume": the speech rate (-10 to 10) and volume (0 to 100) of
    /// the speech engine.
    /// </summary>
    public class TextToSpeechDialog : Form
    {
        private NumericUpDown _rate = new NumericUpDown { Name = "rate", Minimum = -10, Maximum = 10 };
        private NumericUpDown _volume = new NumericUpDown { Name = "volume", Maximum = 100, Value = 100 };

        public TextToSpeechDialog()
        {
            Text = "Text To Speech";
            if (File.Exists(MainApp.TTSConfigFile))
            {
                string[] data = File.ReadAllText(MainApp.TTSConfigFile).Split(',');
                // The values are clamped because setting a NumericUpDown Value outside Minimum and
                // Maximum throws. For example, a saved rate of 15 loads as 10. A file with no
                // comma keeps the volume at 100.
                _rate.Value = Math.Max(_rate.Minimum, Math.Min(_rate.Maximum, Numeric.ToInt(data[0])));
                if (data.Length > 1) _volume.Value = Math.Max(_volume.Minimum, Math.Min(_volume.Maximum, Numeric.ToInt(data[1])));
            }

            DialogLayout.Build(this, "OK", ok_Click,
                "Rate", _rate,
                "Volume", _volume);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            File.WriteAllText(MainApp.TTSConfigFile, _rate.Value.ToString() + "," + _volume.Value.ToString());
            DialogResult = DialogResult.OK;
        }
    }
}
