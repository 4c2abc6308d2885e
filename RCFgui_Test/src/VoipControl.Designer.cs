namespace RCFgui_Test
{
    partial class VoipControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.buttonPlay = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this._outputs = new System.Windows.Forms.ComboBox();
            this._inputs = new System.Windows.Forms.ComboBox();
            this._volume = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this._rx = new System.Windows.Forms.RadioButton();
            this._tx = new System.Windows.Forms.RadioButton();
            this._delay = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this._mic = new System.Windows.Forms.TrackBar();
            this.label4 = new System.Windows.Forms.Label();
            this.checkBoxVox = new System.Windows.Forms.CheckBox();
            this.coloredWaveformPainter = new NAudio.Gui.ColoredWaveformPainter();
            this.volumeMeter = new NAudio.Gui.VolumeMeter();
            this._standby = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this._volume)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._mic)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonPlay
            // 
            this.buttonPlay.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonPlay.Location = new System.Drawing.Point(383, 5);
            this.buttonPlay.Name = "buttonPlay";
            this.buttonPlay.Size = new System.Drawing.Size(75, 24);
            this.buttonPlay.TabIndex = 0;
            this.buttonPlay.Text = "Play";
            this.buttonPlay.UseVisualStyleBackColor = true;
            this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click);
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(378, 5);
            this.panel1.MinimumSize = new System.Drawing.Size(5, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(5, 24);
            this.panel1.TabIndex = 3;
            // 
            // _outputs
            // 
            this._outputs.Dock = System.Windows.Forms.DockStyle.Left;
            this._outputs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._outputs.DropDownWidth = 175;
            this._outputs.FormattingEnabled = true;
            this._outputs.Location = new System.Drawing.Point(41, 5);
            this._outputs.Name = "_outputs";
            this._outputs.Size = new System.Drawing.Size(17, 21);
            this._outputs.TabIndex = 5;
            this._outputs.SelectedIndexChanged += new System.EventHandler(this._outputs_SelectedIndexChanged);
            this._outputs.Enter += new System.EventHandler(this._outputs_Enter);
            this._outputs.Leave += new System.EventHandler(this._outputs_Leave);
            this._outputs.MouseEnter += new System.EventHandler(this._outputs_MouseEnter);
            this._outputs.MouseLeave += new System.EventHandler(this._outputs_MouseLeave);
            // 
            // _inputs
            // 
            this._inputs.Dock = System.Windows.Forms.DockStyle.Left;
            this._inputs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._inputs.DropDownWidth = 175;
            this._inputs.FormattingEnabled = true;
            this._inputs.Location = new System.Drawing.Point(89, 5);
            this._inputs.Name = "_inputs";
            this._inputs.Size = new System.Drawing.Size(17, 21);
            this._inputs.TabIndex = 6;
            this._inputs.SelectedIndexChanged += new System.EventHandler(this._inputs_SelectedIndexChanged);
            this._inputs.Enter += new System.EventHandler(this._inputs_Enter);
            this._inputs.Leave += new System.EventHandler(this._inputs_Leave);
            this._inputs.MouseEnter += new System.EventHandler(this._inputs_MouseEnter);
            this._inputs.MouseLeave += new System.EventHandler(this._inputs_MouseLeave);
            // 
            // _volume
            // 
            this._volume.Dock = System.Windows.Forms.DockStyle.Right;
            this._volume.Enabled = false;
            this._volume.Location = new System.Drawing.Point(244, 5);
            this._volume.Maximum = 100;
            this._volume.Name = "_volume";
            this._volume.Size = new System.Drawing.Size(50, 24);
            this._volume.TabIndex = 7;
            this._volume.TickFrequency = 20;
            this._volume.Value = 10;
            this._volume.Scroll += new System.EventHandler(this._volume_Scroll);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(5, 5);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 4, 0, 8);
            this.label1.Size = new System.Drawing.Size(36, 25);
            this.label1.TabIndex = 8;
            this.label1.Text = "SPKR";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Left;
            this.label2.Location = new System.Drawing.Point(58, 5);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(5, 4, 0, 8);
            this.label2.Size = new System.Drawing.Size(31, 25);
            this.label2.TabIndex = 9;
            this.label2.Text = "MIC";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panel3
            // 
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(106, 5);
            this.panel3.MinimumSize = new System.Drawing.Size(5, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(5, 24);
            this.panel3.TabIndex = 10;
            // 
            // _rx
            // 
            this._rx.AutoCheck = false;
            this._rx.AutoSize = true;
            this._rx.Dock = System.Windows.Forms.DockStyle.Right;
            this._rx.Enabled = false;
            this._rx.Location = new System.Drawing.Point(497, 5);
            this._rx.Name = "_rx";
            this._rx.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this._rx.Size = new System.Drawing.Size(45, 24);
            this._rx.TabIndex = 11;
            this._rx.Text = "RX";
            this._rx.UseVisualStyleBackColor = true;
            // 
            // _tx
            // 
            this._tx.AutoCheck = false;
            this._tx.AutoSize = true;
            this._tx.Dock = System.Windows.Forms.DockStyle.Right;
            this._tx.Enabled = false;
            this._tx.Location = new System.Drawing.Point(595, 5);
            this._tx.Name = "_tx";
            this._tx.Size = new System.Drawing.Size(39, 24);
            this._tx.TabIndex = 12;
            this._tx.Text = "TX";
            this._tx.UseVisualStyleBackColor = true;
            this._tx.Click += new System.EventHandler(this._tx_Click);
            // 
            // _delay
            // 
            this._delay.AutoSize = true;
            this._delay.Dock = System.Windows.Forms.DockStyle.Right;
            this._delay.Enabled = false;
            this._delay.Location = new System.Drawing.Point(634, 5);
            this._delay.MinimumSize = new System.Drawing.Size(72, 0);
            this._delay.Name = "_delay";
            this._delay.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this._delay.Size = new System.Drawing.Size(72, 17);
            this._delay.TabIndex = 13;
            this._delay.Text = "Delay: 0.00s";
            this._delay.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._delay.Click += new System.EventHandler(this._delay_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Right;
            this.label3.Enabled = false;
            this.label3.Location = new System.Drawing.Point(217, 5);
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(5, 4, 0, 0);
            this.label3.Size = new System.Drawing.Size(27, 17);
            this.label3.TabIndex = 14;
            this.label3.Text = "Vol";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _mic
            // 
            this._mic.Dock = System.Windows.Forms.DockStyle.Right;
            this._mic.Enabled = false;
            this._mic.Location = new System.Drawing.Point(318, 5);
            this._mic.Maximum = 200;
            this._mic.Name = "_mic";
            this._mic.Size = new System.Drawing.Size(50, 24);
            this._mic.TabIndex = 15;
            this._mic.TickFrequency = 40;
            this._mic.Value = 10;
            this._mic.Scroll += new System.EventHandler(this._mic_Scroll);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = System.Windows.Forms.DockStyle.Right;
            this.label4.Enabled = false;
            this.label4.Location = new System.Drawing.Point(294, 5);
            this.label4.Name = "label4";
            this.label4.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.label4.Size = new System.Drawing.Size(24, 17);
            this.label4.TabIndex = 16;
            this.label4.Text = "Mic";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // checkBoxVox
            // 
            this.checkBoxVox.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxVox.AutoCheck = false;
            this.checkBoxVox.AutoSize = true;
            this.checkBoxVox.Dock = System.Windows.Forms.DockStyle.Right;
            this.checkBoxVox.Location = new System.Drawing.Point(458, 5);
            this.checkBoxVox.Name = "checkBoxVox";
            this.checkBoxVox.Size = new System.Drawing.Size(39, 24);
            this.checkBoxVox.TabIndex = 17;
            this.checkBoxVox.Text = "VOX";
            this.checkBoxVox.UseVisualStyleBackColor = true;
            this.checkBoxVox.Click += new System.EventHandler(this.checkBoxVox_Click);
            // 
            // coloredWaveformPainter
            // 
            this.coloredWaveformPainter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.coloredWaveformPainter.Location = new System.Drawing.Point(5, 5);
            this.coloredWaveformPainter.Name = "coloredWaveformPainter";
            this.coloredWaveformPainter.Size = new System.Drawing.Size(212, 24);
            this.coloredWaveformPainter.TabIndex = 2;
            this.coloredWaveformPainter.Text = "coloredWaveformPainter1";
            // 
            // volumeMeter
            // 
            this.volumeMeter.Amplitude = 0F;
            this.volumeMeter.Dock = System.Windows.Forms.DockStyle.Right;
            this.volumeMeter.Location = new System.Drawing.Point(368, 5);
            this.volumeMeter.MaxDb = 18F;
            this.volumeMeter.MinDb = -60F;
            this.volumeMeter.Name = "volumeMeter";
            this.volumeMeter.Size = new System.Drawing.Size(10, 24);
            this.volumeMeter.TabIndex = 1;
            this.volumeMeter.Text = "volumeMeter1";
            // 
            // _standby
            // 
            this._standby.AutoCheck = false;
            this._standby.AutoSize = true;
            this._standby.Dock = System.Windows.Forms.DockStyle.Right;
            this._standby.Enabled = false;
            this._standby.Location = new System.Drawing.Point(542, 5);
            this._standby.Name = "_standby";
            this._standby.Size = new System.Drawing.Size(53, 24);
            this._standby.TabIndex = 18;
            this._standby.Text = "STBY";
            this._standby.UseVisualStyleBackColor = true;
            // 
            // VoipControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel3);
            this.Controls.Add(this._inputs);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._outputs);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.coloredWaveformPainter);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._volume);
            this.Controls.Add(this.label4);
            this.Controls.Add(this._mic);
            this.Controls.Add(this.volumeMeter);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonPlay);
            this.Controls.Add(this.checkBoxVox);
            this.Controls.Add(this._rx);
            this.Controls.Add(this._standby);
            this.Controls.Add(this._tx);
            this.Controls.Add(this._delay);
            this.MinimumSize = new System.Drawing.Size(300, 34);
            this.Name = "VoipControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(711, 34);
            ((System.ComponentModel.ISupportInitialize)(this._volume)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._mic)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonPlay;
        private NAudio.Gui.VolumeMeter volumeMeter;
        private NAudio.Gui.ColoredWaveformPainter coloredWaveformPainter;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox _outputs;
        private System.Windows.Forms.ComboBox _inputs;
        private System.Windows.Forms.TrackBar _volume;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.RadioButton _rx;
        private System.Windows.Forms.RadioButton _tx;
        private System.Windows.Forms.Label _delay;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TrackBar _mic;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox checkBoxVox;
        private System.Windows.Forms.RadioButton _standby;
    }
}
