using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using IXVALIN;

namespace RCFgui_Test.Dialogs
{
    /// <summary>
    /// Edits voip_latency.txt, the seven fields VoipControl.LoadVoipLatencyConfig reads: latency,
    /// cached buffers (ms), min and max buffered (ms), buffer size multiplier, max growth (ms), and
    /// auto adjust.
    /// </summary>
    public class VoipLatencyDialog : Form
    {
        private static readonly string[] Labels = { "Desired Latency", "Cached Buffers (ms)", "Min Buffered (ms)", "Max Buffered (ms)", "Buffer Size Multiplier", "Max Buffer Growth (ms)" };
        // The loader's defaults for missing fields, which a field left empty or not a number also gets.
        private static readonly string[] Defaults = { "3", "100", "100", "1000", "2", "100" };
        private TextBox[] _fields = new TextBox[6];
        private CheckBox _autoAdjust = new CheckBox { Name = "autoAdjust", Text = "Auto Adjust Buffer For Latency", AutoSize = true, Checked = true };

        public VoipLatencyDialog()
        {
            Text = "Audio Latency Adjustments";
            string[] data = File.Exists(MainApp.VoipLatencyFile) ? File.ReadAllText(MainApp.VoipLatencyFile).Split(',') : new string[0];
            List<object> rows = new List<object>();
            for (int i = 0; i < _fields.Length; i++)
            {
                _fields[i] = new TextBox { Name = "field" + i, Text = i < data.Length ? data[i].Trim() : Defaults[i] };
                rows.Add(Labels[i]);
                rows.Add(_fields[i]);
            }
            if (data.Length > 6) _autoAdjust.Checked = Numeric.ToBool(data[6]);
            rows.Add(null);
            rows.Add(_autoAdjust);
            DialogLayout.Build(this, "OK", ok_Click, rows.ToArray());
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // Fields 0 and 4 are read with Numeric.ToInt, the times with Numeric.ToDouble.
            string text = "";
            for (int i = 0; i < _fields.Length; i++)
            {
                int n;
                double d;
                string field = _fields[i].Text.Trim();
                bool valid = (i == 0 || i == 4) ? Int32.TryParse(field, out n) : Double.TryParse(field, out d);
                text += (valid ? field : Defaults[i]) + ",";
            }
            File.WriteAllText(MainApp.VoipLatencyFile, text + _autoAdjust.Checked.ToString());
            DialogResult = DialogResult.OK;
        }
    }
}
