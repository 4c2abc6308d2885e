/*
 * Lists the skins found at construction: each .xml file in MainApp.SkinFolder except skin.xml,
 * shown by name without extension, with the first one selected. Apply first writes the chosen
 * skin's background image to skin.png. Only if that succeeds does it copy the skin's XML over
 * skin.xml, set SkinSelected and close with OK. A failed or throwing image download shows an error
 * and leaves the current skin.xml as it was.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace RCFgui_Test
{
    /// <summary>
    /// Lists the skins in the user's Skins folder (every .xml but the current skin.xml). Applying
    /// one makes it the current skin: its background image becomes skin.png and the file skin.xml,
    /// which MainApp.SkinFile and SkinBgFile return.
    /// </summary>
    public class SkinBrowserForm : Form
    {
        private ListBox _skins = new ListBox { Name = "skins", Width = 250, Height = 200 };

        public SkinBrowserForm()
        {
            Text = "Skin Browser";
            // A missing folder gives an empty list, and Apply then does nothing.
            if (Directory.Exists(MainApp.SkinFolder))
            {
                foreach (string file in Directory.GetFiles(MainApp.SkinFolder, "*.xml"))
                {
                    if (Path.GetFileName(file) != "skin.xml") _skins.Items.Add(Path.GetFileNameWithoutExtension(file));
                }
            }
            if (_skins.Items.Count > 0) _skins.SelectedIndex = 0;

            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            panel.Controls.Add(_skins);
            Button apply = new Button { Text = "Apply" };
            apply.Click += new EventHandler(apply_Click);
            Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            panel.Controls.Add(apply);
            panel.Controls.Add(close);
            Controls.Add(panel);
            AcceptButton = apply;
            CancelButton = close;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        /// <summary>
        /// True once a skin has been applied.
        /// </summary>
        public bool SkinSelected { get; private set; }

        private void apply_Click(object sender, EventArgs e)
        {
            if (_skins.SelectedItem == null) return;
            // The path is built by plain concatenation, so it relies on SkinFolder ending in a
            // separator.
            string skin = MainApp.SkinFolder + _skins.SelectedItem + ".xml";
            bool imageSaved;
            try
            {
                // Any exception from the download counts as a failure, the same as a false result.
                imageSaved = MainApp.DownloadSkinImageFromSkinFile(skin, MainApp.SkinFolder + "skin.png");
            }
            catch (Exception)
            {
                imageSaved = false;
            }
            if (!imageSaved)
            {
                MessageBox.Show(this, "Unable to load the background image of skin '" + _skins.SelectedItem + "'.", "Skin Browser", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The third argument allows overwriting, so the current skin.xml is replaced.
            File.Copy(skin, MainApp.SkinFolder + "skin.xml", true);
            SkinSelected = true;
            // Setting DialogResult closes a form shown modally.
            DialogResult = DialogResult.OK;
        }
    }
}
