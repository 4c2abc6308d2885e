/*
 * Docked window that shows one amplifier's state as reported by a radio client. Init subscribes to
 * the client's amp events, and each handler passes the event's item and data strings to a Set
 * method; that method re-posts itself to the UI thread with BeginInvoke, then updates meters,
 * labels, check boxes or the caption. Meter panels start hidden and each appears when its first
 * reading arrives, unless a fault is showing; a fault message hides them, shows the fault text and
 * starts a background thread that flashes the window red. The Operate, Standby and PWR controls
 * only send requests through the client, and their displayed state changes only when the amp
 * reports back. RemoveEvents runs on closing and at the start of Init; it detaches the handlers
 * and returns the window to its disconnected look through DisableGUI.
 */
using System;
using WeifenLuo.WinFormsUI.Docking;
using System.Resources;
using IXVALIN;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using IXVALIN.Gui;

namespace RCFgui_Test
{
    public partial class AmpControlWindow : DockContent
    {
        /// <summary>
        /// True only when the form is neither disposed nor disposing and already has a window
        /// handle, so BeginInvoke has a target. Every public Set method drops its update silently
        /// when this is false.
        /// </summary>
        public bool IsSafeToInvoke
        {
            get
            {
                try
                {
                    // An exception while reading these properties is treated the same as an
                    // unusable window.
                    return !IsDisposed && !Disposing && IsHandleCreated;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Client whose events are attached, replaced by Init. The click handlers send button
        /// requests through it.
        /// </summary>
        private IXVALIN.RadioClient _client;
        /// <summary>
        /// Guards against double subscription: Init attaches only when this is false, and
        /// RemoveEvents detaches only when it is true, so each handler runs at most once per raised
        /// event.
        /// </summary>
        private bool eventsAttached = false;
        /// <summary>
        /// Non-null while a flash thread may be running; cleared on the UI thread when that thread
        /// finishes, and by ClearFlashingFault and DisableGUI.
        /// </summary>
        private Thread _threadFaulted = null;
        /// <summary>
        /// Set by AmpFaulted and cleared by ClearFlashingFault and DisableGUI. While it is true,
        /// SetMeter still updates values and labels, but a hidden meter panel stays hidden when its
        /// reading arrives.
        /// </summary>
        private bool _ampFaulted = false;
        /// <summary>
        /// Set once a Ready or WarmUp status arrives. The resize handler toggles panelReady only
        /// after one of these is true, so for an amp that never reports either, resizing never
        /// shows the panel.
        /// </summary>
        private bool hasReady = false;
        private bool hasWarmup = false;

        /// <summary>
        /// Builds the controls and puts them straight into the disconnected state, so nothing but
        /// the placeholder label shows until the amp is enabled.
        /// </summary>
        public AmpControlWindow()
        {
            InitializeComponent();

            DisableGUI();

            FormClosing += new FormClosingEventHandler(AmpControlWindow_FormClosing);
            Resize += new EventHandler(AmpControlWindow_Resize);
        }

        /// <summary>
        /// Hides the frequency label when the window is narrower than 316 pixels and the ready
        /// panel when it is narrower than 230. For example, at width 250 the frequency is hidden
        /// but panelReady stays visible if Ready or WarmUp has been reported.
        /// </summary>
        private void AmpControlWindow_Resize(object sender, EventArgs e)
        {
            int width = Width;
            if (width < 316)
                _frequency.Visible = false;
            else
                _frequency.Visible = true;
            if (hasReady || hasWarmup)
            {
                if ( width < 230)
                    panelReady.Visible = false;
                else
                    panelReady.Visible = true;
            }
        }

        /// <summary>
        /// Detaching here stops the client from calling into a window that is being torn down.
        /// </summary>
        private void AmpControlWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            RemoveEvents();
        }

        /// <summary>
        /// Attaches this window to a client. It can be called again with another client: the
        /// earlier subscription is removed first and the GUI is reset until the new amp reports as
        /// enabled.
        /// </summary>
        public void Init(IXVALIN.RadioClient client)
        {
            // RemoveEvents works on the current _client, so it must run before the field is
            // replaced; otherwise the old client's handlers would stay attached.
            RemoveEvents();

            _client = client;
            // The updates need a window handle, which an auto-hidden window on Mono only gets
            // when it is shown.
            if (!IsHandleCreated) CreateHandle();

            // All ten events are attached together and the flag is set only afterwards, so
            // RemoveEvents detaches the same set.
            if (eventsAttached == false)
            {
                _client.Disconnected +=
                    new EventHandler(_client_Disconnected);

                _client.AmpEnabled +=
                    new ItemDataEventHandler(_client_AmpEnabled);

                _client.AmpName +=
                   new ItemDataEventHandler(_client_AmpName);
                _client.AmpFrequency +=
                    new ItemDataEventHandler(_client_AmpFrequency);

                _client.AmpButton +=
                    new ItemDataEventHandler(_client_AmpButton);
                _client.AmpDropdown +=
                    new ItemDataEventHandler(_client_AmpDropdown);
                _client.AmpRange +=
                    new ItemDataEventHandler(_client_AmpRange);
                _client.AmpSlider +=
                    new ItemDataEventHandler(_client_AmpSlider);
                _client.AmpStatus +=
                    new ItemDataEventHandler(_client_AmpStatus);
                _client.AmpMessage +=
                    new ItemDataEventHandler(_client_AmpMessage);

                eventsAttached = true;
            }
        }

        /// <summary>
        /// Enabling only reveals the outer panel; each meter inside still waits for its own first
        /// reading.
        /// </summary>
        void _client_AmpEnabled(object sender, ItemDataEventArgs e)
        {
            EnableGUI();
        }

        private void _client_Disconnected(object sender, EventArgs e)
        {
            DisableGUI();
        }

        /// <summary>
        /// Name and frequency events carry their value in Data, which is passed for both
        /// parameters; the Set methods read only the second.
        /// </summary>
        void _client_AmpName(object sender, ItemDataEventArgs e)
        {
            SetName(e.Data, e.Data);
        }

        void _client_AmpFrequency(object sender, ItemDataEventArgs e)
        {
            SetFrequency(e.Data, e.Data);
        }

        void _client_AmpMessage(object sender, ItemDataEventArgs e)
        {
            SetMessage(e.Item, e.Data);
        }

        void _client_AmpStatus(object sender, ItemDataEventArgs e)
        {
            SetStatus(e.Item, e.Data);
        }

        void _client_AmpRange(object sender, ItemDataEventArgs e)
        {
            SetRange(e.Item, e.Data);
        }

        void _client_AmpSlider(object sender, ItemDataEventArgs e)
        {
            SetMeter(e.Item, e.Data);
        }

        void _client_AmpDropdown(object sender, ItemDataEventArgs e)
        {
        }

        void _client_AmpButton(object sender, ItemDataEventArgs e)
        {
            SetButton(e.Item, e.Data);
        }

        /// <summary>
        /// Clears the flag before unsubscribing. Removing with new delegate instances works because
        /// delegates compare equal by target and method. DisableGUI runs even when nothing was
        /// attached, so this also works as a plain reset.
        /// </summary>
        public void RemoveEvents()
        {
            if (_client != null && eventsAttached == true)
            {
                eventsAttached = false;
                _client.Disconnected -=
                    new EventHandler(_client_Disconnected);

                _client.AmpEnabled -=
                    new ItemDataEventHandler(_client_AmpEnabled);

                _client.AmpName -=
                   new ItemDataEventHandler(_client_AmpName);
                _client.AmpFrequency -=
                    new ItemDataEventHandler(_client_AmpFrequency);

                _client.AmpButton -=
                    new ItemDataEventHandler(_client_AmpButton);
                _client.AmpDropdown -=
                    new ItemDataEventHandler(_client_AmpDropdown);
                _client.AmpRange -=
                    new ItemDataEventHandler(_client_AmpRange);
                _client.AmpSlider -=
                    new ItemDataEventHandler(_client_AmpSlider);
                _client.AmpStatus -=
                    new ItemDataEventHandler(_client_AmpStatus);
                _client.AmpMessage -=
                    new ItemDataEventHandler(_client_AmpMessage);
            }

            DisableGUI();
        }

        /// <summary>
        /// Resets the window to its disconnected state. When called off the UI thread it posts
        /// itself and returns at once, so the reset happens later.
        /// </summary>
        private void DisableGUI()
        {
            if (InvokeRequired)
                BeginInvoke(new FuncParameterDelegate(DisableGUI));
            else
            {
                this.hasReady = false;
                this.hasWarmup = false;
                // A fault still shown when the link ended does not keep the meters hidden on the
                // next connection.
                this._ampFaulted = false;
                this.Text = "Amp";
                // With panelControls hidden, the "Not Available On Remote" label that fills the
                // same area behind it shows instead.
                panelControls.Visible = false;

                _frequency.Text = "";
                _faults.Text = "";
                _faults.Visible = false;
                panelIP.Visible = false;
                panelIG.Visible = false;
                panelVSWR.Visible = false;
                panelREFL.Visible = false;
                panelFWD.Visible = false;
                panelReady.Visible = false;

                // The flash thread is stopped and the field cleared, so the next AmpFaulted starts
                // a new thread instead of seeing a stale one.
                if (this._threadFaulted != null && this._threadFaulted.IsAlive)
                    this._threadFaulted.Abort();
                this._threadFaulted = null;
                SetColor(this, SystemColors.Control);
            }
        }

        /// <summary>
        /// Shows only the outer panel; the meters, fault text and ready panel keep the visibility
        /// DisableGUI or later updates gave them.
        /// </summary>
        private void EnableGUI()
        {
            if (InvokeRequired)
                BeginInvoke(new FuncParameterDelegate(EnableGUI));
            else
            {
                panelControls.Visible = true;
            }
        }

        /// <summary>
        /// Marshals onto the bar's own thread, then sets the bar's background and foreground
        /// colours together.
        /// </summary>
        private void SetColor(ProgressBar bar, Color back, Color fore)
        {
            if (bar.InvokeRequired)
                bar.BeginInvoke(
                    new ProgressBarColorColorParameterDelegate(SetColor),
                    new object[] { bar, back, fore });
            else
            {
                bar.BackColor = back;
                bar.ForeColor = fore;
            }
        }

        /// <summary>
        /// Puts the amp's reported name in the caption; data "X" gives "Amp (X)". DisableGUI puts
        /// back the plain "Amp".
        /// </summary>
        public void SetName(string item, string data)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                    BeginInvoke(new StringStringParameterDelegate(SetName),
                        new object[] { item, data });
                else
                {
                    this.Text = "Amp (" + data + ")";
                }
            }
        }

