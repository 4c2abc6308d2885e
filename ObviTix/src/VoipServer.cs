/*
 * Runs the hub of a push-to-talk voice link: it owns one audio device and one TCP server,
 * broadcasts encoded microphone audio to every client while it is talking, and, after RecvAudio
 * picks a client, plays that client's audio and relays it to all other clients. Every packet has a
 * 10-byte header followed by the payload: the payload length in bytes 0-3, a talk flag in byte 4
 * (0x01 for the server's own audio, 0x02 while it listens to a client or relays one), and zeros in
 * bytes 5-9. Incoming packets are sorted by their total length into audio, session-ID, notice,
 * echo and drop messages. Start must run before device changes and client calls take effect, and
 * Stop or Dispose tears both parts down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace ObviTix
{
    /// <summary>
    /// Keeps the audio device for its whole lifetime but the TCP server only between Start and
    /// Stop. The inTX flag and _recvingFromIPEndPoint together decide which way audio flows.
    /// </summary>
    public class VoipServer : IDisposable
    {
        #region Disposable
        /// <summary>
        /// Also checked by _server_DataRecvd, so packets that arrive after disposal are dropped.
        /// </summary>
        private bool _disposed = false;
        private VoipAudioDevice _audio;
        private VoipTcpServer _server;
        /// <summary>
        /// Reusable send buffers used only by SendAudioPacket. The packet buffer grows to the
        /// largest frame seen and never shrinks, so its length can exceed the byte count actually
        /// sent.
        /// </summary>
        byte[] packet;
        byte[] lb;

        /// <summary>
        /// Managed cleanup runs only when disposing, and the finalizer path only marks the object
        /// disposed. Stop(false) tears down without raising Stopped. The audio handlers are removed
        /// before the device is disposed, so events from the device are no longer forwarded to
        /// subscribers.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Stop server (if it is running)
                    try { Stop(false); }
                    catch (Exception) { }
                    // Get rid of Audio Device Instance:
                    if (_audio != null)
                    {
                        _audio.Info -= _audio_Info;
                        _audio.Error -= _audio_Error;
                        _audio.DevicesCreated -= _audio_DevicesCreated;
                        _audio.DevicesDestroyed -= _audio_DevicesDestroyed;
                        _audio.EncodedMicrophoneData -= _audio_EncodedMicrophoneData;
                        _audio.PreVolumeMeter -= _audio_PreVolumeMeter;
                        _audio.PostVolumeMeter -= _audio_PostVolumeMeter;
                        _audio.BufferedDurationChanged -= _audio_BufferedDurationChanged;
                        _audio.Dispose();
                        _audio = null;
                    }
                }
                // Set on both paths, so a second Dispose call does nothing.
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Events
        public event EventHandler Error;
        public event EventHandler DevicesCreated;
        public event EventHandler DevicesDestroyed;
        public event EventHandler Started;
        public event EventHandler Stopped;
        public event EventHandler UserIn;
        public event EventHandler UserOut;
        public event EventHandler BufferedDurationChanged;
        public event EventHandler<StreamVolumeEventArgs> PreVolumeMeter;
        public event EventHandler<StreamVolumeEventArgs> PostVolumeMeter;
        #endregion

        #region Event Triggers
        /// <summary>
        /// Error carries the message text as the sender argument with empty args, so subscribers
        /// must cast sender to string to read it.
        /// </summary>
        private void OnError(string error)
        {
            if (Error != null)
                Error(error, EventArgs.Empty);
        }

        private void OnStarted()
        {
            if (Started != null)
                Started(null, EventArgs.Empty);
        }

        private void OnStopped()
        {
            if (Stopped != null)
                Stopped(null, EventArgs.Empty);
        }

        /// <summary>
        /// UserIn and UserOut pass the client's IPEndPoint as the sender.
        /// </summary>
        private void OnUserIn(IPEndPoint obj)
        {
            if (UserIn != null)
                UserIn(obj, EventArgs.Empty);
        }

        private void OnUserOut(IPEndPoint obj)
        {
            if (UserOut != null)
                UserOut(obj, EventArgs.Empty);
        }
        #endregion

        #region Variables
        bool inTX = false;
        private object _pttLock = new object();
        /// <summary>
        /// Keys are endpoint strings from IPEndPoint.ToString() and values are session-ID text
        /// taken from 64-byte packets. A repeated session ID is moved to its new endpoint key, so
        /// each ID stays on one key.
        /// </summary>
        private Dictionary<string, string> _clientSessionIDs = new Dictionary<string, string>(); 
        /// <summary>
        /// Time of the last accepted peak-buffer update, which drives the 5-second window in
        /// _audio_BufferedDurationChanged.
        /// </summary>
        DateTime _lastPeak = DateTime.Now;
        /// <summary>
        /// Counts the talk notices sent while listening. It is capped at 3 and reset when
        /// microphone audio is next sent out.
        /// </summary>
        int _txToldCount = 0;
        #endregion

        #region Constructor
        /// <summary>
        /// MaxConnections is copied to the server only inside Start, so changing it later affects
        /// only the next start. Audio devices are not created here; Start creates them.
        /// </summary>
        public VoipServer(VoipAudioDevice.WaveDeviceType type = VoipAudioDevice.WaveDeviceType.DirectSound)
        {
            MaxConnections = 50;
            LogToFile = true;
            _audio = new VoipAudioDevice(type);
            _audio.BufferIsLiveAndStreaming = true;
            _audio.MonitorRecordingWaveForm = false;
            _audio.Info += _audio_Info;
            _audio.Error += _audio_Error;
            _audio.DevicesCreated += _audio_DevicesCreated;
            _audio.DevicesDestroyed += _audio_DevicesDestroyed;
            _audio.EncodedMicrophoneData += _audio_EncodedMicrophoneData;
            _audio.PreVolumeMeter += _audio_PreVolumeMeter;
            _audio.PostVolumeMeter += _audio_PostVolumeMeter;
            _audio.BufferedDurationChanged += _audio_BufferedDurationChanged;
        }

        private void _audio_Error(object sender, EventArgs e)
        {
            OnError(sender.ToString());
        }

        /// <summary>
        /// Info messages from the device also surface through the Error event.
        /// </summary>
        private void _audio_Info(object sender, EventArgs e)
        {
            OnError(sender.ToString());
        }

        ~VoipServer()
        {
            Dispose(false);
        }

        private void _audio_DevicesDestroyed(object sender, EventArgs e)
        {
            if (DevicesDestroyed != null)
                DevicesDestroyed(sender, e);

        }

        /// <summary>
        /// Recording is unpaused on every device creation, including a recreation that happens
        /// while listening to a client.
        /// </summary>
        private void _audio_DevicesCreated(object sender, EventArgs e)
        {
            _audio.PauseRecording = false;
            if (DevicesCreated != null)
                DevicesCreated(sender, e);
        }

        /// <summary>
        /// The sender carries the buffered duration as a TimeSpan. While listening, the client's
        /// stored peak is replaced if the new value is larger or if more than 5 s have passed since
        /// the last store. For example, with 300 ms stored, 250 ms arriving 2 s later is ignored,
        /// but at 6 s it replaces the peak, so the peak can decay. This tracking runs only while
        /// BufferedDurationChanged has subscribers; outside listening they receive TimeSpan.Zero.
        /// </summary>
        private void _audio_BufferedDurationChanged(object sender, EventArgs e)
        {
            if (BufferedDurationChanged != null && inTX)
            {
                if (_recvingFromIPEndPoint != null)
                {
                    VoipTcpServerClient c = _server.GetVoipTcpServerClientFromIPEndPoint(_recvingFromIPEndPoint.ToString());
                    if (sender is TimeSpan && c != null)
                    {
                        if (DateTime.Now - _lastPeak > TimeSpan.FromSeconds(5) || c.LastBufferDelay < (TimeSpan)sender)
                        {
                            c.LastBufferDelay = (TimeSpan)sender;
                            _lastPeak = DateTime.Now;
                        }
                    }
                }
                
                BufferedDurationChanged(sender, e);
            }
            else if (BufferedDurationChanged != null)
            {
                BufferedDurationChanged(TimeSpan.Zero, e);
            }
        }

        private void _audio_PostVolumeMeter(object sender, StreamVolumeEventArgs e)
        {
            if (PostVolumeMeter != null)
                PostVolumeMeter(sender, e);
        }

        private void _audio_PreVolumeMeter(object sender, StreamVolumeEventArgs e)
        {
            if (PreVolumeMeter != null)
                PreVolumeMeter(sender, e);
        }

        /// <summary>
        /// While talking, each encoded frame is broadcast through SendAudioPacket; inTX is false
        /// here, so its broadcast condition holds. While listening, frames are not sent. Instead,
        /// up to three extra 0x02 talk notices go to the chosen client, and the count resets at the
        /// next talking frame.
        /// </summary>
        private void _audio_EncodedMicrophoneData(object sender, VoipAudioDataArgs e)
        {
            if (!inTX)
            {
                SendAudioPacket(e.Buffer, e.Count, inTX);

                if (_txToldCount > 0) _txToldCount = 0;
            }
            else if (_recvingFromIPEndPoint != null && _txToldCount <3)
            {
                SendImAliveReq(_recvingFromIPEndPoint, true);
                _txToldCount++;
            }
        }
        #endregion

        #region Properties
        public VoipAudioDevice AudioDevice
        {
            get { return _audio; }
        }
        public string PlaybackDevice
        {
            get { return _audio.PlaybackDevice; }
        }
        public string CaptureDevice
        {
            get { return _audio.CaptureDevice; }
        }
        /// <summary>
        /// Reports false before Start and after Stop, because _server is null then.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                if (_server != null)
                    return _server.IsStarted;
                return false;
            }
        }
        public bool InTX
        {
            get { return inTX; }
        }
        public bool LogToFile { get; set; }
        public int MaxConnections { get; set; }
        public int Connected
        {
            get
            {
                if (_server != null)
                    return _server.Connected;
                return 0;
            }
        }

        public bool IsRecording
        {
            get { return _audio != null ? _audio.IsRecording : false; }
        }

        /// <summary>
        /// These setters do nothing after Dispose, since _audio is null then.
        /// </summary>
        public float Volume
        {
            get { return _audio != null ? _audio.Volume : 0; }
            set { if (_audio != null) _audio.Volume = value; }
        }

        public double MicLevelAdjust
        {
            set { if (_audio != null) _audio.MicLevelAdjust = value; }
        }

        public int NumberOfBuffers
        {
            set { if (_audio != null) _audio.NumberOfBuffers = value; }
        }
        public TimeSpan DesiredDeviceLatency
        {
            set { if (_audio != null) _audio.DeviceBufferLatency = value; }
        }
        public TimeSpan MinNetworkDelay
        {
            set { if (_audio != null) _audio.AutoBufferMinDelay = value; }
        }
        public TimeSpan MaxNetworkDelay
        {
            set { if (_audio != null) _audio.AutoBufferMaxDelay = value; }
        }
        #endregion

        #region Meta Methods

        /// <summary>
        /// A null capture argument clears the capture device. The new devices take effect at once
        /// only while running with active devices, through RecreateDevices; otherwise they apply at
        /// the next Start.
        /// </summary>
        public void SetDevices(string playback, string capture = null)
        {
            _audio.PlaybackDevice = playback;
            if (capture != null) _audio.CaptureDevice = capture;
            else _audio.CaptureDevice = null;
            RecreateDevices();
        }
        public bool AutoAdjustBufferForLatency
        {
            get { return _audio.AutoAdjustBufferForLatency; }
            set { _audio.AutoAdjustBufferForLatency = value; }
        }
        /// <summary>
        /// All six values are stored first, so the devices are recreated only once.
        /// </summary>
        public void SetLatency(int numberOfBuffers,
                                TimeSpan desiredDeviceLatency,
                                TimeSpan minNetworkDelay,
                                TimeSpan maxNetworkDelay,
                                int micNumberOfBuffers,
                                TimeSpan micDeviceLatency)
        {
            _audio.NumberOfBuffers = numberOfBuffers;
            _audio.DeviceBufferLatency = desiredDeviceLatency;
            _audio.AutoBufferMinDelay = minNetworkDelay;
            _audio.AutoBufferMaxDelay = maxNetworkDelay;
            _audio.CaptureNumberOfBuffers = micNumberOfBuffers;
            _audio.CaptureDeviceBufferLatency = micDeviceLatency;
            RecreateDevices();
        }
        /// <summary>
        /// Does nothing unless the server is started and devices are active. Destroy and create are
        /// separated by a 200 ms pause.
        /// </summary>
        public void RecreateDevices()
        {
            if (IsStarted && _audio != null && _audio.DevicesActive)
            {
                _audio.DestroyDevices();
                System.Threading.Thread.Sleep(200);
                _audio.CreateDevices();
            }
        }

        // Start/Stop Server
        public bool Start(int port)
        {
            // Returns false and changes nothing if already running. A fresh server is built and
            // wired on every start; if construction throws, _server stays null and the failure
            // branch below runs.
            if (IsStarted) return false;
            try
            {
                _server = new VoipTcpServer();
                _server.MaxConnections = MaxConnections;
                _server.Started += _server_Started;
                _server.Stopped += _server_Stopped;
                _server.Error += _server_Error;
                _server.UserIn += _server_UserIn;
                _server.UserOut += _server_UserOut;
                _server.DataRecvd += _server_DataRecvd;
            }
            catch (Exception) { _server = null; }
            // Devices are created even when server construction failed; the failure branch
            // destroys them again.
            if (_audio != null && !_audio.DevicesActive) _audio.CreateDevices();
            if (_server != null && _server.Start(port))
                return true;
            else
            {
                // On failure the method waits 200 ms, destroys the devices and disposes the
                // server. _server is null whenever false is returned, so IsStarted then reports
                // false.
                System.Threading.Thread.Sleep(200);
                if (_audio != null && _audio.DevicesActive) _audio.DestroyDevices();
                try
                {
                    if (_server != null)
                        _server.Dispose();
                }
                catch (Exception)
                {
                    _server = null;
                }
                _server = null;
                return false;
            }
        }

        /// <summary>
        /// Handlers are unhooked before _server.Stop(), so the server's own Stopped event cannot
        /// re-enter this method through _server_Stopped. Recording is unpaused before the devices
        /// are destroyed. The method can be called when not started and still raises Stopped if
        /// fireEvent is true.
        /// </summary>
        public void Stop(bool fireEvent = true)
        {
            if (_server != null)
            {
                _server.Started -= _server_Started;
                _server.Stopped -= _server_Stopped;
                _server.Error -= _server_Error;
                _server.UserIn -= _server_UserIn;
                _server.UserOut -= _server_UserOut;
                _server.DataRecvd -= _server_DataRecvd;
                if (_server.IsStarted)
                    _server.Stop();
                _server.Dispose();
                _server = null;
            }
            if (_audio != null && _audio.DevicesActive)
            {
                _audio.PauseRecording = false;
                _audio.DestroyDevices();
            }
            if (fireEvent) OnStopped();
        }

        /// <summary>
        /// The client currently being listened to; null means the server is talking. Audio packets
        /// from any other endpoint are dropped.
        /// </summary>
        IPEndPoint _recvingFromIPEndPoint = null;
        public IPEndPoint RecvingFrom { get { return _recvingFromIPEndPoint; } }
        /// <summary>
        /// The client argument may be an endpoint string the server knows or a session ID from the
        /// map, and the endpoint is checked first. When switching clients, the previous one gets a
        /// 0x01 notice before the new one gets 0x02. Returns false and raises Error when the server
        /// is not running or the client cannot be resolved.
        /// </summary>
        public bool RecvAudio(string client)
        {
            if (_server != null)
            {
                IPEndPoint clientIP = null;
                string sessionKey = null;
                if (_server.ClientExists(client))
                {
                    clientIP = _server.GetClientIPEndPoint(client);
                    if (clientIP != null)
                    {
                        if (_recvingFromIPEndPoint != null && _recvingFromIPEndPoint.ToString() != clientIP.ToString())
                            SendImAliveReq(_recvingFromIPEndPoint, false);
                        _recvingFromIPEndPoint = clientIP;
                            inTX = true;
                            _audio.PauseRecording = true;
                            SendImAliveReq(_recvingFromIPEndPoint, true);
                            return true;
                    }
                    OnError("Could not get IPEndPoint of client. ");
                }
                else if (_clientSessionIDs.ContainsValue(client))
                {
                    // The session ID is resolved to its endpoint key, then to the server's live
                    // endpoint.
                    sessionKey = GetIPEndPointOfSessionID(client);
                    if (sessionKey != null) clientIP = _server.GetClientIPEndPoint(sessionKey);
                    if (clientIP != null)
                    {
                        if (_recvingFromIPEndPoint != null && _recvingFromIPEndPoint.ToString() != clientIP.ToString())
                            SendImAliveReq(_recvingFromIPEndPoint, false);
                        _recvingFromIPEndPoint = clientIP;
                        inTX = true;
                        _audio.PauseRecording = true;
                        SendImAliveReq(_recvingFromIPEndPoint, true);
                        return true;
                    }
                        
                   OnError("Could not get IPEndPoint of client. ");
                }
                else
                {
                    OnError("Unable to find client to receive audio from.");
                }
            }
            else
            {
                OnError("VoipServer not running!");
            }
            
            return false;
        }

        /// <summary>
        /// Linear search that returns the first key whose value matches. Exceptions are swallowed
        /// and give null.
        /// </summary>
        public string GetIPEndPointOfSessionID(string id)
        {
            try
            {
                if (_clientSessionIDs.ContainsValue(id))
                {
                    foreach (KeyValuePair<string,string> c in _clientSessionIDs)
                    {
                        if (c.Value == id)
                            return c.Key;
                    }
                    return null;
                }
            }
            catch (Exception) { }
            return null;
        }

        public bool IsSessionIdConnected(string id)
        {
            if (_clientSessionIDs != null)
                return _clientSessionIDs.ContainsValue(id);
            return false;
        }

        /// <summary>
        /// Drops every client with a matching address, whatever its port. It iterates a copy, so
        /// dropping does not alter the list being enumerated. Returns true if at least one client
        /// was dropped.
        /// </summary>
        public bool DropByIpAddress(IPAddress ip)
        {
            bool result = false;
            foreach (VoipTcpServerClient c in _server.GetCopyOfClientsList())
            {
                if (c.IpEndPoint.Address.ToString() == ip.ToString())
                {
                    _server.DropClient(c);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps the session ID to its endpoint string and then to the client. Returns false when
        /// the endpoint lookup yields null.
        /// </summary>
        public bool DropSessionId(string id)
        {
            string ipep = GetIPEndPointOfSessionID(id);
            IPEndPoint endPoint = _server.GetClientIPEndPoint(ipep);
            if (endPoint != null)
            {
                _server.DropClient(_server.GetVoipTcpServerClientFromIPEndPoint(endPoint.ToString()));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns to talking: clears inTX, resumes recording, sends a 0x01 notice to the listened
        /// client and forgets it. It also re-arms the one-time latency restore. Exceptions are
        /// swallowed.
        /// </summary>
        public void SendAudio()
        {
            try
            {
                clientBufferRecalled = false;
                inTX = false;
                _audio.PauseRecording = false;
                if (_recvingFromIPEndPoint != null)
                    SendImAliveReq(_recvingFromIPEndPoint, false);
                _recvingFromIPEndPoint = null;

            }
            catch (Exception) { }
        }

        public void ClearAudioBuffer()
        {
            if (_audio != null)
                _audio.ClearBuffer(false);
        }
        bool clientBufferRecalled = false;
        /// <summary>
        /// Runs on every accepted audio packet, but acts only once per listen, until SendAudio
        /// resets the flag. It copies the client's recorded peak into DesiredMaxDelay when that
        /// peak rounds to at least 1 ms; for example, 0.4 ms rounds to 0 and nothing is restored.
        /// </summary>
        private void SetupBufferingForClient(string ipEndPoint)
        {
            if (!clientBufferRecalled)
            {
                VoipTcpServerClient client = _server.GetVoipTcpServerClientFromIPEndPoint(ipEndPoint);
                if (client != null && Math.Round(client.LastBufferDelay.TotalMilliseconds, 0) > 0)
                {
                    clientBufferRecalled = true;
                    _audio.DesiredMaxDelay = client.LastBufferDelay;
                    OnError("Restored latency settings for client, " + _audio.DesiredMaxDelay.ToString() + "ms");
                }
            }
        }
        private DateTime _lastImAlive = DateTime.Now;
        /// <summary>
        /// Dispatches on the total length. Lengths from 25 to 1023, except 64, are audio. 64 is a
        /// session ID, 13 a talk notice, 12 is echoed back, 11 asks for a drop, and 10 (a header
        /// with no payload) is ignored. Anything else raises an error.
        /// </summary>
        private void _server_DataRecvd(object sender, DataRecvdEventArgs e)
        {
            if (_disposed) return;
            // Process Audio
            if (e.Length > 24 && e.Length != 64 && e.Length < 1024)
            {
            // Reads the declared payload length. The scratch fields in e.Args are reused across
            // packets, and the buffer is only ever grown.
            Array.Copy(e.Data, 0, e.Args.lengthBytes, 0, 4);
            e.Args._length = BitConverter.ToInt32(e.Args.lengthBytes, 0);
            if (e.Length - 10 == e.Args._length && e.Args._buffer.Length < e.Args._length) e.Args._buffer = new byte[e.Args._length];
            // Accepted only when the declared length plus 10 equals the received length. For
            // example, 48 bytes declaring 38 passes, but declaring 40 is reported as partial.
            if (e.Length - 10 == e.Args._length)
            {
                // Audio from clients other than the one being listened to is discarded silently.
                if (_recvingFromIPEndPoint != null && _recvingFromIPEndPoint.ToString() == e.IPEndPoint.ToString())
                {
                    SetupBufferingForClient(e.IPEndPoint.ToString());
                    // Bytes 5-9 must all be zero for the packet to count as in sync.
                    e.Args._inSync = (e.Data[5] == 0 && e.Data[6] == 0 && e.Data[7] == 0 && e.Data[8] == 0 && e.Data[9] == 0);
                    if (e.Args._inSync)
                    {
                        e.Args._inRX = (e.Data[4] == 0x02);
                        Array.Copy(e.Data, 10, e.Args._buffer, 0, e.Args._length);
                        // The payload is played only while listening. A clone is pushed, so the
                        // reuse of _buffer just below does not change the data handed to the
                        // device.
                        if (_audio != null && inTX)
                            _audio.PushSpeexAudio((byte[])e.Args._buffer.Clone(), 0, e.Args._length);
                        // The buffer is then reused for the whole packet, with byte 4 set to 0x02,
                        // and relayed to every client except the sender.
                        if (e.Args._buffer.Length < e.Length) e.Args._buffer = new byte[e.Length];
                        Array.Copy(e.Data, 0, e.Args._buffer, 0, e.Length);
                        e.Args._buffer[4] = 0x02;
                        _server.SendBytesToAllExcept(e.IPEndPoint, e.Args._buffer, e.Length);
                    }
                    else
                    {
                        OnError("Audio packet out of sync, ignored.");
                    }
                }

            }
            else
            {
                OnError("Partial audio packet received, ignored.");
            }
            }
            else if (e.Length == 64)
            {
                // A new session ID is mapped to the sending endpoint. If the ID is already mapped,
                // as on a reconnect, the old key is removed, the new endpoint is stored and the
                // listened endpoint is cleared. Either way the packet is echoed back unchanged.
                string sessionId = GetSessionID(e.Data);
                if (!_clientSessionIDs.ContainsValue(sessionId))
                {
                    _clientSessionIDs[e.IPEndPoint.ToString()] = sessionId;
                }
                else
                {
                    string oldKey = "";
                    foreach (KeyValuePair<string, string> c in _clientSessionIDs)
                    {
                        if (sessionId == c.Value)
                            oldKey = c.Key;
                    }
                    if (oldKey != "")
                        _clientSessionIDs.Remove(oldKey);

                    _clientSessionIDs[e.IPEndPoint.ToString()] = sessionId;
                    _recvingFromIPEndPoint = null;
                }
                _server.SendBytes(e.IPEndPoint, e.Data, e.Length);
            }
            else if (e.Length == 13)
            {
                // A 13-byte packet is the header plus the three-byte notice from SendDataPacket;
                // only its flag is recorded.
                e.Args._inRX = (e.Data[4] == 0x02);
            }
            else if (e.Length == 12)
            {
                // 12-byte packets are echoed back to their sender.
                _server.SendBytes(e.IPEndPoint, e.Data, e.Length);   
            }
            else if(e.Length == 11)
            {
                // An 11-byte packet asks the server to drop its sender.
                if (_server.ClientExists(e.IPEndPoint))
                    _server.DropClient(_server.GetVoipTcpServerClientFromIPEndPoint(e.IPEndPoint.ToString()));
            }
            else if(e.Length == 10)
            {
                return;
            }
            else 
            {
                OnError("Invalid packet length recvd.");
            }
        }

        /// <summary>
        /// Removes the departing endpoint's session mapping. If it was the client being listened
        /// to, the server returns to talking through SendAudio and reports it.
        /// </summary>
        private void _server_UserOut(object sender, EventArgs e)
        {
            IPEndPoint ip = ((IPEndPoint)sender);
            while (_clientSessionIDs.ContainsKey(ip.ToString()))
            {
                _clientSessionIDs.Remove(ip.ToString());
            }

            if (_recvingFromIPEndPoint != null && _recvingFromIPEndPoint.ToString() == ip.ToString())
            {
                SendAudio();
                OnError("TX Stopped on User Out");
            }
            

            OnUserOut((IPEndPoint)sender);
        }

        private void _server_UserIn(object sender, EventArgs e)
        {
            OnUserIn((IPEndPoint)sender);
        }

        private void _server_Error(object sender, EventArgs e)
        {
            OnError((sender.ToString()));
        }

        /// <summary>
        /// A stop from the server side runs the full Stop, so the devices are destroyed and Stopped
        /// is raised.
        /// </summary>
        private void _server_Stopped(object sender, EventArgs e)
        {
            Stop();
        }

        private void _server_Started(object sender, EventArgs e)
        {
            OnStarted();
        }

        /// <summary>
        /// The text length is read from bytes 4-7 and accepted from 0 to 54 when it fits in the
        /// array; for example, 12 yields bytes 8-19 as ASCII. Any other value gives the fixed
        /// fallback "Guest,Guest".
        /// </summary>
        private string GetSessionID(byte[] _packet)
        {
            byte[] _lengthBytes = new byte[4];
            Array.Copy(_packet, 4, _lengthBytes, 0, 4);
            int _length = BitConverter.ToInt32(_lengthBytes, 0);
            if (_length >= 0 && _length < 55 && _packet.Length >= 8 + _length)
                return Encoding.ASCII.GetString(_packet, 8, _length);
            return "Guest,Guest";
        }

        /// <summary>
        /// Builds the same 64-byte layout that GetSessionID parses: 54 in bytes 0-3, the text
        /// length in bytes 4-7 and up to 54 characters from byte 8. ASCII encoding gives one byte
        /// per character, so b.Length equals data.Length.
        /// </summary>
        private void SendSessionID(IPEndPoint client, string data)
        {
            if (_server != null)
            {
                if (data.Length > 54)
                    data = data.Substring(0, 54);
                byte[] _packet = new byte[64];
                byte[] b = Encoding.ASCII.GetBytes(data);

                Array.Copy(BitConverter.GetBytes(54), 0, _packet, 0, 4);
                Array.Copy(BitConverter.GetBytes(data.Length), 0, _packet, 4, 4);
                Array.Copy(b, 0, _packet, 8, b.Length);
                _server.SendBytes(client, _packet, _packet.Length);
            }
        }

        /// <summary>
        /// Records the send time and sends the three-character notice. The flag tells the client
        /// whether the server is listening to it (0x02) or not (0x01).
        /// </summary>
        private void SendImAliveReq(IPEndPoint client, bool _inTX)
        {
            _lastImAlive = DateTime.Now;
            SendDataPacket(client, "123", _inTX);
        }

        /// <summary>
        /// A three-byte payload makes a 13-byte packet, which matches the receive branch for
        /// notices. Returns false when no server exists.
        /// </summary>
        private bool SendDataPacket(IPEndPoint client, string info, bool _inTX)
        {
            byte[] b = Encoding.ASCII.GetBytes(info);
            int bL = b.Length;
            // Locals: talk control goes out from callers' threads while the capture thread fills
            // the packet field in SendAudioPacket.
            byte[] packet = new byte[bL + 10];
            byte[] lb = BitConverter.GetBytes(bL);
            Array.Copy(lb, 0, packet, 0, 4);
            if (_inTX)
                packet[4] = 0x02;
            else packet[4] = 0x01;
            for (int i = 5; i < 10; i++)
            {
                packet[i] = 0x00;
            }
            if (bL > 0)
                Array.Copy(b, 0, packet, 10, bL);
            if (_server != null)
                return _server.SendBytes(client, packet, bL + 10);
            return false;
        }

        /// <summary>
        /// A 38-byte frame becomes a 48-byte packet with length 38 and flag 0x01. It is broadcast
        /// only when no client is being listened to and _inTX is false; otherwise nothing is sent
        /// and 0 is returned.
        /// </summary>
        private int SendAudioPacket(byte[] data, int length, bool _inTX)
        {
            if (packet == null || packet.Length < length + 10) packet = new byte[length + 10];
            lb = BitConverter.GetBytes(length);
            Array.Copy(lb, 0, packet, 0, 4);
            packet[4] = 0x01;
            for (int i = 5; i < 10; i++)
            {
                packet[i] = 0x00;
            }
            if (length > 0)
                Array.Copy(data, 0, packet, 10, length);
            if (_server != null && _recvingFromIPEndPoint == null && !_inTX)
                return _server.SendBytesToAll(packet, length + 10);
            return 0;
        }

        #endregion
    }

    /// <summary>
    /// Bundles the sender endpoint, the received bytes, the count of valid bytes and the per-sender
    /// args object, all stored as given. _server_DataRecvd treats only the first Length bytes of
    /// Data as the packet.
    /// </summary>
    public class DataRecvdEventArgs : EventArgs
    {
        private byte[] _data;
        private int _length;
        private IPEndPoint _sender;
        private DataRecvdSenderArgs _args;
        public DataRecvdEventArgs(IPEndPoint sender, byte[] data, int length, DataRecvdSenderArgs args)
        {
            _sender = sender;
            _data = data;
            _length = length;
            _args = args;
        }
        public DataRecvdSenderArgs Args { get { return _args; } }
        public byte[] Data { get { return _data; } }
        public int Length { get { return _length; } }
        public IPEndPoint IPEndPoint { get { return _sender; } }

    }
}
