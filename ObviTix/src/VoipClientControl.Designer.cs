namespace ObviTix
{
    partial class VoipClientControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                Close();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.groupBoxClient = new System.Windows.Forms.GroupBox();
            this.panelPass = new System.Windows.Forms.Panel();
            this.textBoxPass = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.panelUser = new System.Windows.Forms.Panel();
            this.textBoxUser = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.panelPort = new System.Windows.Forms.Panel();
            this.textBoxPort = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.checkBoxAutoConnect = new System.Windows.Forms.CheckBox();
            this.panelHost = new System.Windows.Forms.Panel();
            this.textBoxHost = new System.Windows.Forms.TextBox();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.labelHost = new System.Windows.Forms.Label();
            this.groupBoxDevice = new System.Windows.Forms.GroupBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.comboBoxOutputs = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.comboBoxInputs = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxStatus = new System.Windows.Forms.GroupBox();
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            this.panelWaveform = new System.Windows.Forms.Panel();
            this.waveformPainter = new NAudio.Gui.ColoredWaveformPainter();
            this.volumeMeter = new NAudio.Gui.VolumeMeter();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelBuffered = new System.Windows.Forms.Label();
            this.radioButtonRX = new System.Windows.Forms.RadioButton();
            this.radioButtonTX = new System.Windows.Forms.RadioButton();
            this.panelVolume = new System.Windows.Forms.Panel();
            this.trackBarVolume = new System.Windows.Forms.TrackBar();
            this.labelVolume = new System.Windows.Forms.Label();
            this.panelMic = new System.Windows.Forms.Panel();
            this.trackBarMic = new System.Windows.Forms.TrackBar();
            this.labelMic = new System.Windows.Forms.Label();
            this.groupBoxClient.SuspendLayout();
            this.panelPass.SuspendLayout();
            this.panelUser.SuspendLayout();
            this.panelPort.SuspendLayout();
            this.panelHost.SuspendLayout();
            this.groupBoxDevice.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBoxStatus.SuspendLayout();
            this.panelWaveform.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panelVolume.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).BeginInit();
            this.panelMic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarMic)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxClient
            // 
            this.groupBoxClient.AutoSize = true;
            this.groupBoxClient.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxClient.Controls.Add(this.panelPass);
            this.groupBoxClient.Controls.Add(this.panelUser);
            this.groupBoxClient.Controls.Add(this.panelPort);
            this.groupBoxClient.Controls.Add(this.panelHost);
            this.groupBoxClient.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxClient.Location = new System.Drawing.Point(0, 76);
            this.groupBoxClient.Name = "groupBoxClient";
            this.groupBoxClient.Padding = new System.Windows.Forms.Padding(3, 3, 5, 3);
            this.groupBoxClient.Size = new System.Drawing.Size(250, 111);
            this.groupBoxClient.TabIndex = 6;
            this.groupBoxClient.TabStop = false;
            this.groupBoxClient.Text = "VOIP Connection Details";
            // 
            // panelPass
            // 
            this.panelPass.AutoSize = true;
            this.panelPass.Controls.Add(this.textBoxPass);
            this.panelPass.Controls.Add(this.label7);
            this.panelPass.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPass.Location = new System.Drawing.Point(3, 85);
            this.panelPass.Name = "panelPass";
            this.panelPass.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelPass.Size = new System.Drawing.Size(242, 23);
            this.panelPass.TabIndex = 6;
            // 
            // textBoxPass
            // 
            this.textBoxPass.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxPass.Location = new System.Drawing.Point(53, 0);
            this.textBoxPass.Name = "textBoxPass";
            this.textBoxPass.Size = new System.Drawing.Size(189, 20);
            this.textBoxPass.TabIndex = 1;
            this.textBoxPass.Text = "Guest";
            this.textBoxPass.UseSystemPasswordChar = true;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Dock = System.Windows.Forms.DockStyle.Left;
            this.label7.Location = new System.Drawing.Point(0, 0);
            this.label7.Name = "label7";
            this.label7.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.label7.Size = new System.Drawing.Size(53, 16);
            this.label7.TabIndex = 2;
            this.label7.Text = "Password";
            // 
            // panelUser
            // 
            this.panelUser.AutoSize = true;
            this.panelUser.Controls.Add(this.textBoxUser);
            this.panelUser.Controls.Add(this.label6);
            this.panelUser.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelUser.Location = new System.Drawing.Point(3, 62);
            this.panelUser.Name = "panelUser";
            this.panelUser.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelUser.Size = new System.Drawing.Size(242, 23);
            this.panelUser.TabIndex = 5;
            // 
            // textBoxUser
            // 
            this.textBoxUser.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxUser.Location = new System.Drawing.Point(55, 0);
            this.textBoxUser.Name = "textBoxUser";
            this.textBoxUser.Size = new System.Drawing.Size(187, 20);
            this.textBoxUser.TabIndex = 1;
            this.textBoxUser.Text = "Guest";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Dock = System.Windows.Forms.DockStyle.Left;
            this.label6.Location = new System.Drawing.Point(0, 0);
            this.label6.Name = "label6";
            this.label6.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.label6.Size = new System.Drawing.Size(55, 16);
            this.label6.TabIndex = 2;
            this.label6.Text = "Username";
            // 
            // panelPort
            // 
            this.panelPort.AutoSize = true;
            this.panelPort.Controls.Add(this.textBoxPort);
            this.panelPort.Controls.Add(this.label5);
            this.panelPort.Controls.Add(this.checkBoxAutoConnect);
            this.panelPort.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPort.Location = new System.Drawing.Point(3, 39);
            this.panelPort.Name = "panelPort";
            this.panelPort.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelPort.Size = new System.Drawing.Size(242, 23);
            this.panelPort.TabIndex = 4;
            // 
            // textBoxPort
            // 
            this.textBoxPort.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxPort.Location = new System.Drawing.Point(26, 0);
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.Size = new System.Drawing.Size(107, 20);
            this.textBoxPort.TabIndex = 1;
            this.textBoxPort.Text = "4522";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = System.Windows.Forms.DockStyle.Left;
            this.label5.Location = new System.Drawing.Point(0, 0);
            this.label5.Name = "label5";
            this.label5.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.label5.Size = new System.Drawing.Size(26, 16);
            this.label5.TabIndex = 2;
            this.label5.Text = "Port";
            // 
            // checkBoxAutoConnect
            // 
            this.checkBoxAutoConnect.AutoSize = true;
            this.checkBoxAutoConnect.Checked = true;
            this.checkBoxAutoConnect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAutoConnect.Dock = System.Windows.Forms.DockStyle.Right;
            this.checkBoxAutoConnect.Location = new System.Drawing.Point(133, 0);
            this.checkBoxAutoConnect.Name = "checkBoxAutoConnect";
            this.checkBoxAutoConnect.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.checkBoxAutoConnect.Size = new System.Drawing.Size(109, 20);
            this.checkBoxAutoConnect.TabIndex = 3;
            this.checkBoxAutoConnect.Text = "Auto Reconnect";
            this.checkBoxAutoConnect.UseVisualStyleBackColor = true;
            // 
            // panelHost
            // 
            this.panelHost.AutoSize = true;
            this.panelHost.Controls.Add(this.textBoxHost);
            this.panelHost.Controls.Add(this.buttonConnect);
            this.panelHost.Controls.Add(this.labelHost);
            this.panelHost.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHost.Location = new System.Drawing.Point(3, 16);
            this.panelHost.Name = "panelHost";
            this.panelHost.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelHost.Size = new System.Drawing.Size(242, 23);
            this.panelHost.TabIndex = 3;
            // 
            // textBoxHost
            // 
            this.textBoxHost.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxHost.Location = new System.Drawing.Point(29, 0);
            this.textBoxHost.Name = "textBoxHost";
            this.textBoxHost.Size = new System.Drawing.Size(164, 20);
            this.textBoxHost.TabIndex = 1;
            this.textBoxHost.Text = "voice.server.example";
            // 
            // buttonConnect
            // 
            this.buttonConnect.AutoSize = true;
            this.buttonConnect.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonConnect.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonConnect.Location = new System.Drawing.Point(193, 0);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Padding = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.buttonConnect.Size = new System.Drawing.Size(49, 20);
            this.buttonConnect.TabIndex = 8;
            this.buttonConnect.Text = "Play";
            this.buttonConnect.UseVisualStyleBackColor = true;
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // labelHost
            // 
            this.labelHost.AutoSize = true;
            this.labelHost.Dock = System.Windows.Forms.DockStyle.Left;
            this.labelHost.Location = new System.Drawing.Point(0, 0);
            this.labelHost.Name = "labelHost";
            this.labelHost.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelHost.Size = new System.Drawing.Size(29, 16);
            this.labelHost.TabIndex = 2;
            this.labelHost.Text = "Host";
            // 
            // groupBoxDevice
            // 
            this.groupBoxDevice.AutoSize = true;
            this.groupBoxDevice.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxDevice.Controls.Add(this.panel3);
            this.groupBoxDevice.Controls.Add(this.panel1);
            this.groupBoxDevice.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxDevice.Location = new System.Drawing.Point(0, 0);
            this.groupBoxDevice.Name = "groupBoxDevice";
            this.groupBoxDevice.Padding = new System.Windows.Forms.Padding(3, 3, 5, 3);
            this.groupBoxDevice.Size = new System.Drawing.Size(250, 76);
            this.groupBoxDevice.TabIndex = 5;
            this.groupBoxDevice.TabStop = false;
            this.groupBoxDevice.Text = "Audio Devices";
            // 
            // panel3
            // 
            this.panel3.AutoSize = true;
            this.panel3.Controls.Add(this.comboBoxOutputs);
            this.panel3.Controls.Add(this.label3);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(3, 46);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(0, 0, 0, 6);
            this.panel3.Size = new System.Drawing.Size(242, 27);
            this.panel3.TabIndex = 5;
            // 
            // comboBoxOutputs
            // 
            this.comboBoxOutputs.Dock = System.Windows.Forms.DockStyle.Top;
            this.comboBoxOutputs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOutputs.FormattingEnabled = true;
            this.comboBoxOutputs.Location = new System.Drawing.Point(52, 0);
            this.comboBoxOutputs.Name = "comboBoxOutputs";
            this.comboBoxOutputs.Size = new System.Drawing.Size(190, 21);
            this.comboBoxOutputs.TabIndex = 4;
            this.comboBoxOutputs.SelectedIndexChanged += new System.EventHandler(this.comboBoxOutputs_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Left;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.label3.Size = new System.Drawing.Size(52, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "Speakers";
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.comboBoxInputs);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(3, 16);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(0, 3, 0, 6);
            this.panel1.Size = new System.Drawing.Size(242, 30);
            this.panel1.TabIndex = 4;
            // 
            // comboBoxInputs
            // 
            this.comboBoxInputs.Dock = System.Windows.Forms.DockStyle.Top;
            this.comboBoxInputs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInputs.FormattingEnabled = true;
            this.comboBoxInputs.Location = new System.Drawing.Point(63, 3);
            this.comboBoxInputs.Name = "comboBoxInputs";
            this.comboBoxInputs.Size = new System.Drawing.Size(179, 21);
            this.comboBoxInputs.TabIndex = 4;
            this.comboBoxInputs.SelectedIndexChanged += new System.EventHandler(this.comboBoxInputs_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(0, 3);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.label1.Size = new System.Drawing.Size(63, 16);
            this.label1.TabIndex = 2;
            this.label1.Text = "Microphone";
            // 
            // groupBoxStatus
            // 
            this.groupBoxStatus.AutoSize = true;
            this.groupBoxStatus.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxStatus.Controls.Add(this.textBoxStatus);
            this.groupBoxStatus.Controls.Add(this.panelWaveform);
            this.groupBoxStatus.Controls.Add(this.volumeMeter);
            this.groupBoxStatus.Controls.Add(this.panel2);
            this.groupBoxStatus.Controls.Add(this.panelVolume);
            this.groupBoxStatus.Controls.Add(this.panelMic);
            this.groupBoxStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxStatus.Location = new System.Drawing.Point(0, 187);
            this.groupBoxStatus.Name = "groupBoxStatus";
            this.groupBoxStatus.Padding = new System.Windows.Forms.Padding(3, 0, 3, 5);
            this.groupBoxStatus.Size = new System.Drawing.Size(250, 163);
            this.groupBoxStatus.TabIndex = 7;
            this.groupBoxStatus.TabStop = false;
            this.groupBoxStatus.Text = "VOIP Status";
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxStatus.Location = new System.Drawing.Point(3, 92);
            this.textBoxStatus.Multiline = true;
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.ReadOnly = true;
            this.textBoxStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxStatus.Size = new System.Drawing.Size(172, 66);
            this.textBoxStatus.TabIndex = 6;
            // 
            // panelWaveform
            // 
            this.panelWaveform.AutoSize = true;
            this.panelWaveform.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelWaveform.Controls.Add(this.waveformPainter);
            this.panelWaveform.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelWaveform.Location = new System.Drawing.Point(3, 56);
            this.panelWaveform.Name = "panelWaveform";
            this.panelWaveform.Size = new System.Drawing.Size(172, 36);
            this.panelWaveform.TabIndex = 12;
            // 
            // waveformPainter
            // 
            this.waveformPainter.Dock = System.Windows.Forms.DockStyle.Top;
            this.waveformPainter.Location = new System.Drawing.Point(0, 0);
            this.waveformPainter.Name = "waveformPainter";
            this.waveformPainter.Size = new System.Drawing.Size(172, 36);
            this.waveformPainter.TabIndex = 12;
            this.waveformPainter.Text = "waveformPainter1";
            // 
            // volumeMeter
            // 
            this.volumeMeter.Amplitude = 0F;
            this.volumeMeter.Dock = System.Windows.Forms.DockStyle.Top;
            this.volumeMeter.Location = new System.Drawing.Point(3, 33);
            this.volumeMeter.MaxDb = 18F;
            this.volumeMeter.MinDb = -60F;
            this.volumeMeter.Name = "volumeMeter";
            this.volumeMeter.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.volumeMeter.Size = new System.Drawing.Size(172, 23);
            this.volumeMeter.TabIndex = 10;
            this.volumeMeter.Text = "volumeMeter1";
            // 
            // panel2
            // 
            this.panel2.AutoSize = true;
            this.panel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel2.Controls.Add(this.labelBuffered);
            this.panel2.Controls.Add(this.radioButtonRX);
            this.panel2.Controls.Add(this.radioButtonTX);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(3, 13);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(172, 20);
            this.panel2.TabIndex = 5;
            // 
            // labelBuffered
            // 
            this.labelBuffered.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelBuffered.Location = new System.Drawing.Point(0, 0);
            this.labelBuffered.Name = "labelBuffered";
            this.labelBuffered.Size = new System.Drawing.Size(93, 20);
            this.labelBuffered.TabIndex = 12;
            this.labelBuffered.Text = "Not Connected";
            this.labelBuffered.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // radioButtonRX
            // 
            this.radioButtonRX.AutoCheck = false;
            this.radioButtonRX.AutoSize = true;
            this.radioButtonRX.Checked = true;
            this.radioButtonRX.Dock = System.Windows.Forms.DockStyle.Right;
            this.radioButtonRX.Location = new System.Drawing.Point(93, 0);
            this.radioButtonRX.Name = "radioButtonRX";
            this.radioButtonRX.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.radioButtonRX.Size = new System.Drawing.Size(40, 20);
            this.radioButtonRX.TabIndex = 11;
            this.radioButtonRX.TabStop = true;
            this.radioButtonRX.Text = "RX";
            this.radioButtonRX.UseVisualStyleBackColor = true;
            // 
            // radioButtonTX
            // 
            this.radioButtonTX.AutoCheck = false;
            this.radioButtonTX.AutoSize = true;
            this.radioButtonTX.Dock = System.Windows.Forms.DockStyle.Right;
            this.radioButtonTX.Location = new System.Drawing.Point(133, 0);
            this.radioButtonTX.Name = "radioButtonTX";
            this.radioButtonTX.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.radioButtonTX.Size = new System.Drawing.Size(39, 20);
            this.radioButtonTX.TabIndex = 10;
            this.radioButtonTX.Text = "TX";
            this.radioButtonTX.UseVisualStyleBackColor = true;
            // 
            // panelVolume
            // 
            this.panelVolume.Controls.Add(this.trackBarVolume);
            this.panelVolume.Controls.Add(this.labelVolume);
            this.panelVolume.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelVolume.Location = new System.Drawing.Point(175, 13);
            this.panelVolume.Name = "panelVolume";
            this.panelVolume.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.panelVolume.Size = new System.Drawing.Size(36, 145);
            this.panelVolume.TabIndex = 9;
            // 
            // trackBarVolume
            // 
            this.trackBarVolume.AutoSize = false;
            this.trackBarVolume.BackColor = System.Drawing.SystemColors.Control;
            this.trackBarVolume.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trackBarVolume.Location = new System.Drawing.Point(5, 0);
            this.trackBarVolume.Maximum = 100;
            this.trackBarVolume.Name = "trackBarVolume";
            this.trackBarVolume.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trackBarVolume.Size = new System.Drawing.Size(31, 132);
            this.trackBarVolume.TabIndex = 8;
            this.trackBarVolume.TickFrequency = 10;
            this.trackBarVolume.Value = 100;
            this.trackBarVolume.Scroll += new System.EventHandler(this.trackBarVolume_Scroll);
            // 
            // labelVolume
            // 
            this.labelVolume.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelVolume.Location = new System.Drawing.Point(5, 132);
            this.labelVolume.Name = "labelVolume";
            this.labelVolume.Size = new System.Drawing.Size(31, 13);
            this.labelVolume.TabIndex = 9;
            this.labelVolume.Text = "Vol";
            this.labelVolume.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelMic
            // 
            this.panelMic.Controls.Add(this.trackBarMic);
            this.panelMic.Controls.Add(this.labelMic);
            this.panelMic.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelMic.Location = new System.Drawing.Point(211, 13);
            this.panelMic.Name = "panelMic";
            this.panelMic.Size = new System.Drawing.Size(36, 145);
            this.panelMic.TabIndex = 13;
            // 
            // trackBarMic
            // 
            this.trackBarMic.AutoSize = false;
            this.trackBarMic.BackColor = System.Drawing.SystemColors.Control;
            this.trackBarMic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trackBarMic.Location = new System.Drawing.Point(0, 0);
            this.trackBarMic.Maximum = 100;
            this.trackBarMic.Name = "trackBarMic";
            this.trackBarMic.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trackBarMic.Size = new System.Drawing.Size(36, 132);
            this.trackBarMic.TabIndex = 8;
            this.trackBarMic.TickFrequency = 10;
            this.trackBarMic.Scroll += new System.EventHandler(this.trackBarMic_Scroll);
            // 
            // labelMic
            // 
            this.labelMic.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelMic.Location = new System.Drawing.Point(0, 132);
            this.labelMic.Name = "labelMic";
            this.labelMic.Size = new System.Drawing.Size(36, 13);
            this.labelMic.TabIndex = 9;
            this.labelMic.Text = "Mic";
            this.labelMic.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // VoipClientControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxStatus);
            this.Controls.Add(this.groupBoxClient);
            this.Controls.Add(this.groupBoxDevice);
            this.Name = "VoipClientControl";
            this.Size = new System.Drawing.Size(250, 350);
            this.Resize += new System.EventHandler(this.VoipClientControl_Resize);
            this.groupBoxClient.ResumeLayout(false);
            this.groupBoxClient.PerformLayout();
            this.panelPass.ResumeLayout(false);
            this.panelPass.PerformLayout();
            this.panelUser.ResumeLayout(false);
            this.panelUser.PerformLayout();
            this.panelPort.ResumeLayout(false);
            this.panelPort.PerformLayout();
            this.panelHost.ResumeLayout(false);
            this.panelHost.PerformLayout();
            this.groupBoxDevice.ResumeLayout(false);
            this.groupBoxDevice.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBoxStatus.ResumeLayout(false);
            this.groupBoxStatus.PerformLayout();
            this.panelWaveform.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panelVolume.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).EndInit();
            this.panelMic.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarMic)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxClient;
        private System.Windows.Forms.Panel panelPort;
        private System.Windows.Forms.TextBox textBoxPort;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panelHost;
        private System.Windows.Forms.TextBox textBoxHost;
        private System.Windows.Forms.Button buttonConnect;
        private System.Windows.Forms.Label labelHost;
        private System.Windows.Forms.GroupBox groupBoxDevice;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ComboBox comboBoxOutputs;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox comboBoxInputs;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBoxStatus;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label labelBuffered;
        private System.Windows.Forms.RadioButton radioButtonRX;
        private System.Windows.Forms.RadioButton radioButtonTX;
        private System.Windows.Forms.TextBox textBoxStatus;
        private System.Windows.Forms.CheckBox checkBoxAutoConnect;
        private System.Windows.Forms.Panel panelVolume;
        private System.Windows.Forms.TrackBar trackBarVolume;
        private System.Windows.Forms.Label labelVolume;
        private NAudio.Gui.VolumeMeter volumeMeter;
        private System.Windows.Forms.Panel panelPass;
        private System.Windows.Forms.TextBox textBoxPass;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panelUser;
        private System.Windows.Forms.TextBox textBoxUser;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel panelWaveform;
        private NAudio.Gui.ColoredWaveformPainter waveformPainter;
        private System.Windows.Forms.Panel panelMic;
        private System.Windows.Forms.TrackBar trackBarMic;
        private System.Windows.Forms.Label labelMic;
    }
}
