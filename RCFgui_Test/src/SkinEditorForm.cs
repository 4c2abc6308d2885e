/*
 * Edits skin XML loaded by ShowDialog(string), which is the only place the save target _saveAs is
 * set. Save rejects text that XmlDoc.FromXML returns null for, creates the target folder if needed
 * and writes the text. When the target is the user's skin.xml it fetches the background image
 * again into skin.png, ignoring any failure. It then sets SkinModified and closes with OK.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IXVALIN;

namespace RCFgui_Test
{
    /// <summary>
    /// Edits a skin file's XML. ShowDialog with an empty name edits the current skin
    /// (MainApp.SkinFile) and saves it as the user's skin.xml, fetching its background image again
    /// as skin.png, so an edited bgimage takes effect too.
    /// </summary>
    public class SkinEditorForm : Form
    {
        /// <summary>
        /// AcceptsReturn lets Enter add a new line in the editor instead of pressing the Save
        /// accept button.
        /// </summary>
        private TextBox _xml = new TextBox { Name = "xml", Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, AcceptsReturn = true, AcceptsTab = true };
        private string _saveAs = null;

        public SkinEditorForm()
        {
            Text = "Skin Editor";
            Size = new System.Drawing.Size(600, 450);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button save = new Button { Text = "Save" };
            save.Click += new EventHandler(save_Click);
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(save);
            Controls.Add(_xml);
            Controls.Add(buttons);
            AcceptButton = save;
            CancelButton = cancel;
            MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// True once the skin has been saved.
        /// </summary>
        public bool SkinModified { get; private set; }

        public DialogResult ShowDialog(string skinFile)
        {
            _saveAs = skinFile.Length > 0 ? skinFile : MainApp.SkinFolder + "skin.xml";
            // With an empty name the text comes from MainApp.SkinFile but is saved to the user's
            // skin.xml, so the current skin is saved as the user's copy.
            _xml.Text = File.ReadAllText(skinFile.Length > 0 ? skinFile : MainApp.SkinFile);
            return ShowDialog();
        }

        private void save_Click(object sender, EventArgs e)
        {
            if (XmlDoc.FromXML(_xml.Text) == null)
            {
                MessageBox.Show(this, "The skin is not valid XML.", "Skin Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Creates the skins folder on a first save if it does not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(_saveAs));
            File.WriteAllText(_saveAs, _xml.Text);
            // A failed image fetch does not undo the save; the XML stays written and the old
            // skin.png stays in place.
            if (_saveAs == MainApp.SkinFolder + "skin.xml")
            {
                try
                {
                    MainApp.DownloadSkinImageFromSkinFile(_saveAs, MainApp.SkinFolder + "skin.png");
                }
                catch (Exception) { }
            }
            SkinModified = true;
            DialogResult = DialogResult.OK;
        }
    }
}
