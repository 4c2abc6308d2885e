/*
 * Runs a TCP server for voice clients. Start binds a listener on all interfaces and launches a
 * background thread that polls for pending connections every 100 ms. Each accepted connection gets
 * its own receive thread: it adds the client to a lock-guarded list, reads length-prefixed
 * packets, raises DataRecvd, and sends four zero bytes as a heartbeat after a quiet second. A
 * receive thread keeps reading only while its client stays in that list, so removing the client
 * from any thread ends the connection. Send methods find clients through snapshot copies of the
 * list, and Stop clears the run flag and the list, stops the listener and waits briefly for its
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ObviTix
{
    public class VoipTcpServer : IDisposable
    {
        /// <summary>
        /// Set once by Dispose(bool). The listener loop and every receive loop stop at their next
        /// check of it.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Volatile because the listener loop, the receive loops and ReadNext read it from other
        /// threads.
        /// </summary>
        private volatile bool isRunning = false;
        /// <summary>
        /// Together with _listenerThread this decides IsStarted. Stop sets it to null, and the
        /// listener loop also treats a null listener as a stop signal.
        /// </summary>
        private TcpListener _tcpListener;
        /// <summary>
        /// The listener thread clears this itself when its loop ends.
        /// </summary>
        private Thread _listenerThread;
        /// <summary>
        /// Guards every add, remove, clear and copy of _clients.
        /// </summary>
        private object _clientsLock = new object();
        /// <summary>
        /// The registry of live connections; a receive thread keeps serving its client only while
        /// that client is listed here. Connected and the MaxConnections check read Count without
        /// taking the lock.
        /// </summary>
        private volatile List<VoipTcpServerClient> _clients = new List<VoipTcpServerClient>();

        /// <summary>
        /// On a managed dispose this stops a started server and then marks the object disposed. Any
        /// later call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing) // managed objects
                {
                    // Try stop Listener Thread (maybe it's stuck waiting for new clients)
                    if (this.IsStarted)
                        Stop();
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region "Event handlers"

        /// <summary>
        /// Raised with the message string as the sender and empty args, on whichever thread hit the
        /// problem.
        /// </summary>
        public event EventHandler Error;
        /// <summary>
        /// Raised from the listener thread once it begins running, with a null sender.
        /// </summary>
        public event EventHandler Started;
        public event EventHandler Stopped;
        /// <summary>
        /// UserIn and UserOut pass the client's IPEndPoint as the sender and are raised from that
        /// client's receive thread.
        /// </summary>
        public event EventHandler UserIn;
        public event EventHandler UserOut;
        /// <summary>
        /// Raised on the client's receive thread for each positive ReadNext result.
        /// </summary>
        public event DataRecvdEventHandler DataRecvd;
        /// <summary>
        /// Raised by the listener thread on each idle poll, about every 100 ms, with the server as
        /// the sender.
        /// </summary>
        public event EventHandler ListenerTick;

        #endregion

        #region "Events"

        public delegate void DataRecvdEventHandler(object sender, DataRecvdEventArgs e);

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

        /// <summary>
        /// The sender is one DataRecvdSenderArgs object per connection, reused for all of its
        /// packets and also placed inside the event args.
        /// </summary>
        private void OnDataRecvd(DataRecvdSenderArgs sender, DataRecvdEventArgs e)
        {
            if (DataRecvd != null)
                DataRecvd(sender, e);
        }

        #endregion

        #region "Public Methods"

        public VoipTcpServer()
        {
            // Defaults to 50 connections. The listener compares this with the registered count
            // each time a client arrives.
            MaxConnections = 50;
        }

        /// <summary>
        /// If true, the server is currently running.
        /// </summary>
        public bool IsStarted
        {
            // True from a successful StartListening until Stop clears the listener or the listener
            // thread clears its own field on exit.
            get { return (_tcpListener != null && _listenerThread != null); }
        }

        public int Connected
        {
            get
            {
                if (_clients != null) // dont use lock (), this is called a lot.
                    return _clients.Count;
                return 0;
            }
        }

        public int MaxConnections { get; set; }

        /// <summary>
        /// Stars listening to a specif port.
        /// </summary>
        /// <param name="port">Port to listen.</param>
        /// <returns></returns>
        public bool Start(int port)
        {
            // Calling Start again on a running server returns false and changes nothing.
            if (IsStarted)
                return false;

            // This must be set before the listener thread starts. The thread checks it on entry
            // and would exit at once if it were false.
            isRunning = true;
            return StartListening(port);
        }

        /// <summary>
        /// Stops everything.
        /// </summary>
        public void Stop()
        {
            // Clearing the run flag and then the client list makes the listener loop and every
            // receive loop stop at their next check. Each receive thread then closes its own
            // stream and socket and raises UserOut.
            isRunning = false;

            // Clients
            DropAllClients();

            // TcpListener
            try
            {
                if (_tcpListener != null)
                    _tcpListener.Stop();
            }
            catch (Exception e)
            {
                OnError("Unable to close TcpListener. " + e.Message);
            }
            // A null listener is also one of the listener loop's stop conditions.
            _tcpListener = null;

            // Listener Thread
            if (_listenerThread != null && _listenerThread.IsAlive)
            {
                // The listener thread sleeps up to 100 ms between polls, so it gets that long to
                // notice the stop before it is aborted.
                if (_listenerThread.Join(100) == false)
                    if (_listenerThread != null)
                        _listenerThread.Abort();
            }

            // Raised on the caller's thread whether or not a server was running.
            OnStopped();
        }
        /// <summary>
        /// Matching uses the endpoint's string form, address and port together. A different
        /// IPEndPoint object with the same values therefore counts as present.
        /// </summary>
        public bool ClientExists(IPEndPoint client)
        {
            return ClientExists(client.ToString());
        }
        /// <summary>
        /// Scans a snapshot of the list, so no lock is held while comparing.
        /// </summary>
        public bool ClientExists(string ipendpoint)
        {
            var clients = GetCopyOfClientsList();
            foreach (var c in clients)
            {
                if (c.IpEndPoint.ToString() == ipendpoint)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the registered client's own endpoint object for a matching string, or null.
        /// </summary>
        public IPEndPoint GetClientIPEndPoint(string ipendpoint)
        {
            var clients = GetCopyOfClientsList();
            foreach (var c in clients)
            {
                if (c.IpEndPoint.ToString() == ipendpoint)
                    return c.IpEndPoint;
            }
            return null;
        }

        #endregion

        #region "Listener"

        /// <summary>
        /// Each step reports its failure through Error and returns false. The exception is a failed
        /// thread start, which only resets the thread field and the run flag.
        /// </summary>
        private bool StartListening(int port)
        {
            // Create
            try
            {
                // IPAddress.Any accepts connections on every local interface.
                _tcpListener = new TcpListener(IPAddress.Any, port);
            }
            catch (Exception e)
            {
                OnError("Could not create a new TcpListener. " + e.Message);
                return false;
            }

            // Start Listening
            try
            {
                // Only a SocketException is caught here. Anything else thrown by Start reaches the
                // caller of Start(int).
                _tcpListener.Start();
            }
            catch (SocketException e)
            {
                OnError("Could not start the TcpListener. " + e.Message);
                return false;
            }

            // Listener Thread
            try
            {
                _listenerThread = new Thread(new ThreadStart(ListenForClientsThread));
                _listenerThread.Priority = ThreadPriority.Normal;
                // A background thread does not keep the process alive once the foreground threads
                // end.
                _listenerThread.IsBackground = true;
                _listenerThread.Start();
            }
            catch (Exception)
            {
                _listenerThread = null;
                isRunning = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Polls Pending instead of blocking in AcceptTcpClient, so the stop conditions are
        /// rechecked at least every 100 ms.
        /// </summary>
        private void ListenForClientsThread()
        {
            OnStarted();

            TcpClient tcpClient;
            Thread recvThread;
            // Checked before the first pass, so a stop that happened before the thread began ends
            // it at once.
            bool keepRunning = isRunning && !_disposed;
            bool pending = false;

            while (keepRunning)
            {
                // Rechecked each pass, so Stop, Dispose or a null listener ends the loop.
                keepRunning = _tcpListener != null && isRunning && !_disposed;
                if (keepRunning == false)
                    break;

                tcpClient = null;
                try
                {
                    // If Pending throws, for example after the listener was stopped, the pass is
                    // treated as idle.
                    pending = _tcpListener.Pending();
                }
                catch (Exception)
                {
                    pending = false;
                }

                if (pending)
                {
                    try
                    {
                        tcpClient = _tcpListener.AcceptTcpClient();
                    }
                    catch (Exception e)
                    {
                        tcpClient = null;
                        OnError("Could not accept new client. " + e.Message);
                    }

                    try
                    {
                        if (tcpClient != null)
                        {
                            // The count includes only clients whose receive thread has already
                            // added them, and it is read without the lock.
                            if (_clients.Count < MaxConnections)
                            {
                                // Receive from tcpClient
                                try
                                {
                                    // Each connection gets a background thread, with the TcpClient
                                    // passed as its start argument. That thread owns the client
                                    // and disposes it.
                                    recvThread = new Thread(new ParameterizedThreadStart(RecvDataFromTcpClientThread));
                                    recvThread.Priority = ThreadPriority.Normal;
                                    recvThread.IsBackground = true;
                                    recvThread.Start(tcpClient);
                                }
                                catch (Exception)
                                {
                                    recvThread = null;
                                    OnError("Unable to start receive data thread for voip client.");
                                }
                            }
                            else
                            {
                                // Over the limit, the connection is closed right away and
                                // reported, and no receive thread is started.
                                tcpClient.Close();
                                OnError("Could not accept new client, voip server is full.");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        OnError("Could not start thread for accepted TcpClient. " + e.Message);
                    }
                }
                else
                {
                    // Rechecked so that a stop during this pass skips the tick and the sleep.
                    keepRunning = _tcpListener != null && isRunning && !_disposed;

                    if (keepRunning)
                    {
                        if (ListenerTick != null)
                            ListenerTick(this, EventArgs.Empty);
                        // Idle wait of 100 ms between polls.
                        Thread.Sleep(100);
                    }
                }
            }

            // Clearing its own field makes IsStarted false once the loop has ended.
            _listenerThread = null;
        }

        #endregion

        #region "Receiver"

        /// <summary>
        /// Serves one connection from start to end: it registers the client, loops reading packets
        /// or sending heartbeats, then closes the stream, raises UserOut and removes the client
        /// from the list. The loop ends on a negative read result, removal from the list, a closed
        /// socket, three exceptions in a row, a stop or a dispose.
        /// </summary>
        private void RecvDataFromTcpClientThread(object obj)
        {
            var tcpClient = obj as TcpClient;
            if (tcpClient != null)
            {
                // The using block disposes the client on every way out, including the early return
                // below.
                using (tcpClient)
                {
                    // Disables Nagle batching so small voice packets are sent without delay.
                    tcpClient.NoDelay = true;
                    // A Read or Write that waits longer than 30 s throws. For reads, ReadNext
                    // turns the resulting IOException into a return of 10.
                    tcpClient.ReceiveTimeout = 30 * 1000;
                    tcpClient.SendTimeout = 30 * 1000;

                    VoipTcpServerClient newClient = new VoipTcpServerClient(tcpClient);
                    // Without a stream the thread ends before registering, so neither UserIn nor
                    // UserOut is raised.
                    if (newClient.Stream == null)
                        return;

                    using (newClient.Stream)
                    {
                        // One args object per connection. It holds the prefix, body and packet
                        // buffers that ReadNext reuses and grows.
                        var readNextCallArgs = new ReadNextCallArgs(newClient.TcpClient, newClient.Stream);
                        var dataRecvdSenderArgs = new DataRecvdSenderArgs();

                        bool keepReading = true;
                        int exceptionsInARow = 0;
                        int lastRead = 0;
                        // Local timer for outgoing heartbeats, reset on received data and on each
                        // heartbeat sent. newClient.LastHeartbeat instead tracks only received
                        // data and decides heartbeat loss.
                        DateTime lastHeartbeat = DateTime.Now;

                        // From this point the client is visible to the send methods and counts
                        // toward MaxConnections.
                        lock (_clientsLock)
                        {
                            _clients.Add(newClient);
                        }
                        OnUserIn(newClient.IpEndPoint);
                        
                        while (keepReading && !_disposed)
                        {
                            // Reset vars
                            lastRead = 0;

                            // Read next packet
                            try
                            {
                                // Tests membership in the client list, so DropClient or
                                // DropAllClients on another thread ends this loop on its next
                                // pass.
                                if (IsTcpClientConnected(tcpClient))
                                {
                                    // Read
                                    if (tcpClient != null && tcpClient.Connected)
                                    {
                                        // Reading only when bytes are waiting keeps ReadNext's
                                        // first Read from blocking on an idle connection.
                                        if (tcpClient.Available > 0)
                                        {
                                            newClient.LastHeartbeat = DateTime.Now;
                                            lastHeartbeat = DateTime.Now;

                                            lastRead = ReadNext(readNextCallArgs);

                                            // Refreshed again after the read, so the time spent
                                            // inside ReadNext counts as activity.
                                            newClient.LastHeartbeat = DateTime.Now;

                                            // The buffer passed on is readNextCallArgs.buffer,
                                            // which the next ReadNext on this thread overwrites.
                                            // Handlers that keep the data need their own copy.
                                            if (lastRead > 0)
                                            {
                                                // Set args, call event DataRecvd and send the bytes.
                                                OnDataRecvd(dataRecvdSenderArgs, new DataRecvdEventArgs(newClient.IpEndPoint, readNextCallArgs.buffer, lastRead, dataRecvdSenderArgs));
                                            }
                                        }
                                        else
                                        {
                                            // After more than one second with neither received
                                            // data nor a sent heartbeat (for example, 1.2 s of
                                            // silence), four zero bytes go out and the timer
                                            // restarts.
                                            if (DateTime.Now - lastHeartbeat > TimeSpan.FromSeconds(1))
                                            {
                                                // Send heartbeat
                                                lastHeartbeat = DateTime.Now;
                                                // Goes through the endpoint lookup. The four zero
                                                // bytes form a length prefix of 0.
                                                SendBytes(newClient.IpEndPoint, new byte[4], 4);
                                            }

                                            // The 10 ms sleep keeps an idle connection from
                                            // spinning the CPU.
                                            Thread.Sleep(10);

                                            // After more than 15 s without received data the
                                            // client is removed. The next pass sees it missing
                                            // from the list and ends the loop.
                                            if (newClient.IsHeartbeatLost)
                                            {
                                                OnError("VoipClient Heartbeat lost, dropping " + tcpClient.ToString());
                                                DropClient(newClient);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        lastRead = -1; // drop this client
                                    }
                                }
                                else
                                {
                                    lastRead = -1; // drop this client
                                }

                                // Reset counter
                                exceptionsInARow = 0;
                            }
                            catch (Exception e)
                            {
                                // exceptionsInARow goes 0 to 1 to 2 over two exceptions in a row,
                                // which are retried. The third in a row drops the client. Any pass
                                // without an exception resets it.
                                if (exceptionsInARow > 1)
                                {
                                    OnError("Exception handling client connection. Exception: " + e.Message);
                                    lastRead = -1; // drop this client
                                }
                                else
                                {
                                    OnError("Exception handling client connection. Exception: " + e.Message);
                                    lastRead = 0;
                                }

                                exceptionsInARow++;
                            }

                            // Should break the loop maintain this thread alive?
                            if (lastRead < 0)
                            {
                                keepReading = false;
                            }
                            else
                            {
                                // After a normal pass, the loop continues only while the socket is
                                // connected and the server is neither stopped nor disposed.
                                if (tcpClient == null || tcpClient.Connected == false)
                                {
                                    keepReading = false;
                                }
                                else
                                {
                                    keepReading = isRunning && !_disposed;
                                }
                            }
                        }

                        // Close stream
                        try
                        {
                            newClient.Stream.Close();
                        }
                        catch (Exception e)
                        {
                            OnError("Exception closing NetworkStream. Exception: " + e.Message);
                        }

                        // UserOut is raised before removal. DropClient does nothing if the client
                        // was already removed elsewhere.
                        OnUserOut(newClient.IpEndPoint);
                        DropClient(newClient);
                    }

                    // Close client
                    try
                    {
                        tcpClient.Close();
                    }
                    catch (Exception e)
                    {
                        OnError("Exception closing TcpClient. Exception: " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one packet: a 4-byte length prefix, then length + 6 more bytes, copied together
        /// into args.buffer. For a prefix of 100 it reads 106 body bytes and returns 110, the full
        /// packet size. It returns -1 when the peer closes during the prefix or after a socket or
        /// unexpected exception. It returns 10 for a short prefix, a length outside 1 to 2047, a
        /// short body, or an IOException.
        /// </summary>
        private int ReadNext(ReadNextCallArgs args)
        {
            // Local vars
            args.bytesRead = 0;


            try
            {
                // The prefix is read first. bytesTotalToRead counts the bytes wanted, bytesToRead
                // what remains, and bytesMultiRead what has arrived.
                args.bytesTotalToRead = 4;
                args.bytesToRead = args.bytesTotalToRead;
                args.bytesMultiRead = 0;
                // Read may return fewer bytes than asked, so this loops until all 4 prefix bytes
                // arrive. A read of 0 means the peer closed, which drops the client.
                while (args.bytesMultiRead < args.bytesTotalToRead && args.tcpClient.Connected && isRunning == true)
                {
                    args.bytesRead = args.networkStream.Read(args.lb, args.bytesMultiRead, args.bytesToRead);
                    if (args.bytesRead == 0)
                        return -1;

                    args.bytesToRead -= args.bytesRead;
                    args.bytesMultiRead += args.bytesRead;
                }

                // The prefix stays short only if the socket disconnected or the server stopped
                // mid-read, and that case returns 10.
                if (args.bytesMultiRead == 4)
                {
                    // Ok.
                    args.length = BitConverter.ToInt32(args.lb, 0);
                    // The body is the payload plus 6 trailing bytes, and the full packet adds the
                    // 4-byte prefix. A length of 100 gives 106 and 110.
                    args.bytesTotalToRead = args.length + 6;
                    args.bytesTotalPacketLength = args.bytesTotalToRead + 4;
                    // A length of 0, a negative length, or one of 2048 or more returns 10 without
                    // reading the body.
                    if (args.length > 0 && args.length < 2048)
                    {
                        // Both buffers only ever grow, and they are kept in args for the next
                        // packet.
                        if (args.read.Length < args.bytesTotalToRead)
                            args.read = new byte[args.bytesTotalToRead];
                        if (args.buffer.Length < args.bytesTotalPacketLength)
                            args.buffer = new byte[args.bytesTotalPacketLength];

                        args.bytesToRead = args.bytesTotalToRead;
                        args.bytesMultiRead = 0;
                        // The body is read until complete, however many segments it comes in. A
                        // read of 0 (the peer closed) leaves it short, and it is reported as lost.
                        args.bytesRead = args.networkStream.Read(args.read, args.bytesMultiRead, args.bytesToRead);
                        args.bytesToRead -= args.bytesRead;
                        args.bytesMultiRead += args.bytesRead;

                        // Continue reading if still not complete packet
                        while (args.bytesMultiRead < args.bytesTotalToRead && args.bytesRead > 0)
                        {
                            args.bytesRead = args.networkStream.Read(args.read, args.bytesMultiRead, args.bytesToRead);
                            args.bytesToRead -= args.bytesRead;
                            args.bytesMultiRead += args.bytesRead;
                        }
                        if (args.bytesMultiRead < args.bytesTotalToRead)
                        {
                            args.bytesRead = args.networkStream.Read(args.read, args.bytesMultiRead, args.bytesToRead);
                            args.bytesToRead -= args.bytesRead;
                            args.bytesMultiRead += args.bytesRead;
                        }

                        // A complete read places the prefix at offset 0 and the body at offset 4
                        // of args.buffer.
                        if (args.bytesMultiRead == args.bytesTotalToRead)
                        {
                            // Complete read
                            Array.Copy(args.lb, 0, args.buffer, 0, 4); // Length..
                            Array.Copy(args.read, 0, args.buffer, 4, args.bytesTotalToRead); // Data + End..

                            // Done
                            return args.bytesTotalPacketLength;
                        }
                        else if (args.bytesMultiRead < args.bytesTotalToRead)
                        {
                            // Incomplete packet
                            OnError("Read less bytes than requested, packet lossed.");
                            return 10;
                        }
                        else
                        {
                            // Invalid amount of bytes read
                            return 10;
                        }
                    }
                    else
                    {
                        // Invalid packet length
                        return 10;
                    }
                }
                else
                {
                    return 10;
                }
            }
            catch (SocketException e)
            {
                OnError("Unknown SocketException -> " + e.Message);
                // Returning -1 makes the receive loop drop the client.
                args.bytesMultiRead = -1; // To disconnect this client
            }
            catch (System.IO.IOException)
            {
                // An IOException, which includes a receive timeout, returns 10 and keeps the
                // connection open.
                return 10;
            }
            catch (Exception e)
            {
                OnError("Unknown Exception -> " + e.Message);
                args.bytesMultiRead = -1; // To disconnect this client
            }

            // Reached only after the SocketException or general catch, so this returns -1.
            return args.bytesMultiRead;
        }

        #endregion

        #region "Clients"

        /// <summary>
        /// Only removes the client from the list; its receive thread notices on its next pass and
        /// closes the connection. A null or unlisted client is ignored.
        /// </summary>
        public void DropClient(VoipTcpServerClient client)
        {
            if (client != null)
            {
                lock (_clientsLock)
                {
                    if (_clients.Contains(client))
                    {
                        _clients.Remove(client);
                    }
                }
            }
        }

        /// <summary>
        /// Empties the list, which ends every receive loop in the same way.
        /// </summary>
        public void DropAllClients()
        {
            lock (_clientsLock)
            {
                _clients.Clear();
            }
        }

        #endregion

        #region "Sender"

        /// <summary>
        /// Looks the client up by endpoint string. An unknown endpoint gives a null client, and the
        /// exception that follows is turned into false.
        /// </summary>
        public bool SendBytes(IPEndPoint client, byte[] data, int length)
        {
            try
            {
                VoipTcpServerClient serverClient = GetVoipTcpServerClientFromIPEndPoint(client.ToString());

                return SendBytes(serverClient.Stream, data, length);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// With async set, BeginWrite starts without a callback, so true only means the write
        /// began. Otherwise the write is synchronous. A null stream or any exception gives false.
        /// </summary>
        public bool SendBytes(NetworkStream stream, byte[] data, int length, bool async = false)
        {
            try
            {
                if (stream != null)
                {
                    if (async)
                        stream.BeginWrite(data, 0, length, null, null);
                    else
                        stream.Write(data, 0, length);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the number of clients the write succeeded for.
        /// </summary>
        public int SendBytesToAll(byte[] data, int length)
        {
            int processed = 0;
            // A snapshot, since receive threads remove clients from the list meanwhile.
            var clients = GetCopyOfClientsList();
            for (int i = 0; i < clients.Length; i++)
            {
                if (SendBytes(clients[i].Stream, data, length))
                    processed++;
            }
            return processed;
        }

        /// <summary>
        /// The excluded client is matched by endpoint string, the same way as in ClientExists.
        /// </summary>
        public int SendBytesToAllExcept(IPEndPoint client, byte[] data, int length)
        {
            int processed = 0;
            var clients = GetCopyOfClientsList();
            for (int i = 0; i < clients.Length; i++)
            {
                if (clients[i].IpEndPoint.ToString() != client.ToString())
                    if (SendBytes(clients[i].Stream, data, length))
                        processed++;
            }
            return processed;
        }

        #endregion

        #region "Helper Methods"

        /// <summary>
        /// Returns the socket's remote endpoint, or null when the client or its socket is null.
        /// </summary>
        private IPEndPoint GetIPEndPointFromTcpClient(TcpClient client)
        {
            if (client != null && client.Client != null)
                return (IPEndPoint)client.Client.RemoteEndPoint;
            return null;
        }

        /// <summary>
        /// Tests by reference whether the TcpClient is still in the client list; the socket's own
        /// state is not checked.
        /// </summary>
        private bool IsTcpClientConnected(TcpClient client)
        {
            var clients = GetCopyOfClientsList();
            for (int i = 0; i < clients.Length; i++)
            {
                if (clients[i].TcpClient == client)
                    return true;
            }
            return false;
        }

        private TcpClient GetTcpClientFromIPEndPoint(string ipendpoint)
        {
            var clients = GetCopyOfClientsList();
            for (int i = 0; i < clients.Length; i++)
            {
                if (clients[i].IpEndPoint.ToString() == ipendpoint)
                    return clients[i].TcpClient;
            }
            return null;
        }

        /// <summary>
        /// Returns the first registered client whose endpoint string matches, or null. SendBytes
        /// depends on this lookup.
        /// </summary>
        public VoipTcpServerClient GetVoipTcpServerClientFromIPEndPoint(string ipendpoint)
        {
            var clients = GetCopyOfClientsList();
            for (int i = 0; i < clients.Length; i++)
            {
                if (clients[i].IpEndPoint.ToString() == ipendpoint)
                    return clients[i];
            }
            return null;
        }

        /// <summary>
        /// Copies under the lock, so callers can iterate the array while other threads add and
        /// remove clients.
        /// </summary>
        public VoipTcpServerClient[] GetCopyOfClientsList()
        {
            VoipTcpServerClient[] clients;
            lock (_clientsLock)
            {
                clients = new VoipTcpServerClient[_clients.Count];
                _clients.CopyTo(clients);
            }
            return clients;
        }

        #endregion
    }

    /// <summary>
    /// Per-connection record. The stream and remote endpoint are captured once in the constructor
    /// and stay null if fetching them failed.
    /// </summary>
    public class VoipTcpServerClient
    {
        private TcpClient _tcpClient;
        private NetworkStream _stream;
        private IPEndPoint _ipendpoint;

        private object _heartbeatLock = new object();
        private DateTime _heartbeat;

        private bool _useAutoBuffering;
        private TimeSpan _lastBufferDelay;

        public VoipTcpServerClient(TcpClient client)
        {
            _tcpClient = client;
            // The heartbeat clock starts at creation, so a client that never sends anything is
            // dropped after 15 s.
            _heartbeat = DateTime.Now;
            _lastBufferDelay = TimeSpan.Zero;

            try
            {
                _stream = client.GetStream();
            }
            catch (Exception)
            {
                _stream = null;
            }
            try
            {
                _ipendpoint = (IPEndPoint)client.Client.RemoteEndPoint;
            }
            catch (Exception)
            {
                _ipendpoint = null;
            }
        }

        public bool UseAutoBuffering
        {
            get { return _useAutoBuffering; }
            set { _useAutoBuffering = value; }
        }

        public TimeSpan LastBufferDelay
        {
            get { return _lastBufferDelay; }
            set { _lastBufferDelay = value; }
        }

        public TcpClient TcpClient
        {
            get { return _tcpClient; }
        }

        public NetworkStream Stream
        {
            get { return _stream; }
        }

        public IPEndPoint IpEndPoint
        {
            get { return _ipendpoint; }
        }

        /// <summary>
        /// Date time from last heartbeat.
        /// </summary>
        public DateTime LastHeartbeat
        {
            get
            {
                return _heartbeat;
            }
            set 
            { 
                _heartbeat = value; 
            }
        }

        /// <summary>
        /// True once more than 15 s have passed since the last received data; after a packet at 0
        /// s, it is true at 16 s.
        /// </summary>
        public bool IsHeartbeatLost
        {
            get
            {
                return ((DateTime.Now - _heartbeat) > TimeSpan.FromSeconds(15));
            }
        }
    }
}
