using System;
using System.IO;
using System.Windows.Forms;

namespace RCFgui_Test
{
    /// <summary>
    /// Edits the saved login, login.txt "user,password", which MainApp.Username and Password read
    /// and the next connect logs in with.
    /// </summary>
    public class LoginForm : Form
    {
        /// <summary>
        /// The box is 200 pixels wide and the password box masks its text; both are filled from the
        /// saved login below.
        /// </summary>
        private TextBox _user = new TextBox { Name = "user", Width = 200 };
        private TextBox _password = new TextBox { Name = "password", Width = 200, UseSystemPasswordChar = true };

        public LoginForm()
        {
            Text = "Login";
            if (File.Exists(MainApp.LoginFile))
            {
                // Split always returns at least one field, so login[0] exists even for an empty
                // file. A file without a comma leaves the password box empty.
                string[] login = File.ReadAllText(MainApp.LoginFile).Split(',');
                _user.Text = login[0];
                if (login.Length > 1) _password.Text = login[1];
            }

            TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            table.Controls.Add(new Label { Text = "Username", AutoSize = true });
            table.Controls.Add(_user);
            table.Controls.Add(new Label { Text = "Password", AutoSize = true });
            table.Controls.Add(_password);
            Button ok = new Button { Text = "Save" };
            ok.Click += new EventHandler(ok_Click);
            // Cancel closes the dialog without writing the file.
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // The user name is trimmed and the password is kept exactly as typed. The whole file
            // is rewritten.
            File.WriteAllText(MainApp.LoginFile, _user.Text.Trim() + "," + _password.Text);
            // Setting DialogResult closes the modal dialog and returns OK to the caller.
            DialogResult = DialogResult.OK;
        }
    }
}
