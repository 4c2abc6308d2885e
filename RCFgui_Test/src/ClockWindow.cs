/*
 * The constructor builds the labels and timer, fills the labels once, then starts the timer. Each
 * one-second tick repeats that fill, and disposing the component container disposes the timer
 * along with the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace RCFgui_Test
{
    /// <summary>
    /// Dockable clock showing the local time and UTC, refreshed every second on the UI thread.
    /// </summary>
    public class ClockWindow : DockContent
    {
        public ClockWindow()
        {
            InitializeComponent();

            // The labels are filled before the first tick so they are not blank for the first
            // second.
            UpdateTime();
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            UpdateTime();
        }

        private void UpdateTime()
        {
            DateTime now = DateTime.Now;
            labelLocal.Text = "Local  " + now.ToString("HH:mm:ss");
            labelUtc.Text = "UTC  " + now.ToUniversalTime().ToString("HH:mm:ss");
            // The date is taken from UTC, so around local midnight it can differ from the local
            // date. For example, at UTC+2, 01:30 local time is still 23:30 on the previous UTC
            // day.
            labelDate.Text = now.ToUniversalTime().ToString("yyyy-MM-dd") + " UTC";
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new Container();
            this.timer = new Timer(this.components);
            this.labelLocal = new Label();
            this.labelUtc = new Label();
            this.labelDate = new Label();
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Interval = 1000;
            this.timer.Tick += new EventHandler(this.timer_Tick);
            // 
            // labelLocal
            // 
            this.labelLocal.Dock = DockStyle.Top;
            this.labelLocal.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelLocal.Name = "labelLocal";
            this.labelLocal.Size = new Size(146, 30);
            this.labelLocal.TabIndex = 0;
            this.labelLocal.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelUtc
            // 
            this.labelUtc.Dock = DockStyle.Top;
            this.labelUtc.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelUtc.Name = "labelUtc";
            this.labelUtc.Size = new Size(146, 30);
            this.labelUtc.TabIndex = 1;
            this.labelUtc.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelDate
            // 
            this.labelDate.Dock = DockStyle.Top;
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new Size(146, 20);
            this.labelDate.TabIndex = 2;
            this.labelDate.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // ClockWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(146, 84);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.labelUtc);
            this.Controls.Add(this.labelLocal);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ClockWindow";
            this.Text = "Clock";
            this.ResumeLayout(false);
        }

        #endregion

        private IContainer components = null;
        private Timer timer;
        private Label labelLocal;
        private Label labelUtc;
        private Label labelDate;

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
