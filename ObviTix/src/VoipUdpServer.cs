using System;
using System.Threading;

using System.Net;
using System.Net.Sockets;
using System.IO;

namespace ObviTix
{
    /// <summary>
    /// Binds a UDP port on all IPv4 interfaces and polls it on a background thread. It raises
    /// Started, ListenerTick about every 100 ms while running, and Stopped.
    /// </summary>
    public class VoipUdpServer : IDisposable
    {
        #region VoipUdpServer
        #region Required and Auto Implemented Properties

        public VoipUdpServer()
        {
            MaxConnections = 50;
        }

        private bool _disposed = false;

        private Socket _udpListener = null;

        private volatile bool isRunning = false;

        private System.Threading.Thread _listenerThread = null;

        private System.Threading.Thread _heartbeatThread = null;

        private object _clientsLock = new object();

        public int MaxConnections
        {
            get;
            set;
        }

        #endregion


        #region Main Events

        public event System.EventHandler Error;
        public event System.EventHandler Started;
        public event System.EventHandler Stopped;
        public event System.EventHandler UserIn;
        public event System.EventHandler UserOut;
        public delegate void DataRecvdEventHandler(object sender, DataRecvdEventArgs e);
        public event DataRecvdEventHandler DataRecvd;
        public event System.EventHandler ListenerTick;

        /// <summary>
        /// Error passes the message text as the sender.
        /// </summary>
        private void OnError(string error) { if (Error != null) Error(error, EventArgs.Empty); }
        private void OnStarted() { if (Started != null) Started(null, EventArgs.Empty); }
        private void OnStopped() { if (Stopped != null) Stopped(null, EventArgs.Empty); }
        private void OnUserIn(System.Net.IPEndPoint obj) { if (UserIn != null) UserIn(obj, EventArgs.Empty); }
        private void OnUserOut(System.Net.IPEndPoint obj) { if (UserOut != null) UserOut(obj, EventArgs.Empty); }
        private void OnDataRecvd(DataRecvdSenderArgs sender, DataRecvdEventArgs e) { if (DataRecvd != null) DataRecvd(sender, e); }
        #endregion

        #region Dispose

