/*
 * Builds a dockable pane titled "Tuner" holding one label that fills it and reads "Not Available
 * On Remote", centered; it has no other behavior.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace RCFgui_Test
{
    /// <summary>
    /// Dockable place of the station's tuner control. The main form creates it without wiring it
    /// to the client (its Tuner Control menu item is disabled), so it only says so.
    /// </summary>
    public class TuningWindow : DockContent
    {
        public TuningWindow()
        {
            InitializeComponent();
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = DockStyle.Fill;
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(232, 99);
            this.label1.TabIndex = 0;
            this.label1.Text = "Not Available On Remote";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // TuningWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(232, 99);
            this.Controls.Add(this.label1);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "TuningWindow";
            this.Text = "Tuner";
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Nothing assigns components, so it stays null and Dispose only passes through to the
        /// base.
        /// </summary>
        private IContainer components = null;
        private Label label1;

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
