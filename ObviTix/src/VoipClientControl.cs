/*
 * Hosts a VoIP client session behind a WinForms control: connection fields, device pickers, volume
 * and mic sliders, a level meter, a waveform strip and a status log. Pressing the connect button,
 * or calling ConnectClose, creates a VoipClient, subscribes its events and runs the blocking
 * connect on a background thread. The client's events arrive off the UI thread and are marshalled
 * back through Invoke or BeginInvoke with the private delegate types before any control is
 * touched. Close always tears down the client first and then resets the GUI. A disconnect can
 * trigger one automatic reconnect per successful connection, tracked by _autoConnectCount and
 * _connectedAt.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Net.Sockets;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using NAudio.Gui;
using System.Drawing;
using NSpeex;

namespace ObviTix
{
    public partial class VoipClientControl : UserControl
    {
        /// <summary>
        /// Counts reconnect attempts since the last Connected event; _client_Disconnected only
        /// reconnects while it is below 1, so each successful connection allows one retry.
        /// </summary>
        int _autoConnectCount = 0;
        /// <summary>
        /// Time of the last successful connect; Reconnect compares it with now to decide whether an
        /// unforced reconnect may run.
        /// </summary>
        DateTime _connectedAt = DateTime.Now;
        VoipDisplayMode _dispMode = VoipDisplayMode.Full;

        /// <summary>
        /// Sliders and the status box stay disabled until a client exists, and the latency defaults
        /// set here only reach a client when NewClient passes them to SetLatency, so later changes
        /// apply to the next connection.
        /// </summary>
        public VoipClientControl()
        {
            InitializeComponent();
            groupBoxStatus.Enabled = false;
            trackBarVolume.Enabled = false;
            trackBarMic.Enabled = false;

            NumberOfBuffers = 3;
            DesiredDeviceLatency = TimeSpan.FromMilliseconds(100);
            NetworkMinDelay = TimeSpan.FromMilliseconds(200);
            NetworkMaxDelay = TimeSpan.FromSeconds(2);

            MicNumberOfBuffers = 2;
            MicDesiredDeviceLatency = TimeSpan.FromMilliseconds(100);

            // Runs before any client exists, so the SelectedIndexChanged handlers fired by
            // selecting index 0 see a null _client and do nothing.
            PopulateInputDevicesCombo();
        }

        public int NumberOfBuffers { get; set; }
        public TimeSpan DesiredDeviceLatency { get; set; }
        public TimeSpan NetworkMinDelay { get; set; }
        public TimeSpan NetworkMaxDelay { get; set; }
        public int MicNumberOfBuffers { get; set; }
        public TimeSpan MicDesiredDeviceLatency { get; set; }

        /// <summary>
        /// False when no client has been created or after Close has cleared it.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (_client != null)
                    return _client.IsConnected;
                return false;
            }
        }
        public string Username
        {
            get { return textBoxUser.Text; }
            set { textBoxUser.Text = value; }
        }
        public string Password
        {
            get { return textBoxPass.Text; }
            set { textBoxPass.Text = value; }
        }
        /// <summary>
        /// Read-only; code outside the control sets the host only through ConnectClose.
        /// </summary>
        public string Host
        {
            get { return textBoxHost.Text; }
        }
        /// <summary>
        /// Returns -1 when the text is not an integer, e.g. "abc" gives -1 and "4522" gives 4522.
        /// </summary>
        public int Port
        {
            get
            {
                int answer;
                if (int.TryParse(textBoxPort.Text, out answer))
                    return answer;
                return -1;
            }   
        }
        /// <summary>
        /// The setter first returns every layout property any mode changes to the Full layout, then
        /// applies only the differences for the chosen mode, so switching between modes in any
        /// order gives the same result.
        /// </summary>
        public VoipDisplayMode DisplayMode
        {
            get { return _dispMode; }
            set
            {
                // Reset all sizes to normal
                volumeMeter.Visible = true;
                textBoxStatus.Visible = true;
                buttonConnect.Dock = DockStyle.Right;

                labelHost.Visible = true;
                textBoxHost.Visible = true;
                panelHost.Dock = DockStyle.Top;
                panelPort.Dock = DockStyle.Top;
                panelUser.Dock = DockStyle.Top;
                panelPass.Dock = DockStyle.Top;
                panelHost.Padding = new Padding(0, 0, 0, 3);

                panelPort.Visible = true;
                panelUser.Visible = true;
                panelPass.Visible = true;

                groupBoxClient.Text = "VOIP Connection Details";

                trackBarVolume.Orientation = Orientation.Vertical;
                panelVolume.Width = 36;
                panelVolume.Padding = new Padding(5, 0, 0, 0);
                labelVolume.Dock = DockStyle.Bottom;
                labelVolume.Text = "Vol";

                trackBarMic.Orientation = Orientation.Vertical;
                panelMic.Visible = true;
                panelMic.Width = 36;
                panelMic.Padding = new Padding(0, 0, 0, 0);
                labelMic.Dock = DockStyle.Bottom;
                labelMic.Text = "Mic";


                groupBoxClient.Dock = DockStyle.Top;
                groupBoxClient.AutoSize = true;
                groupBoxClient.Padding = new Padding(3, 3, 5, 3);

                groupBoxDevice.Dock = DockStyle.Top;
                groupBoxDevice.AutoSize = true;

                // Small keeps all boxes but shrinks the connection box to a 70 pixel column
                // holding only the connect button; Horizontal also lays the sliders flat and hides
                // the meter and log; Minimal shows only the status box without log or mic slider;
                // None hides everything.
                switch (value)
                {
                    case VoipDisplayMode.Full:
                        groupBoxClient.Visible = true;
                        groupBoxDevice.Visible = true;
                        groupBoxStatus.Visible = true;
                        break;
                    case VoipDisplayMode.Small:
                        groupBoxClient.Visible = true;
                        groupBoxDevice.Visible = true;
                        groupBoxStatus.Visible = true;

                        groupBoxClient.Dock = DockStyle.Left;
                        groupBoxClient.AutoSize = false;
                        groupBoxClient.Padding = new Padding(6,0,6,6);
                        groupBoxClient.Width = 70;
                        groupBoxClient.Text = "";
                        labelHost.Visible = false;
                        textBoxHost.Visible = false;
                        panelHost.Dock = DockStyle.Fill;
                        panelHost.Padding = new Padding(0, 0, 0, 0);
                        panelPort.Visible = false;
                        panelUser.Visible = false;
                        panelPass.Visible = false;
                        buttonConnect.Dock = DockStyle.Top;
                        buttonConnect.AutoSize = true;
                        break;
                    case VoipDisplayMode.Horizontal:
                        groupBoxClient.Visible = true;
                        groupBoxDevice.Visible = true;
                        groupBoxStatus.Visible = true;
                        groupBoxClient.Dock = DockStyle.Left;
                        groupBoxClient.AutoSize = false;
                        groupBoxClient.Padding = new Padding(6, 0, 6, 6);
                        groupBoxClient.Width = 70;
                        groupBoxClient.Text = "";

                        buttonConnect.Dock = DockStyle.Fill;
                        buttonConnect.AutoSize = true;

                        trackBarVolume.Orientation = Orientation.Horizontal;
                        panelVolume.Width = 75;
                        panelVolume.Padding = new Padding(0, 10, 0, 0);
                        labelVolume.Dock = DockStyle.Top;
                        labelVolume.Text = "Volume";
                        labelVolume.TextAlign = ContentAlignment.BottomCenter;
                        
                        trackBarMic.Orientation = Orientation.Horizontal;
                        panelMic.Width = 75;
                        panelMic.Padding = new Padding(0, 10, 0, 0);
                        labelMic.Dock = DockStyle.Top;
                        labelMic.Text = "Microphone";
                        labelMic.TextAlign = ContentAlignment.BottomCenter;

                        labelHost.Visible = false;
                        textBoxHost.Visible = false;
                        panelHost.Dock = DockStyle.Fill;
                        panelHost.Padding = new Padding(0, 0, 0, 0);
                        panelPort.Visible = false;
                        panelUser.Visible = false;
                        panelPass.Visible = false;
                        groupBoxDevice.Dock = DockStyle.Left;
                        groupBoxDevice.AutoSize = false;
                        groupBoxDevice.Width = 235;
                        volumeMeter.Visible = false;
                        textBoxStatus.Visible = false;
                        break;
                    case VoipDisplayMode.Minimal:
                        groupBoxClient.Visible = false;
                        groupBoxDevice.Visible = false;
                        groupBoxStatus.Visible = true;
                        textBoxStatus.Visible = false;
                        panelMic.Visible = false;
                        break;
                    case VoipDisplayMode.None:
                        groupBoxClient.Visible = false;
                        groupBoxDevice.Visible = false;
                        groupBoxStatus.Visible = false;
                        break;
                    // An unlisted value keeps the reset layout but leaves each group box's
                    // visibility as it was.
                    default:
                        break;
                }
                _dispMode = value;
            }
        }

        /// <summary>
        /// Signatures used to re-enter methods on the UI thread through Invoke and BeginInvoke.
        /// </summary>
        private delegate void BoolParameterDelegate(bool value);
        private delegate void ColorParameterDelegate(Color value);
        private delegate void FuncParameterDelegate();
        private delegate void StringIntStringStringParameterDelegate(string host, int port, string user, string pass);
        private delegate void IntIntParameterDelegate(int a, int b);
        private delegate void IntParameterDelegate(int a);
        private delegate void TimeSpanParameterDelegate(TimeSpan value);
        private delegate void StringBoolParameterDelegate(string value, bool enabled);
        private delegate void StringParameterDelegate(string value);
        private delegate void StringStringParameterDelegate(string a, string b);
        private delegate void StreamVolumeParameterDelegate(StreamVolumeEventArgs e);

        #region AudioDevice Combo Boxes Population
        /// <summary>
        /// Selects the named devices, adding a name that the list does not yet hold; a selection
        /// that changes the index raises SelectedIndexChanged, which restarts a connected client
        /// through Reconnect(true).
        /// </summary>
        public void UpdateDeviceComboBoxes(string outputDevice, string inputDevice)
        {
            if (comboBoxOutputs.InvokeRequired)
            {
                comboBoxOutputs.Invoke(new StringStringParameterDelegate(UpdateDeviceComboBoxes), new object[] { outputDevice, inputDevice });
                return;
            }
            if (comboBoxOutputs.Items.Contains(outputDevice))
            {
                comboBoxOutputs.SelectedItem = outputDevice;
            }
            else
            {
                comboBoxOutputs.Items.Add(outputDevice);
                comboBoxOutputs.SelectedItem = outputDevice;
            }

            if (comboBoxInputs.Items.Contains(inputDevice))
            {
                comboBoxInputs.SelectedItem = inputDevice;
            }
            else
            {
                comboBoxInputs.Items.Add(inputDevice);
                comboBoxInputs.SelectedItem = inputDevice;
            }
        }
        #endregion
        #region Connect/Close
        /// <summary>
        /// Fills the connection fields and then acts like a click on the connect button, so it
        /// connects when the button reads Play and closes when it reads Stop.
        /// </summary>
        public void ConnectClose(string host, int port, string user, string pass)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new StringIntStringStringParameterDelegate(ConnectClose), new object[] { host, port, user, pass });
            }
            else
            {
                textBoxHost.Text = host;
                textBoxPort.Text = port.ToString();
                Username = user;
                Password = pass;
                buttonConnect_Click(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Teardown is done in two steps, each on the UI thread: KillClient releases the thread and
        /// client, and only then KillClientUpdateGUI resets the controls, so the GUI never shows
        /// Play while a client is still alive.
        /// </summary>
        public void Close()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new FuncParameterDelegate(KillClient));
            }
            else
            {
                KillClient();
            }

            if (this.InvokeRequired)
                this.Invoke(new FuncParameterDelegate(KillClientUpdateGUI));
            else
                KillClientUpdateGUI();
        }
        #endregion
        #region Input Device Combo Box Code
        /// <summary>
        /// When no device is found, "Unknown" is added but left unselected, so SelectedIndex stays
        /// -1.
        /// </summary>
        private void PopulateInputDevicesCombo()
        {
            for (int n = 0; n < WaveIn.DeviceCount; n++)
            {
                WaveInCapabilities capabilities = WaveIn.GetCapabilities(n);
                comboBoxInputs.Items.Add(capabilities.ProductName);
            }
            if (comboBoxInputs.Items.Count > 0)
            {
                comboBoxInputs.SelectedIndex = 0;
            }
            else
            {
                comboBoxInputs.Items.Add("Unknown");
            }

            // playback
            for (int n = 0; n < WaveOut.DeviceCount; n++)
            {
                WaveOutCapabilities capabilities = WaveOut.GetCapabilities(n);
                comboBoxOutputs.Items.Add(capabilities.ProductName);
            }
            if (comboBoxOutputs.Items.Count > 0)
            {
                comboBoxOutputs.SelectedIndex = 0;
            }
            else
            {
                comboBoxOutputs.Items.Add("Unknown");
            }
        }
        #endregion
        #region VOIP Client Code
        private Thread connectThread;
        private VoipClient _client;
        private object _clientPTTLock = new object();
        private object _preVolLock = new object();
        private object _postVolLock = new object();

        /// <summary>
        /// Any previous client is disposed first; the new one gets the current latency settings and
        /// every event handler this control uses. Returns true in every path here.
        /// </summary>
        private bool NewClient()
        {
            if (_client != null)
            {
                _client.Dispose();
                Application.DoEvents();
            }
            _client = new VoipClient(VoipAudioDevice.WaveDeviceType.WaveFunc);
            _client.SetLatency(NumberOfBuffers, DesiredDeviceLatency, NetworkMinDelay, NetworkMaxDelay, MicNumberOfBuffers, MicDesiredDeviceLatency);
            _client.Error += _client_Error;
            _client.Connected += _client_Connected;
            _client.Disconnected += _client_Disconnected;
            _client.PTT += _client_PTT;
            _client.AudioDevice.BufferedDurationChanged += _client_BufferedDurationChanged;
            _client.AudioDevice.PreVolumeMeter += _client_PreVolumeMeter;
            _client.AudioDevice.PostVolumeMeter += _client_PostVolumeMeter;
            Application.DoEvents();
            return true;
        }
        /// <summary>
        /// Leaves the control as after construction: button Play and enabled, label Not Connected,
        /// sliders and status box disabled. The second RX/TX update runs last, so TX ends up
        /// checked and RX unchecked.
        /// </summary>
        private void KillClientUpdateGUI()
        {
            if (buttonConnect.InvokeRequired)
                buttonConnect.Invoke(new StringBoolParameterDelegate(SetConnectButton), new object[] { "Play", true });
            else
                SetConnectButton("Play", true);

            if (labelBuffered.InvokeRequired)
                labelBuffered.Invoke(new StringParameterDelegate(UpdateBufferedLabel), new object[] { "Not Connected" });
            else
                UpdateBufferedLabel("Not Connected");

            if (textBoxStatus.InvokeRequired)
                textBoxStatus.Invoke(new StringParameterDelegate(UpdateStatus), new object[] { "Disconnected." });
            else
                UpdateStatus("Disconnected.");
            
            if (radioButtonRX.InvokeRequired)
                radioButtonRX.Invoke(new BoolParameterDelegate(UpdateRXTXStatus), new object[] { true });
            else
                UpdateRXTXStatus(true);
            
            if (trackBarVolume.InvokeRequired)
                trackBarVolume.Invoke(new BoolParameterDelegate(EnableVolumeSlider), new object[] { false });
            else
                EnableVolumeSlider(false);

            if (radioButtonRX.InvokeRequired)
                radioButtonRX.Invoke(new BoolParameterDelegate(UpdateRXTXStatus), new object[] { false });
            else
                UpdateRXTXStatus(false);

            EnableStatusGroupBox(false);
        }
        /// <summary>
        /// Stops any pending connect thread and drops the client; exceptions from Dispose are
        /// swallowed so Close always finishes and _client always ends null.
        /// </summary>
        private void KillClient()
        {
            try
            {
                if (connectThread != null)
                    if (connectThread.IsAlive)
                        connectThread.Abort();
            }
            catch (ThreadAbortException)
            {
            }

            connectThread = null;
            if (_client != null)
            {
                _client.Error -= _client_Error;
                _client.Connected -= _client_Connected;
                _client.Disconnected -= _client_Disconnected;
                _client.PTT -= _client_PTT;
                _client.AudioDevice.BufferedDurationChanged -= _client_BufferedDurationChanged;
                _client.AudioDevice.PreVolumeMeter -= _client_PreVolumeMeter;
                _client.AudioDevice.PostVolumeMeter -= _client_PostVolumeMeter;
                try
                {
                    _client.Dispose();
                }
                catch (Exception)
                {
                }
            }
            _client = null;
        }
        private void Reconnect()
        {
            Reconnect(false);
        }
        /// <summary>
        /// An unforced call only acts when more than 3 seconds have passed since the last connect;
        /// e.g. a disconnect 2 seconds after connecting does nothing here, while one after 10
        /// seconds closes, waits 500 ms and connects again.
        /// </summary>
        private void Reconnect(bool force)
        {
            if ((DateTime.Now - _connectedAt) > TimeSpan.FromSeconds(3))
            {
                force = true;
            }

            if (force)
            {
                // Counted before reconnecting, so if this new attempt disconnects again before
                // Connected resets the count, _client_Disconnected closes instead of retrying.
                _autoConnectCount += 1;
                Close();
                Application.DoEvents();

                if (textBoxStatus.InvokeRequired)
                    textBoxStatus.Invoke(new StringParameterDelegate(UpdateStatus), new object[] { "Reconnecting..." });
                else
                    UpdateStatus("Reconnecting...");

                Application.DoEvents();
                Thread.Sleep(500);
                Application.DoEvents();
                // Close has just set the button to Play, so this ConnectClose call starts a new
                // connection rather than stopping.
                ConnectClose(Host, Port, Username, Password);
            }
        }

        /// <summary>
        /// Runs on connectThread; Connect blocks until it succeeds or fails, so status messages and
        /// Close are marshalled back to the UI thread.
        /// </summary>
        private void DoConnect()
        {
            // Port returns -1 when the text is not a number, so any port of 12 or less is not
            // connected to; it is reported and closed like a failed connect.
            if (Port > 12)
            {
                if (!_client.Connect(Host, Port))
                {
                    if (textBoxStatus.InvokeRequired)
                        textBoxStatus.Invoke(new StringParameterDelegate(UpdateStatus), new object[] { "Error: Unable to connect to " + Host + ":" + Port.ToString() });
                    else
                        UpdateStatus("Error: Unable to connect to " + Host + ":" + Port.ToString());

                    if (textBoxStatus.InvokeRequired)
                        this.Invoke(new FuncParameterDelegate(Close));
                    else
                        Close();
                }
                else
                {
                    _connectedAt = DateTime.Now;
                }
            }
            else
            {
                textBoxStatus.Invoke(new StringParameterDelegate(UpdateStatus), new object[] { "Error: Invalid port " + Port.ToString() });
                this.Invoke(new FuncParameterDelegate(Close));
            }
            // Cleared so that a later click can start a new connect thread.
            connectThread = null;
        }

        #endregion

        #region GUI Slider Bars
        private void trackBarVolume_Scroll(object sender, EventArgs e)
        {
            SetVolume();
        }
        private void trackBarMic_Scroll(object sender, EventArgs e)
        {
            SetMicLevel();
        }
        /// <summary>
        /// Maps the slider range 0 to 100 onto a gain of 0.0 to 1.0, e.g. 75 gives 0.75; nothing is
        /// sent while no client exists.
        /// </summary>
        private void SetVolume()
        {
            if (!trackBarVolume.InvokeRequired)
            {
                if (_client != null)
                    _client.Volume = trackBarVolume.Value / 100.0f;
            }
            else
            {
                trackBarVolume.BeginInvoke(new FuncParameterDelegate(SetVolume));
            }
        }

        /// <summary>
        /// Unlike volume, the raw slider value from 0 to 100 is passed to the client unchanged.
        /// </summary>
        private void SetMicLevel()
        {
            if (!trackBarMic.InvokeRequired)
            {
                if (_client != null)
                    _client.MicLevelAdjust = trackBarMic.Value;
            }
            else
            {
                trackBarMic.BeginInvoke(new FuncParameterDelegate(SetMicLevel));
            }
        }
        #endregion

        #region Buttons
        /// <summary>
        /// The button text is the state flag: Stop means connected and closes; any other text
        /// starts a connect. The UI shows Wait... and Connecting... before the work begins.
        /// </summary>
        private void buttonConnect_Click(object sender, EventArgs e)
        {
            if (buttonConnect.Text == "Stop")
            {
                Close();
                SetConnectButton("Play", true);
            }
            else
            {
                SetConnectButton("Wait...", false);
                UpdateBufferedLabel("Connecting...");
                Application.DoEvents();

                // A connect starts only when no thread and no client remain; otherwise nothing
                // starts here and the button keeps the Wait... text until a Connected event or
                // Close updates it.
                if ((connectThread == null) && (_client == null))
                {
                    if (NewClient())
                    {
                        EnableStatusGroupBox(true);
                        _client.Username = Username;
                        _client.Password = Password;
                        Application.DoEvents();

                        // Connect runs on a background thread so the UI stays responsive, and a
                        // background thread does not keep the process alive on exit.
                        connectThread = new Thread(DoConnect);
                        connectThread.IsBackground = true;
                        connectThread.Start();
                    }
                }
            }
        }
        #endregion

        #region VoipClient Event Handlers
        /// <summary>
        /// Colours the waveform by the louder of the first two channels, using the RX palette while
        /// the client is receiving and the TX palette otherwise.
        /// </summary>
        private void _client_PreVolumeMeter(object sender, StreamVolumeEventArgs e)
        {
            if (_client != null)
            {
                if (e.MaxSampleValues.Length > 1)
                    UpdateWaveformPainter(e, _client.InRX ? GetRXColor(Math.Max(e.MaxSampleValues[0], e.MaxSampleValues[1])) : GetTXColor(Math.Max(e.MaxSampleValues[0], e.MaxSampleValues[1])));
                else
                    UpdateWaveformPainter(e, _client.InRX ? GetRXColor(e.MaxSampleValues[0]) : GetTXColor(e.MaxSampleValues[0]));
            }
        }

        /// <summary>
        /// Gives a dim blue-grey that brightens with level: 0.5 gives (38, 38, 50) and 1.0 gives
        /// (75, 75, 100), each channel capped at 255.
        /// </summary>
        private Color GetRXColor(float maxSample)
        {
            return Color.FromArgb(Math.Min(255, Convert.ToInt32(maxSample * 75)), Math.Min(255, Convert.ToInt32(maxSample * 75)), Math.Min(255, Convert.ToInt32(maxSample * 100)));
        }

        /// <summary>
        /// Red rises three times faster than 255 per unit and saturates early: 0.1 gives red 76 and
        /// green and blue 8, while 0.5 already caps red at 255.
        /// </summary>
        private Color GetTXColor(float maxSample)
        {
            return Color.FromArgb(Math.Min(255, Convert.ToInt32(maxSample * 255 * 3)), Math.Min(255, Convert.ToInt32(maxSample * 75)), Math.Min(255, Convert.ToInt32(maxSample * 75)));
        }

        private void _client_PostVolumeMeter(object sender, StreamVolumeEventArgs e)
        {
            if (_client != null)
                UpdateVolumeMeter(e);
        }

        /// <summary>
        /// The error text arrives as the sender object, so it is cast to string.
        /// </summary>
        private void _client_Error(object sender, EventArgs e)
        {
            if (textBoxStatus.InvokeRequired)
                textBoxStatus.BeginInvoke(new StringParameterDelegate(UpdateStatus), new object[] { "Error: " + (string)sender });
            else
                UpdateStatus("Error: " + (string)sender);
        }

        /// <summary>
        /// e.PTT true means transmitting, which checks TX; BeginInvoke avoids blocking the client's
        /// thread.
        /// </summary>
        private void _client_PTT(object sender, PTTEventArgs e)
        {
            if (radioButtonRX.InvokeRequired)
                radioButtonRX.BeginInvoke(new BoolParameterDelegate(UpdateRXTXStatus), new object[] { e.PTT });
            else
                UpdateRXTXStatus(e.PTT);
        }

        /// <summary>
        /// The buffered delay arrives as the sender object and is cast to TimeSpan.
        /// </summary>
        private void _client_BufferedDurationChanged(object sender, EventArgs e)
        {
            if (labelBuffered.InvokeRequired)
                labelBuffered.BeginInvoke(new TimeSpanParameterDelegate(UpdateBufferedDuration), new object[] { (TimeSpan)sender });
            else
                UpdateBufferedDuration((TimeSpan)sender);
        }

        /// <summary>
        /// With auto reconnect off, or after the one retry has been spent, the control simply
        /// closes.
        /// </summary>
        private void _client_Disconnected(object sender, EventArgs e)
        {
            if (checkBoxAutoConnect.Checked)
            {
                if (_autoConnectCount < 1)
                {
                    if (comboBoxInputs.InvokeRequired)
                        comboBoxInputs.Invoke(new FuncParameterDelegate(Reconnect));
                    else
                        Reconnect();
                }
                else
                {
                    Close();
                }
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// A successful connect resets the retry count, enables the sliders and pushes their
        /// current positions to the new client, since the client does not know them yet.
        /// </summary>
        private void _client_Connected(object sender, EventArgs e)
        {
            _connectedAt = DateTime.Now;
            _autoConnectCount = 0;
            if (buttonConnect.InvokeRequired)
                buttonConnect.Invoke(new StringBoolParameterDelegate(SetConnectButton), new object[] { "Stop", true });
            else
                SetConnectButton("Stop", true);

            if (labelBuffered.InvokeRequired)
                labelBuffered.Invoke(new StringParameterDelegate(UpdateBufferedLabel), new object[] { "Loading..." });
            else
                UpdateBufferedLabel("Loading...");

            if (textBoxStatus.InvokeRequired)
                textBoxStatus.Invoke(new StringParameterDelegate(UpdateStatus), new object[] { "Connected." });
            else
                UpdateStatus("Connected.");

            if (trackBarVolume.InvokeRequired)
                trackBarVolume.Invoke(new BoolParameterDelegate(EnableVolumeSlider), new object[] { true });
            else
                EnableVolumeSlider(true);

            SetVolume();
            SetMicLevel();
        }

        /// <summary>
        /// Both sliders are switched together, so the mic slider follows the volume slider's state.
        /// </summary>
        private void EnableVolumeSlider(bool val) 
        { 
            trackBarVolume.Enabled = val;
            trackBarMic.Enabled = val;
        }

        /// <summary>
        /// An out of range value leaves the slider where it is, but SetVolume still re-sends the
        /// current position; e.g. 150 keeps the slider at its value and reapplies it.
        /// </summary>
        private void UpdateVolumeSlider(int val) 
        { 
            if (!trackBarVolume.InvokeRequired)
            {
                if (val <= trackBarVolume.Maximum && val >= trackBarVolume.Minimum)
                    trackBarVolume.Value = val;
                SetVolume();
            }
            else
            {
                trackBarVolume.BeginInvoke(new IntParameterDelegate(UpdateVolumeSlider), val);
            }
        }

        private void UpdateMicBoostSlider(int val) 
        { 
            if (!trackBarMic.InvokeRequired)
            {
                if (val <= trackBarMic.Maximum && val >= trackBarMic.Minimum)
                    trackBarMic.Value = val;
                SetMicLevel();
            }
            else
            {
                trackBarMic.BeginInvoke(new IntParameterDelegate(UpdateMicBoostSlider), val);
            }
        }
        #endregion
        #region GUI updaters
        /// <summary>
        /// Write-only entries that move the sliders and apply them to the client from any thread.
        /// </summary>
        public int Volume { set { UpdateVolumeSlider(value); } }
        public int MicBoost { set { UpdateMicBoostSlider(value); } }

        /// <summary>
        /// Uses the louder of the first two channels; any exception from the painter is swallowed
        /// so a bad sample never stops the audio events.
        /// </summary>
        private void UpdateWaveformPainter(StreamVolumeEventArgs e, Color color)
        {
            try
            {
                if (e.MaxSampleValues.Length > 1)
                    waveformPainter.AddMax(Math.Max(e.MaxSampleValues[0], e.MaxSampleValues[1]), color);
                else
                    waveformPainter.AddMax(e.MaxSampleValues[0], color);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Marshals itself onto the UI thread with BeginInvoke, then sets the meter from the louder
        /// of the first two channels.
        /// </summary>
        private void UpdateVolumeMeter(StreamVolumeEventArgs e)
        {
            try
            {
                if (volumeMeter.InvokeRequired)
                    volumeMeter.BeginInvoke(new StreamVolumeParameterDelegate(UpdateVolumeMeter), new object[] { e });
                else if (e.MaxSampleValues.Length > 1)
                    volumeMeter.Amplitude = Math.Max(e.MaxSampleValues[0], e.MaxSampleValues[1]);
                else
                    volumeMeter.Amplitude = e.MaxSampleValues[0];
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps the log bounded: once the text passes 4096 characters the whole log is replaced by
        /// the new line instead of appending.
        /// </summary>
        private void UpdateStatus(string data)
        {
            if (textBoxStatus.InvokeRequired)
            {
                textBoxStatus.Invoke(new StringParameterDelegate(UpdateStatus), new object[] { data });
            }
            else
            {
                if (textBoxStatus.Text.Length > 4096)
                    ClearStatus(data + Environment.NewLine);
                else
                    textBoxStatus.Text += (data + Environment.NewLine);

                try
                {
                    // Placing the caret at the end and scrolling keeps the newest line visible.
                    if (textBoxStatus.Text.Length > 1)
                    {
                        textBoxStatus.SelectionStart = (textBoxStatus.Text.Length - 1);
                        textBoxStatus.ScrollToCaret();
                    }
                }
                catch(Exception){}

                // Forces an immediate repaint, since callers such as Reconnect keep the UI thread
                // busy right after logging.
                textBoxStatus.Refresh();
            }
        }
        private void ClearStatus(string data)
        {
            textBoxStatus.Text = data;
        }

        private void UpdateBufferedLabel(string data)
        {
            labelBuffered.Text = data;
        }

        /// <summary>
        /// Shows seconds with the current culture's formatting, e.g. 0.25 seconds gives "Delay:
        /// 0.25s".
        /// </summary>
        private void UpdateBufferedDuration(TimeSpan duration)
        {
            labelBuffered.Text = "Delay: " + duration.TotalSeconds.ToString() + "s";
        }

        /// <summary>
        /// The radio buttons do not check themselves on click, so this is the only place that sets
        /// them; true checks TX, false checks RX.
        /// </summary>
        private void UpdateRXTXStatus(bool value)
        {
            radioButtonRX.Checked = !value;
            radioButtonTX.Checked = value;
        }

        /// <summary>
        /// Update repaints the button at once so the new text shows before the rest of the click
        /// handler runs on the same thread.
        /// </summary>
        private void SetConnectButton(string text, bool enabled)
        {
            buttonConnect.Enabled = enabled;
            buttonConnect.Text = text;
            buttonConnect.Update();
        }
        #endregion

        private void EnableStatusGroupBox(bool status)
        {
            if (groupBoxStatus.InvokeRequired)
            {
                groupBoxStatus.Invoke(new BoolParameterDelegate(EnableStatusGroupBox), new object[] {status});
            }
            else
            {
                groupBoxStatus.Enabled = status;
            }
        }

        /// <summary>
        /// Repaints the meter after a resize so its bar is drawn at the new size.
        /// </summary>
        private void VoipClientControl_Resize(object sender, EventArgs e)
        {
            if (!volumeMeter.InvokeRequired)
            {
                volumeMeter.Invalidate();
            }
        }

        /// <summary>
        /// Changing a device while connected forces a full reconnect regardless of how recently the
        /// connection was made.
        /// </summary>
        private void comboBoxInputs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_client != null && _client.IsConnected)
                Reconnect(true);
        }

        private void comboBoxOutputs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_client != null && _client.IsConnected)
                Reconnect(true);
        }
    }
}
