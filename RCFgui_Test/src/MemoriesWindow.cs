/*
 * Shows radio memory records in a grid, 50 per page, read either from the local "memories" table
 * or from the remote radio client, and sends a chosen record's settings to the radio. Init stores
 * the database and client and subscribes to their login, record and record-total events, and
 * RemoveEvents, which runs on closing, unsubscribes them. GetMemories clears the grid and then
 * either reads one page from the table and passes each row through AppendRow, or asks the client
 * for a page whose records arrive one at a time through the Mem event. AppendRow, UpdateStatsText
 * and GetMemories may be called from other threads, so each re-posts itself to the UI thread with
 * BeginInvoke. _currPage and _memTotal are shared by loading, the stats label and the paging
 * buttons. SetMemory reads the selected row through the Selected* properties and sets the radio's
 * frequency, mode, filter, tone and repeater values in turn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using IXVALIN;

namespace RCFgui_Test
{
    public partial class MemoriesWindow : DockContent
    {
        /// <summary>
        /// Local database that holds the "memories" table, set by Init; while it is null, local
        /// loading, adding, editing and cloning do nothing.
        /// </summary>
        Database _db = null;
        /// <summary>
        /// Remote client whose events fill the grid in remote mode and which SetMemory and the
        /// clone button talk to.
        /// </summary>
        IXVALIN.RadioClient _client = null;
        /// <summary>
        /// True while the three client handlers are attached; Init and RemoveEvents test it so that
        /// handlers are neither attached twice nor removed twice.
        /// </summary>
        bool eventsAttached = false;
        /// <summary>
        /// Record count of the current source, used to work out the page count with
        /// Math.Ceiling(total / 50).
        /// </summary>
        int _memTotal = 0;
        /// <summary>
        /// The page shown, counted from 1. Each page holds 50 records.
        /// </summary>
        int _currPage = 1;
        /// <summary>
        /// True when the local table is the source. The Local and Remote menu items set it, and
        /// LocalMemories exposes it.
        /// </summary>
        bool _localMode = false;
        
        
        /// <summary>
        /// True only when the window is not disposed or being disposed and already has a handle,
        /// which BeginInvoke needs. Any exception while checking counts as false.
        /// </summary>
        public bool IsSafeToInvoke
        {
            get
            {
                try
                {
                    return (!this.IsDisposed && !this.Disposing && this.IsHandleCreated);
                }
                catch (Exception)
                {
                    //invalid cross-thread operation || "this.Invoke" error ...
                }

                return false;
            }
        }

        /// <summary>
        /// Sets up the toolbar for remote mode, which is the source when the window opens.
        /// </summary>
        public MemoriesWindow()
        {
            InitializeComponent();

            this._localMode = false;

            // LocalMemories is false here, so Clear, Add, Edit and Remove are hidden and the clone
            // button and its mode list are shown.
            this.toolStripButtonClear.Visible = this.LocalMemories;
            this.toolStripButtonClone.Visible = !this.LocalMemories;
            this.toolStripComboBoxCloneMode.Visible = !this.LocalMemories;
            // Index 2 is "Remote Frequency/Mode" in the list's item order, so cloning copies the
            // radio's frequency and mode unless the user picks another mode.
            this.toolStripComboBoxCloneMode.SelectedIndex = 2;

            this.toolStripButtonAdd.Visible = this.LocalMemories;
            this.toolStripButtonEdit.Visible = this.LocalMemories;
            this.toolStripButtonRemove.Visible = this.LocalMemories;
            this.toolStripSeparator1.Visible = this.LocalMemories;
            this.toolStripButtonImport.Visible = this.LocalMemories;
            this.toolStripButtonExport.Visible = this.LocalMemories;

            // These four items stay hidden in both modes, whatever the lines above set.
            this.toolStripSeparator1.Visible = false;
            this.toolStripButtonImport.Visible = false;
            this.toolStripButtonExport.Visible = false;
            this.toolStripSeparator3.Visible = false;

            // AppendRow stores double values in this column and sorts the rows on them.
            this.dataGridView.Columns["freq"].ValueType = typeof(double);

            // Detaches the client handlers before the window closes, so client events no longer
            // reach a closed window.
            this.FormClosing += new FormClosingEventHandler(MemoriesWindow_FormClosing);
        }

        private void MemoriesWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.RemoveEvents();
        }

        /// <summary>
        /// Only the first call takes effect until RemoveEvents runs, so a second call with a
        /// different database or client is ignored. After RemoveEvents, a new call attaches again.
        /// </summary>
        public void Init(Database db, IXVALIN.RadioClient client)
        {
            if (!eventsAttached)
            {
                _db = db;
                _client = client;
                // The updates need a window handle, which an auto-hidden window on Mono only gets
                // when it is shown. Its controls still have none, and on Mono a control without one
                // never reports InvokeRequired, so the updates ask the window.
                if (!IsHandleCreated) CreateHandle();
                // Starts from an empty count on page 1, so the label and both paging buttons show
                // no data until a total arrives.
                _memTotal = 0;
                _currPage = 1;

                this.UpdateStatsText("Records: 0, Pages: 0, Page: 0");

                // A valid login reloads the grid. Each Mem event adds one record, and MemTotal
                // sets the record count.
                _client.ValidLogin += new EventHandler(_client_ValidLogin);
                _client.Mem += new IXVALIN.ItemDataEventHandler(_client_Mem);
                _client.MemTotal += new IXVALIN.ItemDataEventHandler(_client_MemTotal);
                eventsAttached = true;
            }
        }

        /// <summary>
        /// Receives the remote record count as text. Text that is not an integer counts as 0
        /// records.
        /// </summary>
        private void _client_MemTotal(object sender, IXVALIN.ItemDataEventArgs e)
        {
            if (!int.TryParse(e.Data, out _memTotal))
                _memTotal = 0;

            // Example: with 120 records on page 1 the label reads "Records: 120, Pages: 3, Page:
            // 1", because 120 / 50 = 2.4 rounds up to 3.
            this.UpdateStatsText("Records: " + _memTotal.ToString() + ", Pages: " + Math.Ceiling((double)_memTotal / 50).ToString() + ", Page: " + _currPage.ToString());
        }

        /// <summary>
        /// Sets the status label and works out from _currPage and _memTotal, as they are when it
        /// runs, whether the Prev and Next buttons are enabled. Nothing happens if the window has
        /// no handle or is disposed.
        /// </summary>
        private void UpdateStatsText(string text)
        {
            if (this.IsSafeToInvoke)
            {
                // The window's handle is checked, but the call is posted through toolStrip2. It
                // runs later on the UI thread with the same text.
                if (this.InvokeRequired)
                {
                    this.toolStrip2.BeginInvoke(new StringParameterDelegate(UpdateStatsText), new object[] { text });
                }
                else
                {
                    // Next is enabled only while pages follow this one. Example: 120 records give
                    // 3 pages, so Next is disabled on page 3, and with 0 records both buttons are
                    // disabled.
                    this.toolStripButton2.Enabled = (_currPage < Math.Ceiling((double)_memTotal / 50));
                    this.toolStripButton1.Enabled = (_currPage > 1);
                    
                    this.toolStripLabel1.Text = text;
                }
            }
        }

        /// <summary>
        /// After each valid login, the page currently set in _currPage is loaded again.
        /// </summary>
        private void _client_ValidLogin(object sender, EventArgs e)
        {
            this.GetMemories();
        }

        /// <summary>
        /// Safe to call more than once: the flag is cleared first and the handlers are removed only
        /// if they were attached.
        /// </summary>
        public void RemoveEvents()
        {
            if (eventsAttached)
            {
                eventsAttached = false;
                _client.ValidLogin -= new EventHandler(_client_ValidLogin);
                _client.Mem -= new ItemDataEventHandler(_client_Mem);
                _client.MemTotal -= new IXVALIN.ItemDataEventHandler(_client_MemTotal);
            }
        }

        /// <summary>
        /// Each remote record arrives as one packed string in e.Item and becomes one grid row.
        /// </summary>
        private void _client_Mem(object sender, IXVALIN.ItemDataEventArgs e)
        {
            this.AppendRow(e.Item);
        }

        /// <summary>
        /// Unpacks one record string by position into the nine grid columns and adds it as a row.
        /// Local rows are built in the same packed form, so both sources share this code.
        /// </summary>
        private void AppendRow(string mem)
        {
            if (this.IsSafeToInvoke)
            {
                if (this.InvokeRequired)
                {
                    this.dataGridView.BeginInvoke(new StringParameterDelegate(AppendRow), new object[] { mem });
                }
                else
                {
                    // The guard makes sure the grid has at least nine columns before cells are
                    // filled by position.
                    if (this.dataGridView.Columns.Count >= 9)
                    {
                        // Fields by position: 0 name, 1 info, 2 frequency in Hz, 3 mode, 4 filter,
                        // 5 CTCSS, 6 DCS, 7 shift, 8 offset.
                        string name = Protocol.ElementAt(mem, 0);
                        string info = Protocol.ElementAt(mem, 1);
                        // Converts Hz to MHz for display and sorting. For example, 14074000
                        // becomes 14.074.
                        double freq = IXVALIN.Numeric.ToDouble(Protocol.ElementAt(mem, 2)) / 1000000;
                        // Every "NULL" in the text is removed, so a field stored as NULL shows as
                        // an empty cell.
                        string mode = Protocol.ElementAt(mem, 3).Replace("NULL", "");
                        string filter = Protocol.ElementAt(mem, 4).Replace("NULL", "");
                        string ctcss = Protocol.ElementAt(mem, 5).Replace("NULL", "");
                        string dcs = Protocol.ElementAt(mem, 6).Replace("NULL", "");
                        string shift = Protocol.ElementAt(mem, 7).Replace("NULL", "");
                        string offset = Protocol.ElementAt(mem, 8).Replace("NULL", "");

                        this.dataGridView.Rows.Add(new object[] { name, info, freq, mode, filter, ctcss, dcs, shift, offset });
                        // Re-sorting after every add keeps the page in ascending frequency order
                        // however the records arrive. It compares the cells' double values, as the
                        // grid on Mono compares them as whole numbers (14.005 equals 14.1); the
                        // header still shows the ascending sort.
                        this.dataGridView.Sort(Comparer<DataGridViewRow>.Create((a, b) => ((double)a.Cells["freq"].Value).CompareTo((double)b.Cells["freq"].Value)));
                        this.dataGridView.Columns["freq"].HeaderCell.SortGlyphDirection = SortOrder.Ascending;
                    }
                }
            }
        }

        private void localMemoriesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already toggled this item, so the Remote item is set to the
            // opposite. Clicking Local while it is checked therefore switches back to Remote.
            this.remoteMemoriesToolStripMenuItem.Checked = !this.localMemoriesToolStripMenuItem.Checked;
            _localMode = this.localMemoriesToolStripMenuItem.Checked;

            // Shows the editing tools in local mode and the clone tools in remote mode.
            this.toolStripButtonClear.Visible = this.LocalMemories;
            this.toolStripButtonClone.Visible = !this.LocalMemories;
            this.toolStripComboBoxCloneMode.Visible = !this.LocalMemories;

            this.toolStripButtonAdd.Visible = this.LocalMemories;
            this.toolStripButtonEdit.Visible = this.LocalMemories;
            this.toolStripButtonRemove.Visible = this.LocalMemories;
            this.toolStripSeparator1.Visible = this.LocalMemories;
            this.toolStripButtonImport.Visible = this.LocalMemories;

            // These stay hidden whatever mode is chosen.
            this.toolStripSeparator1.Visible = false;
            this.toolStripButtonImport.Visible = false;
            this.toolStripButtonExport.Visible = false;

            // The other source may have fewer pages, so it opens on its first.
            _currPage = 1;
            this.GetMemories();
        }

        /// <summary>
        /// Mirror of the Local handler: the Local item takes the opposite of Remote, and _localMode
        /// follows the Local item.
        /// </summary>
        private void remoteMemoriesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Because the Local item is read to set _localMode, both menu items always end in
            // opposite states after either click.
            this.localMemoriesToolStripMenuItem.Checked = !this.remoteMemoriesToolStripMenuItem.Checked;
            _localMode = this.localMemoriesToolStripMenuItem.Checked;

            this.toolStripButtonClear.Visible = this.LocalMemories;
            this.toolStripButtonClone.Visible = !this.LocalMemories;
            this.toolStripComboBoxCloneMode.Visible = !this.LocalMemories;

            this.toolStripButtonAdd.Visible = this.LocalMemories;
            this.toolStripButtonEdit.Visible = this.LocalMemories;
            this.toolStripButtonRemove.Visible = this.LocalMemories;
            this.toolStripSeparator1.Visible = this.LocalMemories;
            this.toolStripButtonImport.Visible = this.LocalMemories;

            this.toolStripSeparator1.Visible = false;
            this.toolStripButtonImport.Visible = false;
            this.toolStripButtonExport.Visible = false;

            // Like the Local handler, switching source goes back to the first page before
            // reloading.
            _currPage = 1;
            this.GetMemories();
        }

        /// <summary>
        /// Read-only view of _localMode. The toolbar setup, loading, removing, clearing and cloning
        /// all branch on it.
        /// </summary>
        public bool LocalMemories
        {
            get { return _localMode; }
        }

        private void toolStripButtonRefresh_Click(object sender, EventArgs e)
        {
            GetMemories();
        }

        /// <summary>
        /// Enter applies the selected memory to the radio, but only while the client is connected.
        /// </summary>
        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (_client != null && _client.IsConnected)
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
                {
                    this.SetMemory();
                    // Suppressing the key press stops the grid's default Enter action of moving
                    // the selection to the next row, so the applied row stays selected.
                    e.SuppressKeyPress = true;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Applies the selected row, not the cell that was double-clicked. A double-click on a
        /// header cell also lands here.
        /// </summary>
        private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (_client != null && _client.IsConnected)
                this.SetMemory();
        }

        /// <summary>
        /// Clears the grid and loads page _currPage from the current source. Local pages are filled
        /// at once. Remote pages are only requested here, and their rows and count arrive later
        /// through the Mem and MemTotal events.
        /// </summary>
        private void GetMemories()
        {
            if (this.IsSafeToInvoke)
            {
                if (this.InvokeRequired)
                {
                    this.dataGridView.BeginInvoke(new FuncParameterDelegate(GetMemories));
                }
                else
                {
                    // The grid is cleared first, so rows from the old page or source do not mix
                    // with the new ones.
                    if (this.dataGridView.Rows != null && this.dataGridView.Rows.Count > 0)    
                        this.dataGridView.Rows.Clear();

                    // Offset of the first record on the page. Example: page 3 starts at 3 * 50 -
                    // 50 = 100.
                    int start = ((_currPage * 50) - 50);

                    if (_db != null && this.LocalMemories)
                    {
                        // Local mode gets its total straight from the table instead of from a
                        // MemTotal event.
                        _memTotal = _db.Count("memories", null);

                        // Reads up to 50 rows in ascending frequency order, starting at the page
                        // offset.
                        SortedDictionary<int, string[]> mems = _db.Select("*", "memories", null, "frequency ASC", "50", start.ToString());

                        // The status text and the paging buttons follow the table even when it
                        // is empty, so the remote's counts do not stay behind.
                        this.UpdateStatsText("Records: " + _memTotal.ToString() + ", Pages: " + Math.Ceiling((double)_memTotal / 50).ToString() + ", Page: " + _currPage.ToString());

                        // A null or empty result adds no rows, but the label and buttons above are
                        // already updated.
                        if (mems != null && mems.Count > 0)
                        {
                            // Looks rows up by the keys 0 to Count - 1, so the result's keys must
                            // run from 0 without gaps.
                            for (int i = 0; i < mems.Count; i++)
                            {
                                // Joins elements 1 to 9 of the row with "::" into the packed form
                                // AppendRow reads by position. Element 0 is not used.
                                this.AppendRow(mems[i][1] + "::" + mems[i][2] + "::" + mems[i][3] + "::" + mems[i][4] + "::" + mems[i][5] + "::" + mems[i][6] + "::" + mems[i][7] + "::" + mems[i][8] + "::" + mems[i][9]);
                            }
                        }
                    }
                    else
                    {
                        // Asks the client for 50 records from the page offset. Without a client
                        // the grid stays empty.
                        if (_client != null) _client.RequestMemories(start, 50);
                    }
                }
            }
        }

        /// <summary>
        /// Stops SetMemory from running again while a run is in progress, for example after a
        /// second Enter press.
        /// </summary>
        bool _settingMemory = false;
        /// <summary>
        /// Sends the selected row's frequency, mode, filter, tone and repeater settings to the
        /// radio one at a time, with pauses between them. All of this runs on the calling thread,
        /// which is the UI thread when called from the grid handlers.
        /// </summary>
        public void SetMemory()
        {
            if (!_settingMemory)
            {
                _settingMemory = true;

                this.Enabled = true;
                this.UseWaitCursor = true;
                this.Cursor = Cursors.WaitCursor;

                try
                {
                    // The using block disposes the progress dialog even if a setting throws.
                    using (ProgressDialog pdlg = new ProgressDialog(this.Owner, FormStartPosition.CenterScreen))
                    {
                        // The maximum of 610 is a little above the last step value of 600, so the
                        // bar never reaches full.
                        pdlg.SetMax(610);
                        pdlg.Show();
                        pdlg.Value(50);
                        // Invalidate, Update and Refresh force the dialog to repaint now, because
                        // the pauses below block the thread that would normally paint it.
                        pdlg.Invalidate();
                        pdlg.Update();
                        pdlg.Refresh();

                        // If the client is not connected or no frequency is selected, the dialog
                        // simply opens and closes.
                        if (_client != null && _client.IsConnected)
                        {
                            if (this.SelectedFrequency > 0)
                            {
                                // Converts the MHz value to Hz with Radio.ConvertFreq before
                                // sending it.
                                _client.SetFrequency(Radio.ConvertFreq(Radio.FreqFormat.MHz, Radio.FreqFormat.Hz, this.SelectedFrequency.ToString()));

                                pdlg.Value(100);
                                pdlg.Invalidate();
                                pdlg.Update();
                                pdlg.Refresh();

                                // Gives the radio time to settle before the next setting is sent.
                                // If every step runs, the pauses add up to 2.25 seconds, during
                                // which the window does not respond.
                                System.Threading.Thread.Sleep(500);

                                // A setting is sent only if the radio reports this control, the
                                // stored value is not empty or "NULL", and the value is one of the
                                // control's items. The same test guards each setting below.
                                if (_client.RadioState.dropdown.ContainsKey("Mode") && this.SelectedMode.ToUpper() != "NULL" && this.SelectedMode.Length > 0 && _client.RadioState.HasDropdownItem("Mode", this.SelectedMode))
                                {
                                    _client.SetDropdown("Mode", this.SelectedMode);

                                    pdlg.Value(100);
                                    pdlg.Invalidate();
                                    pdlg.Update();
                                    pdlg.Refresh();

                                    System.Threading.Thread.Sleep(500);

                                    // The frequency is sent again after the mode change.
                                    _client.SetFrequency(Radio.ConvertFreq(Radio.FreqFormat.MHz, Radio.FreqFormat.Hz, this.SelectedFrequency.ToString()));

                                    pdlg.Value(100);
                                    pdlg.Invalidate();
                                    pdlg.Update();
                                    pdlg.Refresh();

                                    System.Threading.Thread.Sleep(250);
                                }

                                // The filter is set after the mode.
                                if (_client.RadioState.dropdown.ContainsKey("Filter") && this.SelectedFilter.ToUpper() != "NULL" && this.SelectedFilter.Length > 0 && _client.RadioState.HasDropdownItem("Filter", this.SelectedFilter))
                                {
                                    _client.SetDropdown("Filter", this.SelectedFilter);

                                    pdlg.Value(200);
                                    pdlg.Invalidate();
                                    pdlg.Update();
                                    pdlg.Refresh();

                                    System.Threading.Thread.Sleep(250);
                                }

                                // Only one tone is set: CTCSS if it applies, otherwise DCS.
                                if (_client.RadioState.dropdown.ContainsKey("CTCSS") && this.SelectedCTCSS.ToUpper() != "NULL" && this.SelectedCTCSS.Length > 0 && _client.RadioState.HasDropdownItem("CTCSS", this.SelectedCTCSS))
                                {
                                    _client.SetDropdown("CTCSS", this.SelectedCTCSS);

                                    pdlg.Value(350);
                                    pdlg.Invalidate();
                                    pdlg.Update();
                                    pdlg.Refresh();

                                    System.Threading.Thread.Sleep(250);
                                }
                                else if (_client.RadioState.dropdown.ContainsKey("DCS") && this.SelectedDCS.ToUpper() != "NULL" && this.SelectedDCS.Length > 0 && _client.RadioState.HasDropdownItem("DCS", this.SelectedDCS))
                                {
                                    _client.SetDropdown("DCS", this.SelectedDCS);

                                    pdlg.Value(350);
                                    pdlg.Invalidate();
                                    pdlg.Update();
                                    pdlg.Refresh();

                                    System.Threading.Thread.Sleep(250);
                                }
                                
                                // The repeater shift is a dropdown, so it is checked against the
                                // dropdown items.
                                if (_client.RadioState.dropdown.ContainsKey("Repeater Shift") && this.SelectedShift.ToUpper() != "NULL" && this.SelectedShift.Length > 0 && _client.RadioState.HasDropdownItem("Repeater Shift", this.SelectedShift))
                                {
                                    _client.SetDropdown("Repeater Shift", this.SelectedShift);

                                    pdlg.Value(500);
                                    pdlg.Invalidate();
                                    pdlg.Update();
                                    pdlg.Refresh();

                                    System.Threading.Thread.Sleep(250);
                                }

                                // The repeater offset is a slider, so it is checked against the
                                // slider values with HasSliderValue and sent with SetSlider.
                                if (_client.RadioState.slider.ContainsKey("Repeater Offset") && this.SelectedOffset.ToUpper() != "NULL" && this.SelectedOffset.Length > 0 && _client.RadioState.HasSliderValue("Repeater Offset", this.SelectedOffset))
                                {
                                    _client.SetSlider("Repeater Offset", this.SelectedOffset);

                                    pdlg.Value(600);
                                    pdlg.Invalidate();
                                    pdlg.Update();
                                    pdlg.Refresh();

                                    System.Threading.Thread.Sleep(250);
                                }
                            }
                        }

                        // Closes the dialog on success. On an exception the using block disposes
                        // it.
                        pdlg.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is reported in a message box, and the code below still restores
                    // the cursor and clears the busy flag.
                    MessageBox.Show(this, "The memory could not be applied: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Restored after both success and failure, so the window never stays in the wait
                // cursor.
                this.Cursor = Cursors.Arrow;
                this.UseWaitCursor = false;
                this.Enabled = true;

                _settingMemory = false;
            }
        }

        /// <summary>
        /// These properties read a cell of the row at SelectedIndex. When the grid has rows, one of
        /// them must be selected, because an index of -1 cannot be read. An empty grid gives "" or
        /// 0.
        /// </summary>
        public string SelectedName
        {
            get
            {
                if (dataGridView.Rows.Count > 0)
                    return dataGridView.Rows[SelectedIndex].Cells["name"].Value.ToString();
                else
                    return "";
            }
        }

        public string SelectedInfo
        {
            get
            {
                if (dataGridView.Rows.Count > 0)
                    return dataGridView.Rows[this.SelectedIndex].Cells["info"].Value.ToString();
                else
                    return "";
            }
        }

        /// <summary>
        /// Returns the displayed value in MHz, read back through the cell's text.
        /// </summary>
        public double SelectedFrequency
        {
            get
            {
                if (dataGridView.Rows.Count > 0)
                    return IXVALIN.Numeric.ToDouble(dataGridView.Rows[this.SelectedIndex].Cells["freq"].Value.ToString());
                else
                    return 0;
            }
        }

        /// <summary>
        /// Example: a cell of 14.074 times 1 000 000 can land a little off a whole number, and
        /// rounding to 0 places gives "14074000". Remove, Edit and clone mode 0 use this value to
        /// find the record.
        /// </summary>
        public string SelectedFrequencyHertz
        {
            get
            {
                if (dataGridView.Rows.Count > 0)
                    return Math.Round(IXVALIN.Numeric.ToDouble(dataGridView.Rows[SelectedIndex].Cells["freq"].Value.ToString()) * 1000000, 0).ToString();
                else
                    return "0";
            }
        }

        /// <summary>
        /// Mode text as shown in the grid, with any "NULL" already removed by AppendRow.
        /// </summary>
        public string SelectedMode
        {
            get
            {
                if (dataGridView.Rows.Count > 0)
                    return dataGridView.Rows[SelectedIndex].Cells["mode"].Value.ToString();
                else
                    return "";
            }
        }

        public string SelectedFilter
        {
            get
            {
                if (dataGridView.Rows.Count > 0)
                    return dataGridView.Rows[SelectedIndex].Cells["filter"].Value.ToString();
                else
                    return "";
            }
        }

        public string SelectedCTCSS
        {
            get
            {
                if (dataGridView.Rows.Count > 0)
                    return dataGridView.Rows[SelectedIndex].Cells["ctcss"].Value.ToString();
                else
                    return "";
            }
        }

        public string SelectedDCS
        {
            get
            {
                if (dataGridView.Rows.Count > 0)
                    return dataGridView.Rows[this.SelectedIndex].Cells["dcs"].Value.ToString();
                else
                    return "";
            }
        }

        public string SelectedShift
        {
            get
            {
                if (dataGridView.Rows.Count > 0)
                    return dataGridView.Rows[this.SelectedIndex].Cells["rptShift"].Value.ToString();
                else
                    return "";
            }
        }

        public string SelectedOffset
        {
            get
            {
                if (dataGridView.Rows.Count > 0)
                    return dataGridView.Rows[this.SelectedIndex].Cells["rptOffset"].Value.ToString();
                else
                    return "";
            }
        }

        /// <summary>
        /// Index of the selected row, or -1 when none is selected. With MultiSelect off, at most
        /// one row is selected.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                if (this.dataGridView.SelectedRows.Count > 0)
                    return this.dataGridView.SelectedRows[0].Index;
                else
                    return -1;
            }
        }

        /// <summary>
        /// Opens the editor for a new record and reloads the grid only if the dialog returns OK.
        /// </summary>
        private void toolStripButtonAdd_Click(object sender, EventArgs e)
        {
            if (_db != null && _client != null)
            {
                using (RCFgui_Test.Dialogs.MemoryEditorDialog med = new RCFgui_Test.Dialogs.MemoryEditorDialog(_db, _client))
                {
                    if (med.ShowDialog(this) == DialogResult.OK)
                    {
                        this.GetMemories();
                    }
                }
            }
        }

        /// <summary>
        /// Needs a selected row. The record to edit is found by its frequency in Hz.
        /// </summary>
        private void toolStripButtonEdit_Click(object sender, EventArgs e)
        {
            if (_db != null && _client != null && this.SelectedIndex >= 0)
            {
                using (RCFgui_Test.Dialogs.MemoryEditorDialog med = new RCFgui_Test.Dialogs.MemoryEditorDialog(_db, _client))
                {
                    // The record must be loaded before the dialog is shown, so the dialog opens
                    // filled in.
                    med.LoadMem(this.SelectedFrequencyHertz);

                    if (med.ShowDialog(this) == DialogResult.OK)
                    {
                        this.GetMemories();
                    }
                }
            }
        }

        /// <summary>
        /// Only in local mode and with a row selected, and only after the user confirms.
        /// </summary>
        private void toolStripButtonRemove_Click(object sender, EventArgs e)
        {
            if (_db != null && this.LocalMemories && this.SelectedIndex >= 0)
            {
                if (MessageBox.Show(this, "Are you sure you want to remove the selected memory from local database?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Deletes every local row with the selected frequency in Hz. The grid is
                    // reloaded only when at least one row was deleted.
                    if (_db.Delete("memories", "frequency='" + this.SelectedFrequencyHertz + "'") > 0)
                        this.GetMemories();
                }
            }
        }

        /// <summary>
        /// Saves a record to the local table while the remote list is shown. The clone mode list
        /// decides which values are taken.
        /// </summary>
        private void toolStripButtonClone_Click(object sender, EventArgs e)
        {
            if (_db != null && _client != null && !this.LocalMemories)
            {
                // Column names, matched by position to the values below. Offset comes before shift
                // here, and each value list follows that order.
                string[] cols = new string[] 
                { 
                    "name", 
                    "description", 
                    "frequency", 
                    "mode", 
                    "filter", 
                    "ctcss", 
                    "dcs", 
                    "rptOff", 
                    "rptShift" 
                };

                // Default values, the same as "Remote Frequency". The name is the radio's
                // frequency in Hz and the description is that frequency in MHz rounded to 4
                // places, for example "14.074 MHz ".
                string[] vals = new string[] 
                { 
                    _client.GetFrequency(), 
                    Math.Round((IXVALIN.Numeric.ToDouble(_client.GetFrequency()) / 1000000), 4).ToString() + " MHz ", 
                    _client.GetFrequency(),
                    "",
                    "",
                    "",
                    "",
                    "",
                    ""
                };

                // Mode indexes follow the list's item order: 0 Selected Memory, 1 Remote
                // Frequency, 2 Remote Frequency/Mode, 3 Available Remote Features.
                if (this.toolStripComboBoxCloneMode.SelectedIndex == 0) // Selected Memory
                {
                    // Without a selected row there is nothing to copy.
                    if (this.SelectedIndex < 0) return;
                    // Copies the selected row as shown, with its frequency converted back to Hz so
                    // it matches how records are keyed.
                    vals = new string[] 
                    { 
                        this.SelectedName, 
                        this.SelectedInfo, 
                        this.SelectedFrequencyHertz, 
                        this.SelectedMode,
                        this.SelectedFilter,
                        this.SelectedCTCSS,
                        this.SelectedDCS,
                        this.SelectedOffset,
                        this.SelectedShift
                    };
                }
                else if (this.toolStripComboBoxCloneMode.SelectedIndex == 1) // Remote Frequency
                {
                    // Only the radio's frequency is copied. All other fields are left empty.
                    vals = new string[] 
                    { 
                        _client.GetFrequency(), 
                        Math.Round((IXVALIN.Numeric.ToDouble(_client.GetFrequency()) / 1000000), 4).ToString() + " MHz ", 
                        _client.GetFrequency(), 
                        "",
                        "",
                        "",
                        "",
                        "",
                        ""
                    };
                }
                else if (this.toolStripComboBoxCloneMode.SelectedIndex == 2) // Remote Frequency/Mode
                {
                    // Adds the radio's current mode to both the description and the mode column.
                    vals = new string[] 
                    { 
                        _client.GetFrequency(), 
                        Math.Round((IXVALIN.Numeric.ToDouble(_client.GetFrequency()) / 1000000), 4).ToString() + " MHz - " + _client.GetDropdown("Mode"), 
                        _client.GetFrequency(),
                        _client.GetDropdown("Mode"),
                        "", 
                        "", 
                        "",
                        "",
                        ""
                    };
                }
                else if (this.toolStripComboBoxCloneMode.SelectedIndex == 3) // Available Remote Features
                {
                    // Copies every field the client can report, reading the offset from a slider
                    // and the others from dropdowns.
                    vals = new string[] 
                    { 
                        _client.GetFrequency(), 
                        Math.Round((IXVALIN.Numeric.ToDouble(_client.GetFrequency()) / 1000000), 4).ToString() + " MHz - " + _client.GetDropdown("Mode"), 
                        _client.GetFrequency(), 
                        _client.GetDropdown("Mode"),
                        _client.GetDropdown("Filter"), 
                        _client.GetDropdown("CTCSS"), 
                        _client.GetDropdown("DCS"),
                        _client.GetSlider("Repeater Offset"), 
                        _client.GetDropdown("Repeater Shift")
                    };
                }

                
                // Updates the row whose frequency matches vals[2], or inserts a new one. Single
                // quotes are doubled in the condition, and a null frequency is treated as empty.
                // The grid is not reloaded because it shows the remote list.
                _db.UpdateOrInsert("memories", cols, vals, "frequency = '" + (vals[2] ?? "").Replace("'", "''") + "'");
            }
        }

        /// <summary>
        /// Local mode only, and only after the user confirms.
        /// </summary>
        private void toolStripButtonClear_Click(object sender, EventArgs e)
        {
            if (_db != null && this.LocalMemories)
            {
                if (MessageBox.Show(this, "Are you sure you want to clear all memories from local database?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The condition matches every row whose id is not '0'. The grid is reloaded
                    // only if rows were deleted.
                    int rows_affected = _db.Delete("memories", "id!='0'");

                    if (rows_affected > 0)
                        this.GetMemories();
                }
            }
        }

        /// <summary>
        /// CheckOnClick has already toggled the button, so Checked is the new state. It shows or
        /// hides the five optional columns together.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            this.dataGridView.Columns["filter"].Visible = this.toolStripButton3.Checked;
            this.dataGridView.Columns["ctcss"].Visible = this.toolStripButton3.Checked;
            this.dataGridView.Columns["dcs"].Visible = this.toolStripButton3.Checked;
            this.dataGridView.Columns["rptShift"].Visible = this.toolStripButton3.Checked;
            this.dataGridView.Columns["rptOffset"].Visible = this.toolStripButton3.Checked;
        }

        /// <summary>
        /// Re-checks the page count before moving on, so a click based on a stale enabled state
        /// does nothing.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            // Example: with 120 records (3 pages), a click on page 2 moves to page 3, and a click
            // on page 3 only disables the button.
            this.toolStripButton2.Enabled = (_currPage < Math.Ceiling((double)_memTotal / 50));
            
            if (this.toolStripButton2.Enabled)
            {
                _currPage += 1;
                GetMemories();
            }
        }

        /// <summary>
        /// Moves back one page only while the current page is above 1, and disables the button on
        /// page 1.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            this.toolStripButton1.Enabled = (_currPage > 1);

            if (this.toolStripButton1.Enabled)
            {
                _currPage -= 1;
                GetMemories();
            }
        }

        /// <summary>
        /// Used to re-post GetMemories onto the UI thread.
        /// </summary>
        private delegate void FuncParameterDelegate();
        /// <summary>
        /// Used to re-post AppendRow and UpdateStatsText onto the UI thread.
        /// </summary>
        private delegate void StringParameterDelegate(string mem);
    }
}
