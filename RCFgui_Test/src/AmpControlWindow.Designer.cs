namespace RCFgui_Test
{
    partial class AmpControlWindow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AmpControlWindow));
            this.panelControls = new System.Windows.Forms.Panel();
            this._faults = new System.Windows.Forms.TextBox();
            this.panelControl = new System.Windows.Forms.Panel();
            this._standby = new System.Windows.Forms.RadioButton();
            this._operate = new System.Windows.Forms.RadioButton();
            this.panelReady = new System.Windows.Forms.Panel();
            this._warmup = new System.Windows.Forms.CheckBox();
            this._ready = new System.Windows.Forms.CheckBox();
            this._pwr = new System.Windows.Forms.CheckBox();
            this._frequency = new System.Windows.Forms.Label();
            this.panelIP = new System.Windows.Forms.Panel();
            this._platecurrent = new IXVALIN.Gui.ProgressBarEx();
            this.labelIPName = new System.Windows.Forms.Label();
            this.labelIP = new System.Windows.Forms.Label();
            this.panelIG = new System.Windows.Forms.Panel();
            this._gridcurrent = new IXVALIN.Gui.ProgressBarEx();
            this.labelIGName = new System.Windows.Forms.Label();
            this.labelIG = new System.Windows.Forms.Label();
            this.panelVSWR = new System.Windows.Forms.Panel();
            this._vswr = new IXVALIN.Gui.ProgressBarEx();
            this.label3 = new System.Windows.Forms.Label();
            this.labelVswr = new System.Windows.Forms.Label();
            this.panelREFL = new System.Windows.Forms.Panel();
            this._refl = new IXVALIN.Gui.ProgressBarEx();
            this.label2 = new System.Windows.Forms.Label();
            this.labelRefl = new System.Windows.Forms.Label();
            this.panelFWD = new System.Windows.Forms.Panel();
            this._fwd = new IXVALIN.Gui.ProgressBarEx();
            this.label1 = new System.Windows.Forms.Label();
            this.labelFwd = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.panelControls.SuspendLayout();
            this.panelControl.SuspendLayout();
            this.panelReady.SuspendLayout();
            this.panelIP.SuspendLayout();
            this.panelIG.SuspendLayout();
            this.panelVSWR.SuspendLayout();
            this.panelREFL.SuspendLayout();
            this.panelFWD.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControls
            // 
            this.panelControls.Controls.Add(this._faults);
            this.panelControls.Controls.Add(this.panelControl);
            this.panelControls.Controls.Add(this.panelIP);
            this.panelControls.Controls.Add(this.panelIG);
            this.panelControls.Controls.Add(this.panelVSWR);
            this.panelControls.Controls.Add(this.panelREFL);
            this.panelControls.Controls.Add(this.panelFWD);
            this.panelControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControls.Location = new System.Drawing.Point(5, 5);
            this.panelControls.MinimumSize = new System.Drawing.Size(136, 36);
            this.panelControls.Name = "panelControls";
            this.panelControls.Size = new System.Drawing.Size(321, 232);
            this.panelControls.TabIndex = 11;
            // 
            // _faults
            // 
            this._faults.Dock = System.Windows.Forms.DockStyle.Fill;
            this._faults.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._faults.Location = new System.Drawing.Point(0, 128);
            this._faults.Multiline = true;
            this._faults.Name = "_faults";
            this._faults.ReadOnly = true;
            this._faults.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._faults.Size = new System.Drawing.Size(321, 67);
            this._faults.TabIndex = 11;
            this._faults.KeyDown += new System.Windows.Forms.KeyEventHandler(this._faults_KeyDown);
            this._faults.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._faults_MouseDoubleClick);
            // 
            // panelControl
            // 
            this.panelControl.AutoSize = true;
            this.panelControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelControl.Controls.Add(this._standby);
            this.panelControl.Controls.Add(this._operate);
            this.panelControl.Controls.Add(this.panelReady);
            this.panelControl.Controls.Add(this._pwr);
            this.panelControl.Controls.Add(this._frequency);
            this.panelControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl.Location = new System.Drawing.Point(0, 195);
            this.panelControl.Name = "panelControl";
            this.panelControl.Padding = new System.Windows.Forms.Padding(0, 3, 8, 0);
            this.panelControl.Size = new System.Drawing.Size(321, 37);
            this.panelControl.TabIndex = 5;
            // 
            // _standby
            // 
            this._standby.AutoCheck = false;
            this._standby.AutoSize = true;
            this._standby.Checked = true;
            this._standby.Dock = System.Windows.Forms.DockStyle.Top;
            this._standby.Location = new System.Drawing.Point(0, 20);
            this._standby.Name = "_standby";
            this._standby.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this._standby.Size = new System.Drawing.Size(79, 17);
            this._standby.TabIndex = 7;
            this._standby.TabStop = true;
            this._standby.Text = "Standby";
            this._standby.UseVisualStyleBackColor = true;
            this._standby.Click += new System.EventHandler(this._standby_Click);
            // 
            // _operate
            // 
            this._operate.AutoCheck = false;
            this._operate.AutoSize = true;
            this._operate.Dock = System.Windows.Forms.DockStyle.Top;
            this._operate.Location = new System.Drawing.Point(0, 3);
            this._operate.Name = "_operate";
            this._operate.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this._operate.Size = new System.Drawing.Size(79, 17);
            this._operate.TabIndex = 6;
            this._operate.Text = "Operate";
            this._operate.UseVisualStyleBackColor = true;
            this._operate.Click += new System.EventHandler(this._operate_Click);
            // 
            // panelReady
            // 
            this.panelReady.Controls.Add(this._warmup);
            this.panelReady.Controls.Add(this._ready);
            this.panelReady.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelReady.Location = new System.Drawing.Point(79, 3);
            this.panelReady.Name = "panelReady";
            this.panelReady.Size = new System.Drawing.Size(85, 34);
            this.panelReady.TabIndex = 10;
            // 
            // _warmup
            // 
            this._warmup.AutoCheck = false;
            this._warmup.AutoSize = true;
            this._warmup.Dock = System.Windows.Forms.DockStyle.Top;
            this._warmup.Location = new System.Drawing.Point(0, 17);
            this._warmup.Name = "_warmup";
            this._warmup.Size = new System.Drawing.Size(85, 17);
            this._warmup.TabIndex = 11;
            this._warmup.Text = "Warm Up";
            this._warmup.UseVisualStyleBackColor = true;
            // 
            // _ready
            // 
            this._ready.AutoCheck = false;
            this._ready.AutoSize = true;
            this._ready.Dock = System.Windows.Forms.DockStyle.Top;
            this._ready.Location = new System.Drawing.Point(0, 0);
            this._ready.Name = "_ready";
            this._ready.Size = new System.Drawing.Size(85, 17);
            this._ready.TabIndex = 10;
            this._ready.Text = "Ready";
            this._ready.UseVisualStyleBackColor = true;
            // 
            // _pwr
            // 
            this._pwr.AutoCheck = false;
            this._pwr.AutoSize = true;
            this._pwr.Dock = System.Windows.Forms.DockStyle.Right;
            this._pwr.Location = new System.Drawing.Point(164, 3);
            this._pwr.MaximumSize = new System.Drawing.Size(52, 0);
            this._pwr.Name = "_pwr";
            this._pwr.Size = new System.Drawing.Size(52, 34);
            this._pwr.TabIndex = 9;
            this._pwr.Text = "PWR";
            this._pwr.UseVisualStyleBackColor = true;
            this._pwr.Click += new System.EventHandler(this._pwr_Click);
            // 
            // _frequency
            // 
            this._frequency.AutoSize = true;
            this._frequency.Dock = System.Windows.Forms.DockStyle.Right;
            this._frequency.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._frequency.Location = new System.Drawing.Point(216, 3);
            this._frequency.Name = "_frequency";
            this._frequency.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this._frequency.Size = new System.Drawing.Size(97, 28);
            this._frequency.TabIndex = 11;
            this._frequency.Text = "10100 kHz";
            // 
            // panelIP
            // 
            this.panelIP.AutoSize = true;
            this.panelIP.Controls.Add(this._platecurrent);
            this.panelIP.Controls.Add(this.labelIPName);
            this.panelIP.Controls.Add(this.labelIP);
            this.panelIP.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelIP.Location = new System.Drawing.Point(0, 100);
            this.panelIP.Name = "panelIP";
            this.panelIP.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.panelIP.Size = new System.Drawing.Size(321, 28);
            this.panelIP.TabIndex = 10;
            // 
            // _platecurrent
            // 
            this._platecurrent.Dock = System.Windows.Forms.DockStyle.Top;
            this._platecurrent.Location = new System.Drawing.Point(17, 0);
            this._platecurrent.Maximum = 3000;
            this._platecurrent.Name = "_platecurrent";
            this._platecurrent.Size = new System.Drawing.Size(254, 23);
            this._platecurrent.TabIndex = 0;
            // 
            // labelIPName
            // 
            this.labelIPName.AutoSize = true;
            this.labelIPName.Dock = System.Windows.Forms.DockStyle.Left;
            this.labelIPName.Location = new System.Drawing.Point(0, 0);
            this.labelIPName.Name = "labelIPName";
            this.labelIPName.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelIPName.Size = new System.Drawing.Size(17, 16);
            this.labelIPName.TabIndex = 1;
            this.labelIPName.Text = "IP";
            // 
            // labelIP
            // 
            this.labelIP.Dock = System.Windows.Forms.DockStyle.Right;
            this.labelIP.Location = new System.Drawing.Point(271, 0);
            this.labelIP.MaximumSize = new System.Drawing.Size(50, 0);
            this.labelIP.Name = "labelIP";
            this.labelIP.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelIP.Size = new System.Drawing.Size(50, 23);
            this.labelIP.TabIndex = 3;
            this.labelIP.Text = "0000 mA";
            // 
            // panelIG
            // 
            this.panelIG.AutoSize = true;
            this.panelIG.Controls.Add(this._gridcurrent);
            this.panelIG.Controls.Add(this.labelIGName);
            this.panelIG.Controls.Add(this.labelIG);
            this.panelIG.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelIG.Location = new System.Drawing.Point(0, 75);
            this.panelIG.Name = "panelIG";
            this.panelIG.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.panelIG.Size = new System.Drawing.Size(321, 25);
            this.panelIG.TabIndex = 9;
            // 
            // _gridcurrent
            // 
            this._gridcurrent.Dock = System.Windows.Forms.DockStyle.Top;
            this._gridcurrent.Location = new System.Drawing.Point(18, 0);
            this._gridcurrent.Maximum = 140;
            this._gridcurrent.Name = "_gridcurrent";
            this._gridcurrent.Size = new System.Drawing.Size(253, 23);
            this._gridcurrent.TabIndex = 0;
            // 
            // labelIGName
            // 
            this.labelIGName.AutoSize = true;
            this.labelIGName.Dock = System.Windows.Forms.DockStyle.Left;
            this.labelIGName.Location = new System.Drawing.Point(0, 0);
            this.labelIGName.Name = "labelIGName";
            this.labelIGName.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelIGName.Size = new System.Drawing.Size(18, 16);
            this.labelIGName.TabIndex = 1;
            this.labelIGName.Text = "IG";
            // 
            // labelIG
            // 
            this.labelIG.Dock = System.Windows.Forms.DockStyle.Right;
            this.labelIG.Location = new System.Drawing.Point(271, 0);
            this.labelIG.MaximumSize = new System.Drawing.Size(50, 0);
            this.labelIG.Name = "labelIG";
            this.labelIG.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelIG.Size = new System.Drawing.Size(50, 23);
            this.labelIG.TabIndex = 3;
            this.labelIG.Text = "0000 mA";
            // 
            // panelVSWR
            // 
            this.panelVSWR.AutoSize = true;
            this.panelVSWR.Controls.Add(this._vswr);
            this.panelVSWR.Controls.Add(this.label3);
            this.panelVSWR.Controls.Add(this.labelVswr);
            this.panelVSWR.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelVSWR.Location = new System.Drawing.Point(0, 50);
            this.panelVSWR.Name = "panelVSWR";
            this.panelVSWR.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.panelVSWR.Size = new System.Drawing.Size(321, 25);
            this.panelVSWR.TabIndex = 8;
            // 
            // _vswr
            // 
            this._vswr.Dock = System.Windows.Forms.DockStyle.Top;
            this._vswr.Location = new System.Drawing.Point(40, 0);
            this._vswr.Maximum = 300;
            this._vswr.Name = "_vswr";
            this._vswr.Size = new System.Drawing.Size(231, 23);
            this._vswr.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Left;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.label3.Size = new System.Drawing.Size(40, 16);
            this.label3.TabIndex = 1;
            this.label3.Text = "VSWR";
            // 
            // labelVswr
            // 
            this.labelVswr.Dock = System.Windows.Forms.DockStyle.Right;
            this.labelVswr.Location = new System.Drawing.Point(271, 0);
            this.labelVswr.MaximumSize = new System.Drawing.Size(50, 0);
            this.labelVswr.Name = "labelVswr";
            this.labelVswr.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelVswr.Size = new System.Drawing.Size(50, 23);
            this.labelVswr.TabIndex = 3;
            this.labelVswr.Text = "1.0 to 1";
            // 
            // panelREFL
            // 
            this.panelREFL.AutoSize = true;
            this.panelREFL.Controls.Add(this._refl);
            this.panelREFL.Controls.Add(this.label2);
            this.panelREFL.Controls.Add(this.labelRefl);
            this.panelREFL.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelREFL.Location = new System.Drawing.Point(0, 25);
            this.panelREFL.Name = "panelREFL";
            this.panelREFL.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.panelREFL.Size = new System.Drawing.Size(321, 25);
            this.panelREFL.TabIndex = 7;
            // 
            // _refl
            // 
            this._refl.Dock = System.Windows.Forms.DockStyle.Top;
            this._refl.Location = new System.Drawing.Point(34, 0);
            this._refl.Maximum = 200;
            this._refl.Name = "_refl";
            this._refl.Size = new System.Drawing.Size(237, 23);
            this._refl.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Left;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.label2.Size = new System.Drawing.Size(34, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "REFL";
            // 
            // labelRefl
            // 
            this.labelRefl.Dock = System.Windows.Forms.DockStyle.Right;
            this.labelRefl.Location = new System.Drawing.Point(271, 0);
            this.labelRefl.MaximumSize = new System.Drawing.Size(50, 0);
            this.labelRefl.Name = "labelRefl";
            this.labelRefl.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelRefl.Size = new System.Drawing.Size(50, 23);
            this.labelRefl.TabIndex = 3;
            this.labelRefl.Text = "0000 W";
            // 
            // panelFWD
            // 
            this.panelFWD.AutoSize = true;
            this.panelFWD.Controls.Add(this._fwd);
            this.panelFWD.Controls.Add(this.label1);
            this.panelFWD.Controls.Add(this.labelFwd);
            this.panelFWD.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelFWD.Location = new System.Drawing.Point(0, 0);
            this.panelFWD.Name = "panelFWD";
            this.panelFWD.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.panelFWD.Size = new System.Drawing.Size(321, 25);
            this.panelFWD.TabIndex = 6;
            // 
            // _fwd
            // 
            this._fwd.Dock = System.Windows.Forms.DockStyle.Top;
            this._fwd.Location = new System.Drawing.Point(32, 0);
            this._fwd.Maximum = 2000;
            this._fwd.Name = "_fwd";
            this._fwd.Size = new System.Drawing.Size(239, 23);
            this._fwd.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.label1.Size = new System.Drawing.Size(32, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "FWD";
            // 
            // labelFwd
            // 
            this.labelFwd.Dock = System.Windows.Forms.DockStyle.Right;
            this.labelFwd.Location = new System.Drawing.Point(271, 0);
            this.labelFwd.MaximumSize = new System.Drawing.Size(50, 0);
            this.labelFwd.Name = "labelFwd";
            this.labelFwd.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelFwd.Size = new System.Drawing.Size(50, 23);
            this.labelFwd.TabIndex = 2;
            this.labelFwd.Text = "0000 W";
            // 
            // label5
            // 
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Location = new System.Drawing.Point(5, 5);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(321, 232);
            this.label5.TabIndex = 12;
            this.label5.Text = "Not Available On Remote";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // AmpControlWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(331, 247);
            this.Controls.Add(this.panelControls);
            this.Controls.Add(this.label5);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AmpControlWindow";
            this.Padding = new System.Windows.Forms.Padding(5, 5, 5, 10);
            this.Text = "Amp";
            this.panelControls.ResumeLayout(false);
            this.panelControls.PerformLayout();
            this.panelControl.ResumeLayout(false);
            this.panelControl.PerformLayout();
            this.panelReady.ResumeLayout(false);
            this.panelReady.PerformLayout();
            this.panelIP.ResumeLayout(false);
            this.panelIP.PerformLayout();
            this.panelIG.ResumeLayout(false);
            this.panelIG.PerformLayout();
            this.panelVSWR.ResumeLayout(false);
            this.panelVSWR.PerformLayout();
            this.panelREFL.ResumeLayout(false);
            this.panelREFL.PerformLayout();
            this.panelFWD.ResumeLayout(false);
            this.panelFWD.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panelControls;
        private System.Windows.Forms.TextBox _faults;
        private System.Windows.Forms.Panel panelIP;
        private IXVALIN.Gui.ProgressBarEx _platecurrent;
        private System.Windows.Forms.Label labelIPName;
        private System.Windows.Forms.Label labelIP;
        private System.Windows.Forms.Panel panelIG;
        private IXVALIN.Gui.ProgressBarEx _gridcurrent;
        private System.Windows.Forms.Label labelIGName;
        private System.Windows.Forms.Label labelIG;
        private System.Windows.Forms.Panel panelVSWR;
        private IXVALIN.Gui.ProgressBarEx _vswr;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelVswr;
        private System.Windows.Forms.Panel panelREFL;
        private IXVALIN.Gui.ProgressBarEx _refl;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelRefl;
        private System.Windows.Forms.Panel panelFWD;
        private IXVALIN.Gui.ProgressBarEx _fwd;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelFwd;
        private System.Windows.Forms.Panel panelControl;
        private System.Windows.Forms.Label _frequency;
        private System.Windows.Forms.Panel panelReady;
        private System.Windows.Forms.CheckBox _warmup;
        private System.Windows.Forms.CheckBox _ready;
        private System.Windows.Forms.CheckBox _pwr;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.RadioButton _standby;
        private System.Windows.Forms.RadioButton _operate;
    }
}
