using System;
using System.Windows.Forms;

namespace RCFgui_Test.Dialogs
{
    /// <summary>
    /// The layout the setup dialogs share: a two-column table of label and control pairs, then the
    /// OK and Cancel buttons, in a fixed dialog that sizes itself to the table.
    /// </summary>
    internal static class DialogLayout
    {
        /// <summary>
        /// Lays out dialog from rows, each a label's text (null for no label) and its control. The
        /// OK button runs okClick, or without one closes the dialog with OK.
        /// </summary>
        internal static void Build(Form dialog, string okText, EventHandler okClick, params object[] rows)
        {
            TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            for (int i = 0; i < rows.Length; i += 2)
            {
                table.Controls.Add(rows[i] == null ? new Label() : new Label { Text = (string)rows[i], AutoSize = true });
                table.Controls.Add((Control)rows[i + 1]);
            }
            Button ok = new Button { Text = okText };
            if (okClick != null) ok.Click += okClick;
            else ok.DialogResult = DialogResult.OK;
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            dialog.Controls.Add(table);
            dialog.AcceptButton = ok;
            dialog.CancelButton = cancel;
            dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialog.MaximizeBox = dialog.MinimizeBox = dialog.ShowInTaskbar = false;
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.AutoSize = true;
            dialog.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }
    }
}
