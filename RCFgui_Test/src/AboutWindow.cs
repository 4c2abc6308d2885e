/*
 * A fixed-size About dialog built entirely in code. A top-down flow panel stacks a bold title, the
 * version from Utils.GetVersionNumber, a one-line description and an OK button, and the form sizes
 * itself around that panel.
 */
using System;
using System.Windows.Forms;

namespace RCFgui_Test
{
    public class AboutWindow : Form
    {
        public AboutWindow()
        {
            Text = "About";
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            panel.Controls.Add(new Label { Text = "RCFgui_Test", AutoSize = true, Font = new System.Drawing.Font(Font.FontFamily, 12, System.Drawing.FontStyle.Bold) });
            panel.Controls.Add(new Label { Name = "version", Text = "Version " + Utils.GetVersionNumber(), AutoSize = true });
            panel.Controls.Add(new Label { Text = "Remote control client for an amateur radio station.", AutoSize = true });
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            panel.Controls.Add(ok);
            Controls.Add(panel);
            // Enter and Esc both press OK, and its DialogResult closes the dialog when it is shown
            // modally.
            AcceptButton = CancelButton = ok;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // With GrowAndShrink the form's size follows the panel's content rather than a fixed
            // ClientSize.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }
    }
}
