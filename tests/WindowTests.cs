/*
 * Each tool window is checked against an in-process StationServer reached over loopback. Connect
 * starts the station on two free ports, can hook up VoIP first, and builds a RadioClient that logs
 * in when the station sends its ID. It lets the test wire its windows before it connects, then
 * waits for RadioOpen. Tests then press named controls and poll with Until, which pumps this
 * thread's messages, until the window shows the expected state. Rows and files a test adds to
 * shared state are removed in finally blocks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using IXVALIN;
using Station;
using Xunit;

namespace RCFgui_Test.Tests
{
    /// <summary>
    /// The tool windows MainForm creates, driven through their own controls (found by the names
    /// their InitializeComponent gives them), under Xvfb.
    /// </summary>
    [Collection("UserData")]
    public class WindowTests
    {
        /// <summary>
        /// The database shared by the whole collection, so rows a test inserts stay visible to
        /// later tests unless that test deletes them.
        /// </summary>
        private readonly DatabaseFixture _f;

        public WindowTests(DatabaseFixture fixture)
        {
            _f = fixture;
        }

        /// <summary>
        /// Searches child controls recursively and takes the first match; a missing name throws on
        /// the index, and a control of another type throws on the cast.
        /// </summary>
        private static T Find<T>(Control window, string name) where T : Control
        {
            return (T)window.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Pumps the window's messages (the client's events reach it by BeginInvoke) until the
        /// condition holds, for at most 10 s.
        /// </summary>
        private static bool Until(Func<bool> condition)
        {
            // The deadline is wall-clock; with 20 ms sleeps this allows roughly 500 passes.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            // Checked once more after the loop, so a condition that became true during the last
            // pass still counts.
            return condition();
        }

        /// <summary>
        /// The station stand-in on free loopback ports and a client of it; the client logs in as
        /// MainForm does, when the station shows its ID. Before connecting, init wires windows
        /// (after voip, given the station's VoIP port, has connected).
        /// </summary>
        private static StationServer Connect(out RadioClient client, Action<RadioClient> init, Action<int> voip = null)
        {
            // Index 0 becomes the station's control port and index 1 its VoIP port, as passed to
            // Start and to voip.
            int[] ports = new int[2];
            for (int i = 0; i < 2; i++)
            {
                // Binding port 0 lets the OS choose a free port, which is read back and released
                // so the station can bind it.
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                ports[i] = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }
            StationServer station = new StationServer("user", "pass");
            // Start reports whether the station came up on both ports; the test fails here
            // otherwise.
            Assert.True(station.Start(ports[0], ports[1]));
            if (voip != null)
                voip(ports[1]);
            RadioClient c = client = new RadioClient();
            bool open = false;
            // Subscribed before Connect, so an ID the station sends right after the link opens
            // still triggers the login; the station was given "pass" in clear, and the client
            // sends its md5.
            c.ServerID += (s, e) => c.Login("user", RalsaRex.API.md5("pass"));
            c.RadioOpen += (s, e) => open = true;
            // Runs before Connect so the windows subscribe before the first events arrive.
            init(c);
            Assert.True(c.Connect("127.0.0.1", ports[0]));
            Assert.True(Until(() => open));
            // The caller disposes the station through using; the client comes back through the out
            // parameter.
            return station;
        }

        [Fact]
        public void LobbyListsTheRemotesFavouritesFirstAndConnectRequestCarriesTheSelectedOne()
        {
            string[] cols = { "id", "name", "radio", "city", "country", "domain", "port", "voipport", "unicode", "fav" };
            _f.Db.Insert("remotes", cols, new[] { "7", "Valley", "K3", "Boulder", "USA", "localhost", "4625", "13", "0", "0" });
            // Seaside has the higher id but fav set to 1, so it must come first; its unicode is 1
            // while Valley's is 0.
            _f.Db.Insert("remotes", cols, new[] { "8", "Seaside", "FT-991", "Brest", "France", "127.0.0.1", "4525", "4526", "1", "1" });

            using (LobbyWindow lobby = new LobbyWindow())
            {
                lobby.Init(null, _f.Db);
                lobby.Show();
                DataGridView grid = Find<DataGridView>(lobby, "dataGridView");
                // Compared with the full table count, because the shared database may already hold
                // other remotes.
                Assert.Equal(_f.Db.Count("remotes", null), grid.Rows.Count);
                // The location column joins city and country with ", ", and the host column joins
                // domain and port with ":".
                Assert.Equal(new object[] { "Seaside", "FT-991", "Brest, France", "127.0.0.1:4525" },
                    new[] { grid.Rows[0].Cells["name"].Value, grid.Rows[0].Cells["radio"].Value, grid.Rows[0].Cells["location"].Value, grid.Rows[0].Cells["host"].Value });

                string request = null;
                // Records the lobby's properties as they stand when the event fires, joined with
                // "|" so a single string comparison checks them all.
                lobby.ConnectRequest += (sender, e) => request = String.Join("|", lobby.OrbId, lobby.RemoteName, lobby.Host, lobby.Port, lobby.VoipPort, lobby.Unicode);
                // Leaves Valley as the only selected row, so the request must carry Valley's data
                // and not the first row's.
                foreach (DataGridViewRow row in grid.Rows)
                    row.Selected = (string)row.Cells["name"].Value == "Valley";
                Find<Button>(lobby, "buttonConnect").PerformClick();
                // Valley's row traced through: id 7, domain localhost, port 4625, voipport 13, and
                // unicode "0" read as False.
                Assert.Equal("7|Valley|localhost|4625|13|False", request);
            }
        }

        [Fact]
        public void ActivityLogShowsTheStationsEventsAndClears()
        {
            using (ActivityLogWindow log = new ActivityLogWindow())
            {
                log.Show();
                RadioClient client;
                using (Connect(out client, c => log.Init(c)))
                {
                    TextBox text = Find<TextBox>(log, "textBox");
                    // Sent through the station, which relays the change back; the log then shows
                    // "TX on".
                    client.SetButton("TX", "1");
                    Assert.True(Until(() => text.Text.Contains("TX on")), text.Text);
                    // Each entry starts with an hh:mm:ss time and two spaces, and "Connected"
                    // comes before "Logged in".
                    Assert.Matches(@"^\d\d:\d\d:\d\d  Connected\r?\n\d\d:\d\d:\d\d  Logged in", text.Text);
                    Assert.Contains("Last tuned by: user", text.Text);
                    // Clear empties the text box straight away, without waiting for any event.
                    log.Clear();
                    Assert.Equal("", text.Text);
                    client.Disconnect();
                }
            }
        }

        [Fact]
        public void WindowsNotYetShownKeepWhatArrives()
        {
            // Auto-hidden in the default layout, these windows get the station's updates before
            // they are first shown.
            using (ActivityLogWindow log = new ActivityLogWindow())
            using (MemoriesWindow memories = new MemoriesWindow())
            using (CWKeyingWindow cw = new CWKeyingWindow())
            {
                RadioClient client;
                // Init only, never Show, so none of these windows has a handle when the events
                // arrive.
                using (Connect(out client, c => { log.Init(c); memories.Init(null, c); cw.Init(c); }))
                {
                    client.SetButton("TX", "1");
                    client.SetButton("TX", "0");
                    // MainApp hands on the paddle's decoded text from the keyer's thread.
                    new System.Threading.Thread(() => cw.UpdateTextBoxInQueue("CQ ")).Start();
                    TextBox text = Find<TextBox>(log, "textBox"), sent = Find<TextBox>(cw, "textBoxSent");
                    DataGridView grid = Find<DataGridView>(memories, "dataGridView");
                    // Passing the current texts as the message shows which of the three conditions
                    // was still unmet on timeout.
                    Assert.True(Until(() => text.Text.Contains("TX off") && grid.Rows.Count == 50 && sent.Text == "CQ "), text.Text + grid.Rows.Count + sent.Text);
                    Assert.Matches(@"(?s)Connected.*Logged in.*TX on.*TX off", text.Text);
                    // 60 records at 50 rows per page give 2 pages, and the grid holds the first
                    // 50.
                    Assert.Equal("Records: 60, Pages: 2, Page: 1", Find<ToolStrip>(memories, "toolStrip2").Items["toolStripLabel1"].Text);
                    // In frequency order (the station's memories lie 5 kHz apart).
                    double[] freqs = grid.Rows.Cast<DataGridViewRow>().Select(r => (double)r.Cells["freq"].Value).ToArray();
                    // Equal to the same values sorted ascending, meaning the grid arrived in
                    // frequency order.
                    Assert.Equal(freqs.OrderBy(f => f), freqs);
                    // The freq header also shows an ascending sort glyph.
                    Assert.Equal(SortOrder.Ascending, grid.Columns["freq"].HeaderCell.SortGlyphDirection);
                    client.Disconnect();
                }
            }
        }

        [Fact]
        public void NumberPadSendsTheTypedFrequencyInItsUnitAndTheBandButtonsTuneTheBand()
        {
            using (NumBandPadWindow pad = new NumBandPadWindow())
            {
                pad.Show();
                RadioClient client;
                using (Connect(out client, c => pad.Init(c)))
                {
                    // The pad starts in kHz, which sets how typed digits are scaled.
                    Assert.Equal("kHz", pad.NumberPadFreqFormat());
                    // Types 7074.5; in kHz that is 7074.5 × 1000 = 7074500 Hz, the value the
                    // station must report.
                    foreach (string key in new[] { "7", "0", "7", "4", "Point", "5" })
                        Find<Button>(pad, "button" + key).PerformClick();
                    Find<Button>(pad, "buttonEnter").PerformClick();
                    Assert.True(Until(() => client.GetFrequency() == "7074500"), client.GetFrequency());
                    // After Enter the pad clears its entry field.
                    Assert.Equal("", Find<TextBox>(pad, "textBoxFreq").Text);

                    Find<Button>(pad, "buttonBand15").PerformClick();
                    Assert.True(Until(() => client.GetBand() == "15"), client.GetBand());
                    client.Disconnect();
                }
            }
        }

        /// <summary>
        /// From the station's second page, Local shows the local memories from their first page;
        /// back on the station's, Clone of the selected memory with none selected, or none there,
        /// stores nothing.
        /// </summary>
        [Fact]
        public void MemoriesShowTheOtherSourceFromItsFirstPageAndCloneOnlyASelectedMemory()
        {
            string[] cols = { "name", "description", "frequency", "mode", "filter", "ctcss", "dcs", "rptOff", "rptShift" };
            // Keyed on frequency, so a row left by an earlier run is updated, not duplicated, and
            // the local list has at least one memory.
            _f.Db.UpdateOrInsert("memories", cols, new[] { "30m", "10.133 MHz", "10133000", "CW", "", "", "", "", "" }, "frequency = '10133000'");
            // Counted after the insert; the local view and the clone checks below are both
            // measured against it.
            int local = _f.Db.Count("memories", null);
            try
            {
                using (MemoriesWindow memories = new MemoriesWindow())
                {
                    memories.Show();
                    RadioClient client;
                    using (Connect(out client, c => memories.Init(_f.Db, c)))
                    {
                        DataGridView grid = Find<DataGridView>(memories, "dataGridView");
                        ToolStrip tools = Find<ToolStrip>(memories, "toolStrip1"), paging = Find<ToolStrip>(memories, "toolStrip2");
                        ToolStripItemCollection source = ((ToolStripDropDownButton)tools.Items["toolStripDropDownButton1"]).DropDownItems;
                        Func<string> status = () => paging.Items["toolStripLabel1"].Text;
                        Assert.True(Until(() => grid.Rows.Count == 50), status());
                        // Moves to the next page, which holds the remaining 60 − 50 = 10 station
                        // memories.
                        paging.Items["toolStripButton2"].PerformClick();
                        Assert.True(Until(() => status() == "Records: 60, Pages: 2, Page: 2" && grid.Rows.Count == 10), status());

                        // Switching source resets to page 1; the status expects all local memories
                        // to fit on one page.
                        source["localMemoriesToolStripMenuItem"].PerformClick();
                        Assert.Equal(local, grid.Rows.Count);
                        Assert.Equal("Records: " + local + ", Pages: 1, Page: 1", status());

                        // Returning to the station's memories again starts from page 1 with 50
                        // rows.
                        source["remoteMemoriesToolStripMenuItem"].PerformClick();
                        Assert.True(Until(() => grid.Rows.Count == 50), status());
                        ((ToolStripComboBox)tools.Items["toolStripComboBoxCloneMode"]).SelectedIndex = 0; // Selected Memory
                        // The first Clone runs with rows present but none selected, the second
                        // with the grid empty.
                        grid.ClearSelection();
                        tools.Items["toolStripButtonClone"].PerformClick();
                        grid.Rows.Clear();
                        tools.Items["toolStripButtonClone"].PerformClick();
                        // Neither Clone added a row to the local table.
                        Assert.Equal(local, _f.Db.Count("memories", null));
                        client.Disconnect();
                    }
                }
            }
            finally
            {
                // Runs even if an assertion fails, so the shared database loses this test's
                // memory.
                _f.Db.Delete("memories", "frequency='10133000'");
            }
        }

        /// <summary>
        /// The VoIP bar takes the station's audio meters before it has a window (as on a page not
        /// yet shown); once shown, its level meter moves.
        /// </summary>
        [Fact]
        public void VoipBarMetersMoveOnceShownAfterAudioCameBefore()
        {
            using (VoipControl bar = new VoipControl())
            using (ObviTix.VoipClient voip = new ObviTix.VoipClient(ObviTix.VoipAudioDevice.WaveDeviceType.WaveFunc))
            using (Form form = new Form())
            {
                // meters is raised on the audio device's thread, hence Interlocked; moved is only
                // touched on the UI thread.
                int meters = 0, moved = 0;
                voip.AudioDevice.PostVolumeMeter += (sender, e) => System.Threading.Interlocked.Increment(ref meters);
                RadioClient client;
                using (Connect(out client, c => bar.Init(voip, c), port =>
                {
                    // Runs from Connect after the station is up and before the radio client
                    // exists, with the station's VoIP port.
                    voip.SetDevices("Sound stand-in 0", "Sound stand-in 0");
                    voip.Username = "user";
                    voip.Password = RalsaRex.API.md5("pass");
                    Assert.True(voip.Connect("127.0.0.1", port));
                }))
                {
                    // SpinUntil does not pump messages; none are needed here, since the bar has no
                    // window yet, and more than 20 meter events within 10 s show audio is flowing.
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => meters > 20, 10000), "no audio");
                    // Confirms the audio came in while the bar had no handle.
                    Assert.False(bar.IsHandleCreated);
                    form.Controls.Add(bar);
                    form.Show();
                    // Subscribed only after Show, so any invalidation counted comes from the shown
                    // meter being redrawn.
                    Find<NAudio.Gui.VolumeMeter>(bar, "volumeMeter").Invalidated += (sender, e) => moved++;
                    Assert.True(Until(() => moved > 0));
                    client.Disconnect();
                    // The VoIP link is separate from the radio client and is closed on its own.
                    voip.Disconnect();
                }
            }
        }

        [Fact]
        public void ChatSendsTheTypedLineAndShowsWhatTheStationRelays()
        {
            using (ChatWindow chat = new ChatWindow())
            {
                chat.Show();
                RadioClient client;
                using (Connect(out client, c => chat.Init(null, c, null)))
                {
                    // The trailing space is typed on purpose; the relayed line must come back
                    // without it.
                    Find<TextBox>(chat, "textBoxSend").Text = "hello all ";
                    Find<Button>(chat, "buttonSend").PerformClick();
                    TextBox text = Find<TextBox>(chat, "textBoxChat");
                    // Expects two spaces before the user's name and a line break after the text.
                    Assert.True(Until(() => text.Text.Contains("  user: hello all" + Environment.NewLine)), text.Text);
                    // The send box is cleared once the line has gone out.
                    Assert.Equal("", Find<TextBox>(chat, "textBoxSend").Text);
                    client.Disconnect();
                }
            }
        }

        [Fact]
        public void CwKeyingSendsAMacroWithTheDetailsFilledIn()
        {
            // Each line holds a button label, a comma, and macro text with placeholders in braces.
            File.WriteAllText(MainApp.CWMacroFile, "CQ,CQ DE {MYCALL} {NAME} K" + Environment.NewLine + "73,73 {DXCALL}");
            // Judging by the expected output, the first field fills {MYCALL} and the third fills
            // {NAME}.
            File.WriteAllText(MainApp.CWUserDetailsFile, "N0CALL,DL1ABC,BOB,,,");
            try
            {
                using (CWKeyingWindow cw = new CWKeyingWindow())
                {
                    cw.Show();
                    RadioClient client;
                    using (Connect(out client, c => cw.Init(c)))
                    {
                        Control macros = Find<FlowLayoutPanel>(cw, "panelMacros");
                        // The buttons are labelled with the first field of each macro line, in
                        // file order.
                        Assert.Equal("CQ 73", macros.Controls[0].Text + " " + macros.Controls[1].Text);
                        // The macro panel stays disabled until the connection is up.
                        Assert.True(Until(() => macros.Enabled));
                        ((Button)macros.Controls[0]).PerformClick();
                        // The CW message reaching the station has every placeholder replaced.
                        Assert.True(Until(() => client.RadioState.message["CW"] == "CQ DE N0CALL BOB K"), client.RadioState.message["CW"]);
                        // The sent box shows the same text followed by a space.
                        Assert.Equal("CQ DE N0CALL BOB K ", Find<TextBox>(cw, "textBoxSent").Text);
                        client.Disconnect();
                    }
                }
            }
            finally
            {
                // The files sit under the temporary data folder and are removed even if the test
                // fails.
                File.Delete(MainApp.CWMacroFile);
                File.Delete(MainApp.CWUserDetailsFile);
            }
        }

        [Fact]
        public void AntennaSwitchShowsTheStationsAntennaAndAnotherUsersChoiceInGreen()
        {
            using (AntennaSwitchWindow antennas = new AntennaSwitchWindow())
            {
                antennas.Show();
                RadioClient client;
                using (Connect(out client, c => antennas.Init(c)))
                {
                    // The buttons drawn green, as Mono paints them.
                    Control panel = Find<FlowLayoutPanel>(antennas, "panelContainer");
                    // Renders the control offscreen and samples pixel (2,2), inside its border, to
                    // get the colour actually painted.
                    Func<Control, Color> drawn = b => { using (Bitmap bmp = new Bitmap(b.Width, b.Height)) { b.DrawToBitmap(bmp, new Rectangle(Point.Empty, b.Size)); return bmp.GetPixel(2, 2); } };
                    // Compared by ARGB because Color equality also compares names, so a plain
                    // LightGreen would not equal a painted pixel of the same colour.
                    Func<string> green = () => string.Join(",", panel.Controls.Cast<Control>().Where(b => drawn(b).ToArgb() == Color.LightGreen.ToArgb()).Select(b => b.Text));
                    // At first only the station's current antenna, Beam, is drawn green.
                    Assert.True(Until(() => green() == "Beam"), green());
                    // The button the user clicked last keeps the focus while another user's choice
                    // comes back from the station.
                    panel.Controls[2].Select();
                    // Sent as though from another user; once the station relays it, Dipole alone
                    // is green and Beam is no longer highlighted.
                    client.SetSwitchButton("Dipole", "1");
                    Assert.True(Until(() => green() == "Dipole"), green());
                    client.Disconnect();
                }
            }
        }

        [Fact]
        public void RotatorPanelIsToldOfTheConnection()
        {
            using (FlashRotatorControlWindow rotator = new FlashRotatorControlWindow())
            {
                rotator.Show();
                RadioClient client;
                using (Connect(out client, c => rotator.Init(c)))
                {
                    // The Flash stand-in lists the calls it got.
                    ListBox panel = (ListBox)Find<Control>(rotator, "axShockwaveFlash1").Controls[0];
                    // Each item the panel lists is one call, joined with newlines for the check
                    // and the failure message.
                    Func<string> calls = () => string.Join("\n", panel.Items.Cast<object>());
                    Assert.True(Until(() => calls().Contains("SetConnected: 1") && calls().Contains("SetEnabled: 0")), calls());
                    client.Disconnect();
                }
            }
        }

        /// <summary>
        /// The client connects before the radio panel has reported it is ready: that call only
        /// goes to the debug log, and no message box holds the window.
        /// </summary>
        [Fact]
        public void RadioWindowLogsACallBeforeThePanelIsReadyWithoutAMessageBox()
        {
            // Both counters are checked only after the window has been disposed.
            int boxes = 0;
            string notes = "";
            // A message box runs its own loop on this thread: the timer closes any and counts it.
            using (Timer timer = new Timer { Interval = 100 })
            using (FlashRadioControlWindow radio = new FlashRadioControlWindow())
            {
                timer.Tick += (sender, e) =>
                {
                    // Matched by type name, because that type is not public; ToList takes a copy
                    // first, since closing a form changes OpenForms.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        boxes++;
                        box.Close();
                    }
                };
                timer.Start();
                // Collects each DebugInfo sender as one line, to check what went to the log.
                radio.DebugInfo += (sender, e) => notes += sender + "\n";
                RadioClient client;
                // Shown, its panel comes up only once this thread takes messages again.
                using (Connect(out client, c => { radio.Show(); radio.Init(c, null); }))
                {
                    // Pumping lets the panel come up; the Connected call that arrived earlier ends
                    // up in the debug log.
                    Assert.True(Until(() => radio.IsFlashReady));
                    client.Disconnect();
                }
            }
            Assert.Equal(0, boxes);
            Assert.Contains("ExternalCalledWhenNotReady: Connected", notes);
        }

        /// <summary>
        /// The station ends the link within milliseconds of the connect, before the radio window
        /// has taken the Connected event on its thread: the window still closes, which ends the
        /// connection in MainForm.
        /// </summary>
        [Fact]
        public void RadioWindowClosesForALinkEndedBeforeItSawTheConnect()
        {
            // A bare listener instead of StationServer, so the accepted link can be closed before
            // any exchange.
            TcpListener station = new TcpListener(IPAddress.Loopback, 0);
            station.Start();
            using (FlashRadioControlWindow radio = new FlashRadioControlWindow())
            {
                radio.Show();
                // The panel is ready before Init, so only the timing of the connect and the close
                // is being tested.
                Assert.True(Until(() => radio.IsFlashReady));
                RadioClient client = new RadioClient();
                radio.Init(client, null);
                // MainForm connects from a worker thread; this thread takes no message meanwhile.
                System.Threading.Thread connect = new System.Threading.Thread(() => client.Connect("127.0.0.1", ((IPEndPoint)station.LocalEndpoint).Port));
                connect.Start();
                // Blocks until the client connects, then closes that link at once.
                station.AcceptTcpClient().Close();
                // Connect has returned, but this thread has still not pumped any message.
                connect.Join();
                // Waits without pumping until the client sees the link is closed.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => !client.IsConnected, 5000));
                // Pumping now delivers both the connect and the close; the window must dispose of
                // itself.
                Assert.True(Until(() => radio.IsDisposed));
            }
            // The listener is stopped only after the window has closed.
            station.Stop();
        }
    }
}
