namespace RCFgui_Test
{
    partial class MainForm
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
            WeifenLuo.WinFormsUI.Docking.DockPanelSkin dockPanelSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPanelSkin();
            WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin autoHideStripSkin1 = new WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient1 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin dockPaneStripSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient dockPaneStripGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient2 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient2 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient3 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient dockPaneStripToolWindowGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient4 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient5 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient3 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient6 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient7 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recentConnectionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.historyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.savedLoginToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.forgotPasswordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openConfigDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.compactDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.resetFontsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator22 = new System.Windows.Forms.ToolStripSeparator();
            this.audioSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.audioLatencyAdjustmentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.cATEmulationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hRDIPServerEmulationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.remoteControlHeadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.textToSpeechToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.enabledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
            this.readFrequencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
            this.readButtonsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readDropdownsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readSlidersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
            this.setFrequencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toggleTXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.askToTunetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator19 = new System.Windows.Forms.ToolStripSeparator();
            this.freq100HzStepUpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.freqTinyStepDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.leftToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.upToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForFlashPlayerUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator21 = new System.Windows.Forms.ToolStripSeparator();
            this.increaseFontsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.decreaseFontsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.usersManualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.supportForumsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bugReportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreSavedLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.savedLayoutsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.audioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.activityLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clockToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cWKeyingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dXSpotsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.memoriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.numberPadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator20 = new System.Windows.Forms.ToolStripSeparator();
            this.ampControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rotatorControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.switchControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tunerControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.alwaysOnTopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.debugConsoleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.getMoreReservedSlotsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.getReservedSlotsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.activateReservedSlotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.skinBrowserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.skinEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadAmateurLicenseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newVersionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dockPanel1 = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.voipControl1 = new VoipControl();
            this.virtualComPort1 = new RalsaRex.VirtualComPort();
            this.virtualComPort2 = new RalsaRex.VirtualComPort();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.toolStripMenuItem1,
            this.toolStripMenuItem3,
            this.toolStripMenuItem2,
            this.uploadAmateurLicenseToolStripMenuItem,
            this.newVersionToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(734, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.recentConnectionsToolStripMenuItem,
            this.newConnectionToolStripMenuItem,
            this.disconnectToolStripMenuItem,
            this.toolStripSeparator2,
            this.savedLoginToolStripMenuItem1,
            this.forgotPasswordToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            this.fileToolStripMenuItem.DropDownOpened += new System.EventHandler(this.fileToolStripMenuItem_DropDownOpened);
            // 
            // recentConnectionsToolStripMenuItem
            // 
            this.recentConnectionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.historyToolStripMenuItem});
            this.recentConnectionsToolStripMenuItem.Name = "recentConnectionsToolStripMenuItem";
            this.recentConnectionsToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.recentConnectionsToolStripMenuItem.Text = "&Recent Connections";
            this.recentConnectionsToolStripMenuItem.DropDownClosed += new System.EventHandler(this.recentConnectionsToolStripMenuItem_DropDownClosed);
            this.recentConnectionsToolStripMenuItem.DropDownOpening += new System.EventHandler(this.recentConnectionsToolStripMenuItem_DropDownOpening);
            // 
            // historyToolStripMenuItem
            // 
            this.historyToolStripMenuItem.Name = "historyToolStripMenuItem";
            this.historyToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.historyToolStripMenuItem.Text = "-- History --";
            // 
            // newConnectionToolStripMenuItem
            // 
            this.newConnectionToolStripMenuItem.Name = "newConnectionToolStripMenuItem";
            this.newConnectionToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.newConnectionToolStripMenuItem.Text = "&New Connection";
            this.newConnectionToolStripMenuItem.Click += new System.EventHandler(this.newConnectionToolStripMenuItem_Click);
            // 
            // disconnectToolStripMenuItem
            // 
            this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
            this.disconnectToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.disconnectToolStripMenuItem.Text = "&Disconnect";
            this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.disconnectToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(177, 6);
            // 
            // savedLoginToolStripMenuItem1
            // 
            this.savedLoginToolStripMenuItem1.Name = "savedLoginToolStripMenuItem1";
            this.savedLoginToolStripMenuItem1.Size = new System.Drawing.Size(180, 22);
            this.savedLoginToolStripMenuItem1.Text = "Saved &Login";
            this.savedLoginToolStripMenuItem1.Click += new System.EventHandler(this.savedLoginToolStripMenuItem_Click);
            // 
            // forgotPasswordToolStripMenuItem
            // 
            this.forgotPasswordToolStripMenuItem.Name = "forgotPasswordToolStripMenuItem";
            this.forgotPasswordToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.forgotPasswordToolStripMenuItem.Text = "Forgot &Password";
            this.forgotPasswordToolStripMenuItem.Click += new System.EventHandler(this.forgotPasswordToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(177, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.preferencesToolStripMenuItem,
            this.openConfigDirectoryToolStripMenuItem,
            this.compactDatabaseToolStripMenuItem,
            this.toolStripSeparator3,
            this.resetFontsToolStripMenuItem,
            this.toolStripSeparator22,
            this.audioSettingsToolStripMenuItem,
            this.audioLatencyAdjustmentsToolStripMenuItem,
            this.toolStripSeparator4,
            this.cATEmulationToolStripMenuItem,
            this.hRDIPServerEmulationToolStripMenuItem,
            this.toolStripSeparator5,
            this.remoteControlHeadToolStripMenuItem,
            this.toolStripSeparator6,
            this.textToSpeechToolStripMenuItem,
            this.toolStripSeparator12,
            this.checkForUpdatesToolStripMenuItem,
            this.checkForFlashPlayerUpdatesToolStripMenuItem,
            this.toolStripSeparator21,
            this.increaseFontsToolStripMenuItem,
            this.decreaseFontsToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.optionsToolStripMenuItem.Text = "&Options";
            // 
            // preferencesToolStripMenuItem
            // 
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.preferencesToolStripMenuItem.Text = "Preferences";
            this.preferencesToolStripMenuItem.Visible = false;
            this.preferencesToolStripMenuItem.Click += new System.EventHandler(this.preferencesToolStripMenuItem_Click);
            // 
            // openConfigDirectoryToolStripMenuItem
            // 
            this.openConfigDirectoryToolStripMenuItem.Name = "openConfigDirectoryToolStripMenuItem";
            this.openConfigDirectoryToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.openConfigDirectoryToolStripMenuItem.Text = "Open &Config Directory";
            this.openConfigDirectoryToolStripMenuItem.Click += new System.EventHandler(this.openConfigDirectoryToolStripMenuItem_Click);
            // 
            // compactDatabaseToolStripMenuItem
            // 
            this.compactDatabaseToolStripMenuItem.Name = "compactDatabaseToolStripMenuItem";
            this.compactDatabaseToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.compactDatabaseToolStripMenuItem.Text = "Database Vacuum (Defragment)";
            this.compactDatabaseToolStripMenuItem.Click += new System.EventHandler(this.compactDatabaseToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(272, 6);
            // 
            // resetFontsToolStripMenuItem
            // 
            this.resetFontsToolStripMenuItem.Name = "resetFontsToolStripMenuItem";
            this.resetFontsToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.resetFontsToolStripMenuItem.Text = "Clear Saved Fonts Sizes";
            this.resetFontsToolStripMenuItem.Click += new System.EventHandler(this.resetFontsToolStripMenuItem_Click);
            // 
            // toolStripSeparator22
            // 
            this.toolStripSeparator22.Name = "toolStripSeparator22";
            this.toolStripSeparator22.Size = new System.Drawing.Size(272, 6);
            // 
            // audioSettingsToolStripMenuItem
            // 
            this.audioSettingsToolStripMenuItem.Name = "audioSettingsToolStripMenuItem";
            this.audioSettingsToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.audioSettingsToolStripMenuItem.Text = "Audio &Device Settings";
            this.audioSettingsToolStripMenuItem.Click += new System.EventHandler(this.audioSettingsToolStripMenuItem_Click);
            // 
            // audioLatencyAdjustmentsToolStripMenuItem
            // 
            this.audioLatencyAdjustmentsToolStripMenuItem.Name = "audioLatencyAdjustmentsToolStripMenuItem";
            this.audioLatencyAdjustmentsToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.audioLatencyAdjustmentsToolStripMenuItem.Text = "Audio &Latency Adjustments";
            this.audioLatencyAdjustmentsToolStripMenuItem.Click += new System.EventHandler(this.audioLatencyAdjustmentsToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(272, 6);
            // 
            // cATEmulationToolStripMenuItem
            // 
            this.cATEmulationToolStripMenuItem.Name = "cATEmulationToolStripMenuItem";
            this.cATEmulationToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.cATEmulationToolStripMenuItem.Text = "Elecraft K3 Emulation (VCOM)";
            this.cATEmulationToolStripMenuItem.Click += new System.EventHandler(this.cATEmulationToolStripMenuItem_Click);
            // 
            // hRDIPServerEmulationToolStripMenuItem
            // 
            this.hRDIPServerEmulationToolStripMenuItem.Name = "hRDIPServerEmulationToolStripMenuItem";
            this.hRDIPServerEmulationToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.hRDIPServerEmulationToolStripMenuItem.Text = "&HRD IP Server Emulation";
            this.hRDIPServerEmulationToolStripMenuItem.Click += new System.EventHandler(this.hRDIPServerEmulationToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(272, 6);
            // 
            // remoteControlHeadToolStripMenuItem
            // 
            this.remoteControlHeadToolStripMenuItem.Name = "remoteControlHeadToolStripMenuItem";
            this.remoteControlHeadToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.remoteControlHeadToolStripMenuItem.Text = "&Control Device Setup";
            this.remoteControlHeadToolStripMenuItem.Click += new System.EventHandler(this.remoteControlHeadToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(272, 6);
            // 
            // textToSpeechToolStripMenuItem
            // 
            this.textToSpeechToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configureToolStripMenuItem,
            this.toolStripSeparator11,
            this.enabledToolStripMenuItem,
            this.toolStripSeparator17,
            this.readFrequencyToolStripMenuItem,
            this.readModeToolStripMenuItem,
            this.toolStripSeparator18,
            this.readButtonsToolStripMenuItem,
            this.readDropdownsToolStripMenuItem,
            this.readSlidersToolStripMenuItem,
            this.toolStripSeparator16,
            this.setFrequencyToolStripMenuItem,
            this.setModeToolStripMenuItem,
            this.toggleTXToolStripMenuItem,
            this.askToTunetoolStripMenuItem,
            this.toolStripSeparator19,
            this.freq100HzStepUpToolStripMenuItem,
            this.freqTinyStepDownToolStripMenuItem,
            this.rightToolStripMenuItem,
            this.leftToolStripMenuItem,
            this.upToolStripMenuItem,
            this.downToolStripMenuItem});
            this.textToSpeechToolStripMenuItem.Name = "textToSpeechToolStripMenuItem";
            this.textToSpeechToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.textToSpeechToolStripMenuItem.Text = "&Text To Speech";
            // 
            // configureToolStripMenuItem
            // 
            this.configureToolStripMenuItem.Name = "configureToolStripMenuItem";
            this.configureToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.configureToolStripMenuItem.Text = "&Configure";
            this.configureToolStripMenuItem.Visible = false;
            this.configureToolStripMenuItem.Click += new System.EventHandler(this.configureToolStripMenuItem_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(272, 6);
            this.toolStripSeparator11.Visible = false;
            // 
            // enabledToolStripMenuItem
            // 
            this.enabledToolStripMenuItem.CheckOnClick = true;
            this.enabledToolStripMenuItem.Name = "enabledToolStripMenuItem";
            this.enabledToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.enabledToolStripMenuItem.Text = "&Enabled";
            this.enabledToolStripMenuItem.Click += new System.EventHandler(this.enabledToolStripMenuItem_Click);
            // 
            // toolStripSeparator17
            // 
            this.toolStripSeparator17.Name = "toolStripSeparator17";
            this.toolStripSeparator17.Size = new System.Drawing.Size(272, 6);
            // 
            // readFrequencyToolStripMenuItem
            // 
            this.readFrequencyToolStripMenuItem.Name = "readFrequencyToolStripMenuItem";
            this.readFrequencyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.F)));
            this.readFrequencyToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.readFrequencyToolStripMenuItem.Text = "Read &Frequency";
            this.readFrequencyToolStripMenuItem.Click += new System.EventHandler(this.readFrequencyToolStripMenuItem_Click);
            // 
            // readModeToolStripMenuItem
            // 
            this.readModeToolStripMenuItem.Name = "readModeToolStripMenuItem";
            this.readModeToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.M)));
            this.readModeToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.readModeToolStripMenuItem.Text = "Read &Mode";
            this.readModeToolStripMenuItem.Click += new System.EventHandler(this.readModeToolStripMenuItem_Click);
            // 
            // toolStripSeparator18
            // 
            this.toolStripSeparator18.Name = "toolStripSeparator18";
            this.toolStripSeparator18.Size = new System.Drawing.Size(272, 6);
            // 
            // readButtonsToolStripMenuItem
            // 
            this.readButtonsToolStripMenuItem.Name = "readButtonsToolStripMenuItem";
            this.readButtonsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.B)));
            this.readButtonsToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.readButtonsToolStripMenuItem.Text = "Read &Buttons";
            this.readButtonsToolStripMenuItem.Click += new System.EventHandler(this.readButtonsToolStripMenuItem_Click);
            // 
            // readDropdownsToolStripMenuItem
            // 
            this.readDropdownsToolStripMenuItem.Name = "readDropdownsToolStripMenuItem";
            this.readDropdownsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.D)));
            this.readDropdownsToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.readDropdownsToolStripMenuItem.Text = "Read &Dropdowns";
            this.readDropdownsToolStripMenuItem.Click += new System.EventHandler(this.readDropdownsToolStripMenuItem_Click);
            // 
            // readSlidersToolStripMenuItem
            // 
            this.readSlidersToolStripMenuItem.Name = "readSlidersToolStripMenuItem";
            this.readSlidersToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.S)));
            this.readSlidersToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.readSlidersToolStripMenuItem.Text = "Read &Sliders";
            this.readSlidersToolStripMenuItem.Click += new System.EventHandler(this.readSlidersToolStripMenuItem_Click);
            // 
            // toolStripSeparator16
            // 
            this.toolStripSeparator16.Name = "toolStripSeparator16";
            this.toolStripSeparator16.Size = new System.Drawing.Size(272, 6);
            // 
            // setFrequencyToolStripMenuItem
            // 
            this.setFrequencyToolStripMenuItem.Name = "setFrequencyToolStripMenuItem";
            this.setFrequencyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.setFrequencyToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.setFrequencyToolStripMenuItem.Text = "Set Frequency";
            this.setFrequencyToolStripMenuItem.Click += new System.EventHandler(this.setFrequencyToolStripMenuItem_Click);
            // 
            // setModeToolStripMenuItem
            // 
            this.setModeToolStripMenuItem.Name = "setModeToolStripMenuItem";
            this.setModeToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
            this.setModeToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.setModeToolStripMenuItem.Text = "Set Mode";
            this.setModeToolStripMenuItem.Click += new System.EventHandler(this.setModeToolStripMenuItem_Click);
            // 
            // toggleTXToolStripMenuItem
            // 
            this.toggleTXToolStripMenuItem.Name = "toggleTXToolStripMenuItem";
            this.toggleTXToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
            this.toggleTXToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.toggleTXToolStripMenuItem.Text = "&Toggle TX";
            this.toggleTXToolStripMenuItem.Click += new System.EventHandler(this.toggleTXToolStripMenuItem_Click);
            // 
            // askToTunetoolStripMenuItem
            // 
            this.askToTunetoolStripMenuItem.Name = "askToTunetoolStripMenuItem";
            this.askToTunetoolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.A)));
            this.askToTunetoolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.askToTunetoolStripMenuItem.Text = "&Ask to Tune";
            this.askToTunetoolStripMenuItem.Click += new System.EventHandler(this.askToTunetoolStripMenuItem_Click);
            // 
            // toolStripSeparator19
            // 
            this.toolStripSeparator19.Name = "toolStripSeparator19";
            this.toolStripSeparator19.Size = new System.Drawing.Size(272, 6);
            this.toolStripSeparator19.Visible = false;
            // 
            // freq100HzStepUpToolStripMenuItem
            // 
            this.freq100HzStepUpToolStripMenuItem.Name = "freq100HzStepUpToolStripMenuItem";
            this.freq100HzStepUpToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Right)));
            this.freq100HzStepUpToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.freq100HzStepUpToolStripMenuItem.Text = "Freq Tiny Step Up";
            this.freq100HzStepUpToolStripMenuItem.Visible = false;
            this.freq100HzStepUpToolStripMenuItem.Click += new System.EventHandler(this.freq100HzStepUpToolStripMenuItem_Click);
            // 
            // freqTinyStepDownToolStripMenuItem
            // 
            this.freqTinyStepDownToolStripMenuItem.Name = "freqTinyStepDownToolStripMenuItem";
            this.freqTinyStepDownToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Left)));
            this.freqTinyStepDownToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.freqTinyStepDownToolStripMenuItem.Text = "Freq Tiny Step Down";
            this.freqTinyStepDownToolStripMenuItem.Visible = false;
            this.freqTinyStepDownToolStripMenuItem.Click += new System.EventHandler(this.freqTinyStepDownToolStripMenuItem_Click);
            // 
            // rightToolStripMenuItem
            // 
            this.rightToolStripMenuItem.Name = "rightToolStripMenuItem";
            this.rightToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Up)));
            this.rightToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.rightToolStripMenuItem.Text = "Freq Step Up";
            this.rightToolStripMenuItem.Visible = false;
            this.rightToolStripMenuItem.Click += new System.EventHandler(this.rightToolStripMenuItem_Click);
            // 
            // leftToolStripMenuItem
            // 
            this.leftToolStripMenuItem.Name = "leftToolStripMenuItem";
            this.leftToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Down)));
            this.leftToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.leftToolStripMenuItem.Text = "Freq Step Down";
            this.leftToolStripMenuItem.Visible = false;
            this.leftToolStripMenuItem.Click += new System.EventHandler(this.leftToolStripMenuItem_Click);
            // 
            // upToolStripMenuItem
            // 
            this.upToolStripMenuItem.Name = "upToolStripMenuItem";
            this.upToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Right)));
            this.upToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.upToolStripMenuItem.Text = "Freq Large Step Up";
            this.upToolStripMenuItem.Visible = false;
            this.upToolStripMenuItem.Click += new System.EventHandler(this.upToolStripMenuItem_Click);
            // 
            // downToolStripMenuItem
            // 
            this.downToolStripMenuItem.Name = "downToolStripMenuItem";
            this.downToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Left)));
            this.downToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.downToolStripMenuItem.Text = "Freq Large Step Down";
            this.downToolStripMenuItem.Visible = false;
            this.downToolStripMenuItem.Click += new System.EventHandler(this.downToolStripMenuItem_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(272, 6);
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.checkForUpdatesToolStripMenuItem.Text = "Check For RadioLink.example &Updates";
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // checkForFlashPlayerUpdatesToolStripMenuItem
            // 
            this.checkForFlashPlayerUpdatesToolStripMenuItem.Name = "checkForFlashPlayerUpdatesToolStripMenuItem";
            this.checkForFlashPlayerUpdatesToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.checkForFlashPlayerUpdatesToolStripMenuItem.Text = "Check For Flash Player Updates";
            this.checkForFlashPlayerUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForFlashPlayerUpdatesToolStripMenuItem_Click);
            // 
            // toolStripSeparator21
            // 
            this.toolStripSeparator21.Name = "toolStripSeparator21";
            this.toolStripSeparator21.Size = new System.Drawing.Size(272, 6);
            // 
            // increaseFontsToolStripMenuItem
            // 
            this.increaseFontsToolStripMenuItem.Name = "increaseFontsToolStripMenuItem";
            this.increaseFontsToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.increaseFontsToolStripMenuItem.Text = "Tablet Mode (Testing)";
            this.increaseFontsToolStripMenuItem.Click += new System.EventHandler(this.increaseFontsToolStripMenuItem_Click);
            // 
            // decreaseFontsToolStripMenuItem
            // 
            this.decreaseFontsToolStripMenuItem.Enabled = false;
            this.decreaseFontsToolStripMenuItem.Name = "decreaseFontsToolStripMenuItem";
            this.decreaseFontsToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.decreaseFontsToolStripMenuItem.Text = "Normal Mode";
            this.decreaseFontsToolStripMenuItem.Click += new System.EventHandler(this.decreaseFontsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.usersManualToolStripMenuItem,
            this.supportForumsToolStripMenuItem,
            this.bugReportsToolStripMenuItem,
            this.toolStripSeparator14,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // usersManualToolStripMenuItem
            // 
            this.usersManualToolStripMenuItem.Enabled = false;
            this.usersManualToolStripMenuItem.Name = "usersManualToolStripMenuItem";
            this.usersManualToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.usersManualToolStripMenuItem.Text = "&Users Manual";
            // 
            // supportForumsToolStripMenuItem
            // 
            this.supportForumsToolStripMenuItem.Name = "supportForumsToolStripMenuItem";
            this.supportForumsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.supportForumsToolStripMenuItem.Text = "&Support Forums";
            this.supportForumsToolStripMenuItem.Click += new System.EventHandler(this.supportForumsToolStripMenuItem_Click);
            // 
            // bugReportsToolStripMenuItem
            // 
            this.bugReportsToolStripMenuItem.Name = "bugReportsToolStripMenuItem";
            this.bugReportsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.bugReportsToolStripMenuItem.Text = "&Bug Reports";
            this.bugReportsToolStripMenuItem.Click += new System.EventHandler(this.bugReportsToolStripMenuItem_Click);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            this.toolStripSeparator14.Size = new System.Drawing.Size(156, 6);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.aboutToolStripMenuItem.Text = "&About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.restoreSavedLayoutToolStripMenuItem,
            this.saveLayoutToolStripMenuItem,
            this.toolStripSeparator9,
            this.audioToolStripMenuItem,
            this.activityLogsToolStripMenuItem,
            this.clockToolStripMenuItem,
            this.cWKeyingToolStripMenuItem,
            this.dXSpotsToolStripMenuItem,
            this.logbookToolStripMenuItem,
            this.memoriesToolStripMenuItem,
            this.numberPadToolStripMenuItem,
            this.toolStripSeparator20,
            this.ampControlToolStripMenuItem,
            this.rotatorControlToolStripMenuItem,
            this.switchControlToolStripMenuItem,
            this.tunerControlToolStripMenuItem,
            this.toolStripSeparator7,
            this.alwaysOnTopToolStripMenuItem,
            this.toolStripSeparator15,
            this.debugConsoleToolStripMenuItem});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(68, 20);
            this.toolStripMenuItem1.Text = "&Windows";
            this.toolStripMenuItem1.DropDownOpening += new System.EventHandler(this.toolStripMenuItem1_DropDownOpening);
            // 
            // restoreSavedLayoutToolStripMenuItem
            // 
            this.restoreSavedLayoutToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.savedLayoutsToolStripMenuItem});
            this.restoreSavedLayoutToolStripMenuItem.Name = "restoreSavedLayoutToolStripMenuItem";
            this.restoreSavedLayoutToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.restoreSavedLayoutToolStripMenuItem.Text = "Restore Layout";
            this.restoreSavedLayoutToolStripMenuItem.DropDownOpening += new System.EventHandler(this.restoreSavedLayoutToolStripMenuItem_DropDownOpening);
            // 
            // savedLayoutsToolStripMenuItem
            // 
            this.savedLayoutsToolStripMenuItem.Name = "savedLayoutsToolStripMenuItem";
            this.savedLayoutsToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.savedLayoutsToolStripMenuItem.Text = "-- Saved Layouts --";
            // 
            // saveLayoutToolStripMenuItem
            // 
            this.saveLayoutToolStripMenuItem.Name = "saveLayoutToolStripMenuItem";
            this.saveLayoutToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.saveLayoutToolStripMenuItem.Text = "&Save Layout As";
            this.saveLayoutToolStripMenuItem.Click += new System.EventHandler(this.saveLayoutToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(153, 6);
            // 
            // audioToolStripMenuItem
            // 
            this.audioToolStripMenuItem.Checked = true;
            this.audioToolStripMenuItem.CheckOnClick = true;
            this.audioToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.audioToolStripMenuItem.Name = "audioToolStripMenuItem";
            this.audioToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.audioToolStripMenuItem.Text = "Audio Visible";
            this.audioToolStripMenuItem.Click += new System.EventHandler(this.audioToolStripMenuItem_Click);
            // 
            // activityLogsToolStripMenuItem
            // 
            this.activityLogsToolStripMenuItem.Name = "activityLogsToolStripMenuItem";
            this.activityLogsToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.activityLogsToolStripMenuItem.Text = "Activity Logs";
            this.activityLogsToolStripMenuItem.Click += new System.EventHandler(this.activityLogsToolStripMenuItem_Click);
            // 
            // clockToolStripMenuItem
            // 
            this.clockToolStripMenuItem.Enabled = false;
            this.clockToolStripMenuItem.Name = "clockToolStripMenuItem";
            this.clockToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.clockToolStripMenuItem.Text = "Clock";
            this.clockToolStripMenuItem.Visible = false;
            this.clockToolStripMenuItem.Click += new System.EventHandler(this.clockToolStripMenuItem_Click);
            // 
            // cWKeyingToolStripMenuItem
            // 
            this.cWKeyingToolStripMenuItem.CheckOnClick = true;
            this.cWKeyingToolStripMenuItem.Name = "cWKeyingToolStripMenuItem";
            this.cWKeyingToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.cWKeyingToolStripMenuItem.Text = "CW Keying";
            this.cWKeyingToolStripMenuItem.Click += new System.EventHandler(this.cWKeyingToolStripMenuItem_Click);
            // 
            // dXSpotsToolStripMenuItem
            // 
            this.dXSpotsToolStripMenuItem.CheckOnClick = true;
            this.dXSpotsToolStripMenuItem.Name = "dXSpotsToolStripMenuItem";
            this.dXSpotsToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.dXSpotsToolStripMenuItem.Text = "DX Spots";
            this.dXSpotsToolStripMenuItem.Click += new System.EventHandler(this.dXSpotsToolStripMenuItem_Click);
            // 
            // logbookToolStripMenuItem
            // 
            this.logbookToolStripMenuItem.Name = "logbookToolStripMenuItem";
            this.logbookToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.logbookToolStripMenuItem.Text = "Logbook";
            this.logbookToolStripMenuItem.Visible = false;
            this.logbookToolStripMenuItem.Click += new System.EventHandler(this.logbookToolStripMenuItem_Click);
            // 
            // memoriesToolStripMenuItem
            // 
            this.memoriesToolStripMenuItem.CheckOnClick = true;
            this.memoriesToolStripMenuItem.Name = "memoriesToolStripMenuItem";
            this.memoriesToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.memoriesToolStripMenuItem.Text = "Memories";
            this.memoriesToolStripMenuItem.Click += new System.EventHandler(this.memoriesToolStripMenuItem_Click);
            // 
            // numberPadToolStripMenuItem
            // 
            this.numberPadToolStripMenuItem.CheckOnClick = true;
            this.numberPadToolStripMenuItem.Name = "numberPadToolStripMenuItem";
            this.numberPadToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.numberPadToolStripMenuItem.Text = "Number Pad";
            this.numberPadToolStripMenuItem.Click += new System.EventHandler(this.numberPadToolStripMenuItem_Click);
            // 
            // toolStripSeparator20
            // 
            this.toolStripSeparator20.Name = "toolStripSeparator20";
            this.toolStripSeparator20.Size = new System.Drawing.Size(153, 6);
            // 
            // ampControlToolStripMenuItem
            // 
            this.ampControlToolStripMenuItem.Name = "ampControlToolStripMenuItem";
            this.ampControlToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.ampControlToolStripMenuItem.Text = "Amp Control";
            this.ampControlToolStripMenuItem.Click += new System.EventHandler(this.ampControlToolStripMenuItem_Click);
            // 
            // rotatorControlToolStripMenuItem
            // 
            this.rotatorControlToolStripMenuItem.Name = "rotatorControlToolStripMenuItem";
            this.rotatorControlToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.rotatorControlToolStripMenuItem.Text = "Rotator Control";
            this.rotatorControlToolStripMenuItem.Click += new System.EventHandler(this.rotatorControlToolStripMenuItem_Click);
            // 
            // switchControlToolStripMenuItem
            // 
            this.switchControlToolStripMenuItem.Name = "switchControlToolStripMenuItem";
            this.switchControlToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.switchControlToolStripMenuItem.Text = "Switch Control";
            this.switchControlToolStripMenuItem.Click += new System.EventHandler(this.switchControlToolStripMenuItem_Click);
            // 
            // tunerControlToolStripMenuItem
            // 
            this.tunerControlToolStripMenuItem.Enabled = false;
            this.tunerControlToolStripMenuItem.Name = "tunerControlToolStripMenuItem";
            this.tunerControlToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.tunerControlToolStripMenuItem.Text = "Tuner Control";
            this.tunerControlToolStripMenuItem.Visible = false;
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(153, 6);
            // 
            // alwaysOnTopToolStripMenuItem
            // 
            this.alwaysOnTopToolStripMenuItem.CheckOnClick = true;
            this.alwaysOnTopToolStripMenuItem.Name = "alwaysOnTopToolStripMenuItem";
            this.alwaysOnTopToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.alwaysOnTopToolStripMenuItem.Text = "&Always On Top";
            this.alwaysOnTopToolStripMenuItem.Click += new System.EventHandler(this.alwaysOnTopToolStripMenuItem_Click);
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            this.toolStripSeparator15.Size = new System.Drawing.Size(153, 6);
            // 
            // debugConsoleToolStripMenuItem
            // 
            this.debugConsoleToolStripMenuItem.CheckOnClick = true;
            this.debugConsoleToolStripMenuItem.Name = "debugConsoleToolStripMenuItem";
            this.debugConsoleToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.debugConsoleToolStripMenuItem.Text = "&Debug Console";
            this.debugConsoleToolStripMenuItem.Click += new System.EventHandler(this.debugConsoleToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripMenuItem3.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.getMoreReservedSlotsToolStripMenuItem,
            this.toolStripSeparator13,
            this.getReservedSlotsToolStripMenuItem,
            this.activateReservedSlotToolStripMenuItem});
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(94, 20);
            this.toolStripMenuItem3.Text = "&Reserved Slots";
            // 
            // getMoreReservedSlotsToolStripMenuItem
            // 
            this.getMoreReservedSlotsToolStripMenuItem.Name = "getMoreReservedSlotsToolStripMenuItem";
            this.getMoreReservedSlotsToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
            this.getMoreReservedSlotsToolStripMenuItem.Text = "Get More Reserved Slots by Donating";
            this.getMoreReservedSlotsToolStripMenuItem.Click += new System.EventHandler(this.getMoreReservedSlotsToolStripMenuItem_Click);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            this.toolStripSeparator13.Size = new System.Drawing.Size(266, 6);
            // 
            // getReservedSlotsToolStripMenuItem
            // 
            this.getReservedSlotsToolStripMenuItem.Name = "getReservedSlotsToolStripMenuItem";
            this.getReservedSlotsToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
            this.getReservedSlotsToolStripMenuItem.Text = "Get Reserved Slot Count";
            this.getReservedSlotsToolStripMenuItem.Click += new System.EventHandler(this.getReservedSlotsToolStripMenuItem_Click);
            // 
            // activateReservedSlotToolStripMenuItem
            // 
            this.activateReservedSlotToolStripMenuItem.Name = "activateReservedSlotToolStripMenuItem";
            this.activateReservedSlotToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.A)));
            this.activateReservedSlotToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
            this.activateReservedSlotToolStripMenuItem.Text = "Activate Reserved Slot";
            this.activateReservedSlotToolStripMenuItem.Click += new System.EventHandler(this.activateReservedSlotToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripMenuItem2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.skinBrowserToolStripMenuItem,
            this.toolStripSeparator8,
            this.skinEditorToolStripMenuItem});
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(46, 20);
            this.toolStripMenuItem2.Text = "&Skins";
            // 
            // skinBrowserToolStripMenuItem
            // 
            this.skinBrowserToolStripMenuItem.Name = "skinBrowserToolStripMenuItem";
            this.skinBrowserToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.skinBrowserToolStripMenuItem.Text = "Skin Browser";
            this.skinBrowserToolStripMenuItem.Click += new System.EventHandler(this.skinBrowserToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(138, 6);
            // 
            // skinEditorToolStripMenuItem
            // 
            this.skinEditorToolStripMenuItem.Name = "skinEditorToolStripMenuItem";
            this.skinEditorToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.skinEditorToolStripMenuItem.Text = "Skin Editor";
            this.skinEditorToolStripMenuItem.Click += new System.EventHandler(this.skinEditorToolStripMenuItem_Click);
            // 
            // uploadAmateurLicenseToolStripMenuItem
            // 
            this.uploadAmateurLicenseToolStripMenuItem.Name = "uploadAmateurLicenseToolStripMenuItem";
            this.uploadAmateurLicenseToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.U)));
            this.uploadAmateurLicenseToolStripMenuItem.Size = new System.Drawing.Size(197, 20);
            this.uploadAmateurLicenseToolStripMenuItem.Text = "* &Upload Amateur Radio License *";
            this.uploadAmateurLicenseToolStripMenuItem.Click += new System.EventHandler(this.uploadAmateurRadioLicenseToolStripMenuItem_Click);
            // 
            // newVersionToolStripMenuItem
            // 
            this.newVersionToolStripMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.newVersionToolStripMenuItem.BackColor = System.Drawing.Color.AntiqueWhite;
            this.newVersionToolStripMenuItem.ForeColor = System.Drawing.Color.DarkRed;
            this.newVersionToolStripMenuItem.Name = "newVersionToolStripMenuItem";
            this.newVersionToolStripMenuItem.Size = new System.Drawing.Size(87, 20);
            this.newVersionToolStripMenuItem.Text = "New Version!";
            this.newVersionToolStripMenuItem.Visible = false;
            this.newVersionToolStripMenuItem.Click += new System.EventHandler(this.newVersionToolStripMenuItem_Click);
            // 
            // dockPanel1
            // 
            this.dockPanel1.DefaultFloatWindowSize = new System.Drawing.Size(320, 300);
            this.dockPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel1.DockBackColor = System.Drawing.SystemColors.AppWorkspace;
            this.dockPanel1.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
            this.dockPanel1.Location = new System.Drawing.Point(0, 58);
            this.dockPanel1.Name = "dockPanel1";
            this.dockPanel1.Size = new System.Drawing.Size(734, 516);
            dockPanelGradient1.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient1.StartColor = System.Drawing.SystemColors.ControlLight;
            autoHideStripSkin1.DockStripGradient = dockPanelGradient1;
            tabGradient1.EndColor = System.Drawing.SystemColors.Control;
            tabGradient1.StartColor = System.Drawing.SystemColors.Control;
            tabGradient1.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            autoHideStripSkin1.TabGradient = tabGradient1;
            autoHideStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
            tabGradient2.EndColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.StartColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.ActiveTabGradient = tabGradient2;
            dockPanelGradient2.EndColor = System.Drawing.SystemColors.Control;
            dockPanelGradient2.StartColor = System.Drawing.SystemColors.Control;
            dockPaneStripGradient1.DockStripGradient = dockPanelGradient2;
            tabGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.InactiveTabGradient = tabGradient3;
            dockPaneStripSkin1.DocumentGradient = dockPaneStripGradient1;
            dockPaneStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            tabGradient4.EndColor = System.Drawing.SystemColors.ActiveCaption;
            tabGradient4.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient4.StartColor = System.Drawing.SystemColors.GradientActiveCaption;
            tabGradient4.TextColor = System.Drawing.SystemColors.ActiveCaptionText;
            dockPaneStripToolWindowGradient1.ActiveCaptionGradient = tabGradient4;
            tabGradient5.EndColor = System.Drawing.SystemColors.Control;
            tabGradient5.StartColor = System.Drawing.SystemColors.Control;
            tabGradient5.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.ActiveTabGradient = tabGradient5;
            dockPanelGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            dockPaneStripToolWindowGradient1.DockStripGradient = dockPanelGradient3;
            tabGradient6.EndColor = System.Drawing.SystemColors.InactiveCaption;
            tabGradient6.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient6.StartColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient6.TextColor = System.Drawing.SystemColors.InactiveCaptionText;
            dockPaneStripToolWindowGradient1.InactiveCaptionGradient = tabGradient6;
            tabGradient7.EndColor = System.Drawing.Color.Transparent;
            tabGradient7.StartColor = System.Drawing.Color.Transparent;
            tabGradient7.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            dockPaneStripToolWindowGradient1.InactiveTabGradient = tabGradient7;
            dockPaneStripSkin1.ToolWindowGradient = dockPaneStripToolWindowGradient1;
            dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
            this.dockPanel1.Theme = new WeifenLuo.WinFormsUI.Docking.VS2005Theme(dockPanelSkin1);
            this.dockPanel1.TabIndex = 3;
            // 
            // voipControl1
            // 
            this.voipControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.voipControl1.Location = new System.Drawing.Point(0, 24);
            this.voipControl1.MinimumSize = new System.Drawing.Size(300, 34);
            this.voipControl1.Name = "voipControl1";
            this.voipControl1.Padding = new System.Windows.Forms.Padding(5);
            this.voipControl1.Size = new System.Drawing.Size(734, 34);
            this.voipControl1.TabIndex = 4;
            // 
            // virtualComPort1
            // 
            this.virtualComPort1.Location = new System.Drawing.Point(0, 0);
            this.virtualComPort1.Name = "virtualComPort1";
            this.virtualComPort1.Size = new System.Drawing.Size(1, 1);
            this.virtualComPort1.TabIndex = 5;
            // 
            // virtualComPort2
            // 
            this.virtualComPort2.Location = new System.Drawing.Point(0, 0);
            this.virtualComPort2.Name = "virtualComPort2";
            this.virtualComPort2.Size = new System.Drawing.Size(1, 1);
            this.virtualComPort2.TabIndex = 6;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(734, 582);
            this.Controls.Add(this.virtualComPort2);
            this.Controls.Add(this.virtualComPort1);
            this.Controls.Add(this.dockPanel1);
            this.Controls.Add(this.voipControl1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.MinimumSize = new System.Drawing.Size(750, 570);
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "RCForb (Online Remote Base) by RadioLink.example";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newConnectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel1;
        private System.Windows.Forms.ToolStripMenuItem preferencesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem audioSettingsToolStripMenuItem;
        private VoipControl voipControl1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem hRDIPServerEmulationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem audioLatencyAdjustmentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem remoteControlHeadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem textToSpeechToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem enabledToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configureToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem alwaysOnTopToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem skinEditorToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem skinBrowserToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem cWKeyingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dXSpotsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem memoriesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem numberPadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveLayoutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem restoreSavedLayoutToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripMenuItem logbookToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openConfigDirectoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem activateReservedSlotToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.ToolStripMenuItem getReservedSlotsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem getMoreReservedSlotsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem usersManualToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem supportForumsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bugReportsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
        private System.Windows.Forms.ToolStripMenuItem audioToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disconnectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem activityLogsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem debugConsoleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uploadAmateurLicenseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem savedLoginToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem forgotPasswordToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newVersionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recentConnectionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clockToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
        private System.Windows.Forms.ToolStripMenuItem historyToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator17;
        private System.Windows.Forms.ToolStripMenuItem readFrequencyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readButtonsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readDropdownsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readSlidersToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
        private System.Windows.Forms.ToolStripMenuItem setFrequencyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setModeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toggleTXToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readModeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator18;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator19;
        private System.Windows.Forms.ToolStripMenuItem upToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem leftToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rightToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cATEmulationToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator20;
        private System.Windows.Forms.ToolStripMenuItem ampControlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rotatorControlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem switchControlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tunerControlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem freqTinyStepDownToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem freq100HzStepUpToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator21;
        private System.Windows.Forms.ToolStripMenuItem increaseFontsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem decreaseFontsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem savedLayoutsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetFontsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator22;
        private System.Windows.Forms.ToolStripMenuItem compactDatabaseToolStripMenuItem;
        private RalsaRex.VirtualComPort virtualComPort1;
        private System.Windows.Forms.ToolStripMenuItem askToTunetoolStripMenuItem;
        private RalsaRex.VirtualComPort virtualComPort2;
        private System.Windows.Forms.ToolStripMenuItem checkForFlashPlayerUpdatesToolStripMenuItem;
    }
}
