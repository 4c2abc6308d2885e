namespace RCFgui_Test
{
    partial class DxSpotsWindow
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DxSpotsWindow));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.mainMenu = new System.Windows.Forms.ToolStripDropDownButton();
            this._serverEntry = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.k1tttnetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.dxspotscomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dxcve7ccnetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.cWSkimmerLocalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this._mycall = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this._dxcall = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this._notes = new System.Windows.Forms.ToolStripTextBox();
            this.buttonSendSpot = new System.Windows.Forms.ToolStripButton();
            this._consoleButton = new System.Windows.Forms.ToolStripButton();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.DXCall = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Frequency = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Notes = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Zulu = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Spotter = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DateTimeSent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.textBox = new System.Windows.Forms.TextBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this._status = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this._trackRadio = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this._commandHelp = new System.Windows.Forms.ToolStripButton();
            this._send = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabel4 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mainMenu,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this._mycall,
            this.toolStripSeparator2,
            this.toolStripLabel2,
            this._dxcall,
            this.toolStripLabel3,
            this._notes,
            this.buttonSendSpot,
            this._consoleButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(724, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // mainMenu
            // 
            this.mainMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.mainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._serverEntry,
            this.toolStripMenuItem2,
            this.k1tttnetToolStripMenuItem,
            this.toolStripSeparator5,
            this.dxspotscomToolStripMenuItem,
            this.dxcve7ccnetToolStripMenuItem,
            this.toolStripSeparator7,
            this.cWSkimmerLocalToolStripMenuItem,
            this.toolStripMenuItem1,
            this.disconnectToolStripMenuItem});
            this.mainMenu.Image = ((System.Drawing.Image)(resources.GetObject("mainMenu.Image")));
            this.mainMenu.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(97, 22);
            this.mainMenu.Text = "DX Spot Server";
            this.mainMenu.DropDownOpening += new System.EventHandler(this.mainMenu_DropDownOpening);
            // 
            // _serverEntry
            // 
            this._serverEntry.BackColor = System.Drawing.SystemColors.Control;
            this._serverEntry.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._serverEntry.Name = "_serverEntry";
            this._serverEntry.Size = new System.Drawing.Size(120, 23);
            this._serverEntry.Text = "Enter New Server...";
            this._serverEntry.Enter += new System.EventHandler(this._serverEntry_Enter);
            this._serverEntry.KeyDown += new System.Windows.Forms.KeyEventHandler(this._serverEntry_KeyDown);
            this._serverEntry.Click += new System.EventHandler(this._serverEntry_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(209, 6);
            // 
            // k1tttnetToolStripMenuItem
            // 
            this.k1tttnetToolStripMenuItem.Name = "k1tttnetToolStripMenuItem";
            this.k1tttnetToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.k1tttnetToolStripMenuItem.Text = "AR-Cluster (k1ttt.net)";
            this.k1tttnetToolStripMenuItem.Click += new System.EventHandler(this.k1tttnetToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(209, 6);
            // 
            // dxspotscomToolStripMenuItem
            // 
            this.dxspotscomToolStripMenuItem.Name = "dxspotscomToolStripMenuItem";
            this.dxspotscomToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.dxspotscomToolStripMenuItem.Text = "CC Cluster (dxspots.com)";
            this.dxspotscomToolStripMenuItem.Click += new System.EventHandler(this.dxspotscomToolStripMenuItem_Click);
            // 
            // dxcve7ccnetToolStripMenuItem
            // 
            this.dxcve7ccnetToolStripMenuItem.Name = "dxcve7ccnetToolStripMenuItem";
            this.dxcve7ccnetToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.dxcve7ccnetToolStripMenuItem.Text = "CC Cluster (dxc.ve7cc.net)";
            this.dxcve7ccnetToolStripMenuItem.Click += new System.EventHandler(this.dxcve7ccnetToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(209, 6);
            // 
            // cWSkimmerLocalToolStripMenuItem
            // 
            this.cWSkimmerLocalToolStripMenuItem.Name = "cWSkimmerLocalToolStripMenuItem";
            this.cWSkimmerLocalToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.cWSkimmerLocalToolStripMenuItem.Text = "CW Skimmer (Local)";
            this.cWSkimmerLocalToolStripMenuItem.Click += new System.EventHandler(this.cWSkimmerLocalToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(209, 6);
            // 
            // disconnectToolStripMenuItem
            // 
            this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
            this.disconnectToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.disconnectToolStripMenuItem.Text = "Disconnect";
            this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.disconnectToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(77, 22);
            this.toolStripLabel1.Text = "Your Callsign";
            // 
            // _mycall
            // 
            this._mycall.BackColor = System.Drawing.SystemColors.Control;
            this._mycall.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._mycall.MaxLength = 10;
            this._mycall.Name = "_mycall";
            this._mycall.Size = new System.Drawing.Size(60, 25);
            this._mycall.TextBox.MinimumSize = new System.Drawing.Size(60, 0);
            this._mycall.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this._mycall.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._mycall.KeyDown += new System.Windows.Forms.KeyEventHandler(this._mycall_KeyDown);
            this._mycall.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._mycall_KeyPress);
            this._mycall.TextChanged += new System.EventHandler(this._mycall_TextChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            this.toolStripSeparator2.Visible = false;
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(67, 22);
            this.toolStripLabel2.Text = "DX Callsign";
            this.toolStripLabel2.Visible = false;
            // 
            // _dxcall
            // 
            this._dxcall.BackColor = System.Drawing.SystemColors.Control;
            this._dxcall.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._dxcall.MaxLength = 10;
            this._dxcall.Name = "_dxcall";
            this._dxcall.Size = new System.Drawing.Size(60, 25);
            this._dxcall.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._dxcall.Visible = false;
            this._dxcall.KeyDown += new System.Windows.Forms.KeyEventHandler(this._dxcall_KeyDown);
            this._dxcall.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._dxcall_KeyPress);
            this._dxcall.TextChanged += new System.EventHandler(this._dxcall_TextChanged);
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(38, 22);
            this.toolStripLabel3.Text = "Notes";
            this.toolStripLabel3.Visible = false;
            // 
            // _notes
            // 
            this._notes.BackColor = System.Drawing.SystemColors.Control;
            this._notes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._notes.MaxLength = 24;
            this._notes.Name = "_notes";
            this._notes.Size = new System.Drawing.Size(100, 25);
            this._notes.Visible = false;
            this._notes.KeyDown += new System.Windows.Forms.KeyEventHandler(this._notes_KeyDown);
            // 
            // buttonSendSpot
            // 
            this.buttonSendSpot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.buttonSendSpot.Enabled = false;
            this.buttonSendSpot.Image = ((System.Drawing.Image)(resources.GetObject("buttonSendSpot.Image")));
            this.buttonSendSpot.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonSendSpot.Name = "buttonSendSpot";
            this.buttonSendSpot.Size = new System.Drawing.Size(64, 22);
            this.buttonSendSpot.Text = "Send Spot";
            this.buttonSendSpot.Visible = false;
            this.buttonSendSpot.Click += new System.EventHandler(this.buttonSendSpot_Click);
            // 
            // _consoleButton
            // 
            this._consoleButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._consoleButton.CheckOnClick = true;
            this._consoleButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._consoleButton.Image = ((System.Drawing.Image)(resources.GetObject("_consoleButton.Image")));
            this._consoleButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._consoleButton.Name = "_consoleButton";
            this._consoleButton.Size = new System.Drawing.Size(54, 22);
            this._consoleButton.Text = "Console";
            this._consoleButton.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DXCall,
            this.Frequency,
            this.Notes,
            this.Zulu,
            this.Spotter,
            this.DateTimeSent});
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(0, 50);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersWidth = 24;
            this.dataGridView.RowTemplate.ReadOnly = true;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(724, 190);
            this.dataGridView.TabIndex = 1;
            this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellDoubleClick);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
            // 
            // DXCall
            // 
            this.DXCall.HeaderText = "DX Call";
            this.DXCall.Name = "DXCall";
            this.DXCall.ReadOnly = true;
            // 
            // Frequency
            // 
            this.Frequency.HeaderText = "Frequency";
            this.Frequency.Name = "Frequency";
            this.Frequency.ReadOnly = true;
            this.Frequency.Width = 75;
            // 
            // Notes
            // 
            this.Notes.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Notes.HeaderText = "Notes";
            this.Notes.Name = "Notes";
            this.Notes.ReadOnly = true;
            // 
            // Zulu
            // 
            this.Zulu.HeaderText = "Zulu";
            this.Zulu.Name = "Zulu";
            this.Zulu.ReadOnly = true;
            this.Zulu.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Zulu.Width = 50;
            // 
            // Spotter
            // 
            this.Spotter.HeaderText = "Spotter";
            this.Spotter.Name = "Spotter";
            this.Spotter.ReadOnly = true;
            this.Spotter.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // DateTimeSent
            // 
            this.DateTimeSent.HeaderText = "DateTimeSent";
            this.DateTimeSent.Name = "DateTimeSent";
            this.DateTimeSent.ReadOnly = true;
            this.DateTimeSent.Visible = false;
            // 
            // textBox
            // 
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox.Location = new System.Drawing.Point(0, 50);
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox.Size = new System.Drawing.Size(724, 190);
            this.textBox.TabIndex = 2;
            this.textBox.WordWrap = false;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._status});
            this.statusStrip.Location = new System.Drawing.Point(0, 240);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(724, 22);
            this.statusStrip.TabIndex = 3;
            this.statusStrip.Text = "statusStrip1";
            // 
            // _status
            // 
            this._status.Name = "_status";
            this._status.Size = new System.Drawing.Size(88, 17);
            this._status.Text = "Not Connected";
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._trackRadio,
            this.toolStripSeparator6,
            this._commandHelp,
            this._send,
            this.toolStripLabel4,
            this.toolStripButton2});
            this.toolStrip2.Location = new System.Drawing.Point(0, 25);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(724, 25);
            this.toolStrip2.TabIndex = 4;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // _trackRadio
            // 
            this._trackRadio.CheckOnClick = true;
            this._trackRadio.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._trackRadio.Image = ((System.Drawing.Image)(resources.GetObject("_trackRadio.Image")));
            this._trackRadio.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._trackRadio.Name = "_trackRadio";
            this._trackRadio.Size = new System.Drawing.Size(73, 22);
            this._trackRadio.Text = "Track Radio";
            this._trackRadio.Click += new System.EventHandler(this._trackRadio_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // _commandHelp
            // 
            this._commandHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._commandHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._commandHelp.Image = ((System.Drawing.Image)(resources.GetObject("_commandHelp.Image")));
            this._commandHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._commandHelp.Name = "_commandHelp";
            this._commandHelp.Size = new System.Drawing.Size(23, 22);
            this._commandHelp.Text = "?";
            this._commandHelp.Click += new System.EventHandler(this._commandHelp_Click);
            // 
            // _send
            // 
            this._send.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._send.BackColor = System.Drawing.SystemColors.Control;
            this._send.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._send.Name = "_send";
            this._send.Size = new System.Drawing.Size(100, 25);
            this._send.TextBox.MinimumSize = new System.Drawing.Size(100, 0);
            this._send.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this._send.KeyDown += new System.Windows.Forms.KeyEventHandler(this._send_KeyDown);
            // 
            // toolStripLabel4
            // 
            this.toolStripLabel4.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabel4.Name = "toolStripLabel4";
            this.toolStripLabel4.Size = new System.Drawing.Size(93, 22);
            this.toolStripLabel4.Text = "Send Command";
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(50, 22);
            this.toolStripButton2.Text = "Refresh";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // DxSpotsWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(724, 262);
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.toolStrip2);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DxSpotsWindow";
            this.Text = "DX Spots";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.ToolStripDropDownButton mainMenu;
        private System.Windows.Forms.ToolStripTextBox _serverEntry;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripTextBox _mycall;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripTextBox _dxcall;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripTextBox _notes;
        private System.Windows.Forms.ToolStripButton buttonSendSpot;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem dxspotscomToolStripMenuItem;
        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel _status;
        private System.Windows.Forms.ToolStripButton _consoleButton;
        private System.Windows.Forms.ToolStripMenuItem dxcve7ccnetToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton _trackRadio;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripTextBox _send;
        private System.Windows.Forms.ToolStripLabel toolStripLabel4;
        private System.Windows.Forms.ToolStripButton _commandHelp;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem disconnectToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn DXCall;
        private System.Windows.Forms.DataGridViewTextBoxColumn Frequency;
        private System.Windows.Forms.DataGridViewTextBoxColumn Notes;
        private System.Windows.Forms.DataGridViewTextBoxColumn Zulu;
        private System.Windows.Forms.DataGridViewTextBoxColumn Spotter;
        private System.Windows.Forms.DataGridViewTextBoxColumn DateTimeSent;
        private System.Windows.Forms.ToolStripMenuItem k1tttnetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cWSkimmerLocalToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
    }
}
