/*
 * A WinForms user control for one VoIP audio session. It holds output and input device pickers,
 * volume and mic sliders, a Play/Pause button, RX/STBY/TX indicators, a waveform strip, a level
 * meter and a delay readout. Init must supply the VoipClient and RadioClient before most members
 * are used; it subscribes to their events once, and RemoveEvents undoes that. Client events can
 * arrive off the UI thread, so most handlers re-post themselves with BeginInvoke. Frequent meter
 * and buffer events are throttled through the shared _pendingUpdates counter and handled on
 * thread-pool workers, and saved settings come from comma-separated files read by the two Load
 * methods.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using ObviTix;
using NAudio.Wave.SampleProviders;
using NAudio.Wave;
using NAudio.Gui;
using IXVALIN;
using System.Globalization;
using System.Threading;
using System.IO;
using RCFgui_Test.Dialogs;


namespace RCFgui_Test
{
    public partial class VoipControl : UserControl
    {
        /// <summary>
        /// Assigned by Init. LoadVoipDeviceConfig, LoadVoipLatencyConfig, AudioDevice and the event
        /// handlers read it, so Init has to run before them.
        /// </summary>
        private VoipClient _voipClient;
        private RadioClient _radioClient;
        /// <summary>
        /// Last playback volume sent to the client, on a 0.0–1.0 scale: the slider value divided by
        /// 100, so 75 becomes 0.75. The Volume property returns it.
        /// </summary>
        private float _previousVol = 0.0f;
        /// <summary>
        /// Endpoint remembered while connected. Play reconnects to it; while it is null, Play only
        /// shows an error dialog. ResetLastConnected clears it.
        /// </summary>
        private IPEndPoint _lastConnected;
        /// <summary>
        /// Keeps Init from subscribing twice and keeps RemoveEvents from unsubscribing when nothing
        /// is attached.
        /// </summary>
        private bool eventsAttached = false;
        private bool _overModulationProtection = false;
        /// <summary>
        /// Guards every increment and decrement of _pendingUpdates.
        /// </summary>
        private object _pendingUpdatesLock = new object();
        /// <summary>
        /// Count of queued meter and delay updates not yet finished. It is raised in the event
        /// handlers and lowered by the Do* workers, always under _pendingUpdatesLock, and never
        /// goes below zero.
        /// </summary>
        private volatile int _pendingUpdates = 0;
        /// <summary>
        /// Text of the chosen output device. UpdateDeviceSelections and
        /// _outputs_SelectedIndexChanged set it, and GetLastPlaybackDevice returns it. It stays
        /// empty until one of them runs.
        /// </summary>
        private string lastPlaybackDevice = "";

        /// <summary>
        /// Outside design mode, copies the saved VOX state onto the button and defers filling the
        /// device lists until the control is first shown.
        /// </summary>
        public VoipControl()
        {
            InitializeComponent();

            if (!this.DesignMode)
            {
                checkBoxVox.Checked = MainApp.VoxEnabled;
                this.VisibleChanged += new EventHandler(VoipControl_VisibleChanged);
            }
        }

        public float Volume
        {
            get { return _previousVol; }
        }

        /// <summary>
        /// Fills the device lists the first time the control becomes visible. The handler removes
        /// itself first, so later show/hide cycles don't rebuild the lists and reset the
        /// selections.
        /// </summary>
        void VoipControl_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible && !this.DesignMode)
            {
                this.SuspendLayout();

                this.VisibleChanged -= new EventHandler(VoipControl_VisibleChanged);

                UpdateDeviceComboBoxes();

                this.ResumeLayout();
            }
        }

        /// <summary>
        /// True only when the control is neither disposed nor disposing and already has a window
        /// handle, which BeginInvoke needs. If the check itself throws, the result is false.
        /// </summary>
        public bool IsSafeToInvoke
        {
            get
            {
                try
                {
                    return !this.IsDisposed && !this.Disposing && this.IsHandleCreated;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Disposes the client if Init has supplied one. The field keeps its reference afterwards.
        /// </summary>
        public void KillVoIP()
        {
            if (_voipClient != null)
                _voipClient.Dispose();
        }

        /// <summary>
        /// Rebuilds both pickers. Inputs come from the WaveIn device capabilities, in device-number
        /// order; outputs come from AudioDevice.GetPlaybackDeviceNames. Each list selects its first
        /// entry. Both change handlers are detached during the rebuild, so clearing and reselecting
        /// don't call SetDevices on the client.
        /// </summary>
        private void UpdateDeviceComboBoxes()
        {
            this.SuspendLayout();
            _inputs.SelectedIndexChanged -= new EventHandler(_inputs_SelectedIndexChanged);
            _outputs.SelectedIndexChanged -= new EventHandler(_outputs_SelectedIndexChanged);

            _inputs.Items.Clear();
            // WaveIn devices are numbered 0 to DeviceCount-1, so item index i names device i.
            for (int i = 0; i < WaveIn.DeviceCount; i++)
            {
                WaveInCapabilities capabilities = WaveIn.GetCapabilities(i);
                _inputs.Items.Add(capabilities.ProductName);
            }

            // An empty list keeps SelectedIndex at -1, and later selection handlers do nothing
            // while either list is at -1.
            if (_inputs.Items.Count > 0)
                _inputs.SelectedIndex = 0;

            _outputs.Items.Clear();
            foreach (string item in AudioDevice.GetPlaybackDeviceNames())
            {
                _outputs.Items.Add(item);
            }

            if (_outputs.Items.Count > 0)
                _outputs.SelectedIndex = 0;

            _inputs.SelectedIndexChanged += new EventHandler(_inputs_SelectedIndexChanged);
            _outputs.SelectedIndexChanged += new EventHandler(_outputs_SelectedIndexChanged);
            this.ResumeLayout();
        }

        /// <summary>
        /// Points the pickers at the names saved in the device file: field 0 for output, field 1
        /// for input. An exact name match is selected directly. Otherwise
        /// FindComboBoxIndexBySimilarString picks an index, which covers a device whose name has
        /// changed slightly. Handlers are detached, so these selections don't call SetDevices
        /// again.
        /// </summary>
        private void UpdateDeviceSelections()
        {
            this.SuspendLayout();
            _inputs.SelectedIndexChanged -= new EventHandler(_inputs_SelectedIndexChanged);
            _outputs.SelectedIndexChanged -= new EventHandler(_outputs_SelectedIndexChanged);

            if (File.Exists(MainApp.VoipDevicesFile))
            {
                // Fields are positional: 0 output name, 1 input name, 2 volume, 3 mic level. This
                // method reads only the first two.
                string[] data = File.ReadAllText(MainApp.VoipDevicesFile).Split(Convert.ToChar(','));

                int i = 0;
                foreach (string item in data)
                {
                    switch (i)
                    {
                        case 0:
                            if (_outputs.Items.Contains(item))
                                _outputs.SelectedItem = item;
                            else if (_outputs.Items.Count > 0)
                                _outputs.SelectedIndex = VoipDeviceDialog.FindComboBoxIndexBySimilarString(_outputs, item);
                            break;
                        case 1:
                            if (_inputs.Items.Contains(item))
                                _inputs.SelectedItem = item;
                            else if (_inputs.Items.Count > 0)
                                _inputs.SelectedIndex = VoipDeviceDialog.FindComboBoxIndexBySimilarString(_inputs, item);
                            break;
                    }
                    i++;
                }
            }

            // Runs even when no file exists. It then records the current output selection, or the
            // first item, or the combo text if the list is empty.
            lastPlaybackDevice = GetComboTextFromIndex(_outputs, _outputs.SelectedIndex);

            _inputs.SelectedIndexChanged += new EventHandler(_inputs_SelectedIndexChanged);
            _outputs.SelectedIndexChanged += new EventHandler(_outputs_SelectedIndexChanged);
            this.ResumeLayout();
        }

        /// <summary>
        /// Applies the saved device file. Volume must fall within 0–100 and mic within 0–200 (the
        /// designer maximums, with default minimum 0); a value outside its slider's range is
        /// skipped and the current setting kept. For "Out,In,75,120" the client gets volume 0.75,
        /// mic adjust 120 and devices Out/In, and then the pickers are synced. Nothing happens if
        /// the file is absent.
        /// </summary>
        public void LoadVoipDeviceConfig()
        {
            string devOut = "";
            string devIn = "";

            if (File.Exists(MainApp.VoipDevicesFile))
            {
                string[] data = File.ReadAllText(MainApp.VoipDevicesFile).Split(Convert.ToChar(','));

                int i = 0;
                foreach (string item in data)
                {
                    switch (i)
                    {
                        case 0:
                            devOut = item;
                            break;
                        case 1:
                            devIn = item;
                            break;
                        case 2:
                            // Checking the range first avoids the ArgumentOutOfRangeException that
                            // TrackBar.Value throws outside Minimum..Maximum.
                            if (Numeric.ToInt(item) >= _volume.Minimum && Numeric.ToInt(item) <= _volume.Maximum)
                            {
                                _volume.Value = Numeric.ToInt(item);
                                _voipClient.Volume = (float)(_volume.Value / 100.0);
                                _previousVol = (float)(_volume.Value / 100.0);
                            }
                            break;
                        case 3:
                            if (Numeric.ToInt(item) >= _mic.Minimum && Numeric.ToInt(item) <= _mic.Maximum)
                            {
                                _mic.Value = Numeric.ToInt(item);
                                // The mic level goes to the client as the raw slider number,
                                // unscaled, unlike volume.
                                _voipClient.MicLevelAdjust = _mic.Value;
                            }
                            break;
                    }
                    i++;
                }

                // Uses the names from the file, not the picker selections. A missing field is
                // passed as an empty string.
                _voipClient.SetDevices(devOut, devIn);

                UpdateDeviceSelections();
            }
        }

        /// <summary>
        /// Starts from built-in defaults and overwrites them by position from the latency file.
        /// Field 0 is the desired latency; fields 1, 2, 3 and 5 are milliseconds; field 4 is the
        /// multiplier; field 6 is a flag set on the client at once. Missing fields keep their
        /// defaults and extra fields are ignored. SetLatency is called only when the file exists,
        /// so without it the client's settings stay untouched.
        /// </summary>
        public void LoadVoipLatencyConfig()
        {
            int DesiredLatency = 3;
            TimeSpan NumberOfCachedBuffers = TimeSpan.FromMilliseconds(100);
            TimeSpan MinBufferedDuration = TimeSpan.FromMilliseconds(100);
            TimeSpan MaxBufferedDuration = TimeSpan.FromMilliseconds(1000);
            int BufferSizeMultiplier = 2;
            TimeSpan MaxBufferGrowthAmount = TimeSpan.FromMilliseconds(100);


            if (File.Exists(MainApp.VoipLatencyFile))
            {
                string[] data = File.ReadAllText(MainApp.VoipLatencyFile).Split(Convert.ToChar(','));

                for (int i = 0; i < data.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            DesiredLatency = Numeric.ToInt(data[i]);
                            break;
                        case 1:
                            NumberOfCachedBuffers = TimeSpan.FromMilliseconds(Numeric.ToDouble(data[i]));
                            break;
                        case 2:
                            MinBufferedDuration = TimeSpan.FromMilliseconds(Numeric.ToDouble(data[i]));
                            break;
                        case 3:
                            MaxBufferedDuration = TimeSpan.FromMilliseconds(Numeric.ToDouble(data[i]));
                            break;
                        case 4:
                            BufferSizeMultiplier = Numeric.ToInt(data[i]);
                            break;
                        case 5:
                            MaxBufferGrowthAmount = TimeSpan.FromMilliseconds(Numeric.ToDouble(data[i]));
                            break;
                        case 6:
                            _voipClient.AutoAdjustBufferForLatency = Numeric.ToBool(data[i]);
                            break;
                    }
                }

                _voipClient.SetLatency(DesiredLatency, NumberOfCachedBuffers, MinBufferedDuration, MaxBufferedDuration, BufferSizeMultiplier, MaxBufferGrowthAmount);
            }
       }

        /// <summary>
        /// Stores both clients and resets the throttle counter, so counts left from a previous
        /// session can't block meter updates. A second call while subscribed replaces the fields
        /// but subscribes to nothing new unless RemoveEvents ran first.
        /// </summary>
        public void Init(VoipClient client, RadioClient rClient)
        {
            _voipClient = client;
            _radioClient = rClient;

            lock (_pendingUpdatesLock)
            {
                _pendingUpdates = 0;
            }

            if (!eventsAttached)
            {
                _voipClient.AudioDevice.DevicesCreated += new EventHandler(_voipClient_DevicesCreated);
                _voipClient.AudioDevice.DevicesDestroyed += new EventHandler(_voipClient_DevicesDestroyed);

                _voipClient.Connected += new EventHandler(_voipClient_Connected);
                _voipClient.Disconnected += new EventHandler(_voipClient_Disconnected);

                _voipClient.PTT += new EventHandler<PTTEventArgs>(_voipClient_PTT);

                _voipClient.AudioDevice.BufferedDurationChanged += new EventHandler(_voipClient_BufferedDurationChanged);

                _voipClient.AudioDevice.PreVolumeMeter += new EventHandler<StreamVolumeEventArgs>(_voipClient_PreVolumeMeter);
                _voipClient.AudioDevice.PostVolumeMeter += new EventHandler<StreamVolumeEventArgs>(_voipClient_PostVolumeMeter);

                _radioClient.Transition += new ItemDataEventHandler(_radioClient_Transition);

                eventsAttached = true;
            }
        }

        /// <summary>
        /// Only the "TX" transition matters here: its Data, read as a bool, sets the STBY
        /// indicator. Off the UI thread, the call is re-posted through _standby.
        /// </summary>
        private void _radioClient_Transition(object sender, ItemDataEventArgs e)
        {
            if (_standby.InvokeRequired)
            {
                _standby.BeginInvoke(new ObjectItemDataEventParameterDelegate(_radioClient_Transition), new object[] { sender, e });
            }
            else
            {
                if (e.Item == "TX")
                {
                    _standby.Checked = Numeric.ToBool(e.Data);
                }
            }
        }

        /// <summary>
        /// Reads through _voipClient, so it needs Init first.
        /// </summary>
        public ObviTix.VoipAudioDevice AudioDevice
        {
            get { return _voipClient.AudioDevice; }
        }

        public void ResetLastConnected()
        {
            _lastConnected = null;
        }

        /// <summary>
        /// Returns the controls to the idle Play state, but only if the client is no longer
        /// connected. While a connection remains, losing devices leaves the UI as it is.
        /// </summary>
        private void _voipClient_DevicesDestroyed(Object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ObjectEventParameterDelegate(_voipClient_DevicesDestroyed), new object[] { sender, e });
            }
            else
            {
                if (_voipClient != null)
                {
                    if (!_voipClient.IsConnected)
                    {
                        buttonPlay.Text = "Play";
                        buttonPlay.Enabled = true;
                        _delay.Text = "Delay: 0.0s";
                        _delay.Enabled = false;
                        _tx.Enabled = false;
                        _rx.Enabled = false;
                        _tx.Checked = false;
                        _rx.Checked = false;
                        _volume.Enabled = false;
                        _mic.Enabled = false;
                        label4.Enabled = false;
                        label3.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// When the client is connected, records its endpoint and enables the session controls with
        /// RX checked. In every case it then sends the current slider values to the client, so new
        /// devices start at the shown volume and mic level.
        /// </summary>
        private void _voipClient_DevicesCreated(Object sender, EventArgs e)
        {
            if (_volume.InvokeRequired)
            {
                _volume.BeginInvoke(new ObjectEventParameterDelegate(_voipClient_DevicesCreated), new object[] { sender, e });
            }
            else
            {
                if (_voipClient != null)
                {
                    if (_voipClient.IsConnected)
                    {
                        _lastConnected = _voipClient.ConnectedTo;
                        buttonPlay.Text = "Pause";
                        label4.Enabled = true;
                        label3.Enabled = true;
                        buttonPlay.Enabled = true;
                        _delay.Enabled = true;
                        _tx.Enabled = true;
                        _rx.Enabled = true;
                        _tx.Checked = false;
                        _rx.Checked = true;
                        _volume.Enabled = true;
                        _mic.Enabled = true;
                    }
                }

                _voipClient.Volume = (float)(_volume.Value / 100.0);
                _previousVol = (float)(_volume.Value / 100.0);
                _voipClient.MicLevelAdjust = _mic.Value;
            }
        }

        /// <summary>
        /// Queues the output-level update on the thread pool unless more than 4 updates are
        /// pending. An update over that limit is dropped, not delayed. The limit is read before the
        /// lock is taken, so the bound is approximate. The counter is shared with the input-meter
        /// and buffer events, so a burst of one kind can drop the others.
        /// </summary>
        void _voipClient_PostVolumeMeter(object sender, StreamVolumeEventArgs e)
        {
             if (_pendingUpdates <= 4)
            {
                lock (_pendingUpdatesLock)
                {
                    _pendingUpdates++;
                }

                // Clone gives the worker its own copy of the peak array, taken at the time of the
                // event.
                ThreadPool.QueueUserWorkItem(new WaitCallback(DoPostVolumeMeter), e.MaxSampleValues.Clone());
            }
        }

        /// <summary>
        /// On a pool thread it re-posts itself to the UI thread and returns before the decrement,
        /// so each queued update is counted down once. The UI-thread run shows the louder of the
        /// first two channels, or channel 0 for mono: [0.2, 0.7] sets the meter to 0.7.
        /// </summary>
        private void DoPostVolumeMeter(object obj)
        {
            if (IsSafeToInvoke)
            { 
                if (volumeMeter.InvokeRequired)
                {
                    volumeMeter.BeginInvoke(new ObjectParameterDelegate(DoPostVolumeMeter), new object[] { obj });
                    return;
                }

                float[] arg = obj as float[];
                if (arg.Length > 1)
                {
                    Amplitude = Math.Max(arg[0], arg[1]);
                }
                else
                {
                    Amplitude = arg[0];
                }
            }

            // The count is lowered only after the meter has been updated, or when the update is
            // dropped because the control is not safe to invoke (no handle yet).
            lock (_pendingUpdatesLock)
            {
                if (_pendingUpdates > 0)
                    _pendingUpdates--;
            }
        }

        /// <summary>
        /// Same throttle as the output meter, but it feeds the waveform strip through
        /// DoPreVolumeMeter.
        /// </summary>
        private void _voipClient_PreVolumeMeter(object sender, StreamVolumeEventArgs e)
        {
            if (_pendingUpdates <= 4)
            {
                lock (_pendingUpdatesLock)
                {
                    _pendingUpdates++;
                }

                ThreadPool.QueueUserWorkItem(new WaitCallback(DoPreVolumeMeter), e.MaxSampleValues.Clone());
            }
        }

        /// <summary>
        /// Calls AddMax straight from the pool thread, with no BeginInvoke. The bar height uses the
        /// louder of channels 0 and 1, but the colour uses channel 0 alone. In TX, [0.5, 0.95]
        /// draws a 0.95 bar in ForestGreen, the colour for 0.5.
        /// </summary>
        private void DoPreVolumeMeter(object obj)
        {
            if (IsSafeToInvoke)
            {
                float[] arg = obj as float[];
                if (arg.Length > 1)
                {
                    AddMax(Math.Max(arg[0], arg[1]), _voipClient.InRX ? GetRXColor(arg[0]) : GetTXColor(arg[0]));
                }
                else
                {
                    AddMax(arg[0], _voipClient.InRX ? GetRXColor(arg[0]) : GetTXColor(arg[0]));
                }
            }

            // A dropped update no longer counts as pending either.
            lock (_pendingUpdatesLock)
            {
                if (_pendingUpdates > 0)
                    _pendingUpdates--;
            }
        }

        private delegate void IntParameterDelegate(int sender);
        /// <summary>
        /// Lowers the mic slider by value only if the result stays strictly above Minimum. From 15
        /// with value 10 it goes to 5; from 10 it stays at 10. It doesn't call _mic_Scroll, so the
        /// client's mic level is not updated here.
        /// </summary>
        private void AdjustMicSliderDown(int value)
        {
            if (IsSafeToInvoke)
            {
                if (_mic.InvokeRequired)
                {
                    _mic.BeginInvoke(new IntParameterDelegate(AdjustMicSliderDown), new object[] { value });
                }
                else
                {
                    if (_mic.Minimum < (_mic.Value - value))
                    {
                        _mic.Value = _mic.Value - value;
                    }
                }
            }
        }

        
        /// <summary>
        /// Scales a fixed base colour by the sample, capping each channel at 255. 0.5 gives (69,
        /// 83, 94); Convert.ToInt32 rounds 93.5 to the even 94. Only the upper end is capped.
        /// </summary>
        private Color GetRXColor(float maxSample)
        {
            //RGB( 138,166,187)
            return Color.FromArgb(Math.Min(255, Convert.ToInt32(maxSample * 138)), Math.Min(255, Convert.ToInt32(maxSample * 166)), Math.Min(255, Convert.ToInt32(maxSample * 187)));
        }

        /// <summary>
        /// Thresholds use strict greater-than, so exactly 0.9 falls to Crimson and exactly 0.3 to
        /// Green.
        /// </summary>
        private Color GetTXColor(float maxSample)
        {
            if (maxSample > 0.9)
            {
                return Color.Red;
            }
            else if (maxSample > 0.8)
            {
                return Color.Crimson;
            }
            else if (maxSample > 0.6)
            {
                return Color.YellowGreen;
            }
            else if (maxSample > 0.3)
            {
                return Color.ForestGreen;
            }
            else
            {
                return Color.Green;
            }
        }

        /// <summary>
        /// Linear blend from a (p = 0) to b (p = 1). The byte cast truncates: a = 0, b = 255, p =
        /// 0.5 gives 127.
        /// </summary>
        byte interpolate(byte a, byte b, double p)
        {
            return (byte)(a * (1.0 - p) + b * p);
        }

        /// <summary>
        /// Clears the flag, then removes every handler Init added. A new delegate for the same
        /// method and target compares equal, so -= works. It unsubscribes from whatever clients the
        /// fields hold now.
        /// </summary>
        public void RemoveEvents()
        {
            if (eventsAttached)
            {
                eventsAttached = false;

                _radioClient.Transition -= new ItemDataEventHandler(_radioClient_Transition);

                _voipClient.AudioDevice.DevicesCreated -= new EventHandler(_voipClient_DevicesCreated);
                _voipClient.AudioDevice.DevicesDestroyed -= new EventHandler(_voipClient_DevicesDestroyed);

                _voipClient.Connected -= new EventHandler(_voipClient_Connected);
                _voipClient.Disconnected -= new EventHandler(_voipClient_Disconnected);

                _voipClient.PTT -= new EventHandler<PTTEventArgs>(_voipClient_PTT);

                _voipClient.AudioDevice.BufferedDurationChanged -= new EventHandler(_voipClient_BufferedDurationChanged);

                _voipClient.AudioDevice.PreVolumeMeter -= new EventHandler<StreamVolumeEventArgs>(_voipClient_PreVolumeMeter);
                _voipClient.AudioDevice.PostVolumeMeter -= new EventHandler<StreamVolumeEventArgs>(_voipClient_PostVolumeMeter);
            }
        }

        /// <summary>
        /// The sender is passed on as the payload, and both workers cast it to TimeSpan, so the
        /// event must be raised with a boxed TimeSpan as sender. StoppedEventArgs selects the
        /// "Wait:" text; any other args select the "Delay:" text.
        /// </summary>
        private void _voipClient_BufferedDurationChanged(Object sender, EventArgs e)
        {
            if (_pendingUpdates <= 4)
            {
                lock (_pendingUpdatesLock)
                {
                    _pendingUpdates++;
                }

                if (e is NAudio.Wave.StoppedEventArgs)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(DoBufferedDurationLoading), sender);
                }
                else
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(DoBufferedDurationChanged), sender);
                }
            }
        }

        private delegate void ObjectParameterDelegate(object sender);
        /// <summary>
        /// Formats the delay to at least four characters. Under one second it rounds to 2 places,
        /// otherwise to 1, appends the current culture's decimal separator if the text has none,
        /// then pads with zeros. 0.5 becomes "0.50", 0 becomes "0.00", 1.234 becomes "1.20", 2
        /// becomes "2.00" and 12.3 stays "12.3".
        /// </summary>
        private void DoBufferedDurationChanged(object obj)
        {
            if (IsSafeToInvoke)
            {
                if (_delay.InvokeRequired)
                {
                    _delay.BeginInvoke(new ObjectParameterDelegate(DoBufferedDurationChanged), new object[] { obj });
                }
                else
                {
                    // The count drops only in the UI-thread run, after the re-post, so a queued
                    // update is never counted down twice.
                    lock (_pendingUpdatesLock)
                    {
                        if (_pendingUpdates > 0)
                            _pendingUpdates--;
                    }

                    string delay = Math.Round(((TimeSpan)obj).TotalSeconds, 2).ToString();
                    if (((TimeSpan)obj).TotalSeconds >= 1)
                        delay = Math.Round(((TimeSpan)obj).TotalSeconds, 1).ToString();

                    if (!delay.Contains(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
                        delay += NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

                    delay = delay.PadRight(4, '0');
                    _delay.Text = "Delay: " + delay + "s";
                }
            }
            else
            {
                // The update is dropped, but it no longer counts as pending.
                lock (_pendingUpdatesLock)
                {
                    if (_pendingUpdates > 0)
                        _pendingUpdates--;
                }
            }
        }

        /// <summary>
        /// Shows "Wait:" with the value rounded to 2 places and no padding: 1.5 s reads "Wait:
        /// 1.5s".
        /// </summary>
        private void DoBufferedDurationLoading(object obj)
        {
            if (IsSafeToInvoke)
            {
                if (_delay.InvokeRequired)
                {
                    _delay.BeginInvoke(new ObjectParameterDelegate(DoBufferedDurationLoading), new object[] { obj });
                }
                else
                {
                    lock (_pendingUpdatesLock)
                    {
                        if (_pendingUpdates > 0)
                            _pendingUpdates--;
                    }

                    _delay.Text = "Wait: " + (Math.Round(((TimeSpan)obj).TotalSeconds, 2)).ToString() + "s";
                }
            }
            else
            {
                // The update is dropped, but it no longer counts as pending.
                lock (_pendingUpdatesLock)
                {
                    if (_pendingUpdates > 0)
                        _pendingUpdates--;
                }
            }
        }

        /// <summary>
        /// Forwards to the waveform painter without any thread marshalling.
        /// </summary>
        public void AddMax(float sample)
        {
            coloredWaveformPainter.AddMax(sample);
        }

        public void AddMax(float sample, Color color)
        {
            coloredWaveformPainter.AddMax(sample, color);
        }

        /// <summary>
        /// Write-only. It sets the level meter, whose designer range is -60 to 18 dB.
        /// </summary>
        public float Amplitude
        {
            set
            {
                volumeMeter.Amplitude = value;
            }
        }

        /// <summary>
        /// Acts only if the client's devices are active; otherwise DevicesCreated enables the
        /// controls later. It shows Pause, enables the session controls with RX checked, and sends
        /// the slider volume and mic level to the client.
        /// </summary>
        private void _voipClient_Connected(Object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ObjectEventParameterDelegate(_voipClient_Connected), new object[] { sender, e });
            }
            else
            { 
                if (_voipClient.DevicesActive)
                {
                    if (_voipClient != null && _voipClient.ConnectedTo != null)
                        _lastConnected = _voipClient.ConnectedTo;

                    buttonPlay.Text = "Pause";
                    buttonPlay.Enabled = true;
                    _delay.Enabled = true;
                    _tx.Enabled = true;
                    _rx.Enabled = true;
                    _tx.Checked = false;
                    _rx.Checked = true;
                    _volume.Enabled = true;
                    _mic.Enabled = true;
                    label4.Enabled = true;
                    label3.Enabled = true;
                    _previousVol = (float)(_volume.Value / 100.0);
                    _voipClient.Volume = (float)(_volume.Value / 100.0);
                    _voipClient.MicLevelAdjust = _mic.Value;
                }
            }
        }

        /// <summary>
        /// Unlike DevicesDestroyed, it resets the controls to idle unconditionally.
        /// </summary>
        private void _voipClient_Disconnected(Object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ObjectEventParameterDelegate(_voipClient_Disconnected), new object[] { sender, e });
            }
            else
            {
                buttonPlay.Text = "Play";
                buttonPlay.Enabled = true;
                _delay.Text = "Delay: 0.0s";
                _delay.Enabled = false;
                _tx.Enabled = false;
                _rx.Enabled = false;
                _tx.Checked = false;
                _rx.Checked = false;
                _volume.Enabled = false;
                _mic.Enabled = false;
                label4.Enabled = false;
                label3.Enabled = false;
            }
        }

        /// <summary>
        /// Keeps RX and TX as opposites of the push-to-talk state.
        /// </summary>
        private void _voipClient_PTT(Object sender, PTTEventArgs e)
        {
            if (_rx.InvokeRequired)
            {
                _rx.BeginInvoke(new ObjectPTTEventParameterDelegate(_voipClient_PTT), new object[] { sender, e });
            }
            else
            {
                _rx.Checked = !e.PTT;
                _tx.Checked = e.PTT;
            }
        }

        /// <summary>
        /// The button's text is the state. "Pause" disconnects, "Play" reconnects to
        /// _lastConnected, and the busy texts "Pause..." and "Play..." make clicks do nothing.
        /// Connect and Disconnect run on the UI thread, so the control is disabled and repainted
        /// with Update first. After a successful call the button keeps its busy text;
        /// _voipClient_Disconnected and _voipClient_Connected set it back to Play or Pause.
        /// </summary>
        private void buttonPlay_Click(object sender, EventArgs e)
        {
            if (_voipClient != null)
            {

                if (buttonPlay.Text == "Pause")
                {

                    this.UseWaitCursor = true;
                    this.Cursor = Cursors.WaitCursor;
                    buttonPlay.Text = "Pause...";
                    buttonPlay.Enabled = false;
                    buttonPlay.Invalidate();
                    buttonPlay.Update();

                    if (_voipClient.IsConnected)
                    {
                        this.Enabled = false;
                        this.Update();

                        // The endpoint is saved before disconnecting so a later Play can reconnect
                        // to it.
                        if (_voipClient.ConnectedTo != null)
                            _lastConnected = _voipClient.ConnectedTo;

                        _voipClient.Disconnect();

                        this.Enabled = true;
                        this.Update();
                    }

                    this.UseWaitCursor = false;
                    this.Cursor = Cursors.Arrow;
                }
                else if (buttonPlay.Text == "Play")
                {
                    if (_lastConnected != null)
                    {
                        this.UseWaitCursor = true;
                        this.Cursor = Cursors.WaitCursor;

                        buttonPlay.Text = "Play...";
                        buttonPlay.Enabled = false;
                        buttonPlay.Invalidate();
                        buttonPlay.Update();

                        this.Enabled = false;
                        this.Update();

                        string Message;
                        // On failure the message from Connect is shown and the button goes back to
                        // Play, since no Connected event will arrive to change it.
                        if (!_voipClient.Connect(_lastConnected.Address.ToString(), _lastConnected.Port, out Message))
                        {
                            SystemMessageDialog.ShowMessage(this, "Connection Problem", Message);
                            buttonPlay.Text = "Play";
                            buttonPlay.Enabled = true;
                        }

                        this.Enabled = true;
                        this.Update();

                        this.UseWaitCursor = false;
                        this.Cursor = Cursors.Arrow;
                    }
                    else
                    {
                        SystemMessageDialog.ShowMessage(this, "VoIP Connection Error", "A VoIP connection has not been established or there was a problem with the current connect.");
                    }
                }
            }
            else
            {
                // Without a client, the button shows "Error" and stays that way.
                buttonPlay.Text = "Error";
            }
        }

        #region Input/Output Expanders

        /// <summary>
        /// The pickers sit at 17 px, as set in the designer, and widen to 175 px, matching their
        /// DropDownWidth, while hovered or focused.
        /// </summary>
        private void _inputs_MouseEnter(object sender, EventArgs e)
        {
            _inputs.Width = 175;
        }

        private void _inputs_MouseLeave(object sender, EventArgs e)
        {
            _inputs.Width = 17;
        }

        private void _outputs_MouseEnter(object sender, EventArgs e)
        {
            _outputs.Width = 175;
        }

        private void _outputs_MouseLeave(object sender, EventArgs e)
        {
            _outputs.Width = 17;
        }

        private void _outputs_Enter(object sender, EventArgs e)
        {
            _outputs.Width = 175;
        }

        private void _outputs_Leave(object sender, EventArgs e)
        {
            _outputs.Width = 17;
        }

        private void _inputs_Enter(object sender, EventArgs e)
        {
            _inputs.Width = 175;
        }

        private void _inputs_Leave(object sender, EventArgs e)
        {
            _inputs.Width = 17;
        }

        #endregion

        /// <summary>
        /// Sets the slider from the client's volume, rounding to whole percent: 0.756 becomes 76.
        /// It then runs _volume_Scroll, so _previousVol and the client take the rounded value. The
        /// volume must be within 0.0–1.0, because TrackBar.Value throws beyond 100.
        /// </summary>
        public void UpdateVolumeSliderPos()
        {
            if (_volume.InvokeRequired)
            {
                _volume.BeginInvoke(new FuncParameterDelegate(UpdateVolumeSliderPos));
            }
            else
            {
                _volume.Value = (int)Math.Round(_voipClient.Volume * 100.0, 0);
                _volume_Scroll(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same as the overload above, using the given volume instead of the client's; the same
        /// 0.0–1.0 limit applies.
        /// </summary>
        public void UpdateVolumeSliderPos(float vol)
        {
            if (_volume.InvokeRequired)
            {
                _volume.BeginInvoke(new FloatParameterDelegate(UpdateVolumeSliderPos), new object[] { vol });
            }
            else
            {
                _volume.Value = (int)Math.Round(vol * 100.0, 0);
                _volume_Scroll(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Steps the mic slider up by one only while the result stays at or below Maximum, then
        /// sends the new level to the client.
        /// </summary>
        public void TickMicSliderPosUp()
        {
            if (_mic.InvokeRequired)
            {
                _mic.BeginInvoke(new FuncParameterDelegate(TickMicSliderPosUp));
            }
            else
            {
                if (_mic.Maximum >= (_mic.Value + 1))
                {
                    _mic.Value = _mic.Value + 1;
                    _mic_Scroll(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Unlike AdjustMicSliderDown, this step may reach Minimum itself, and it updates the
        /// client.
        /// </summary>
        public void TickMicSliderPosDwn()
        {
            if (_mic.InvokeRequired)
            {
                _mic.BeginInvoke(new FuncParameterDelegate(TickMicSliderPosDwn));
            }
            else
            {
                if (_mic.Minimum <= (_mic.Value - 1))
                {
                    _mic.Value = _mic.Value - 1;
                    _mic_Scroll(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The VOX button has AutoCheck off, so its check state only changes here or after the VOX
        /// dialog, always copied from VoiceDetection.
        /// </summary>
        public void UpdateVoxButton()
        {
            if (checkBoxVox.InvokeRequired)
            {
                checkBoxVox.BeginInvoke(new FuncParameterDelegate(UpdateVoxButton));
            }
            else
            {
                checkBoxVox.Checked = AudioDevice.VoiceDetection;
            }
        }

        /// <summary>
        /// Float division: slider 37 gives 0.37.
        /// </summary>
        private void _volume_Scroll(object sender, EventArgs e)
        {
            if (_voipClient != null)
            {
                _previousVol = _volume.Value / 100.0f;
                _voipClient.Volume = _previousVol;
            }
        }

        private void _mic_Scroll(object sender, EventArgs e)
        {
            if (_voipClient != null)
                _voipClient.MicLevelAdjust = _mic.Value;
        }

        /// <summary>
        /// Runs only when both pickers have a selection, because SetDevices always receives an
        /// output and an input name together.
        /// </summary>
        private void _inputs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_inputs.SelectedIndex >= 0 && _outputs.SelectedIndex >= 0)
            {
                this.Enabled = false;
                this.Update();
                this.SuspendLayout();

                _voipClient.SetDevices(GetComboTextFromIndex(_outputs, _outputs.SelectedIndex), GetComboTextFromIndex(_inputs, _inputs.SelectedIndex));

                this.Enabled = true;
                this.ResumeLayout();
            }
        }

        private void _outputs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_inputs.SelectedIndex >= 0 && _outputs.SelectedIndex >= 0)
            {
                this.Enabled = false;
                this.Update();

                // Recorded before SetDevices, so GetLastPlaybackDevice reports the new choice even
                // while the switch is in progress.
                lastPlaybackDevice = GetComboTextFromIndex(_outputs, _outputs.SelectedIndex);

                _voipClient.SetDevices(GetComboTextFromIndex(_outputs, _outputs.SelectedIndex), GetComboTextFromIndex(_inputs, _inputs.SelectedIndex));

                this.Enabled = true;
            }
        }

        public string GetLastPlaybackDevice()
        {
            return lastPlaybackDevice;
        }

        /// <summary>
        /// The result comes from the combo's own SelectedIndex: the selected item's text, else the
        /// first item, else the combo's Text. Any exception gives an empty string.
        /// </summary>
        private string GetComboTextFromIndex(ComboBox obj, int index)
        {
            try
            {
                if (obj.SelectedIndex >= 0)
                    return obj.Items[obj.SelectedIndex].ToString();
                else if (obj.Items.Count > 0)
                    return obj.Items[0].ToString();
                else
                    return obj.Text;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// TX is only an indicator: AutoCheck is off, so a click changes nothing and just shows
        /// where to transmit from.
        /// </summary>
        private void _tx_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this, "The TX button is located in the \"Radio Skin\" within a group of buttons." + Environment.NewLine + Environment.NewLine + "The TX button is normally labeled as \"TX\" or \"TXd\".", "This is not the TX button", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Clicking the delay readout clears the client's audio buffer, but only while connected.
        /// </summary>
        private void _delay_Click(object sender, EventArgs e)
        {
            if (_voipClient != null)
            {
                if (_voipClient.IsConnected)
                    _voipClient.ClearAudioBuffer(true);
            }
        }

        /// <summary>
        /// Creates the audio devices if needed and pauses the UI thread for 100 ms before opening
        /// the VOX dialog. After the dialog closes, the button copies the resulting VoiceDetection
        /// state.
        /// </summary>
        private void checkBoxVox_Click(object sender, EventArgs e)
        {
            if (!AudioDevice.DevicesActive)
            {
                AudioDevice.CreateDevices();
                Thread.Sleep(100);
            }

            using (VOXDialog vox = new VOXDialog(AudioDevice))
            {
                vox.ShowDialog(this);
                checkBoxVox.Checked = AudioDevice.VoiceDetection;
            }
        }

        /// <summary>
        /// These delegate types let handlers re-post themselves through BeginInvoke with their own
        /// argument lists.
        /// </summary>
        private delegate void FloatParameterDelegate(float sender);
        private delegate void FuncParameterDelegate();
        private delegate void ObjectEventParameterDelegate(object sender, EventArgs e);
        private delegate void ObjectItemDataEventParameterDelegate(object sender, ItemDataEventArgs e);
        private delegate void ObjectPTTEventParameterDelegate(object sender, PTTEventArgs e);
        private delegate void ObjectStreamVolumeEventParameterDelegate(object sender, StreamVolumeEventArgs e);
    }
}
