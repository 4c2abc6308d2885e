/*
 * Implements a push-to-talk voice client over TCP. VoipClient connects to a host, then a
 * background thread reads length-prefixed packets, sorts them by total size and either feeds
 * encoded audio to the VoipAudioDevice, switches talk direction or answers session-ID requests.
 * Captured microphone frames are framed and written back only while the client is not in receive
 * mode. Each VoipClient frame is a 4-byte length, a direction byte, five zero bytes and the body,
 * so the packet is the body length plus 10. A one-shot timer re-armed every 2 s sends keep-alives
 * while isRunning is set, and Disconnect, reached from the receive thread, device unplugging and
 * Dispose, tears down the timer, socket and audio state. VoipNetworkStream is a separate framer
 * that puts a four-byte marker before each length and resynchronises reads by scanning for it.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Threading;
using System.Timers;

using ObviTix;

using System.Windows.Forms;

namespace ObviTix
{
    /// <summary>
    /// Carries a slice of an audio byte array; VoipClient receives it from EncodedMicrophoneData
    /// and sends Count bytes of Buffer as one audio packet.
    /// </summary>
    [Serializable]
    public class VoipAudioDataArgs : EventArgs
    {
        private byte[] _buffer;
        private int _offset;
        private int _count;
        public VoipAudioDataArgs(byte[] buffer, int offset, int count)
        { _buffer = buffer; _offset = offset; _count = count; }
        public byte[] Buffer { get { return _buffer; } }
        public int Offset { get { return _offset; } }
        public int Count { get { return _count; } }
    }

    /// <summary>
    /// Holds a data array together with a separately stored count of valid bytes, which may be
    /// smaller than the array length.
    /// </summary>
    public class AudioEventArgs : EventArgs
    {
        private byte[] _data;
        private int _length;

        public AudioEventArgs(byte[] data, int length)
        {
            _data = data;
            _length = length;
        }

        public byte[] Data { get { return _data; } }
        public int Length { get { return _length; } }
    }

    /// <summary>
    /// Receive state reused for every packet of one connection: lengthBytes holds the decoded
    /// header, _buffer grows to the largest audio body seen and never shrinks, and _inTX/_inSync
    /// record the last packet's direction flag and zero-byte check.
    /// </summary>
    public class DataRecvdSenderArgs
    {
        public bool _inTX = false;
        public bool _inRX = true;
        public int _length = 0;
        public byte[] _buffer = new byte[1];
        public bool _inSync = true;
        public byte[] lengthBytes = new byte[4];
    }

    /// <summary>
    /// Scratch state for ReadNext: lb receives the 4-byte length header, read receives the rest of
    /// the packet and buffer holds both reassembled; read and buffer are enlarged on demand and
    /// keep that size for later packets.
    /// </summary>
    class ReadNextCallArgs
    {
        public TcpClient tcpClient;
        public NetworkStream networkStream;

        public int bytesRead;
        public int length;
        public int bytesTotalPacketLength;
        public int bytesTotalToRead;
        public int bytesMultiRead;
        public int bytesToRead;
        public byte[] buffer = new byte[4];
        public byte[] read = new byte[4];
        public byte[] lb = new byte[4];

        public ReadNextCallArgs(TcpClient client, NetworkStream stream)
        {
            tcpClient = client;
            networkStream = stream;
        }
    }

    /// <summary>
    /// Reports a direction change: PTT is true when a 13-byte packet carried flag 2, which takes
    /// this client out of receive mode so it captures and sends, and false when it returns to
    /// receive mode.
    /// </summary>
    public class PTTEventArgs : EventArgs
    {
        private Boolean _ptt;
        private IPEndPoint _sender;

        public PTTEventArgs(IPEndPoint sender, Boolean pttStatus)
        {
            _sender = sender;
            _ptt = pttStatus;
        }

        public Boolean PTT { get { return _ptt; } }
        public IPEndPoint IPEndPoint { get { return _sender; } }
    }

    /// <summary>
    /// Owns one TCP connection and one VoipAudioDevice; packet handling runs on recvAudioThread,
    /// keep-alives on a System.Timers pool thread and microphone sends on whatever thread raises
    /// EncodedMicrophoneData, so these share the fields below.
    /// </summary>
    public class VoipClient : IDisposable
    {
        #region "  IDisposable Support"
        private bool _disposed = false;

        /// <summary>
        /// Only the managed path (disposing true) disconnects and releases the audio device; the
        /// finalizer path just clears isRunning so a running receive loop and keep-alive timer stop
        /// at their next check. _disposed is set either way, and the receive loop also exits once
        /// it sees it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                isRunning = false;
                if (disposing)
                {
                    Disconnect();
                    if (_audio != null)
                    {
                        _audio.Info -= new EventHandler(_audio_Info);
                        _audio.Error -= new EventHandler(_audio_Info);
                        _audio.EncodedMicrophoneData -= _audio_EncodedMicrophoneData;
                        _audio.Dispose();
                        _audio = null;
                    }
                }
            }
            this._disposed = true;
        }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

        #endregion

        VoipAudioDevice _audio;

        public event EventHandler Error;

        public event EventHandler Connected;
        public event EventHandler Disconnected;

        public event EventHandler<PTTEventArgs> PTT;

        /// <summary>
        /// Error handlers receive the message string as the sender argument, with an empty
        /// EventArgs.
        /// </summary>
        private void OnError(string error)
        {
            if (Error != null)
                Error(error, EventArgs.Empty);
        }

        private void OnConnected()
        {
            if (Connected != null)
                Connected(null, EventArgs.Empty);
        }

        private void OnDisconnected()
        {
            if (Disconnected != null)
                Disconnected(null, EventArgs.Empty);
        }

        /// <summary>
        /// Unpauses microphone capture when switching to transmit (ptt true) and pauses it when
        /// switching back to receive, before telling subscribers; the endpoint is passed as both
        /// sender and argument.
        /// </summary>
        private void OnPTT(IPEndPoint obj, bool ptt)
        {
            _audio.PauseRecording = !ptt;
            if (PTT != null)
                PTT(obj, new PTTEventArgs(obj, ptt));
        }

        /// <summary>
        /// Cleared by Disconnect, Dispose and the 11-byte server disconnect packet; the receive
        /// loop, ReadNext and the keep-alive handler all poll it from different threads, hence
        /// volatile.
        /// </summary>
        private volatile bool isRunning = false;
        private TcpClient _client;
        private NetworkStream _clientStream;
        private bool timersRunning = false;
        private bool IsConnectionSuccessful = false;
        private ManualResetEvent TimeoutObject;
        /// <summary>
        /// True while receiving: incoming audio is played and microphone frames are dropped; false
        /// while transmitting, the reverse. Reset to true on each Connect.
        /// </summary>
        private Boolean inRX = true;
        /// <summary>
        /// Guards OnDisconnected so that one Disconnected event is raised per connection however
        /// many paths call Disconnect.
        /// </summary>
        private Boolean _disconnected = false;
        Thread recvAudioThread;

        /// <summary>
        /// Creates the audio device object but not its playback and capture devices; Connect
        /// creates those if they are not active. Both the Info and Error events of the device are
        /// routed to this client's Error event.
        /// </summary>
        public VoipClient(VoipAudioDevice.WaveDeviceType type = VoipAudioDevice.WaveDeviceType.WaveFunc)
        {
            _audio = new VoipAudioDevice(type);

            _audio.Info += new EventHandler(_audio_Info);
            _audio.Error += new EventHandler(_audio_Info);

            _audio.DevicesUnplugged += new EventHandler(_audio_DevicesUnplugged);

            _audio.EncodedMicrophoneData += _audio_EncodedMicrophoneData;
        }

        /// <summary>
        /// Losing the audio hardware ends the session, raising Disconnected if the connection has
        /// not already reported it.
        /// </summary>
        void _audio_DevicesUnplugged(object sender, EventArgs e)
        {
            this.Disconnect();
        }

        public VoipAudioDevice AudioDevice { get { return _audio; } }

        private void _audio_Info(object sender, EventArgs e)
        {
            OnError(sender.ToString());
        }

        /// <summary>
        /// Sends only while transmitting; since inRX is false here, every outgoing audio packet
        /// carries direction byte 1.
        /// </summary>
        void _audio_EncodedMicrophoneData(object sender, VoipAudioDataArgs e)
        {
            if (!inRX)
                SendAudioPacket(e.Buffer, e.Count, inRX);
        }

        ~VoipClient()
        {
            // Reached only when Dispose was never called, since Dispose suppresses finalization;
            // it leaves the socket and audio device untouched.
            Dispose(false);
        }

        #region "Properties"

        public Boolean DevicesActive
        {
            get { return _audio.DevicesActive; }
        }

        public void SetDevices(string playback, string capture = null)
        {
            if (_audio != null)
            {
                _audio.SetDevices(playback, capture);
            }
        }

        public Boolean AutoAdjustBufferForLatency
        {
            get { if (_audio != null)return _audio.AutoAdjustBufferForLatency; else return false; }
            set { if (_audio != null)_audio.AutoAdjustBufferForLatency = value; }
        }

        /// <summary>
        /// Sets audio buffers in one fell swoop.
        /// Stops and starts devices if there is active connection.
        /// </summary>
        /// <param name="numberOfBuffers">Playback buffers</param>
        /// <param name="desiredDeviceLatency">Playback buffer size ~ms</param>
        /// <param name="minNetworkDelay">Playback jitter min ~ms</param>
        /// <param name="maxNetworkDelay">Playback jitter max ~ms</param>
        /// <param name="micNumberOfBuffers">Capture buffer</param>
        /// <param name="micDeviceLatency">Capture buffer size ~ms</param>
        public void SetLatency(int numberOfBuffers, TimeSpan desiredDeviceLatency, TimeSpan minNetworkDelay, TimeSpan maxNetworkDelay, int micNumberOfBuffers, TimeSpan micDeviceLatency)
        {
            // All six values are applied before RecreateDevices, so active devices are rebuilt
            // once with the new settings; inactive devices are left alone.
            if (_audio != null)
            {
                _audio.NumberOfBuffers = numberOfBuffers;
                _audio.DeviceBufferLatency = desiredDeviceLatency;
                _audio.AutoBufferMinDelay = minNetworkDelay;
                _audio.AutoBufferMaxDelay = maxNetworkDelay;
                _audio.CaptureNumberOfBuffers = micNumberOfBuffers;
                _audio.CaptureDeviceBufferLatency = micDeviceLatency;
                this.RecreateDevices();
            }
        }

        /// <summary>
        /// Recreate Voip Playback And Capture devices and preserves current active
        /// state.  (if was that, then will be.)
        /// </summary>
        public void RecreateDevices()
        {
            if (_audio != null)
            {
                if (_audio.DevicesActive)
                {
                    _audio.DestroyDevices();
                    // This fixed one-second pause runs on the caller's thread, so the call blocks
                    // at least that long when devices are active.
                    Thread.Sleep(1000);
                    _audio.CreateDevices();
                }
            }
        }

        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Sent as the handshake string; for example Username "user" and Password "pw" give
        /// "user,pw", while either being null gives "Guest,Guest".
        /// </summary>
        public string SessionID
        {
            get
            {
                if(Username != null && Password != null)
                    return Username + "," + Password;
                return "Guest,Guest";
            }
        }

        public Boolean IsConnected
        { 
            get { 
                if (_client != null && _client.Connected == true) return true; 
                return false; 
            } 
        }
        
        public IPEndPoint ConnectedTo 
        { 
            get 
            { 
                if(_client != null) 
                    return GetIPEndPointFromTcpClient(_client); 
                return null; 
            } 
        }

        public Boolean InRX
        {
            get { return inRX; }
        }

        public Boolean IsRecording
        {
            get 
            { 
                if (_audio != null) return _audio.IsRecording;
                return false;
            }
        }

        public float Volume
        {
            get { if (_audio != null)return _audio.Volume; return 0f; }
            set { if (_audio != null)_audio.Volume = value; }
        }

        public double MicLevelAdjust
        {
            set { if (_audio != null)_audio.MicLevelAdjust = value; }
        }

        public int NumberOfBuffers
        {
            set { if (_audio != null)_audio.NumberOfBuffers = value; }
        }

        public TimeSpan DesiredDeviceLatency
        {
            get { if (_audio != null)return _audio.DeviceBufferLatency; return TimeSpan.Zero; }
            set { if (_audio != null)_audio.DeviceBufferLatency = value; }
        }

        public TimeSpan MinNetworkDelay
        {
            get { return _audio.AutoBufferMinDelay; }
            set { if (_audio != null)_audio.AutoBufferMinDelay = value; }
        }

        public TimeSpan MaxNetworkDelay
        {
            set { if (_audio != null)_audio.AutoBufferMaxDelay = value; }
        }

        public void ClearAudioBuffer(bool restoreOrigDelay)
        {
            _audio.ClearBuffer(restoreOrigDelay);
        }

        #endregion

        /// <summary>
        /// Connect Method, primary method to connect to a host
        /// </summary>
        public Boolean Connect(String host, int port)
        {
            String result;
            return Connect(host, port, out result);
        }

        /// <summary>
        /// Synchronous connect: fails at once if a client already exists, resolves the host, starts
        /// BeginConnect and waits up to 5 s for AsyncCallbackConnect, then starts the keep-alive
        /// timer and the receive thread. Each failure path calls Disconnect so a later Connect can
        /// start fresh, and message names the step that failed.
        /// </summary>
        public Boolean Connect(String host, int port, out String message)
        {
            message = "Connection already exists.";
            // _client is cleared only by Disconnect, so a second Connect needs a Disconnect in
            // between.
            if (_client != null) return false;
            message = "";
            // A new session starts in receive mode; the first 13-byte packet with flag 2 switches
            // it to transmit.
            inRX = true;

            // make sure we've created our devices.
            if (!_audio.DevicesActive)
                _audio.CreateDevices();

            // create client that connects using the IPv4 Internet header
            try
            {
                _client = new TcpClient(AddressFamily.InterNetwork);

                // Disables Nagle's algorithm so each small audio packet is sent at once rather
                // than held back to be coalesced.
                _client.NoDelay = true;

                // must set timeout durations
                _client.ReceiveTimeout = 30000;
                // With a 30 s receive timeout, a blocking Read inside ReadNext that waits this
                // long throws an IOException, which ReadNext reports and turns into the ignorable
                // result 10.
                _client.SendTimeout = 30000;

                // make sure lingering connections are shutdown hard.
                _client.LingerState = new LingerOption(true, 0);
            }
            catch (Exception ex)
            {
                message = "Exception creating TcpClient";
                Disconnect();
                return false;
            }

            // Created before BeginConnect so the completion callback, which can run on another
            // thread, has an event to signal.
            TimeoutObject = new ManualResetEvent(false);

            // establish connection by host and port
            try
            {
                // When a WinForms window exists, BeginConnect is issued through the first open
                // form's Invoke, which runs it on the UI thread and waits for it; otherwise it
                // runs on the caller's thread. A null address from GetIPv4FromString makes
                // BeginConnect throw, landing in the catch below.
                if (Application.OpenForms.Count > 0)
                {
                    Application.OpenForms[0].Invoke(new Action(() =>
                    {
                        _client.BeginConnect(GetIPv4FromString(host), port, new AsyncCallback(AsyncCallbackConnect), _client);
                    }));
                }
                else
                {
                    _client.BeginConnect(GetIPv4FromString(host), port, new AsyncCallback(AsyncCallbackConnect), _client);
                }
            }
            catch (Exception ex)
            {
                message = "Exception calling BeginConnect";
                Disconnect();
                return false;
            }

            // WaitOne returns true when the callback signalled, whether or not the connect worked,
            // and IsConnectionSuccessful tells which; false means no result arrived within 5 s.
            if (TimeoutObject.WaitOne(TimeSpan.FromSeconds(5), false))
            {
                if (!IsConnectionSuccessful)
                {
                    message = "Connection failed";
                    Disconnect();
                    return false;
                }
            }
            else
            {
                message = "Connection attempt timeout";
                Disconnect();
                return false;
            }

            // prepare stream and buffers
            try
            {
                _clientStream = _client.GetStream();
            }
            catch (Exception ex)
            {
                message = "Unable to obtain client stream";
                Disconnect();
                return false;
            }

            #region "Async Data Processors"

            // Must be true before the receive thread starts, since its loop and ReadNext stop as
            // soon as they see it false.
            isRunning = true;

            // The first keep-alive goes out 2 s from now.
            StartImAliveTimer();

            try
            {
                // A background thread does not keep the process alive; it raises Connected and
                // sends the session ID itself, so Connected fires on that thread, not the
                // caller's.
                recvAudioThread = new Thread(new ThreadStart(RecvAudioPacketsThread));
                recvAudioThread.Priority = ThreadPriority.Normal;
                recvAudioThread.IsBackground = true;
                recvAudioThread.Start();
            }
            catch (Exception ex)
            {
                message = "Unable to create recvAudioThread";
                Disconnect();
                return false;
            }

            _audio.BufferIsLiveAndStreaming = true;

            // Re-arms the once-per-connection Disconnected event.
            _disconnected = false;

            #endregion

            return true;
        }

        /// <summary>
        /// Runs when the connect attempt completes; the result flag is written before the event is
        /// set, so Connect reads the final value after WaitOne. When client.Client is null,
        /// EndConnect is skipped and the attempt counts as failed.
        /// </summary>
        private void AsyncCallbackConnect(IAsyncResult asyncresult)
        {
            try
            {
                IsConnectionSuccessful = false;
                TcpClient client = asyncresult.AsyncState as TcpClient;
                if (client.Client != null)
                {
                    client.EndConnect(asyncresult);
                    IsConnectionSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                IsConnectionSuccessful = false;
            }
            finally
            {
                // Disconnect nulls TimeoutObject, so a callback arriving after a timeout has
                // nothing to signal.
                if(TimeoutObject != null)
                    TimeoutObject.Set();
            }
        }

        /// <summary>
        /// Reached from several paths and possibly more than once: each step checks for null or
        /// uses a flag, and _client is left null so Connect can run again. Failed Connect attempts
        /// also come through here, so Disconnected fires for an attempt that never opened if
        /// _disconnected was still false.
        /// </summary>
        public void Disconnect()
        {
            isRunning = false;

            #region "Timers"

            // Even when this stop is skipped, the keep-alive handler returns without re-arming
            // once isRunning is false, so the timer chain ends at its next tick.
            if (timersRunning)
            {
                StopImAliveTimer();
            }

            timersRunning = false;

            #endregion

            #region "Connection Stuff"

            try
            {
                if(TimeoutObject != null)
                    TimeoutObject.Dispose();
            }
            catch (Exception ex) { }
            TimeoutObject = null;
            
            try
            {
                // With the zero-timeout linger option set in Connect, closing resets the
                // connection instead of performing a graceful shutdown.
                if(_client != null)
                    _client.Close();
            }
            catch (Exception ex) {/* ignore */}

            _client = null;

            #endregion

            #region "Audio Stuff"

            // Pausing capture stops outgoing frames, and the playback buffer is emptied only when
            // devices exist; the devices themselves stay created for the next Connect.
            if (_audio != null)
            {
                _audio.PauseRecording = true;
                _audio.BufferIsLiveAndStreaming = false;
                if (_audio.DevicesActive)
                    _audio.ClearBuffer(false);
            }

            if (_disconnected == false)
            {
                OnDisconnected();
                _disconnected = true;
            }

            #endregion
        }

        /// <summary>
        /// Prefers the first IPv4 address the name resolves to, because the TcpClient is created
        /// for InterNetwork only; a literal IPv4 string resolves to itself.
        /// </summary>
        private System.Net.IPAddress GetIPv4FromString(String host)
        {
            try
            {
                // jump through hoops to get an IPv4 Address from the string
                // we get back an array of IP Addresses in hopefully any name lookup
                System.Net.IPAddress[] ips = System.Net.Dns.GetHostAddresses(host);
                // find any IPv4 addresses and return them first
                foreach (System.Net.IPAddress ipa in ips)
                {
                    if (ipa.AddressFamily == AddressFamily.InterNetwork)
                        return ipa;
                }

                // otherwise if no IPv4 addresses are returned, just return what we have..
                return System.Net.Dns.GetHostAddresses(host)[0];
            }
            catch (Exception ex)
            {
                // no address: BeginConnect throws and Connect fails
                return null;
            }
        }

        /// <summary>
        /// Thread that reads packets with ReadNext
        /// and processes them into useable data
        /// </summary>
        private void RecvAudioPacketsThread()
        {
            // Per-connection receive loop: polls Available every 30 ms when idle, reads and
            // dispatches one packet at a time when data is queued, and exits on stop, disposal,
            // disconnection, a negative read result or a third consecutive SocketException.
            // Whatever the exit, the finally block runs Disconnect.
            try
            {
                // Captured once, so every dispatched packet reports the same server endpoint.
                IPEndPoint ipendpoint = GetIPEndPointFromTcpClient(_client);

                // Fresh receive state per connection, so a grown buffer or a stale direction flag
                // from an earlier session is not carried over.
                _args = new ReadNextCallArgs(_client, _clientStream);
                _dataRecvdSenderArgs = new DataRecvdSenderArgs();

                bool cont = true;
                int nextFail = 0;

                // we have a successful blocking connection so fire OnConnected event
                OnConnected();

                // handshake sessionID for verification server side
                SendSessionID(SessionID);

                while (cont)
                {
                    int iResult = 0;

                    try
                    {
                        if (_client != null && _client.Connected)
                        {
                            // Client.Available is the amount of bytes queued for read
                            if (_client.Available > 0)
                            {
                                // Checked again because Disconnect on another thread may have run
                                // since the outer test.
                                if (isRunning && _client != null && _client.Connected == true)
                                {
                                    iResult = ReadNext(_args);
                                    if (iResult > 0)
                                        OnDataRecvd(_dataRecvdSenderArgs, _args.buffer, iResult, ipendpoint);
                                }
                                else
                                {
                                    iResult = -1;
                                }
                            }
                            else
                            {
                                // Idle poll interval; it bounds how quickly new data or a stop
                                // request is noticed while the socket is quiet.
                                Thread.Sleep(30);
                            }
                        }
                        else
                        {
                            iResult = -1;
                        }

                        // Any iteration without a SocketException resets the consecutive-failure
                        // count.
                        nextFail = 0;
                    }
                    catch (SocketException ex)
                    {
                        // Tolerates two consecutive SocketExceptions: with nextFail at 0 and 1,
                        // iResult stays 0 and the loop goes on, while the third (nextFail 2) sets
                        // -1 and ends it.
                        if (nextFail > 1)
                            iResult = -1;
                        else
                            iResult = 0;
                        nextFail++;
                    }

                    // A false isRunning covers Disconnect, Dispose and the 11-byte server
                    // disconnect packet; a negative result covers a closed stream, a bad header or
                    // repeated socket errors.
                    if (!isRunning || _disposed || _client == null)
                    {
                        cont = false;
                    }
                    else if (iResult < 0 || _client.Connected == false)
                    {
                        cont = false;
                    }
                }
            }
            catch (Exception e)
            {
                OnError(e.Message);
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Dispatches by total packet length: 25–1023 bytes other than 64 is audio, 64 is a
        /// session-ID exchange, 13 a direction change, 12 a session-ID request, 11 a forced
        /// disconnect, and 10, which is also ReadNext's result for skipped or failed reads, is
        /// ignored; anything else is reported.
        /// </summary>
        private void OnDataRecvd(DataRecvdSenderArgs senderArgs, byte[] data, int length, IPEndPoint endPoint)
        {
            if (length > 24 && length != 64 && length < 1024)
            {
                // The header's length must equal the total minus the 10 framing bytes: a 48-byte
                // packet is played only if its first four bytes decode to 38.
                Array.Copy(data, 0, senderArgs.lengthBytes, 0, 4);
                senderArgs._length = BitConverter.ToInt32(senderArgs.lengthBytes, 0);
                if (senderArgs._buffer.Length < senderArgs._length)
                    senderArgs._buffer = new byte[senderArgs._length];
                if ((length - 10) == senderArgs._length)
                {
                    // SendDataPacket and SendAudioPacket write bytes 5–9 as zeros, so a nonzero
                    // byte there marks the packet as misaligned and it is dropped.
                    senderArgs._inSync = data[5] == 0 && data[6] == 0 && data[7] == 0 && data[8] == 0 && data[9] == 0;
                    if (senderArgs._inSync)
                    {
                        senderArgs._inTX = (data[4] == 2);
                        // Audio is played only in receive mode; frames arriving while transmitting
                        // are discarded.
                        if (inRX)
                        {
                            Array.Copy(data, 10, senderArgs._buffer, 0, senderArgs._length);
                            // A clone is pushed because _buffer is overwritten by the next packet
                            // while the audio device may still hold this one.
                            _audio.PushSpeexAudio((byte[])senderArgs._buffer.Clone(), 0, senderArgs._length);
                        }
                    }
                    else
                    {
                        OnError("Audio packet out of sync, ignored.");
                    }
                }
                else
                {
                    OnError("Partial audio packet received, ignored.");
                }
            }
            else if(length == 64)
            {
                string s = SessionID;
                // Cut to 54 characters as SendSessionID does, so a long session ID that comes back
                // truncated still matches.
                if (s.Length > 54) s = s.Substring(0, 54);
                // The session ID is resent only when the received copy differs.
                if (s != GetSessionID(data))
                {
                    SendSessionID(s);
                }
            }
            else if (length == 13)
            {
                senderArgs._inTX = (data[4] == 2);
                // Only transitions act. Starting in receive mode (inRX true), flag 2 gives _inTX
                // true, equal to inRX, so inRX becomes false and OnPTT(true) runs; another flag 2
                // now differs from inRX and is ignored; a later flag 1 makes both false and
                // switches back with OnPTT(false).
                if (senderArgs._inTX != inRX)
                {
                    // ignore and wait for opportunity to change context.
                }
                else
                {
                    inRX = !senderArgs._inTX;
                    OnPTT(endPoint, senderArgs._inTX);
                }
            }
            else if (length == 12)
            {
                SendSessionID(SessionID);
            }
            else if (length == 11)
            {
                // Only stops the loop; the receive thread's finally block performs the actual
                // Disconnect.
                isRunning = false;
                OnError("Server forced disconnection.");
            }
            else if (length == 10)
            {
                // ignore, deprecated packet - no audio information.
                return;
            }
            else
            {
                OnError("Unknown audio packet received. ByteLength: " + length.ToString());
            }
        }

        // arguments object for ReadNext() method
        ReadNextCallArgs _args;

        /// <summary>
        /// Reads next packet off of TCP client
        /// </summary>
        /// <returns></returns>
        private int ReadNext(ReadNextCallArgs args)
        {
            // Reads one packet in two stages, the 4-byte length header into lb and then length + 6
            // bytes (direction byte, five zeros, body) into read, and copies both into buffer.
            // Returns the total packet size on success, -1 when the header cannot be read or a
            // SocketException occurs, and 10 for a header outside 1–2047, a short body or an
            // IOException, all of which OnDataRecvd ignores.
            args.bytesRead = 0;
            try
            {
                args.bytesTotalToRead = 4;
                args.bytesToRead = args.bytesTotalToRead;
                args.bytesMultiRead = 0;
                // Loops because Read may return fewer bytes than asked; a return of 0 means the
                // stream has ended.
                while (args.bytesMultiRead < args.bytesTotalToRead && args.tcpClient.Connected && isRunning)
                {
                    args.bytesRead = _clientStream.Read(args.lb, args.bytesMultiRead, args.bytesToRead);
                    if (args.bytesRead == 0)
                        return -1; // the server closed the connection
                    args.bytesToRead -= args.bytesRead;
                    args.bytesMultiRead += args.bytesRead;
                }
                
                if (args.bytesMultiRead == 4)
                {
                    args.length = BitConverter.ToInt32(args.lb, 0);
                    // Example: a header of 38 means 44 more bytes to read and a 48-byte packet
                    // once the 4 header bytes are put back in front.
                    args.bytesTotalToRead = args.length + 6;
                    args.bytesTotalPacketLength = args.bytesTotalToRead + 4;// length of packet header bytes re-stuffed

                    if (args.length > 0 && args.length < 2048)
                    {
                        // resize arrays only as necessary
                        if (args.read.Length < args.bytesTotalToRead)
                            args.read = new byte[args.bytesTotalToRead];
                        if (args.buffer.Length < args.bytesTotalPacketLength)
                            args.buffer = new byte[args.bytesTotalPacketLength];

                        args.bytesToRead = args.bytesTotalToRead;
                        args.bytesMultiRead = 0;

                        // Read blocks until at least one byte arrives or the receive timeout
                        // elapses, which raises the IOException handled below.
                        args.bytesRead = _clientStream.Read(args.read, args.bytesMultiRead, args.bytesToRead);
                        args.bytesToRead -= args.bytesRead;
                        args.bytesMultiRead += args.bytesRead;
                        // a body may come in many segments; a read of 0 (closed) ends it short
                        while (args.bytesMultiRead < args.bytesTotalToRead && args.bytesRead > 0)
                        {
                            args.bytesRead = _clientStream.Read(args.read, args.bytesMultiRead, args.bytesToRead);
                            args.bytesToRead -= args.bytesRead;
                            args.bytesMultiRead += args.bytesRead;
                        }
                        if (args.bytesMultiRead < args.bytesTotalToRead)
                        {
                            args.bytesRead = _clientStream.Read(args.read, args.bytesMultiRead, args.bytesToRead);
                            args.bytesToRead -= args.bytesRead;
                            args.bytesMultiRead += args.bytesRead;
                        }

                        // Only a complete body is returned; a partial one is reported and reduced
                        // to the ignorable 10.
                        if(args.bytesMultiRead == args.bytesTotalToRead)
                        {
                            // re-stuff the packet with the header that was already read. 
                            Array.Copy(args.lb, 0, args.buffer, 0, 4);
                            Array.Copy(args.read, 0, args.buffer, 4, args.bytesTotalToRead);
                            return args.bytesTotalPacketLength;
                        }
                        else if (args.bytesMultiRead < args.bytesTotalToRead)
                        {
                            OnError("Read less bytes than requested, packet lossed.");
                        }

                        return 10;
                    }
                    return 10;
                }
                else
                {
                    // Fewer than 4 header bytes means the loop ended on disconnection or stop; -1
                    // makes the receive loop exit.
                    OnError("Read invalid header bytes (" + args.bytesMultiRead.ToString() + "), dropping client.");
                    args.bytesMultiRead = -1;
                }
            }
            catch (SocketException ex)
            {
                OnError("Unknown SocketException -> " + ex.Message);
                args.bytesMultiRead = -1;
            }
            catch (IOException ex)
            {
                OnError("Unable to read bytes from server." + ex.Message +" --- " + ex.StackTrace);
                return 10;
            }

            return args.bytesMultiRead;
        }

        /// <summary>
        /// Writes synchronously by default, so the caller can block up to the 30 s send timeout;
        /// returns false when there is no stream or the write throws.
        /// </summary>
        private Boolean SendBytes(byte[] data, int length, Boolean async = false)
        {
            try
            {
                if (_client != null && _clientStream != null)
                {
                    if (async)
                        _clientStream.BeginWrite(data, 0, length, null, null);
                    else
                        _clientStream.Write(data, 0, length);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the string length stored at offset 4 and decodes that many ASCII bytes from offset
        /// 8; a length of 55 or more yields "Guest,Guest".
        /// </summary>
        private string GetSessionID(byte[] _packet)
        {
            byte[] lengthBytes = new byte[4];
            Array.Copy(_packet, 4, lengthBytes, 0, 4);
            int length = BitConverter.ToInt32(lengthBytes, 0);
            if (length < 55)
                return Encoding.ASCII.GetString(_packet, 8, BitConverter.ToInt32(lengthBytes, 0));
            else
                return "Guest,Guest";
        }

        /// <summary>
        /// Builds a fixed 64-byte packet: the first 4 bytes hold 54, so the receiver's check sees
        /// 64 − 10 = 54, bytes 4–7 hold the string length in place of the direction and zero bytes,
        /// and up to 54 ASCII bytes start at offset 8. Unused bytes stay zero.
        /// </summary>
        private void SendSessionID(string data)
        {
            if (_client != null)
            {
                if (data.Length > 54) data = data.Substring(0, 54);
                byte[] packet = new byte[64];
                byte[] _data = Encoding.ASCII.GetBytes(data);
                Array.Copy(BitConverter.GetBytes(54), 0, packet, 0, 4);
                // ASCII encoding yields one byte per character, so the stored length matches the
                // number of bytes copied next.
                Array.Copy(BitConverter.GetBytes(data.Length), 0, packet, 4, 4);
                Array.Copy(_data, 0, packet, 8, _data.Length);
                SendBytes(packet, packet.Length);
            }
        }

        /// <summary>
        /// Sends "I'm still here" Request Packet
        /// </summary>
        private void SendImAliveReq()
        {
            // A 3-byte body gives a 13-byte packet, the same size OnDataRecvd treats as a
            // direction change.
            SendDataPacket("123", inRX);
        }

        /// <summary>
        /// Sends Connection Request Packet
        /// </summary>
        private void SendConnectReq()
        {
            // A 2-byte body gives a 12-byte packet, the size OnDataRecvd answers by resending the
            // session ID.
            SendDataPacket("12", inRX);
        }
        
        /// <summary>
        /// Reused by SendAudioPacket across calls; packet grows to fit the largest frame sent and
        /// is never shrunk.
        /// </summary>
        byte[] lb;
        byte[] packet;

        /// <summary>
        /// Frames an ASCII text body as a 4-byte body length, direction byte 2 in receive mode or 1
        /// otherwise, five zeros, then the body; on a little-endian machine "123" in receive mode
        /// gives 3,0,0,0, 2, five zeros, then the three characters.
        /// </summary>
        private Boolean SendDataPacket(String info, Boolean _inRX)
        {
            try
            {
                byte[] body = Encoding.ASCII.GetBytes(info);
                int n = body.Length;

                // locals: the keep-alive timer's pool thread sends this while the capture thread
                // fills the packet field in SendAudioPacket
                byte[] packet = new byte[n + 10];
                byte[] lb = BitConverter.GetBytes(n);
                Array.Copy(lb, 0, packet, 0, 4);
                if (_inRX)
                    packet[4] = 2;
                else
                    packet[4] = 1;
                
                for (int i = 5; i < 10; i++)
                {
                    packet[i] = 0;
                }

                if (n > 0)
                    Array.Copy(body, 0, packet, 10, n);

                if (_client != null)
                    return SendBytes(packet, n + 10, false);
            }
            catch (Exception ex)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns IP Address and port a client is connected to.
        /// </summary>
        /// <param name="client">A TCPClient</param>
        /// <returns></returns>
        private IPEndPoint GetIPEndPointFromTcpClient(TcpClient client)
        {
            return (IPEndPoint)client.Client.RemoteEndPoint;
        }

        /// <summary>
        /// Send audio spex data packet.
        /// </summary>
        /// <param name="data"></param>
        private Boolean SendAudioPacket(byte[] data, int length, Boolean _inRX)
        {
            try
            {
                // Same framing as SendDataPacket, written into the shared packet field; a 38-byte
                // encoded frame becomes a 48-byte packet.
                if (packet == null || packet.Length < length + 10)
                    packet = new byte[length + 10];
                lb = BitConverter.GetBytes(length);
                Array.Copy(lb, 0, packet, 0, 4);
                if (_inRX)
                    packet[4] = 2;
                else
                    packet[4] = 1;
                for (int i = 5; i < 10; i++)
                {
                    packet[i] = 0;
                }
                if (length > 0)
                    Array.Copy(data, 0, packet, 10, length);

                if (_client != null)
                    return SendBytes(packet, length + 10, false);
            }
            catch (Exception ex)
            {
                return false;
            }
            return false;
        }

        #region "Method Timers"
        /// <summary>
        /// Replaces any earlier timer. AutoReset false makes each tick one-shot, and the handler
        /// re-arms it only after its send returns, so keep-alives cannot overlap even when a send
        /// blocks.
        /// </summary>
        private void StartImAliveTimer()
        {
            if (_timerImAlive != null)
                _timerImAlive.Elapsed -= _timerImAlive_Elapsed;
            _timerImAlive = new System.Timers.Timer(2000);
            _timerImAlive.AutoReset = false;
            _timerImAlive.Elapsed += new ElapsedEventHandler(_timerImAlive_Elapsed);
            _timerImAlive.Start();
        }

        DataRecvdSenderArgs _dataRecvdSenderArgs;
        byte[] _encodeBuffer;
        

        private void _timerImAlive_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Returning before Start ends the keep-alive chain once the client is stopping.
            if (!isRunning) return;
            if (_client != null)
                SendImAliveReq();
            _timerImAlive.Start();
        }

        private void StopImAliveTimer()
        {
            if (_timerImAlive != null)
            {
                _timerImAlive.Elapsed -= _timerImAlive_Elapsed;
                _timerImAlive.Stop();
                _timerImAlive.Dispose();
            }
            _timerImAlive = null;
        }

        System.Timers.Timer _timerImAlive;

        #endregion

    }

    /// <summary>
    /// Alternative framing where each payload is preceded by the marker bytes 1,10,2,11 and a
    /// 4-byte length; reads check for the marker and, when it is missing, scan the stream until it
    /// reappears before reading the length.
    /// </summary>
    class VoipNetworkStream
    {
        private byte[] _heartbeat = new byte[] { 1, 2 };
        private byte[] _marker = new byte[] { 1, 10, 2, 11 };

        private int _countSync = 0;
        private bool _inSync = false;
        private byte _byteSync = 0;

        /// <summary>
        /// Returns the payload length that follows a marker, or 0 when the marker or length cannot
        /// be read within the timeout or resynchronisation fails.
        /// </summary>
        private int ReadLengthHeader(NetworkStream stream, Socket socket, byte[] header, int millisecondsTimeout)
        {
            if(ReadPacket(stream, socket, header, 4, millisecondsTimeout) == 4)
            {   
                // Marker?
                if (header[0] == 1 && header[1] == 10 && header[2] == 2 && header[3] == 11)
                {
                    ClearBuffer(header);
                
                    //marker -> get the length header
                    if(ReadPacket(stream, socket, header, 4, millisecondsTimeout) == 4)
                        return BitConverter.ToInt32(header, 0);
                }
                else
                {
                    // Sync is needed, read bytes until we hit an end-token and sync into length header
                    if (SyncToMarkerBytes(stream) == 4)
                    {
                        ClearBuffer(header);

                        //in sync -> get the length header
                        if (ReadPacket(stream, socket, header, 4, millisecondsTimeout) == 4)
                            return BitConverter.ToInt32(header, 0);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Consumes bytes one at a time until it has seen 1,10,2,11 or just the tail 2,11,
        /// returning 4 when positioned right after it. Each failed attempt, not each byte, counts
        /// toward the 512 limit, after which it returns -1; ReadByte's end-of-stream value -1
        /// becomes 255 through the byte cast and simply fails an attempt.
        /// </summary>
        private int SyncToMarkerBytes(NetworkStream stream)
        {
            _countSync = 0;
            _inSync = false;
            while (!_inSync)
            {
                // to get in sync, 512 cycles through or 2048 reads
                // note: every time a sync attempt fails (4 consecutive, in order bytes)
                //       the countSync value grows by 1 instead of every byte read
                if (_countSync > 512)
                {
                    // abort
                    return -1;
                }

                // start consuming bytes towards a sync
                _byteSync = (byte)stream.ReadByte();

                // Read until we hit end of Heart or Marker (header)
                if (_byteSync == 1)
                {
                    _byteSync = (byte)stream.ReadByte();
                    if (_byteSync == 10)
                    {
                        _byteSync = (byte)stream.ReadByte();
                        if (_byteSync == 2)
                        {
                            _byteSync = (byte)stream.ReadByte();
                            if (_byteSync == 11)
                            {
                                // we are in sync..
                                _inSync = true;
                            }
                        }
                    }
                }
                else if (_byteSync == 2)
                {
                    // A lone 2,11 also counts as sync, so a marker whose first two bytes were
                    // already consumed is still recognised.
                    _byteSync = (byte)stream.ReadByte();
                    if (_byteSync == 11)
                    {
                        // we are in sync..
                        _inSync = true;
                    }
                }

                if (_inSync) return 4;
                _countSync++;
            }
            return -1;
        }

        private int _wait = 0;
        private int _read = 0;
        private int _totalRead = 0;

        /// <summary>
        /// Reads toRead bytes (at most 512) only once the socket reports that many available,
        /// polling every 10 ms; it gives up when its poll count exceeds millisecondsTimeout / 10
        /// and returns how many bytes it read, which callers compare with the amount they asked
        /// for.
        /// </summary>
        private int ReadPacket(NetworkStream stream, Socket socket, byte[] data, int toRead, int millisecondsTimeout)
        {
            if (toRead > 512)
                return 0;

            _read = 0;
            _totalRead = 0;

            do
            {
                try
                {
                    // have to do this because socket.Available and stream.DataAvailable will
                    // not go back to zero in a timely manner.
                    if (socket.Available >= toRead)
                    {
                        // With Available at least toRead, this Read normally fills the request in
                        // one call; the loop still handles a short read.
                        _read = stream.Read(data, _totalRead, toRead);
                        toRead -= _read;
                        _totalRead += _read;
                    }
                    else
                    {
                        if (_wait > (millisecondsTimeout / 10))
                        {
                            // give up, because packet is not going to arrive
                            _wait = 0;
                            toRead = 0;
                            break;
                        }
                        Thread.Sleep(10);
                        _wait++;
                    }
                }
                catch (IOException ex)
                {
                    // A stream or socket error ends the read; the partial count returned then
                    // fails the caller's length check.
                    toRead = -1;
                    break;
                }
                catch (SocketException ex)
                {
                    toRead = -1;
                    break;
                }
            }
            while (toRead > 0);
            return _totalRead;
        }

        private byte[] _sendPacket = new byte[1];

        /// <summary>
        /// Frames data as marker, 4-byte count and count payload bytes in a reused send buffer that
        /// grows to the largest packet; returns false only for IO or socket errors.
        /// </summary>
        private Boolean SendPacket(NetworkStream stream, Socket socket, byte[] data, int offset, int count, Boolean async = false)
        {
            try
            {
                if (_sendPacket.Length < (8 + count))
                    _sendPacket = new byte[8+count];

                ClearBuffer(_sendPacket);

                // stuff the packet before sending it
                Array.Copy(_marker, 0, _sendPacket, 0, 4);
                Array.Copy(BitConverter.GetBytes(count), 0, _sendPacket, 4, 4);
                Array.Copy(data, 0, _sendPacket, 8, count);

                if (async)
                    stream.BeginWrite(_sendPacket, 0, (8+count), null, null);
                else
                    stream.Write(_sendPacket, 0, (8+count));
            }
            catch (IOException ex)
            {
                return false;
            }
            catch (SocketException ex)
            {
                return false;
            }


            return true;
        }


        /// <summary>
        /// Zeroes every byte of the array in place.
        /// </summary>
        public void ClearBuffer(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 0;
            }
        }


    }
}
