/*
 * Shows one centered label with the login name from MainApp.Username, refreshed each time the
 * window becomes visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace RCFgui_Test
{
    /// <summary>
    /// Dockable view of the user's account: the login name saved in login.txt. It is read again
    /// each time the window is shown, so a new login shows up without a restart.
    /// </summary>
    public class YourAccountWindow : DockContent
    {
        public YourAccountWindow()
        {
            InitializeComponent();

            // Hiding also raises VisibleChanged, but only the change to visible refreshes the
            // label.
            this.VisibleChanged += new EventHandler(YourAccountWindow_VisibleChanged);
        }

        private void YourAccountWindow_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible) ShowAccount();
        }

        private void ShowAccount()
        {
            string user = MainApp.Username;
            // An empty name shows "Not logged in", the same text the designer sets at start.
            labelUser.Text = user.Length > 0 ? "Logged in as " + user : "Not logged in";
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.labelUser = new Label();
            this.SuspendLayout();
            // 
            // labelUser
            // 
            this.labelUser.Dock = DockStyle.Fill;
            this.labelUser.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelUser.Location = new Point(0, 0);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new Size(300, 60);
            this.labelUser.TabIndex = 0;
            this.labelUser.Text = "Not logged in";
            this.labelUser.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // YourAccountWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(300, 60);
            this.Controls.Add(this.labelUser);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "YourAccountWindow";
            this.Text = "Your Account";
            this.ResumeLayout(false);
        }

        #endregion

        private IContainer components = null;
        private Label labelUser;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
