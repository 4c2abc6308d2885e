using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace RCFgui_Test
{
    /// <summary>
    /// Dockable logbook: a grid the user types QSO lines into. The lines live only as long as the
    /// window.
    /// </summary>
    public class LogbookWindow : DockContent
    {
        public LogbookWindow()
        {
            InitializeComponent();
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.dataGridView = new DataGridView();
            this.utc = new DataGridViewTextBoxColumn();
            this.call = new DataGridViewTextBoxColumn();
            this.freq = new DataGridViewTextBoxColumn();
            this.mode = new DataGridViewTextBoxColumn();
            this.rstSent = new DataGridViewTextBoxColumn();
            this.rstRcvd = new DataGridViewTextBoxColumn();
            this.notes = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = true;
            this.dataGridView.AllowUserToDeleteRows = true;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.utc,
            this.call,
            this.freq,
            this.mode,
            this.rstSent,
            this.rstRcvd,
            this.notes});
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.Location = new Point(0, 0);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.Size = new Size(560, 240);
            this.dataGridView.TabIndex = 0;
            // 
            // utc
            // 
            this.utc.HeaderText = "UTC";
            this.utc.Name = "utc";
            this.utc.Width = 110;
            // 
            // call
            // 
            this.call.HeaderText = "Call";
            this.call.Name = "call";
            this.call.Width = 80;
            // 
            // freq
            // 
            this.freq.HeaderText = "Frequency";
            this.freq.Name = "freq";
            this.freq.Width = 80;
            // 
            // mode
            // 
            this.mode.HeaderText = "Mode";
            this.mode.Name = "mode";
            this.mode.Width = 50;
            // 
            // rstSent
            // 
            this.rstSent.HeaderText = "Sent";
            this.rstSent.Name = "rstSent";
            this.rstSent.Width = 45;
            // 
            // rstRcvd
            // 
            this.rstRcvd.HeaderText = "Rcvd";
            this.rstRcvd.Name = "rstRcvd";
            this.rstRcvd.Width = 45;
            // 
            // notes
            // 
            this.notes.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.notes.HeaderText = "Notes";
            this.notes.Name = "notes";
            // 
            // LogbookWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(560, 240);
            this.Controls.Add(this.dataGridView);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "LogbookWindow";
            this.Text = "Logbook";
            ((ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private IContainer components = null;
        private DataGridView dataGridView;
        private DataGridViewTextBoxColumn utc;
        private DataGridViewTextBoxColumn call;
        private DataGridViewTextBoxColumn freq;
        private DataGridViewTextBoxColumn mode;
        private DataGridViewTextBoxColumn rstSent;
        private DataGridViewTextBoxColumn rstRcvd;
        private DataGridViewTextBoxColumn notes;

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