        /// <summary>
        /// Divides the reported value by 1000 and rounds to a whole number with Math.Round's
        /// default banker's rounding. For example, "14250000" becomes "14250 kHz", and 14250500
        /// (14250.5) also rounds to 14250. Text that does not parse leaves the label unchanged.
        /// </summary>
        public void SetFrequency(string item, string data)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                    BeginInvoke(new StringStringParameterDelegate(SetFrequency),
                        new object[] { item, data });
                else
                {
                    double freq = 0.0;
                    if (double.TryParse(data, out freq))
                    {
                        freq /= 1000.0;
                        _frequency.Text = (Math.Round(freq,0)).ToString() + " kHz";
                    }
                }
            }

        }

        /// <summary>
        /// Mirrors the amp's OPER and PWR button states; any other item is ignored.
        /// </summary>
        public void SetButton(string item, string data)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                    BeginInvoke(new StringStringParameterDelegate(SetButton),
                        new object[] { item, data });
                else
                {
                    if (item == "OPER")
                    {
                        // Going to operate clears any fault flash and hides the fault text. The
                        // active choice is shown bold, dark green for Operate and dark red for
                        // Standby.
                        if (IXVALIN.Numeric.ToBool(data))
                        {
                            ClearFlashingFault();
                            _faults.Visible = false;
                            _operate.Checked = true;
                            _standby.Checked = false;
                            Utils.SetFont(_operate, new Font(FontFamily.GenericSansSerif,
                                _operate.Font.Size, FontStyle.Bold));
                            Utils.SetFont(_standby, new Font(FontFamily.GenericSansSerif,
                                _standby.Font.Size, FontStyle.Regular));
                            _operate.ForeColor = Color.DarkGreen;
                            _standby.ForeColor = Color.Black;
                        }
                        else
                        {
                            _standby.Checked = true;
                            _operate.Checked = false;
                            Utils.SetFont(_operate, new Font(FontFamily.GenericSansSerif,
                                _operate.Font.Size, FontStyle.Regular));
                            Utils.SetFont(_standby, new Font(FontFamily.GenericSansSerif,
                                _standby.Font.Size, FontStyle.Bold));
                            _operate.ForeColor = Color.Black;
                            _standby.ForeColor = Color.DarkRed;
                        }
                    }
                    else if (item == "PWR")
                    {
                        _pwr.Checked = IXVALIN.Numeric.ToBool(data);
                    }
                }
            }
        }

        /// <summary>
        /// Expects data as "min,max". Only PowerOut is handled: it sets the forward power bar's
        /// range and green colours, then picks overload and warning thresholds from the new
        /// maximum, testing the largest bracket first.
        /// </summary>
        public void SetRange(string item, string data)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                    BeginInvoke(new StringStringParameterDelegate(SetRange),
                        new object[] { item, data });
                else
                {
                    string[] parts = data.Split(',');
                    if (item == "PowerOut")
                    {
                        _fwd.Minimum = Int32.Parse(parts[0]);
                        _fwd.Maximum = Int32.Parse(parts[1]);
                        SetColor(_fwd, Color.ForestGreen, Color.GreenYellow);
                        // 1.5kw
                        if (_fwd.Maximum >= 1500)
                        {
                            _fwd.SetOverload(Color.Red, Color.DarkRed, 1500);
                            _fwd.SetWarning(Color.Yellow, Color.DarkGoldenrod, 1300);

                        }
                        // 1.2kw
                        else if (_fwd.Maximum >= 1200)
                        {
                            _fwd.SetOverload(Color.Red, Color.DarkRed, 1100);
                            _fwd.SetWarning(Color.Yellow, Color.DarkGoldenrod, 1000);

                        }
                        // 1.0kw
                        else if (_fwd.Maximum >= 1000)
                        {
                            _fwd.SetOverload(Color.Red, Color.DarkRed, 900);
                            _fwd.SetWarning(Color.Yellow, Color.DarkGoldenrod, 800);
                        }
                        // 700w
                        else if (_fwd.Maximum >= 700)
                        {
                            _fwd.SetOverload(Color.Red, Color.DarkRed, 600);
                            _fwd.SetWarning(Color.Yellow, Color.DarkGoldenrod, 500);
                        }
                        // 200w
                        else if (_fwd.Maximum >= 200)
                        {
                            _fwd.SetOverload(Color.Red, Color.DarkRed, 200);
                            _fwd.SetWarning(Color.Yellow, Color.DarkGoldenrod, 150);
                        }
                        // 100w
                        else if (_fwd.Maximum >= 100)
                        {
                            _fwd.SetOverload(Color.Red, Color.DarkRed, 100);
                            _fwd.SetWarning(Color.Yellow, Color.DarkGoldenrod, 75);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the meter name. Each branch parses the value, writes the text label, caps
        /// the value at the bar's maximum and sets the bar. On a panel's first reading it shows the
        /// panel unless a fault is active.
        /// </summary>
        public void SetMeter(string item, string data)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                    BeginInvoke(new StringStringParameterDelegate(SetMeter),
                        new object[] { item, data });
                else
                {
                    int ival = 0;
                    double fval = 0f;
                    if (item == "PowerOut")
                    {
                        if (Int32.TryParse(data, out ival))
                        {
                            // Values above 1000 are shown in kW with two decimals: 1534 shows
                            // "1.53 kW", while 1000 still shows "1000 W".
                            if (ival > 1000)
                                labelFwd.Text = (Math.Round(ival / 1000.0, 2)).ToString() + " kW";
                            else
                                labelFwd.Text = ival.ToString() + " W";
                            if (ival > _fwd.Maximum)
                                ival = _fwd.Maximum;
                            _fwd.Value = ival;
                            if (panelFWD.Visible == false)
                            {
                                panelFWD.Visible = !_ampFaulted;
                                // Docked controls are laid out from the back of the z-order, so
                                // sending IP to the back first and FWD last restores the
                                // top-to-bottom order FWD, REFL, VSWR, IG, IP whatever order the
                                // panels appeared in.
                                panelIP.SendToBack();
                                panelIG.SendToBack();
                                panelVSWR.SendToBack();
                                panelREFL.SendToBack();
                                panelFWD.SendToBack();
                            }
                        }
                    }
                    else if (item == "Reflected")
                    {
                        if (Int32.TryParse(data, out ival))
                        {
                            labelRefl.Text = ival.ToString() + " W";
                            if (ival > _refl.Maximum)
                                ival = _refl.Maximum;
                            _refl.Value = ival;
                            if (panelREFL.Visible == false)
                            {
                                panelREFL.Visible = !_ampFaulted;
                                panelIP.SendToBack();
                                panelIG.SendToBack();
                                panelVSWR.SendToBack();
                                panelREFL.SendToBack();
                                panelFWD.SendToBack();
                            }
                        }
                    }
                    else if (item == "VSWR" || item == "SWR")
                    {
                        if (double.TryParse(data, out fval))
                        {
                            // The ratio is scaled by 100 for the bar and clamped at both ends:
                            // 1.85 shows "1.85 to 1" and bar value 185, and anything past the
                            // bar's maximum of 300 pins there.
                            labelVswr.Text = (fval).ToString() + " to 1";
                            ival = (int)Math.Round(fval * 100.0, 0);
                            if (ival > _vswr.Maximum)
                                ival = _vswr.Maximum;
                            if (ival < _vswr.Minimum)
                                ival = _vswr.Minimum;
                            _vswr.Value = ival;

                            if (panelVSWR.Visible == false)
                            {
                                panelVSWR.Visible = !_ampFaulted;
                                panelIP.SendToBack();
                                panelIG.SendToBack();
                                panelVSWR.SendToBack();
                                panelREFL.SendToBack();
                                panelFWD.SendToBack();
                            }
                        }
                    }
                    else if (item == "GridCurrent" || item == "IG")
                    {
                        // The IG panel is shared by grid current (in mA, bar maximum 140) and
                        // voltage (tenths of a volt, maximum 800). Whichever item arrives resets
                        // the name and maximum it needs.
                        if (labelIGName.Text != "IG")
                            labelIGName.Text = "IG";
                        if (_gridcurrent.Maximum != 140)
                            _gridcurrent.Maximum = 140;
                        if (Int32.TryParse(data, out ival))
                        {
                            labelIG.Text = ival.ToString() + " mA";
                            if (ival > _gridcurrent.Maximum)
                                ival = _gridcurrent.Maximum;
                            _gridcurrent.Value = ival;
                            if (panelIG.Visible == false)
                            {
                                panelIG.Visible = !_ampFaulted;
                                panelIP.SendToBack();
                                panelIG.SendToBack();
                                panelVSWR.SendToBack();
                                panelREFL.SendToBack();
                                panelFWD.SendToBack();
                            }

                        }
                    }
                    else if (item == "Voltage")
                    {
                        if (labelIGName.Text != "V")
                            labelIGName.Text = "V";
                        if (_gridcurrent.Maximum != 800)
                            _gridcurrent.Maximum = 800;
                        if (Int32.TryParse(data, out ival))
                        {
                            // Voltage arrives in tenths: 532 shows "53.2 V", and the bar takes the
                            // raw 532 against its maximum of 800.
                            labelIG.Text = (Math.Round(ival / 10.0, 1)).ToString() + " V";
                            if (ival > _gridcurrent.Maximum)
                                ival = _gridcurrent.Maximum;
                            _gridcurrent.Value = ival;
                            if (panelIG.Visible == false)
                            {
                                panelIG.Visible = !_ampFaulted;
                                panelIP.SendToBack();
                                panelIG.SendToBack();
                                panelVSWR.SendToBack();
                                panelREFL.SendToBack();
                                panelFWD.SendToBack();
                            }
                        }
                    }
                    else if (item == "PlateCurrent" || item == "IP")
                    {
                        // Like IG, the IP panel serves plate current (mA, bar maximum 3000) and a
                        // plain current in tenths of an amp (maximum 600).
                        if (labelIPName.Text != "IP")
                            labelIPName.Text = "IP";
                        if (_platecurrent.Maximum != 3000)
                            _platecurrent.Maximum = 3000;
                        if (Int32.TryParse(data, out ival))
                        {
                            // Above 750 mA the label switches to amps with two decimals: 1234
                            // shows "1.23 A", and 750 shows "750 mA".
                            if (ival > 750)
                                labelIP.Text = (Math.Round(ival / 1000.0, 2)).ToString() + " A";
                            else
                                labelIP.Text = ival.ToString() + " mA";
                            if (ival > _platecurrent.Maximum)
                                ival = _platecurrent.Maximum;
                            _platecurrent.Value = ival;
                            if (panelIP.Visible == false)
                            {
                                panelIP.Visible = !_ampFaulted;
                                panelIP.SendToBack();
                                panelIG.SendToBack();
                                panelVSWR.SendToBack();
                                panelREFL.SendToBack();
                                panelFWD.SendToBack();
                            }
                        }
                    }
                    else if (item == "Current")
                    {
                        if (labelIPName.Text != "I")
                            labelIPName.Text = "I";
                        if (_platecurrent.Maximum != 600)
                            _platecurrent.Maximum = 600;
                        if (Int32.TryParse(data, out ival))
                        {
                            // Current arrives in tenths of an amp: 125 shows "12.5 A" and sets the
                            // bar to 125 of 600.
                            labelIP.Text = (Math.Round(ival / 10.0, 1)).ToString() + " A";
                            if (ival > _platecurrent.Maximum)
                                ival = _platecurrent.Maximum;
                            _platecurrent.Value = ival;
                            if (panelIP.Visible == false)
                            {
                                panelIP.Visible = !_ampFaulted;
                                panelIP.SendToBack();
                                panelIG.SendToBack();
                                panelVSWR.SendToBack();
                                panelREFL.SendToBack();
                                panelFWD.SendToBack();
                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Only items whose name starts with "Fault" are handled, and their text always replaces
        /// the fault box contents. A text longer than one character that contains neither "AMP ON"
        /// nor "Powering On" counts as a fault; an empty or one-character text clears the fault
        /// state and hides the box.
        /// </summary>
        public void SetMessage(string item, string data)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                    BeginInvoke(new StringStringParameterDelegate(SetMessage),
                        new object[] { item, data });
                else
                {
                    if (item.StartsWith("Fault"))
                    {
                        _faults.Text = data;
                        if (!data.Contains("AMP ON") && 
                            !data.Contains("Powering On") &&
                            data.Length > 1)
                            AmpFaulted();
                        else
                        {
                            ClearFlashingFault();
                            _faults.Visible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the amp faulted, hides every meter panel and shows the fault text in their place.
        /// Meters come back only after ClearFlashingFault or DisableGUI resets the flag and a new
        /// reading arrives.
        /// </summary>
        private void AmpFaulted()
        {
            _ampFaulted = true;
            panelFWD.Visible = false;
            panelREFL.Visible = false;
            panelVSWR.Visible = false;
            panelIG.Visible = false;
            panelIP.Visible = false;
            _faults.Visible = true;
            // Only one flash thread runs at a time, and a repeat fault while flashing does not
            // restart it. The thread has this field cleared when done, so a later fault flashes
            // again.
            if (_threadFaulted == null)
            {
                _threadFaulted = new Thread(new ThreadStart(FlashWindowOnFault));
                _threadFaulted.IsBackground = true;
                _threadFaulted.Start();
            }
            if (_faults.Visible == false)
            {
                _faults.Visible = true;
                _faults.SendToBack();
                panelIP.SendToBack();
                panelIG.SendToBack();
                panelVSWR.SendToBack();
                panelREFL.SendToBack();
                panelFWD.SendToBack();
            }
        }

        /// <summary>
        /// Resets the fault flag so meters reappear on their next reading, stops any flash thread
        /// and restores the default window colour.
        /// </summary>
        private void ClearFlashingFault()
        {
            _ampFaulted = false;
            if (this._threadFaulted != null && this._threadFaulted.IsAlive)
                this._threadFaulted.Abort();
            this._threadFaulted = null;
            SetColor(this, SystemColors.Control);
        }

        /// <summary>
        /// Runs on a background thread. It posts 25 colour changes 200 ms apart, about five seconds
        /// in all, switching between red and the colour saved at start. It ends on LightSalmon,
        /// which stays until ClearFlashingFault or DisableGUI restores the default colour.
        /// </summary>
        private void FlashWindowOnFault()
        {
            Color origbg = this.BackColor;
            Thread self = Thread.CurrentThread;
            // Colours are applied on the UI thread only while this is still the window's flash
            // thread, so one posted before ClearFlashingFault or DisableGUI ran can't turn the
            // window red again, nor can this thread clear the field once a new one holds it.
            Action<Color> flash = color => BeginInvoke((MethodInvoker)delegate
            {
                if (_threadFaulted == self)
                    this.BackColor = color;
            });
            for (int i = 0; i < 25; i++)
            {
                if (this.BackColor == Color.Red)
                    flash(origbg);
                else
                    flash(Color.Red);
                Thread.Sleep(200);
            }
            flash(Color.LightSalmon);
            // Posted after the final colour, so the field is cleared only once this thread has
            // queued all its updates. The identity check leaves a newer thread's reference in
            // place.
            BeginInvoke((MethodInvoker)delegate
            {
                if (_threadFaulted == self)
                    _threadFaulted = null;
            });
        }

        /// <summary>
        /// Marshals to the UI thread, then sets the window's own background colour; every caller
        /// here passes the window itself.
        /// </summary>
        private void SetColor(Control control, Color color)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ControlColorParameterDelegate(SetColor),
                    new object[] { control, color });
            }
            else
            {
                this.BackColor = color;
            }
        }

        /// <summary>
        /// Shows the Ready and WarmUp indicators, bold when true, at the Standby button's font
        /// size. The first report of either shows panelReady whatever the width; the width rule
        /// applies from the next resize.
        /// </summary>
        public void SetStatus(string item, string data)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                    BeginInvoke(new StringStringParameterDelegate(SetStatus),
                        new object[] { item, data });
                else
                {
                    if (item == "Ready")
                    {
                        this.hasReady = true;
                        if (IXVALIN.Numeric.ToBool(data))
                        {
                            _ready.Checked = true;
                            Utils.SetFont(_ready, new Font(FontFamily.GenericSansSerif,
                                   _standby.Font.Size, FontStyle.Bold));
                        }
                        else
                        {
                            _ready.Checked = false;
                            Utils.SetFont(_ready, new Font(FontFamily.GenericSansSerif,
                                _standby.Font.Size, FontStyle.Regular));
                        }
                        if (!panelReady.Visible)
                            panelReady.Visible = true;
                    }
                    else if (item == "WarmUp")
                    {
                        this.hasWarmup = true;
                        if (IXVALIN.Numeric.ToBool(data))
                        {
                            _warmup.Checked = true;
                            Utils.SetFont(_warmup, new Font(FontFamily.GenericSansSerif,
                                   _standby.Font.Size, FontStyle.Bold));
                        }
                        else
                        {
                            _warmup.Checked = false;
                            Utils.SetFont(_warmup, new Font(FontFamily.GenericSansSerif,
                                _standby.Font.Size, FontStyle.Regular));
                        }
                        if (!panelReady.Visible)
                            panelReady.Visible = true;
                    }
                }
            }
        }

        private void _standby_Click(object sender, EventArgs e)
        {
            // The radio buttons and PWR box have AutoCheck off, so clicking never changes them
            // directly; their state follows only what SetButton reports back. On Windows, clicks
            // raised with the shared EventArgs.Empty instance send nothing, only clicks carrying
            // their own args, such as mouse clicks, do; elsewhere every click carries it.
            if (e != EventArgs.Empty || !Utils.IsWin32())
                _client.SetAmpButton("OPER", "0");
        }

        /// <summary>
        /// Requests operate mode; the Operate button only becomes checked when SetButton reports
        /// OPER as true.
        /// </summary>
        private void _operate_Click(object sender, EventArgs e)
        {
            if (e != EventArgs.Empty || !Utils.IsWin32())
                _client.SetAmpButton("OPER", "1");
        }

        private void _pwr_Click(object sender, EventArgs e)
        {
            // Because the box does not auto-check, Checked still holds the last reported state, so
            // this asks for the opposite: a checked box sends the false value and an unchecked one
            // sends true.
            if (e != EventArgs.Empty || !Utils.IsWin32())
                _client.SetAmpButton("PWR", IXVALIN.Numeric.FromBool(!_pwr.Checked));
        }

        private void _faults_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void _faults_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        private delegate void BoolParameterDelegate(bool sender);

        /// <summary>
        /// Signature used by DisableGUI and EnableGUI to re-post themselves to the UI thread.
        /// </summary>
        private delegate void FuncParameterDelegate();

        private delegate void ObjectEventParameterDelegate(object sender, EventArgs e);

        private delegate void ObjectItemDataParameterDelegate(object sender, ItemDataEventArgs e);

        /// <summary>
        /// Signature shared by every public Set method for re-posting its item and data to the UI
        /// thread.
        /// </summary>
        private delegate void StringStringParameterDelegate(string item, string data);

        /// <summary>
        /// Used by the window-colour SetColor to re-post itself.
        /// </summary>
        private delegate void ControlColorParameterDelegate(Control obj, Color color);

        /// <summary>
        /// Used by the progress bar SetColor to re-post itself with both colours.
        /// </summary>
        private delegate void ProgressBarColorColorParameterDelegate(ProgressBar obj, Color back, Color fore);

    }
}
