using System;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Text;

namespace ObviTix
{
    /// <summary>
    /// Connects to one server over IPv4 UDP, sends a greeting and starts a background read thread.
    /// Disconnect and Dispose close the socket.
    /// </summary>
    public class VoipUdpClient : IDisposable
    {
        #region VoipUdpClient
        #region Members

        public VoipUdpClient()
        {

        }

        private bool _disposed = false;

        private volatile bool isRunning = false;

        private bool inRX = true;

        private UdpClient _client = null;

        #endregion
        #region Properties

        public string Username
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string SessionID
        {
            get
            {
                // Comma-joined name and password, with Guest standing in for what is missing.
                // Username "u1" with no password gives "u1,Guest", and neither set gives
                // "Guest,Guest".
                if (Username != null && Password != null)
                {
                    return Username + "," + Password;
                }
                else if (Username != null)
                {
                    return Username + ",Guest";
                }
                else
                {
                    return "Guest,Guest";
                }
            }
        }

        /// <summary>
        /// Returns true if connected, false if connecting or not connected.
        /// </summary>
        public bool IsConnected
        {
            // True as soon as Connect creates the socket, which happens before the host lookup. A
            // failed lookup clears it again through Disconnect.
            get { return _client != null; }
        }

        /// <summary>
        /// Currently always returns null.
        /// </summary>
        public System.Net.IPEndPoint ConnectedTo
        {
            get { return null; }
        }

        public bool InRX
        {
            get { return inRX; }
        }
        #endregion
        #region Events

        public event System.EventHandler Error;
        public event System.EventHandler Connected;
        public event System.EventHandler Disconnected;
        public event System.EventHandler<PTTEventArgs> PTT;

        /// <summary>
        /// The message text is passed as the sender, not this client, so handlers read it by
        /// casting sender to string.
        /// </summary>
        private void OnError(string error) { if (Error != null) Error(error, EventArgs.Empty); }
        private void OnConnected() { if (Connected != null) Connected(null, EventArgs.Empty); }
        private void OnDisconnected() { if (Disconnected != null) Disconnected(null, EventArgs.Empty); }
        private void OnPTT(System.Net.IPEndPoint obj, bool ptt) { if (PTT != null) PTT(obj, new PTTEventArgs(obj, ptt)); }
        #endregion

        #region Dispose

        /// <summary>
        /// Only an explicit Dispose touches the socket. The finalizer path just marks the object
        /// disposed, because other managed objects may already be finalized by then.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    isRunning = false;
                    Disconnect();
                }

            }

            _disposed = true;
        }

        ~VoipUdpClient()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);           
        }


        #endregion
        #region Connecting

        private bool _disconnected = false;

        /// <summary>
        /// Connects to the server at host:port.
        /// </summary>
        /// <param name="host">The ip address or domain of the server.</param>
        /// <param name="port">The port of the server.</param>
        /// <returns>True if connected, false if connecting or exception.</returns>
        public bool Connect(string host, int port)
        {
            string message;
            return Connect(host, port, out message);
        }
        /// <summary>
        /// Connects to the server at host:port, reports any problems through the message param.
        /// </summary>
        /// <param name="host">The ip address or domain of the server.</param>
        /// <param name="port">The port of the server.</param>
        /// <param name="message">Any visual messages for connection status.</param>
        /// <returns>True if connected, false if connecting or exception.</returns>
        public bool Connect(string host, int port, out string message)
        {
            message = "Connection already exists.";
            // A second Connect is refused while a socket exists, so call Disconnect first. The
            // message is set before the check so the out value is assigned on this early return.
            if (_client != null) return false;
            message = "";
            inRX = true;

            try
            {
                // The socket is IPv4 only, so the resolved address must be IPv4 for the Connect
                // below.
                _client = new UdpClient(System.Net.Sockets.AddressFamily.InterNetwork);
            }
            catch (Exception)
            {
                message = "Exception creating UdpClient";
                Disconnect();
                return false;
            }

            System.Net.IPEndPoint ep;
            // The first IPv4 address is taken. None (an empty list, or IPv6 only) throws here and is
            // reported as a lookup failure.
            try
            {
                // DON'T CHANGE
                // Do not change to parse IPAddress. Server supports host names that change IP periodically.
                ep = new System.Net.IPEndPoint(Array.Find(System.Net.Dns.GetHostEntry(host).AddressList, a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork), port);
            }
            catch (Exception)
            {
                message = "Unable to obtain IP Address for Host.";
                Disconnect();
                return false;
            }
            // For UDP this sends nothing. It fixes the default remote endpoint, so BeginSend needs
            // no address and datagrams from other sources are filtered out.
            _client.Connect(ep);

            // Start the Recv thread after connection is complete.
            isRunning = true;
            // ASCII uses one byte per character, so the string length equals the byte count, 5
            // here.
            SendBytes(
                System.Text.Encoding.ASCII.GetBytes("hello"),
                "hello".Length
                );
            // A background thread does not keep the process alive. It receives this socket
            // instance as its parameter.
            _readThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(ReadFromServerThread));
            _readThread.IsBackground = true;
            _readThread.Start(_client);

            // The flag is cleared only after a successful connect, so the next Disconnect raises
            // Disconnected exactly once.
            _disconnected = false;

            return true;
        }
        /// <summary>
        /// Disconnects from the current server if a connection exists.
        /// </summary>
        public void Disconnect()
        {
            // This can be called repeatedly. The flag starts false, so the first call raises
            // Disconnected even with no prior connection, including from the failure paths in
            // Connect.
            isRunning = false;

            try
            {
                // Stops the reading thread.
                try
                {
                    if (_client != null) _client.Close();
                }
                catch (Exception)
                {
                }
                _client = null;

                if (!_disconnected)
                {
                    OnDisconnected();
                    _disconnected = true;
                }

            }
            catch (Exception)
            {
            }
        }

        #endregion
        #region Utility Methods

        /// <summary>
        /// Returns the first IPv4 address, else the first address of any family. Any lookup error
        /// yields loopback instead of throwing.
        /// </summary>
        private System.Net.IPAddress GetIPv4FromString(string host)
        {
            try
            {
                System.Net.IPAddress[] ips = System.Net.Dns.GetHostAddresses(host);
                foreach (System.Net.IPAddress ip in ips)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) return ip;
                }
                return System.Net.Dns.GetHostAddresses(host)[0];
            }
            catch (Exception)
            {
                return System.Net.IPAddress.Loopback;
            }
        }

        #endregion
        #region Connection Maintenance

        #region Reading and Sending

        private System.Threading.Thread _readThread = null;

        private void ReadFromServerThread(object obj)
        {
        }

        // Returns true if the send was started.
        public bool SendBytes(byte[] data, int length)
        {
            // Returns true once the asynchronous send is queued, not when it is delivered. Length
            // must not exceed data.Length.
            try
            {
                if (_client != null)
                {
                    _client.BeginSend(
                        data,
                        length,
                        null,
                        _client);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
        #endregion
        #endregion

        #endregion
    }
}