        /// <summary>
        /// There is no finalizer, so only an explicit Dispose or Stop releases the socket.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Stop();
                }

            }

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion
        #region Starting and Stopping Listener

        /// <summary>
        /// Starts a UDP server listening for clients on the specified port.
        /// </summary>
        /// <param name="port">The port to listen on.</param>
        /// <returns>True if the server was successfully created, false if not.</returns>
        public bool Start(int port)
        {
            return StartListening(port);
        }

        /// <summary>
        /// Stops the server and closes the listener.
        /// </summary>
        public void Stop()
        {
            // The listener thread also calls Stop when its loop ends. After an explicit Stop,
            // Stopped can therefore be raised a second time from that thread.
            isRunning = false;

            // Stop listening for new clients.
            try
            {
                if (_udpListener != null) _udpListener.Close();
            }
            catch (Exception ex)
            {
                OnError("Unable to close UdpListener. " + ex.Message);
            }
            // The listener loop checks this field on each pass, so clearing it ends the loop.
            _udpListener = null;

            OnStopped();
        }

        /// <summary>
        /// Starts listening for incoming client connections and raises events when necessary.
        /// </summary>
        /// <param name="port">The port to listen for clients on.</param>
        /// <returns>True if server successfully created, false if not.</returns>
        private bool StartListening(int port)
        {
            try
            {
                _udpListener = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            }
            catch (Exception ex)
            {
                OnError("Could not create a new UdpListener. " + ex.Message);
                return false;
            }

            try
            {
                // IPAddress.Any accepts datagrams on every local IPv4 interface.
                IPEndPoint ep = new IPEndPoint(IPAddress.Any, port);
                _udpListener.Bind(ep);
            }
            catch (SocketException ex)
            {
                OnError("Could not bind the UdpListener. " + ex.Message);
                _udpListener.Close();
                return false;
            }

            // notify that we are going to start accepting connections
            isRunning = true;
            try
            {
                _listenerThread = new System.Threading.Thread(
                    new System.Threading.ThreadStart(ListenForClientsThread)
                    );
                _listenerThread.Priority = System.Threading.ThreadPriority.Normal;
                _listenerThread.IsBackground = true;
                _listenerThread.Start();
            }
            catch (Exception)
            {
                // Clearing isRunning here keeps the flag false when no listener thread is running.
                _listenerThread = null;
                isRunning = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The thread for listening out for new clients.
        /// </summary>
        private void ListenForClientsThread()
        {
            // Started, ListenerTick and Stopped are raised on this thread. Windows Forms handlers
            // must marshal to the UI thread.
            OnStarted();

            // ReceiveFrom overwrites epSender with each datagram's source address.
            IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
            EndPoint epSender = sender;
            IPEndPoint clientEP;
            // The 1024-byte receive buffer is reused on every pass.
            byte[] buffer = new byte[1024];
            Thread workerThread;

            bool isAvailableNow = true;

            // The loop ends when the server is disposed, the socket is cleared by Stop, or
            // isRunning is cleared.
            while (!_disposed && _udpListener != null && isRunning)
            {
                clientEP = null;
                // A local copy, since Stop clears the field from another thread.
                Socket listener = _udpListener;

                if (!_disposed && listener != null)
                {
                    // Checking Available avoids blocking in ReceiveFrom, so the loop keeps seeing
                    // Stop. Every queued datagram is read before the 100 ms sleep. A socket that
                    // Stop closes meanwhile, or a receive error, ends the reading for this pass.
                    try
                    {
                        while (listener.Available > 0)
                        {
                            int recv = listener.ReceiveFrom(buffer, ref epSender);

                            // handle the client in a new thread
                            if (clientEP != null)
                            {
                                try
                                {
                                    workerThread = new Thread(
                                        new ParameterizedThreadStart(RecvDataFromClientThread)
                                        );
                                    workerThread.Priority = ThreadPriority.Normal;
                                    workerThread.IsBackground = true;
                                    workerThread.Start(clientEP);
                                }
                                catch (Exception)
                                {
                                    workerThread = null;
                                }
                            }
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                    catch (SocketException ex)
                    {
                        OnError("Could not receive from the UdpListener. " + ex.Message);
                    }
                    // This is re-read after the receive because Stop may have run meanwhile. No
                    // tick or sleep happens once stopping.
                    if (_udpListener == null)
                    {
                        isAvailableNow = false;
                    }
                    else
                    {
                        isAvailableNow = isRunning;
                    }
                    if (isAvailableNow)
                    {
                        if (ListenerTick != null) ListenerTick(this, EventArgs.Empty);
                        Thread.Sleep(100);
                    }
                }
            }

            // Runs however the loop ended, so the socket is closed and Stopped is raised from this
            // thread.
            Stop();
        }
        #endregion
        #region Reading, Writing, Sending and Disconnecting

        private void RecvDataFromClientThread(object obj)
        {
        }

        /// <summary>
        /// Using the read operation args, reads the next full packet available.
        /// </summary>
        /// <param name="args">The read operation args, which keep track of the position in the stream.</param>
        /// <returns>The number of bytes in the full packet including the length. Otherwise, -1 (connection closed) or 10 (packet error).</returns>
        private int ReadNext(ReadNextCallArgs args)
        {
            args.bytesRead = 0;
            try
            {
                // The prefix gets one read attempt. Fewer than 4 bytes marks the packet as lost,
                // and those bytes are dropped.
                args.bytesTotalToRead = 4;
                args.bytesToRead = args.bytesTotalToRead;
                args.bytesMultiRead = 0;
                args.bytesRead = args.networkStream.Read(args.lb, args.bytesMultiRead, args.bytesToRead);
                args.bytesMultiRead += args.bytesRead;

                if (args.bytesMultiRead == 4)
                {

                    args.length = BitConverter.ToInt32(args.lb, 0);
                    // Overflow throws, and the general catch turns that into -1. This check runs
                    // before the range test, so a length near Int32.MaxValue yields -1 rather than
                    // 10.
                    args.bytesTotalToRead = checked(args.length + 6);
                    args.bytesTotalPacketLength = checked(args.bytesTotalToRead + 4);

                    if (args.length > 0 && args.length < 2048)
                    {
                        // The buffers only ever grow and are reused across calls. args.read and
                        // args.buffer must already be non-null.
                        if (args.read.Length < args.bytesTotalToRead)                        
                            args.read = new byte[args.bytesTotalToRead];
                        if (args.buffer.Length < args.bytesTotalPacketLength)                        
                            args.buffer = new byte[args.bytesTotalPacketLength];
                        
                        // first try
                        args.bytesToRead = args.bytesTotalToRead;
                        // Read may return fewer bytes than asked, so the body gets up to three
                        // attempts. A zero-byte read adds nothing and leads to the lost-packet
                        // path.
                        args.bytesMultiRead = 0;
                        args.bytesRead = args.networkStream.Read(args.read, args.bytesMultiRead, args.bytesToRead);
                        args.bytesToRead -= args.bytesRead;
                        args.bytesMultiRead += args.bytesRead;
                        // second try
                        if (args.bytesMultiRead < args.bytesTotalToRead)
                        {
                            args.bytesRead = args.networkStream.Read(args.read, args.bytesMultiRead, args.bytesToRead);
                            args.bytesToRead -= args.bytesRead;
                            args.bytesMultiRead += args.bytesRead;
                        }
                        // third try
                        if (args.bytesMultiRead < args.bytesTotalToRead)
                        {
                            args.bytesRead = args.networkStream.Read(args.read,args.bytesMultiRead, args.bytesToRead);
                            args.bytesToRead -= args.bytesRead;
                            args.bytesMultiRead += args.bytesRead;
                        }

                        // validate read.
                        if (args.bytesMultiRead == args.bytesTotalToRead)
                        {
                            // packet is all read.
                            Array.Copy(args.lb, 0, args.buffer, 0, 4);
                            // args.buffer holds the prefix at 0..3 and the body from 4. Length 100
                            // reads 106 body bytes and returns 110.
                            Array.Copy(args.read, 0, args.buffer, 4, args.bytesTotalToRead);
                            return args.bytesTotalPacketLength; // read complete.
                        }
                        else if (args.bytesMultiRead < args.bytesTotalToRead)
                        {
                            OnError("Read less bytes than requested, packet lossed.");
                        }
                        // packet is not fully read. mark as lossed.
                        return 10;
                    }
                    else
                    {
                        // mark as lossed
                        return 10;
                    }
                }
                else
                {
                    // mark as lossed
                    return 10;
                }
            }
            catch (SocketException se)
            {
                OnError("Unknown SocketException -> " + se.Message);
                args.bytesMultiRead = -1;
                // -1 is both stored in bytesMultiRead and returned.
                return args.bytesMultiRead;
            }
            catch (IOException)
            {
                // probably the stream has timed out.
                // mark as packet lossed
                return 10;
            }
            catch (Exception ex)
            {
                OnError("Unknown Exception -> " + ex.Message);
                args.bytesMultiRead = -1;
                return args.bytesMultiRead;
            }
        }


        public bool SendBytes(IPEndPoint client, byte[] data, int length)
        {
            return false;
        }

        public int SendBytesToAll(byte[] data, int length)
        {
            return 0;
        }

        /// <summary>
        /// Sends data to all clients, ignoring the given client.
        /// </summary>
        /// <param name="client">The client to skip.</param>
        /// <param name="data">The data to send over the network.</param>
        /// <param name="length">The number of bytes to send.</param>
        /// <returns>The total number of bytes sent.</returns>
        public int SendBytesToAllExcept(System.Net.IPEndPoint client, byte[] data, int length)
        {
            return 0;
        }
        #endregion
        #endregion
    }
}
