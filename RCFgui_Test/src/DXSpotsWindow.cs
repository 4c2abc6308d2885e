/*
 * Shows DX spots from a telnet-style spot client in a sortable grid, with a console view of the
 * raw text and an optional filter that follows the connected radio's band. Client events arrive on
 * other threads, and each handler marshals itself onto the UI thread with BeginInvoke before it
 * touches controls. New spots are de-duplicated, re-sorted by the column the user last chose,
 * trimmed to 500 rows and shaded by age. When Track Radio is on, band changes from the radio clear
 * the grid and reload spots for that band. The user's and DX callsigns are loaded from a shared
 * comma-separated details file at start-up and written back one second after typing stops.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Timers;
using IXVALIN;


namespace RCFgui_Test
{
    public partial class DxSpotsWindow : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        // ********************************************************************
        // Private local objects.
        // ********************************************************************
        private IXVALIN.DXSpotsClient _client;
        /// <summary>
        /// Time of the last mouse-driven recolor, used to run ApplyRowColoring at most once per
        /// second.
        /// </summary>
        private DateTime lastMouseMove = DateTime.Now;
        /// <summary>
        /// Column and direction re-applied after each added spot; the defaults put the newest Zulu
        /// time first.
        /// </summary>
        private string lastSortColumnName = "Zulu";
        private ListSortDirection lastSortDirection = ListSortDirection.Descending;
        /// <summary>
        /// Radio supplied through Init; null until then, so radio actions check it first.
        /// </summary>
        private RadioClient _radio = null;
        /// <summary>
        /// True while the Band and Disconnected handlers are attached to _radio; it stops Init from
        /// subscribing twice.
        /// </summary>
        private bool eventsAttached = false;
        private DateTime lastLoad = DateTime.Now;
        /// <summary>
        /// Last valid band reported by the radio, kept as text such as "20"; empty until the first
        /// report, which turns off band filtering.
        /// </summary>
        string _lastBand = "";
        /// <summary>
        /// One-shot countdown that debounces saving the callsigns after typing.
        /// </summary>
        System.Timers.Timer _delayedSaveUserDetailsTimer = new System.Timers.Timer(1000);
        /// <summary>
        /// True from the first keypress until the timer fires; it picks between starting and
        /// restarting the countdown.
        /// </summary>
        bool _delayedTimerRunning = false;

        /// <summary>
        /// Delegate shapes used to re-enter handlers on the UI thread through BeginInvoke.
        /// </summary>
        private delegate void FuncDelegate();
        private delegate void ObjectDXSpottedParameterDelegate(object sender, IXVALIN.DXSpottedEventArgs e);
        private delegate void ObjectEventParameterDelegate(object sender, EventArgs e);
        private delegate void ObjectItemDataParameterDelegate(object sender, ItemDataEventArgs e);
        private delegate void ObjectParameterDelegate(object sender);
        private delegate void StringDelegate(string data, bool select);


        /// <summary>
        /// BeginInvoke needs a live window handle, so events that arrive before the handle exists
        /// or while the form is being disposed are ignored.
        /// </summary>
        private bool IsSafeToInvoke
        {
            get { return !IsDisposed && !Disposing && IsHandleCreated; }
        }



        /// <summary>
        /// The client events are wired before InitializeComponent, but each handler checks
        /// IsSafeToInvoke, so anything raised before the handle exists is dropped.
        /// </summary>
        public DxSpotsWindow()
        {
            // Open the client.
            _client = new IXVALIN.DXSpotsClient();
            _client.Disconnected += new EventHandler(_client_Disconnected);
            _client.Text += new EventHandler(_client_Text);
            _client.Spotted += new IXVALIN.DXSpottedEventHandler(_client_Spotted);
            _client.Status += new EventHandler(_client_Status);

            InitializeComponent();

            dataGridView.Sorted += new EventHandler(dataGridView_Sorted);
            dataGridView.SortCompare += new DataGridViewSortCompareEventHandler(dataGridView_SortCompare);
            dataGridView.MouseMove += new MouseEventHandler(dataGridView_MouseMove);

            // The console text box and the grid both fill the same area; the grid is shown first
            // and the Console button swaps them.
            textBox.Visible = false;

            // Restores the saved callsigns into the toolbar boxes.
            LoadUserDetails();

            this.VisibleChanged += new EventHandler(DxSpotsWindow_VisibleChanged);
            this.FormClosing += new FormClosingEventHandler(DxSpotsWindow_FormClosing);
        }


        /// <summary>
        /// Moving the mouse refreshes the age colors, throttled to one pass a second because each
        /// pass restyles every cell.
        /// </summary>
        private void dataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            if (DateTime.Now - lastMouseMove > TimeSpan.FromSeconds(1))
            {
                lastMouseMove = DateTime.Now;
                ApplyRowColoring();
            }
        }



        /// <summary>
        /// Frequency is sorted numerically, so "7005" comes before "14025" rather than after it as
        /// text would. If either value fails to parse, the event is left unhandled and the grid's
        /// default comparison applies.
        /// </summary>
        private void dataGridView_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            if (e.Column.Index == 1)
            {
                double val1;
                double val2;

                if (double.TryParse(e.CellValue1.ToString(), out val1) && double.TryParse(e.CellValue2.ToString(), out val2))
                {
                    if (val1 > val2) e.SortResult = 1;
                    else if (val1 < val2) e.SortResult = -1;
                    else e.SortResult = 0;
                    e.Handled = true;
                }
            }
            else if (e.Column.Index == 3)
            {
                if ((DateTime)dataGridView.Rows[e.RowIndex1].Cells[5].Value > (DateTime)dataGridView.Rows[e.RowIndex2].Cells[5].Value) e.SortResult = 1;
                else if ((DateTime)dataGridView.Rows[e.RowIndex1].Cells[5].Value < (DateTime)dataGridView.Rows[e.RowIndex2].Cells[5].Value) e.SortResult = -1;
                else e.SortResult = 0;
                e.Handled = true;
            }
        }


        /// <summary>
        /// Remembers the user's sort so that _client_Spotted can re-apply it after each insert,
        /// then recolors because rows have moved.
        /// </summary>
        private void dataGridView_Sorted(object sender, EventArgs e)
        {
            if (dataGridView.SortedColumn != null)
            {
                lastSortColumnName = dataGridView.SortedColumn.Name;
                lastSortDirection = dataGridView.SortOrder == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            }
            ApplyRowColoring();
        }


        /// <summary>
        /// Marks the status bar and echoes "Disconnected" into the console; the string itself is
        /// passed as the sender, which is how _client_Text receives its text.
        /// </summary>
        private void _client_Disconnected(object sender, EventArgs e)
        {
            if (IsSafeToInvoke)
            {
                if (statusStrip.InvokeRequired) statusStrip.BeginInvoke(new ObjectEventParameterDelegate(_client_Disconnected), new object[] {sender, e});
                else
                {
                    _status.Text = "Disconnected";
                    _client_Text("Disconnected", EventArgs.Empty);
                }
            }
        }

  
        /// <summary>
        /// Attaches to the radio once. While attached, later calls with another client are ignored
        /// until _radio_Disconnected detaches and clears the flag.
        /// </summary>
        public void Init(RadioClient client)
        {
            lastLoad = DateTime.Now;
            if (client != null)
            {
                if (eventsAttached == false)
                {
                    _radio = client;
                    _radio.Band += new ItemDataEventHandler(_radio_Band);
                    _radio.Disconnected += new EventHandler(_radio_Disconnected);
                    eventsAttached = true;
                }
            }
        }

        /// <summary>
        /// Detaches both handlers so that a later Init can attach to a new or reconnected radio.
        /// </summary>
        private void _radio_Disconnected(object sender, EventArgs e)
        {
            if (eventsAttached)
            {
                eventsAttached = false;
                _radio.Disconnected -= new EventHandler(_radio_Disconnected);
                _radio.Band -= new ItemDataEventHandler(_radio_Band);
            }
        }

        /// <summary>
        /// Reacts only when the radio reports a valid band that differs from the last one, and
        /// reloads spots only when Track Radio is checked. For example, a change from "40" to "20"
        /// clears the grid, calls RejectAllBands(20) and asks for spots again.
        /// </summary>
        private void _radio_Band(object sender, ItemDataEventArgs e)
        {
            if (IsSafeToInvoke)
            {
                if (dataGridView.InvokeRequired) dataGridView.BeginInvoke(new ObjectItemDataParameterDelegate(_radio_Band), new object[] { sender, e });
                else
                {
                    // A report of "75" is folded into "80", so a move between those two never
                    // counts as a band change.
                    string data = e.Data.Replace("75", "80");

                    if (IsHamBand(Numeric.ToInt(data)))
                    {
                        if (_lastBand != data)
                        {
                            _lastBand = data;
                            if (_trackRadio.Checked)
                            {
                                lastLoad = DateTime.Now;
                                dataGridView.Rows.Clear();
                                _client.RejectAllBands(Numeric.ToInt(_lastBand));
                                _client.GetSpots();
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Two rows count as the same spot when both the DX call and the frequency text match;
        /// spotter and time are ignored. The scan is linear over at most 500 rows.
        /// </summary>
        private bool ContainsDxSpotRow(DataGridViewRow theRow)
        {
            foreach (DataGridViewRow r in dataGridView.Rows)
            {
                if (r.Cells[0].Value.ToString() == theRow.Cells[0].Value.ToString())
                    if (r.Cells[1].Value.ToString() == theRow.Cells[1].Value.ToString())
                        return true;
            }
            return false;
        }



        /// <summary>
        /// Returns the UTC time as four digits, HHmm, shifted by minOffset minutes; 9:05 UTC with
        /// no offset gives "0905".
        /// </summary>
        private string GetZuluTime(int minOffset = 0)
        {
            DateTime zulu = DateTime.Now.ToUniversalTime().AddMinutes(minOffset);
            return zulu.Hour.ToString().PadLeft(2, '0') + zulu.Minute.ToString().PadLeft(2, '0');
        }



        /// <summary>
        /// Shade by age from the hidden DateTimeSent column: under 15 s Salmon, under 1 min
        /// LightSalmon, under 3 min BlanchedAlmond, under 10 min LightYellow, and White after
        /// that. Styles are written only when the color changes, which avoids needless
        /// restyling.
        /// </summary>
        private void ApplyRowColoring()
        {
            if (IsSafeToInvoke)
            {
                if (dataGridView.InvokeRequired) dataGridView.BeginInvoke(new FuncDelegate(ApplyRowColoring));
                else
                {
                    this.SuspendLayout();
                    foreach (DataGridViewRow r in dataGridView.Rows)
                    {
                        // Age in minutes since the spot was sent; for example, 90 seconds gives
                        // 1.5 and falls in the BlanchedAlmond band.
                        double minsSince = Math.Abs((DateTime.Now - (DateTime)r.Cells[5].Value).TotalMinutes);
                        // Sent times in the future, such as from clock skew, count as brand new
                        // rather than as their absolute distance.
                        if (DateTime.Now < (DateTime)r.Cells[5].Value) minsSince = 0;

                        foreach (DataGridViewCell cell in r.Cells)
                        {
                            cell.Style.SelectionForeColor = Color.Black;

                            if (minsSince < 0.25)
                            {
                                if (cell.Style.BackColor != Color.Salmon) cell.Style.SelectionBackColor = Color.LightBlue;
                                if (cell.Style.BackColor != Color.Salmon) cell.Style.BackColor = Color.Salmon;
                            }
                            else if (minsSince < 1)
                            {
                                if (cell.Style.BackColor != Color.LightSalmon) cell.Style.SelectionBackColor = Color.LightBlue;
                                if (cell.Style.BackColor != Color.LightSalmon) cell.Style.BackColor = Color.LightSalmon;
                            }
                            else if (minsSince < 3)
                            {
                                if (cell.Style.BackColor != Color.BlanchedAlmond) cell.Style.SelectionBackColor = Color.LightBlue;
                                if (cell.Style.BackColor != Color.BlanchedAlmond) cell.Style.BackColor = Color.BlanchedAlmond;
                            }
                            else if (minsSince < 10)
                            {
                                if (cell.Style.BackColor != Color.LightYellow) cell.Style.SelectionBackColor = Color.LightBlue;
                                if (cell.Style.BackColor != Color.LightYellow) cell.Style.BackColor = Color.LightYellow;
                            }
                            else
                            {
                                if (cell.Style.BackColor != Color.White) cell.Style.SelectionBackColor = Color.LightBlue;
                                if (cell.Style.BackColor != Color.White) cell.Style.BackColor = Color.White;
                            }

                            // The frequency cell always gets a gold selection color so that it
                            // stands out in the selected row.
                            if (cell.ColumnIndex == 1) cell.Style.SelectionBackColor = Color.Gold;
                        }
                    }
                    this.ResumeLayout();
                }
            }
        }


        /// <summary>
        /// Accepts band numbers in meters; anything else, including 0 from unparsed text, is
        /// rejected and leaves _lastBand unchanged.
        /// </summary>
        private bool IsHamBand(int band)
        {
            switch (band)
            {
                case 160:
                    return true;
                case 80:
                    return true;
                case 75:
                    return true;
                case 60:
                    return true;
                case 40:
                    return true;
                case 30:
                    return true;
                case 20:
                    return true;
                case 17:
                    return true;
                case 15:
                    return true;
                case 12:
                    return true;
                case 10:
                    return true;
                case 6:
                    return true;
                case 2:
                    return true;
                case 1:
                    return true;
                default:
                    return false;
            }
        }



        /// <summary>
        /// Focusing the grid when the window is shown lets Enter tune the radio at once.
        /// </summary>
        private void DxSpotsWindow_VisibleChanged(object sender, EventArgs e)
        {
            dataGridView.Focus();
        }




        /// <summary>
        /// Ends the spot connection when the window closes.
        /// </summary>
        private void DxSpotsWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            _client.Close();            
        }




        /// <summary>
        /// The client passes its status message as the sender; its string form becomes the status
        /// bar text.
        /// </summary>
        void _client_Status(object sender, EventArgs e)
        {
            if (IsSafeToInvoke)
            {
                if (statusStrip.InvokeRequired) statusStrip.BeginInvoke(new ObjectEventParameterDelegate(_client_Status), new object[] { sender, e });
                else
                {
                    _status.Text = sender.ToString();
                }
            }
        }



        /// <summary>
        /// Builds a row from the spot, in the same column order as the designer: call, frequency,
        /// notes, Zulu, spotter and hidden sent time.
        /// </summary>
        void _client_Spotted(object sender, IXVALIN.DXSpottedEventArgs e)
        {
            if (IsSafeToInvoke)
            {
                if (dataGridView.InvokeRequired) dataGridView.BeginInvoke(new ObjectDXSpottedParameterDelegate(_client_Spotted), new object[] { sender, e });
                else
                {
                    // The raw line goes to the console before any filtering, so the console shows
                    // every spot, including those dropped below.
                    _client_Text(e.RawData, EventArgs.Empty);
                    DataGridViewRow r = new DataGridViewRow();
                    r.CreateCells(dataGridView);
                    r.Cells[0].Value = e.DXCall;
                    r.Cells[1].Value = e.Frequency;
                    r.Cells[2].Value = e.Notes;
                    r.Cells[3].Value = e.Zulu;
                    r.Cells[4].Value = e.Spotter;
                    r.Cells[5].Value = e.Sent;

                    // With Track Radio on and a band known, spots on other bands are not added.
                    // The kHz frequency is converted to Hz to look up its band, and only the
                    // coloring is refreshed.
                    if (_trackRadio.Checked && _lastBand.Length > 0)
                    {
                        if (_lastBand != Radio.GetBandFromFreq(Radio.ConvertFreq(Radio.FreqFormat.KHzString, Radio.FreqFormat.HzString, e.Frequency)))
                        {
                            ApplyRowColoring();
                            return;
                        }
                    }

                    if (!ContainsDxSpotRow(r))
                    {
                        dataGridView.Rows.Add(r);

                        // Re-sorts on each insert, then trims from the bottom of the current
                        // order. With the default newest-first sort, the oldest spots are the ones
                        // removed.
                        if (lastSortColumnName.Length > 0)
                            dataGridView.Sort(dataGridView.Columns[lastSortColumnName], lastSortDirection);

                        while (dataGridView.Rows.Count > 500) dataGridView.Rows.RemoveAt(dataGridView.Rows.Count - 1);
                    }
                    ApplyRowColoring();
                }
            }
        }




        /// <summary>
        /// The text to append arrives as the sender. The caret is moved to the end and scrolled
        /// into view so the newest line stays visible.
        /// </summary>
        void _client_Text(object sender, EventArgs e)
        {
            if (IsSafeToInvoke)
            {
                if (textBox.InvokeRequired) textBox.BeginInvoke(new ObjectEventParameterDelegate(_client_Text), new object[] { sender, e });
                else
                {
                    textBox.Text += sender.ToString() + Environment.NewLine;
                    textBox.SelectionStart = textBox.TextLength;
                    textBox.SelectionLength = 0;
                    textBox.ScrollToCaret();
                }
            }
        }



        /// <summary>
        /// The details file holds comma-separated fields: field 0 is the user's callsign and field
        /// 1 the DX callsign; any other fields are left alone here.
        /// </summary>
        private void LoadUserDetails()
        {
            if (File.Exists(MainApp.CWUserDetailsFile))
            {
                string[] flds = File.ReadAllText(MainApp.CWUserDetailsFile).Split(',');
                if (flds.Length > 0) _mycall.Text = flds[0];
                if (flds.Length > 1) _dxcall.Text = flds[1];
            }
        }


        /// <summary>
        /// Rewrites only the first two fields and carries fields 2 to 5 over from the existing
        /// file; a new file gets the two callsigns and four empty fields, six in all.
        /// </summary>
        private void SaveUserDetails()
        {
            if (File.Exists(MainApp.CWUserDetailsFile))
            {
                string[] flds = File.ReadAllText(MainApp.CWUserDetailsFile).Split(',');
                string data = _mycall.Text + "," + _dxcall.Text + "," + flds[2] + "," + flds[3] + "," + flds[4] + "," + flds[5];
                File.WriteAllText(MainApp.CWUserDetailsFile, data);
            }
            else
            {
                string data = _mycall.Text + "," + _dxcall.Text + ",,,,";
                File.WriteAllText(MainApp.CWUserDetailsFile, data);
            }
        }



        /// <summary>
        /// Debounces saving. The first keypress starts a one-second one-shot; each later keypress
        /// stops it and starts it again, so keys at 0, 0.4 and 0.9 s save once at about 1.9 s. The
        /// Elapsed handler is removed before it is added so that only one subscription exists.
        /// </summary>
        private void DelayedSavedUserDetails()
        {
            if (_delayedTimerRunning == false)
            {
                _delayedSaveUserDetailsTimer.AutoReset = false;
                // Elapsed is raised on the UI thread, which owns the text boxes and the flag.
                _delayedSaveUserDetailsTimer.SynchronizingObject = this;
                _delayedSaveUserDetailsTimer.Elapsed -= new System.Timers.ElapsedEventHandler(_delayedSaveUserDetailsTimer_Elapsed);
                _delayedSaveUserDetailsTimer.Elapsed += new ElapsedEventHandler(_delayedSaveUserDetailsTimer_Elapsed);
                _delayedSaveUserDetailsTimer.Start();
                _delayedTimerRunning = true;
            }
            else
            {
                _delayedSaveUserDetailsTimer.Elapsed -= new System.Timers.ElapsedEventHandler(_delayedSaveUserDetailsTimer_Elapsed);
                _delayedSaveUserDetailsTimer.Stop();
                _delayedSaveUserDetailsTimer.Interval = 1000;
                _delayedSaveUserDetailsTimer.Elapsed += new ElapsedEventHandler(_delayedSaveUserDetailsTimer_Elapsed);
                _delayedSaveUserDetailsTimer.Start();
            }
        }

        private void _delayedSaveUserDetailsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on the UI thread (the timer's SynchronizingObject). The flag is cleared before
            // saving so the next keypress starts a new countdown.
            _delayedTimerRunning = false;
            // Reads the boxes when the timer fires, so the saved text includes the characters
            // typed after the KeyPress that started the countdown.
            SaveUserDetails();
        }

        /// <summary>
        /// Suppressing Enter keeps it out of the one-line box; it also stops KeyPress, so Enter
        /// does not start a save.
        /// </summary>
        private void _mycall_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
            }
        }

        private void _dxcall_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
            }
        }

        private void _notes_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// KeyPress fires before the character lands in the box, which is why saving is deferred
        /// rather than done here.
        /// </summary>
        private void _mycall_KeyPress(object sender, KeyPressEventArgs e)
        {
            DelayedSavedUserDetails();
        }

        private void _dxcall_KeyPress(object sender, KeyPressEventArgs e)
        {
            DelayedSavedUserDetails();
        }

        /// <summary>
        /// Each preset server clears the old spots and connects only if a callsign has been
        /// entered; this preset also puts focus on the callsign box.
        /// </summary>
        private void dxspotscomToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dataGridView.Rows.Clear();
            if (_mycall.Text.Length > 0)
                ConnectToDXSpotServer("dxspots.com", 23, _mycall.Text);
            else
            {
                MessageBox.Show("Please enter your callsign to connect to a dx spot server.");
                _mycall.Focus();
            }
        }

        /// <summary>
        /// Sends a spot only with a connected radio and both callsigns filled in. The radio
        /// frequency, read in Hz, is converted to kHz, and the notes box is sent as it stands.
        /// </summary>
        private void buttonSendSpot_Click(object sender, EventArgs e)
        {
            // The spot is reported at the radio's frequency, in kHz.
            if (_client != null && _radio != null && _radio.IsConnected && _dxcall.Text.Length > 0 && _mycall.Text.Length > 0)
                _client.SendSpot(_dxcall.Text, Radio.ConvertFreq(Radio.FreqFormat.HzString, Radio.FreqFormat.KHzString, _radio.GetFrequency()), _notes.Text);
        }

        /// <summary>
        /// Console toggle: CheckOnClick has already flipped Checked, so it shows the text view when
        /// checked and the grid otherwise, then focuses the command box.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            textBox.Visible = _consoleButton.Checked;
            dataGridView.Visible = !_consoleButton.Checked;
            _send.Focus();
        }

        private void dxcve7ccnetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dataGridView.Rows.Clear();
            if (_mycall.Text.Length > 0)
                ConnectToDXSpotServer("dxc.ve7cc.net", 23, _mycall.Text);
            else
                MessageBox.Show("Please enter your callsign to connect to a dx spot server.");
        }


        /// <summary>
        /// Clears the console and closes any live connection before opening the new one with the
        /// given callsign.
        /// </summary>
        private void ConnectToDXSpotServer(string host, int port, string callsign)
        {
            textBox.Clear();
            if (_client != null)
            {
                if (_client.IsConnected) _client.Close();
                _client.Connect(host, port, callsign, "");
            }
        }

        /// <summary>
        /// The placeholder text is cleared on the first key. On Enter, "host:port" is split at the
        /// colon, and a missing or non-numeric port falls back to 23: "host:7373" uses 7373 and
        /// "host:abc" uses 23.
        /// </summary>
        private void _serverEntry_KeyDown(object sender, KeyEventArgs e)
        {
            if (_serverEntry.Text == "Enter New Server...")
                _serverEntry.Clear();

            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                dataGridView.Rows.Clear();
                if (_serverEntry.Text.Split(':').Length > 1)
                    ConnectToDXSpotServer(_serverEntry.Text.Split(':')[0], (Numeric.IsNumeric(_serverEntry.Text.Split(':')[1])) ? Numeric.ToInt(_serverEntry.Text.Split(':')[1]) : 23, _mycall.Text);
                else
                    ConnectToDXSpotServer(_serverEntry.Text.Split(':')[0], 23, _mycall.Text);

                // Closes the menu once the connection attempt starts.
                mainMenu.HideDropDown();

                e.SuppressKeyPress = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter sends the typed command raw when connected; the box is cleared even when nothing
        /// was sent.
        /// </summary>
        private void _send_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                if (_send.Text.Length > 0)
                {
                    if ( _client != null && _client.IsConnected)
                        _client.SendString(_send.Text);
                    _send.Text = "";
                }


                e.SuppressKeyPress = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens the command help page with the system's default handler.
        /// </summary>
        private void _commandHelp_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://bcdxc.org/ve7cc/ccc/CCC_Commands.htm");
        }

        /// <summary>
        /// Refresh clears the grid, re-applies the band filter if a band is known and requests
        /// spots again, but only while connected.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            if (_client != null && _client.IsConnected)
            {
                lastLoad = DateTime.Now;
                dataGridView.Rows.Clear();
                if (_lastBand.Length > 0)
                    _client.RejectAllBands(Numeric.ToInt(_lastBand));
                _client.GetSpots();
            }
        }

        /// <summary>
        /// Checked already holds the new state here. Unchecking allows all bands; checking filters
        /// to the last reported band. Both reload the spot list.
        /// </summary>
        private void _trackRadio_Click(object sender, EventArgs e)
        {
            if (_client != null && _client.IsConnected)
            {
                dataGridView.Rows.Clear();
                if (_trackRadio.Checked == false)
                {
                    _client.AllowAllBands();
                }
                else
                {
                    _client.RejectAllBands(Numeric.ToInt(_lastBand));
                }
                lastLoad = DateTime.Now;
                _client.GetSpots();
            }
        }



        /// <summary>
        /// Enter on the grid tunes the radio to the selected spot, converting its kHz value to Hz.
        /// </summary>
        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                if (_radio != null && _radio.IsConnected)
                    _radio.SetFrequency(Radio.ConvertFreq(Radio.FreqFormat.KHzString, Radio.FreqFormat.HzString, SelectedFrequency.ToString()));
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
        }

        private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                if (_radio != null && _radio.IsConnected)
                    _radio.SetFrequency(Radio.ConvertFreq(Radio.FreqFormat.KHzString, Radio.FreqFormat.HzString, SelectedFrequency.ToString()));
            }
        }

        #region Properties ***********************************************************
        /// <summary>
        /// Frequency of the selected row, or of row 0 when nothing is selected, parsed with
        /// invariant culture; 0 when the grid is empty.
        /// </summary>
        public double SelectedFrequency
        {
            get
            {
                if (dataGridView.Rows.Count > 0)
                {
                    return Numeric.ToDouble(dataGridView.Rows[SelectedIndex].Cells["Frequency"].Value.ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
                }
                else return 0;
            }
        }

        /// <summary>
        /// Falls back to 0 when no row is selected, so callers read the first row.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                if (dataGridView.SelectedRows.Count > 0)
                {
                    return dataGridView.SelectedRows[0].Index;
                }
                else return 0;
            }
        }

        #endregion


        /// <summary>
        /// Clears the placeholder when the box gains focus, so typing starts on an empty box.
        /// </summary>
        private void _serverEntry_Enter(object sender, EventArgs e)
        {
            if (_serverEntry.Text == "Enter New Server...")
                _serverEntry.Clear();
        }

        /// <summary>
        /// Drops the connection if it is open and empties the console; the grid keeps its rows.
        /// </summary>
        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_client.IsConnected) _client.Close();
            textBox.Clear();
        }

      

      

        /// <summary>
        /// Forces callsigns to upper case and keeps the caret at the end, since replacing Text
        /// would otherwise move it.
        /// </summary>
        private void _mycall_TextChanged(object sender, EventArgs e)
        {
            _mycall.Text = _mycall.Text.ToUpper();
            _mycall.SelectionStart = _mycall.Text.Length;
            _mycall.SelectionLength = 0;
        }

        private void _dxcall_TextChanged(object sender, EventArgs e)
        {
            _dxcall.Text = _dxcall.Text.ToUpper();
            _dxcall.SelectionStart = _dxcall.Text.Length;
            _dxcall.SelectionLength = 0;
        }

        private void k1tttnetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dataGridView.Rows.Clear();
            if (_mycall.Text.Length > 0)
                ConnectToDXSpotServer("k1ttt.net", 23, _mycall.Text);
            else
                MessageBox.Show("Please enter your callsign to connect to a dx spot server.");
        }

        private void _serverEntry_Click(object sender, EventArgs e)
        {
            if (_serverEntry.Text == "Enter New Server...")
                _serverEntry.Clear();
        }

        private void mainMenu_DropDownOpening(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The local preset connects to port 7300 on this machine instead of a remote server on
        /// port 23.
        /// </summary>
        private void cWSkimmerLocalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dataGridView.Rows.Clear();
            if (_mycall.Text.Length > 0)
                ConnectToDXSpotServer("localhost", 7300, _mycall.Text);
            else
                MessageBox.Show("Please enter your callsign to connect to a dx spot server.");
        }
    }
}
