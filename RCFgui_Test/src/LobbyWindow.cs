using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using IXVALIN;

namespace RCFgui_Test
{
    /// <summary>
    /// The lobby: lists the stations of the remotes table, favourites first. A double-click on a
    /// station, or Connect, raises ConnectRequest; the main form then reads the selected station
    /// from Host, Port, VoipPort, OrbId, RemoteName and Unicode.
    /// </summary>
    public class LobbyWindow : DockContent
    {
        /// <summary>
        /// Columns read from the remotes table, in this order, into each row's Tag.
        /// </summary>
        private const string RemoteFields = "id, name, radio, city, state, country, grid, domain, port, voipport, unicode";

        private MainApp _app = null;
        private Database _db = null;

        public event EventHandler ConnectRequest = null;

        public LobbyWindow()
        {
            InitializeComponent();
        }

        public void Init(MainApp app, Database db)
        {
            _app = app;
            _db = db;

            if (_db != null)
            {
                // The saved size is cleared to 9 by the Reset Fonts menu.
                float size = (float)Numeric.ToDouble(_db.GetSetting("lobbyFontEmSize"));
                if (size > 0) dataGridView.Font = new Font(dataGridView.Font.FontFamily, size);
            }
            LoadRemotes();
        }

        /// <summary>
        /// Fills the list from the remotes table, keeping the selected station selected.
        /// </summary>
        public void LoadRemotes()
        {
            string selected = OrbId;
            dataGridView.Rows.Clear();
            if (_db == null) return;

            SortedDictionary<int, string[]> remotes = _db.Select(RemoteFields, "remotes", null, "fav DESC, name ASC", null, null);
            foreach (string[] r in remotes.Values)
            {
                string location = String.Join(", ", Array.FindAll(new string[] { r[3], r[4], r[5] }, s => s.Length > 0));
                int i = dataGridView.Rows.Add(r[1], r[2], location, r[6], r[7] + ":" + r[8]);
                dataGridView.Rows[i].Tag = r;
                if (r[0] == selected) dataGridView.Rows[i].Selected = true;
            }
        }

        private string[] SelectedRemote
        {
            get
            {
                if (dataGridView.SelectedRows.Count > 0) return dataGridView.SelectedRows[0].Tag as string[];
                return null;
            }
        }

        public string OrbId { get { string[] r = SelectedRemote; return r != null ? r[0] : ""; } }
        public string RemoteName { get { string[] r = SelectedRemote; return r != null ? r[1] : ""; } }
        public string Host { get { string[] r = SelectedRemote; return r != null ? r[7] : ""; } }
        public int Port { get { string[] r = SelectedRemote; return r != null ? Numeric.ToInt(r[8]) : 0; } }
        public int VoipPort { get { string[] r = SelectedRemote; return r != null ? Numeric.ToInt(r[9]) : 0; } }
        public bool Unicode { get { string[] r = SelectedRemote; return r != null && Numeric.ToBool(r[10]); } }

        private void OnConnectRequest()
        {
            if (SelectedRemote != null && ConnectRequest != null)
                ConnectRequest(this, EventArgs.Empty);
        }

        private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0) OnConnectRequest();
        }

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            OnConnectRequest();
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            LoadRemotes();
        }

        /// <summary>
        /// Ctrl+wheel sizes the list's font and saves the size.
        /// </summary>
        private void dataGridView_MouseWheel(object sender, MouseEventArgs e)
        {
            if ((Control.ModifierKeys & Keys.Control) == 0 || _db == null) return;
            float size = Math.Max(6f, Math.Min(32f, dataGridView.Font.Size + Math.Sign(e.Delta)));
            dataGridView.Font = new Font(dataGridView.Font.FontFamily, size);
            _db.SaveSetting("lobbyFontEmSize", size.ToString());
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.dataGridView = new DataGridView();
            this.name = new DataGridViewTextBoxColumn();
            this.radio = new DataGridViewTextBoxColumn();
            this.location = new DataGridViewTextBoxColumn();
            this.grid = new DataGridViewTextBoxColumn();
            this.host = new DataGridViewTextBoxColumn();
            this.panelButtons = new FlowLayoutPanel();
            this.buttonConnect = new Button();
            this.buttonRefresh = new Button();
            ((ISupportInitialize)(this.dataGridView)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.name,
            this.radio,
            this.location,
            this.grid,
            this.host});
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.Location = new Point(0, 0);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new Size(600, 300);
            this.dataGridView.TabIndex = 0;
            this.dataGridView.CellDoubleClick += new DataGridViewCellEventHandler(this.dataGridView_CellDoubleClick);
            this.dataGridView.MouseWheel += new MouseEventHandler(this.dataGridView_MouseWheel);
            // 
            // name
            // 
            this.name.HeaderText = "Station";
            this.name.Name = "name";
            this.name.Width = 160;
            // 
            // radio
            // 
            this.radio.HeaderText = "Radio";
            this.radio.Name = "radio";
            this.radio.Width = 90;
            // 
            // location
            // 
            this.location.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.location.HeaderText = "Location";
            this.location.Name = "location";
            // 
            // grid
            // 
            this.grid.HeaderText = "Grid";
            this.grid.Name = "grid";
            this.grid.Width = 60;
            // 
            // host
            // 
            this.host.HeaderText = "Host";
            this.host.Name = "host";
            this.host.Width = 140;
            // 
            // panelButtons
            // 
            this.panelButtons.AutoSize = true;
            this.panelButtons.Controls.Add(this.buttonConnect);
            this.panelButtons.Controls.Add(this.buttonRefresh);
            this.panelButtons.Dock = DockStyle.Bottom;
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.TabIndex = 1;
            // 
            // buttonConnect
            // 
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new Size(80, 23);
            this.buttonConnect.TabIndex = 0;
            this.buttonConnect.Text = "Connect";
            this.buttonConnect.Click += new EventHandler(this.buttonConnect_Click);
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new Size(80, 23);
            this.buttonRefresh.TabIndex = 1;
            this.buttonRefresh.Text = "Refresh";
            this.buttonRefresh.Click += new EventHandler(this.buttonRefresh_Click);
            // 
            // LobbyWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(600, 330);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.panelButtons);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "LobbyWindow";
            this.Text = "Lobby";
            ((ISupportInitialize)(this.dataGridView)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private IContainer components = null;
        private DataGridView dataGridView;
        private DataGridViewTextBoxColumn name;
        private DataGridViewTextBoxColumn radio;
        private DataGridViewTextBoxColumn location;
        private DataGridViewTextBoxColumn grid;
        private DataGridViewTextBoxColumn host;
        private FlowLayoutPanel panelButtons;
        private Button buttonConnect;
        private Button buttonRefresh;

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
