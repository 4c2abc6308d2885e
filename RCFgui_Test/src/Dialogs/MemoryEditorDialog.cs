using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IXVALIN;

namespace RCFgui_Test.Dialogs
{
    /// <summary>
    /// Adds or edits a row of the local memories table, keyed by its frequency in Hz as
    /// MemoriesWindow keys it. A new memory starts from the radio's frequency and settings; LoadMem
    /// loads a stored one, and saving then updates that row.
    /// </summary>
    public class MemoryEditorDialog : Form
    {
        private Database _db;
        private string _editHz = null;
        private TextBox _name = new TextBox { Name = "name", Width = 200 };
        private TextBox _info = new TextBox { Name = "info", Width = 200 };
        private TextBox _freq = new TextBox { Name = "freq", Width = 200 };
        private TextBox _offset = new TextBox { Name = "rptOff", Width = 200 };
        // The radio's dropdowns a memory stores, in the table's column order.
        private static readonly string[] Dropdowns = { "Mode", "Filter", "CTCSS", "DCS", "Repeater Shift" };
        private ComboBox[] _dropdowns = new ComboBox[Dropdowns.Length];

        public MemoryEditorDialog(Database db, RadioClient client)
        {
            _db = db;
            Text = "Memory Editor";
            _freq.Text = (Numeric.ToDouble(client.GetFrequency()) / 1000000).ToString();
            _offset.Text = client.GetSlider("Repeater Offset");

            List<object> rows = new List<object> { "Name", _name, "Description", _info, "Frequency (MHz)", _freq };
            for (int i = 0; i < Dropdowns.Length; i++)
            {
                string options;
                _dropdowns[i] = new ComboBox { Name = Dropdowns[i], Width = 200 };
                if (client.RadioState.list.TryGetValue(Dropdowns[i], out options))
                    _dropdowns[i].Items.AddRange(CommaSeparatedValues.Split(options));
                _dropdowns[i].Text = client.GetDropdown(Dropdowns[i]);
                rows.Add(Dropdowns[i]);
                rows.Add(_dropdowns[i]);
            }
            rows.Add("Repeater Offset");
            rows.Add(_offset);
            DialogLayout.Build(this, "Save", ok_Click, rows.ToArray());
        }

        /// <summary>
        /// Loads the memory stored at hz, which saving then replaces.
        /// </summary>
        public void LoadMem(string hz)
        {
            SortedDictionary<int, string[]> mems = _db.Select("*", "memories", "frequency='" + hz.Replace("'", "''") + "'", null, "1", null);
            if (mems == null || mems.Count == 0) return;
            // Columns: id, name, description, frequency, mode, filter, ctcss, dcs, rptShift, rptOff.
            string[] mem = mems[0];
            _editHz = hz;
            _name.Text = mem[1];
            _info.Text = mem[2];
            _freq.Text = (Numeric.ToDouble(mem[3]) / 1000000).ToString();
            for (int i = 0; i < _dropdowns.Length; i++)
                _dropdowns[i].Text = mem[4 + i];
            _offset.Text = mem[9];
        }

        private void ok_Click(object sender, EventArgs e)
        {
            double mhz = Numeric.ToDouble(_freq.Text.Trim());
            if (mhz <= 0)
            {
                MessageBox.Show(this, "Please enter the frequency in MHz.", "Memory Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Whole Hz as MemoriesWindow.SelectedFrequencyHertz gives it. An empty name or
            // description is filled as the memories window's clone fills them.
            string hz = Math.Round(mhz * 1000000, 0).ToString();
            string[] cols = { "name", "description", "frequency", "mode", "filter", "ctcss", "dcs", "rptShift", "rptOff" };
            string[] vals =
            {
                _name.Text.Trim().Length > 0 ? _name.Text.Trim() : hz,
                _info.Text.Trim().Length > 0 ? _info.Text.Trim() : Math.Round(mhz, 4).ToString() + " MHz ",
                hz,
                _dropdowns[0].Text, _dropdowns[1].Text, _dropdowns[2].Text, _dropdowns[3].Text, _dropdowns[4].Text,
                _offset.Text.Trim()
            };
            _db.UpdateOrInsert("memories", cols, vals, "frequency = '" + (_editHz ?? hz).Replace("'", "''") + "'");
            DialogResult = DialogResult.OK;
        }
    }
}
