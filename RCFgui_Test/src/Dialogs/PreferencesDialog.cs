using System;
using System.Windows.Forms;
using IXVALIN;

namespace RCFgui_Test.Dialogs
{
    /// <summary>
    /// Edits the CW sidetone settings MainApp applies on connect: sidetoneEnabled, sidetoneWeight
    /// and sidetonePitch in the settings table. An empty setting means MainApp's default.
    /// </summary>
    public class PreferencesDialog : Form
    {
        private CheckBox _sidetone = new CheckBox { Name = "sidetone", Text = "Straight Key Sidetone", AutoSize = true, Checked = true };
        private TextBox _weight = new TextBox { Name = "weight", Text = "1.05" };
        private TextBox _pitch = new TextBox { Name = "pitch", Text = "620" };

        public PreferencesDialog()
        {
            Text = "Preferences";
            if (SettingsDatabase.DB.GetSetting("sidetoneEnabled").Length > 0) _sidetone.Checked = Numeric.ToBool(SettingsDatabase.DB.GetSetting("sidetoneEnabled"));
            if (SettingsDatabase.DB.GetSetting("sidetoneWeight").Length > 0) _weight.Text = SettingsDatabase.DB.GetSetting("sidetoneWeight");
            if (SettingsDatabase.DB.GetSetting("sidetonePitch").Length > 0) _pitch.Text = SettingsDatabase.DB.GetSetting("sidetonePitch");

            DialogLayout.Build(this, "OK", ok_Click,
                "CW Sidetone", _sidetone,
                "CW Weight", _weight,
                "Pitch (Hz)", _pitch);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // A field that is not a number is saved empty, which MainApp reads as its default.
            int pitch;
            double weight;
            SettingsDatabase.DB.SaveSetting("sidetoneEnabled", _sidetone.Checked.ToString());
            SettingsDatabase.DB.SaveSetting("sidetoneWeight", Double.TryParse(_weight.Text.Trim(), out weight) ? _weight.Text.Trim() : "");
            SettingsDatabase.DB.SaveSetting("sidetonePitch", Int32.TryParse(_pitch.Text.Trim(), out pitch) ? _pitch.Text.Trim() : "");
            DialogResult = DialogResult.OK;
        }
    }
}
