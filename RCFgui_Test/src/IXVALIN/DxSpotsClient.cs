/*
 * Runs a line-based client for DX cluster servers over TCP. Connect resolves an IPv4 address,
 * waits up to ten seconds for an asynchronous connect, then starts a background reader thread that
 * assembles incoming bytes into lines for ParseData. ParseData answers login prompts with the
 * stored callsign and name, identifies the server software from its banner text, and raises
 * Spotted for spot lines in two layouts, Status for status lines and Text for most other lines.
 * GetSpots, GetStatus, SendSpot and the filter methods only queue commands, which a 100 ms
 * one-shot timer sends one per tick once a server prompt has started it. Close stops the timer and
 * reader, drops the socket and the queue, and raises Disconnected.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Globalization;
using System.Timers;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Linq; 

namespace IXVALIN
{
    public class DXSpotsClient
    {
        /// <summary>
        /// Null whenever no session exists; Connect refuses to start while it is set, and Close
        /// resets it.
        /// </summary>
        private TcpClient _client = null;
        /// <summary>
        /// Created unsignalled for each Connect; AsyncCallbackConnect sets it when the attempt
        /// ends, whether it succeeded or failed.
        /// </summary>
        private ManualResetEvent TimeoutObject;
        /// <summary>
        /// Volatile because the reader thread checks it on every pass while Close clears it from
        /// another thread.
        /// </summary>
        private volatile bool isRunning = false;
        /// <summary>
        /// False only between the start of Connect and the next Close, so Disconnected is raised at
        /// most once for each session.
        /// </summary>
        private bool isClosed = true;
        private Thread _readDataThread = null;
        private string _callsign = "";
        private string _name = "";
        /// <summary>
        /// Written by AsyncCallbackConnect on a thread-pool thread and read by Connect only after
        /// TimeoutObject is signalled.
        /// </summary>
        private bool IsConnectionSuccessful = false;
        /// <summary>
        /// Stays Unknown until a banner line names the server; it picks the command dialect used by
        /// GetSpots, GetStatus, SetFilter, AllowAllBands, RejectAllBands and SendSpot.
        /// </summary>
        public DXServerTypes DXServerType = DXServerTypes.Unknown;
        public event EventHandler Connected = null;
        public event EventHandler Disconnected = null;
        /// <summary>
        /// Text and Status are raised with the line itself as sender, not this client, so handlers
        /// read the message from the sender argument.
        /// </summary>
        public event EventHandler Text = null;
        public event EventHandler Status = null;
        public event DXSpottedEventHandler Spotted = null;
        /// <summary>
        /// One-shot 100 ms timer that restarts itself only while connected, so polling stops by
        /// itself once the socket drops.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer(100);
        /// <summary>
        /// Bands accepted in CC Cluster filter commands; SetFilter ignores any other band, and
        /// AllowAllBands and RejectAllBands build their lists from this order.
        /// </summary>
        private int[] AllowedBands = {160, 80, 40, 30, 20, 17, 15, 12, 10, 6, 4, 2, 1};
        /// <summary>
        /// Counts idle ticks; a status request is queued after more than 1000 of them, that is,
        /// roughly every 100 seconds.
        /// </summary>
        private int _statusUpdateCounter = 0;
        public bool ReadyForCommand = false;
        /// <summary>
        /// Ensures the callsign is sent once per Connect even if the server repeats its login
        /// prompt.
        /// </summary>
        private bool _loginSent = false;
        /// <summary>
        /// First-in, first-out command queue; only the timer handler sends from it, one entry per
        /// tick.
        /// </summary>
        private List<string> _waitingReturnEventCommands = new List<string>();
        /// <summary>
        /// Zero means no band filter; any other value is the single band kept, replayed after
        /// server detection and used in the AR Cluster spot query.
        /// </summary>
        private int _bandFilter = 0;
        
        public DXSpotsClient()
        {
            // Without auto-reset, ticks cannot overlap, and the explicit restart at the end of the
            // handler decides whether polling continues.
            _timer.AutoReset = false;
            _timer.Elapsed += new ElapsedEventHandler(_timer_Elapsed);
        }
        
        /// <summary>
        /// Runs on a thread-pool thread; each tick takes exactly one branch: send the head of the
        /// queue, reset the ready flag, or count toward a status request.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (IsConnected)
            {
                                
                //send another command if there is one waiting
                if (_waitingReturnEventCommands.Count > 0 && ReadyForCommand)
                {
                    // Cleared before sending, so the next command waits for the server's prompt or
                    // for the following tick to force the flag back.
                    ReadyForCommand = false;

                    SendString(_waitingReturnEventCommands[0]);
                    _waitingReturnEventCommands.RemoveAt(0);
                }
                //commands are waiting but the ready flag is not set, so set it in case it got hung with a false value
                else if (!ReadyForCommand && _waitingReturnEventCommands.Count > 0)
                {
                    ReadyForCommand = true;
                }
                //get the server status now and then
                else
                {
                    // With the counter at 1001 the check passes, the counter restarts at 0 and a
                    // status request is queued; the increment below then leaves it at 1.
                    if (_statusUpdateCounter > 1000)
                    {
                        _statusUpdateCounter = 0;
                        GetStatus();
                    }
                    _statusUpdateCounter += 1;
                }

                // Restarted only inside the connected check, so one tick after the socket reports
                // disconnected the timer stays off until a prompt restarts it.
                _timer.Start();
            }
        }
        /// <summary>
        /// Reports the socket's last known state, which can stay true until a read or write notices
        /// the server has gone.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (_client != null)
                    return _client.Connected; 
                return false;
            }
        }
        /// <summary>
        /// Blocks the caller for up to ten seconds and returns true only after the socket is
        /// connected, the reader thread is running and Connected has been raised. A name shorter
        /// than two characters is replaced by the callsign, so name "" with callsign "ABC1" sends
        /// "ABC1" at both prompts. It returns false without touching an open session when a client
        /// already exists, and also when the callsign is under three characters.
        /// </summary>
        public bool Connect(string host, int port, string callsign, string name = "")
        {
            // Stops any timer from a previous session so that no stale tick sends into the new
            // socket.
            if (_timer != null) _timer.Enabled = false;
            if (name.Length < 2) name = callsign;
            if (_client != null)
                return false;
            if (callsign.Length < 3)
                return false;
            // Per-session state is reset before any network work, because prompts can arrive as
            // soon as the reader starts.
            ReadyForCommand = false;
            isClosed = false;
            _loginSent = false;
            DXServerType = DXServerTypes.Unknown;
            _callsign = callsign;
            _name = name;
            try
            {
               // The socket is IPv4 only, which is why GetIPv4FromString prefers an IPv4 address.
               _client = new TcpClient(AddressFamily.InterNetwork);
                _client.NoDelay = true;
            }
            catch (Exception)
            {
                // Every failure path from here on calls Close while isClosed is false, so
                // Disconnected is raised even though Connected never was.
                Close();
                return false;
            }
            TimeoutObject = new ManualResetEvent(false);
            try
            {
                // With a form open, BeginConnect is started on the first form's UI thread through
                // Invoke, which blocks until the delegate has run; without one it starts on the
                // calling thread.
                if (Application.OpenForms.Count > 0)
                {
                    Application.OpenForms[0].Invoke(new Action(() => { 
                    	_client.BeginConnect(GetIPv4FromString(host), port, 
						                         new AsyncCallback(AsyncCallbackConnect),
						                         _client); 
                    })); 
                }
                else
                {
                    _client.BeginConnect(GetIPv4FromString(host), port, 
                                         new AsyncCallback(AsyncCallbackConnect),
                                         _client);
                }
            }
            catch(Exception)
            {
                Close();
                return false;
            }
            // Returns true as soon as the callback signals; after ten seconds without a signal the
            // attempt is abandoned and the socket closed.
            if(TimeoutObject.WaitOne(TimeSpan.FromSeconds(10), false))
            {
                if (!IsConnectionSuccessful)
                {
                    Close();
                    return false;
                }
            }
            else
            {
                Close();
                return false;
            }
            // Set before the thread starts, because the reader checks it once on entry and would
            // otherwise exit at once.
            isRunning = true;
            try
            {
                _readDataThread = new Thread(new ThreadStart(ReadDataThread));
                _readDataThread.Priority = ThreadPriority.Normal;
                // A background thread does not keep the process alive on exit.
                _readDataThread.IsBackground = true;
                _readDataThread.Start();
            }
            catch (Exception)
            {
                Close();
                return false;
            }
            // Raised on the thread that called Connect, after the reader is already running, so
            // lines may be parsed before handlers see Connected.
            if (Connected != null)
                Connected(this, EventArgs.Empty);
            return true;
        }      
        /// <summary>
        /// EndConnect throws when the connect failed, which leaves IsConnectionSuccessful false;
        /// the finally block always signals, so Connect learns of a failure at once instead of
        /// after ten seconds.
        /// </summary>
        private void AsyncCallbackConnect(IAsyncResult asyncresult)
        {
            try
            {
                IsConnectionSuccessful = false;
                TcpClient tcpclient = asyncresult.AsyncState as TcpClient;
                // Once Close has run after a timeout, the client no longer holds a socket and
                // EndConnect is skipped.
                if (tcpclient.Client != null)
                {
                    tcpclient.EndConnect(asyncresult);
                    IsConnectionSuccessful = true;
                }
            }
            catch (Exception)
            {
                IsConnectionSuccessful = false;
            }
            finally
            {
                // Close clears TimeoutObject, so a callback that arrives after the timeout finds
                // it null.
                if (TimeoutObject != null)
                    TimeoutObject.Set();
            }
        }
        /// <summary>
        /// Returns the first IPv4 address from DNS, otherwise the first address of a second lookup;
        /// any exception, including an unresolvable host or an empty result, yields the loopback
        /// address.
        /// </summary>
        private IPAddress GetIPv4FromString(string host)
        {
            try
            {
                IPAddress[] adds = Dns.GetHostAddresses(host);
                foreach(IPAddress ip in adds)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                        return ip;
                }
                return Dns.GetHostAddresses(host)[0];
            }
            catch (Exception)
            {
                return IPAddress.Loopback;
            }
        }      
        /// <summary>
        /// Can be called repeatedly. Disconnected fires only once per successful Connect call,
        /// because isClosed guards it. The reader gets 100 ms to exit before Abort; the reader
        /// itself calls Close when the server ends the connection.
        /// </summary>
        public void Close()
        {
            // Cleared first so the reader loop exits on its next check before the socket is torn
            // down.
            isRunning = false;
            if (_timer != null) _timer.Enabled = false;
            // Skipped when Close runs on the reader thread itself, which cannot join itself.
            if (_readDataThread != null && _readDataThread != Thread.CurrentThread && _readDataThread.IsAlive && !_readDataThread.Join(100))
                _readDataThread.Abort();
            if (_client != null)
                _client.Close();
            // Queued commands never carry over into the next session.
            _waitingReturnEventCommands.Clear();
            if (!isClosed)
            {
                if (Disconnected != null)
                    Disconnected(this, EventArgs.Empty);
            }
            isClosed = true;
            // Clearing these fields is what lets Connect accept a new session.
            TimeoutObject = null;
            _client = null;
            _readDataThread = null;
            
        }
        /// <summary>
        /// Reads one byte only when Available is above zero, so reads never block, and sleeps 10 ms
        /// on idle passes. Bytes become chars one to one. A line ends at '\n', which is not kept,
        /// or when the buffer already holds 1024 chars; in that case the byte that triggered the
        /// flush is dropped.
        /// </summary>
        private void ReadDataThread()
        {
            bool isRead = true;
            int ReadByte = 0;
            DateTime lastDataDT = DateTime.Now;
            StringBuilder SB = new StringBuilder();
            NetworkStream netStream;
            try
            {
                // GetStream throws when the socket is not connected; the null stream then keeps
                // the loop from running, and the thread closes the client.
                netStream = _client.GetStream();
            }
            catch (Exception)
            {
                netStream = null;	
            }
            isRead = isRunning && _client != null && netStream != null && _client.Connected;
            while (isRead)
            {
                try
                {
                    if (_client.Connected)
                    {
                        if (_client.Available > 0)
                        {
                            ReadByte = netStream.ReadByte();
                            if (ReadByte >= 0 && ReadByte < 256)
                            {
	                            // A trailing '\r' stays in the buffer and is trimmed by ParseData.
	                            if ((ReadByte & 0xFF) != '\n' && SB.Length < 1024)
	                            {
	                                SB.Append((char)(ReadByte));
	                                lastDataDT = DateTime.Now;
	                            }
	                            else
	                            {
	                                // The buffer is cleared even when parsing or an event handler
	                                // throws; that exception then reaches the outer catch and is
	                                // discarded.
	                                try { ParseData(SB.ToString()); }
	                                finally { SB.Clear(); }
	                            }
                            }
                        }
                        //Note: Remote servers seem to never send a LF with their bursts from the buffer.
                        //When we reboot the server, the first commands seem to get buffered and they have LFs
                        //after them, but otherwise, after we login, we resend a command and the command 
                        //reply begins with 2 CRLFs before it arrives...talk about inconsistent. This is a total
                        //mess. Dx servers are an antiquated mess. Today's code and protocols didn't exist
                        //when these things were written. This stuff makes it work better.
	                    //if we did not receive a delimiter and the buffer has data and it is half a second since the last read, parse the buffer
	                    else if (_client.Available == 0 && SB.Length > 0 && (DateTime.Now - lastDataDT).TotalSeconds > 0.5)
	                    {
	                    	try { ParseData(SB.ToString()); }
	                    	finally { SB.Clear(); }
	                    }
	                    else
	                        Thread.Sleep(10);
                    }
                    // Read exceptions are swallowed. The loop exits only when Close clears
                    // isRunning, _client goes null, the socket reports disconnected, or the server
                    // has closed it (readable with nothing to read).
                    isRead = isRunning && _client != null && netStream != null && _client.Connected &&
                             !(_client.Client.Poll(0, SelectMode.SelectRead) && _client.Available == 0);
                }
                catch (Exception)
                {
                }
            }
            // Still running means the server ended the session, not Close.
            if (isRunning)
                Close();
        }
        /// <summary>
        /// Classifies each line by its text, and the first matching branch wins, so order matters.
        /// Most prefix tests are case-insensitive through ToLower, but "Your name is", "Cluster",
        /// "Running CC Cluster software version" and "Welcome to the" must match case exactly.
        /// </summary>
        private void ParseData(string data)
        {
            // For example, "\n\nDX de ...\r" becomes "DX de ...".
            data = data.TrimEnd(new char[] { '\r' }).TrimStart(new char[] { '\n' });
            // "DX de" lines use the fixed-column layout handled by ParseSpot.
            if (data.ToLower().StartsWith("dx de "))
            {
                ParseSpot(data);
            }
            else if (data.ToLower().StartsWith("wcy de "))
            {
                if (Text != null)
                    Text(data, EventArgs.Empty); 
            }
            else if ((data.ToLower().StartsWith("please enter your call:") ||
                      data.ToLower().StartsWith("please enter your callsign:") ||
                      data.ToLower().StartsWith("login:")) && !_loginSent)
            {
            	if (Text != null)
                    Text(data, EventArgs.Empty); 
            	SendString(_callsign);
                _loginSent = true;
            }
            else if (data.ToLower().StartsWith("please enter your name"))
            {
            	if (Text != null)
                    Text(data, EventArgs.Empty); 
            	SendString(_name);
            }
            else if (data.StartsWith("Your name is") && (data.EndsWith("Is this correct? (Y or N) >")))
            {
            	if (Text != null)
                    Text(data, EventArgs.Empty); 
            	// Answers Y when the stored name appears anywhere in the confirmation line,
            	// otherwise N.
            	if (data.Contains(_name))
            		SendString("Y");
            	else
            		SendString("N");
            }
            else if (data.ToLower().StartsWith(_callsign.ToLower()) && 
                     data.ToLower().Contains(" de ") &&
                     data.Contains(">"))
            {
            	//we are finally ready for a command
                if (!_timer.Enabled) _timer.Start();
        		ReadyForCommand = true; 
        		
	            if (Text != null)
	                Text(data, EventArgs.Empty); 
            }
            else if (data.StartsWith("Cluster") &&
                     data.Contains("nodes") &&
                     data.Contains("users"))
            {
                if (Status != null)
                    Status(data, EventArgs.Empty);
            }
            else if (data.Length > 10 && Numeric.IsNumeric(data.Substring(0, 10).Trim()))
            {
                ParseSpot2(data);
            }
            else if ((data.StartsWith("Running CC Cluster software version") ||
                      data.StartsWith("Welcome to the") && data.Contains("AR-Cluster node version")) &&
                     DXServerType != DXServerTypes.Unknown)
            {
                if (Status != null)
                    Status(data, EventArgs.Empty);
            }

            //this has to be one of our last checks since so much getting through the login prompt also
            //has to get through it.
            else
            {
                if (DXServerType == DXServerTypes.Unknown)
                {
                    if (data.Contains("CC Cluster"))
                    {
                        DXServerType = DXServerTypes.CC_Cluster;
                        if (Status != null)
                            Status("Connected to CC Cluster", EventArgs.Empty);
                    }
                    else if (data.Contains("AR-Cluster"))
                    {
                        DXServerType = DXServerTypes.AR_Cluster;
                        if (Status != null)
                            Status("Connected to AR Cluster", EventArgs.Empty);
                        // Queued ahead of the spot request added below, so the server receives it
                        // first.
                        _waitingReturnEventCommands.Add("SET DX COUNT 25");
                        //AR-Cluster server does not announce itself until after we send a command, so the welcome message
                        //gets buffered until after we login. CC servers will announce themselves by just doing a telnet to them
                    }
                    else if (data.ToLower().StartsWith("cw skimmer "))
                    {
                        DXServerType = DXServerTypes.CW_Skimmer;
                        if (Status != null)
                            Status(data, EventArgs.Empty);
                    }
                    else if (data.ToLower().Contains("dxspider "))
                    {
                        DXServerType = DXServerTypes.DX_Spider;
                        if (Status != null)
                            Status(data, EventArgs.Empty);
                    }
                    // This branch runs only while the type is Unknown, so the stored band filter
                    // is replayed and spots are requested once per session.
                    if (DXServerType != DXServerTypes.Unknown)
                    {
                        if (_bandFilter > 0)
                            RejectAllBands(_bandFilter);
                        GetSpots();
                    }
                }
                // Every line reaching the last branch, including the banner that identified the
                // server, is also passed on as Text.
                if (Text != null)
                    Text(data, EventArgs.Empty);     
            }
        }
        /// <summary>
        /// Needs at least 69 characters. SplitSpot2 yields fields in the order frequency, callsign,
        /// date and time, notes and spotter, and any later ones are ignored. spotDT stays today's
        /// midnight when the date field has no space, but a failed TryParse sets it to
        /// DateTime.MinValue.
        /// </summary>
        private void ParseSpot2(string data)
        {
            if (data.Length >= 69)
            {
                string spottedFreq = "";
                string spottedCall = "";
                string spotNotes = "";
                string spottedBy = "";
                string spotDate = "";
                string spotTime = "";
                string spotHour = "";
                string spotMinute = "";
                DateTime spotDT = DateTime.Today;

                int i = 0;
                foreach (string s in SplitSpot2(data.Trim()))
                {
                    switch (i)
                    {
                        case 0:
                            spottedFreq = s;
                            break;
                        case 1:
                            spottedCall = s;
                            break;
                        case 2:
                            //split it into a date part and a time part
                            if (s.Split(new char[] { ' ' }).Length > 1)
                            {
                                spotDate = s.Split(new char[] { ' ' })[0].Replace("-", " ");
                                spotTime = s.Split(new char[] { ' ' })[1];
                                spotHour = spotTime.Substring(0, 2);
                                spotMinute = spotTime.Substring(2, 2);
                                if (!DateTime.TryParse(spotDate + " " + spotHour + ":" + spotMinute + " GMT", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out spotDT))
                                        if (Text != null)
                                            Text("Spot2FailedToParseDateTime: " + data, EventArgs.Empty);
                            }
                            else
                                if (Text != null)
                                    Text("Spot2FailedToParseDateData: " + data, EventArgs.Empty);
                            break;
                        case 3:
                            spotNotes = s;
                            break;
                        case 4:
                            // Strips the trailing '#' or '-' markers some ports append to the
                            // spotter's callsign.
                            spottedBy = s.TrimEnd(new char[] { '#', '-' });
                            break;
                        default:
                            break;
                    }
                    i += 1;
                }
                
                // Raised whenever the length check passes, even if some fields stayed empty.
                if (Spotted != null)
                    Spotted(this, new DXSpottedEventArgs(data, spottedBy, spottedCall, spottedFreq, spotNotes, spotTime, spotDT));
            }
            else
            {
                if (Text != null)
                    Text("Spot2Failed: " + data, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Walks the line character by character, with c counting the fields yielded so far. Fields
        /// 0 and 1 end where two or more spaces are followed by text (for "7.0  A" the frequency
        /// "7.0" is yielded at index 3); field 1 also ends before a single space followed by text
        /// or once past index 22. Field 2 ends at the first 'Z', field 3 at a '&lt;' after a space,
        /// and later fields at '&gt;'. Text after the last delimiter is never yielded.
        /// </summary>
        private IEnumerable<string> SplitSpot2(string data)
        {
            int c = 0;
            
            int i = 0;
            
            string SplitPart = "";
            StringBuilder SB = new StringBuilder();
            
            while (i < data.Length)
            {
                SB.Append(data[i]);
                if (c < 3)  //we are looking for 3 parts only + except 4 as a comment optional
                {
                    // The two-character look-ahead means the last two characters of the line can
                    // never end one of the first three fields.
                    if (i + 2 < data.Length) //do not overlap on the data length
                    {
                        if (c < 2) //we are looking for only three parts before the time,,so.. get the first 2, the are delimited.
                        {
                            if ((c == 1 && data[i + 1] == ' ' && data[i + 2] != ' ') || (c == 1 && i > 22))
                            {
                                SplitPart = SB.ToString();
                                SB.Clear();

                                yield return SplitPart.Trim();
                                c += 1;
                            }
                            else if (data[i] == ' ' && data[i + 1] == ' ' && data[i + 2] != ' ')
                            {
                                SplitPart = SB.ToString();
                                SB.Clear();

                                yield return SplitPart.Trim().TrimStart(new char[] { ':' }).Trim();
                                c += 1;
                            }
                        }
                        else if (c == 2 && data[i] == 'Z')
                        {
                            SplitPart = SB.ToString();
                            SB.Clear();

                            yield return SplitPart.Trim();
                            c += 1;
                        }
                    }
                }
                else
                {
                    if (data[i] == '<' && data[i-1] == ' ' && c == 3)
                    {
                        SplitPart = SB.ToString();
                        SB.Clear();

                        yield return SplitPart.TrimEnd(new char[] { '<' }).Trim();
                        c += 1;
                    }
                    else if (c > 3 && data[i] == '>')
                    {
                        SplitPart = SB.ToString();
                        SB.Clear();

                        yield return SplitPart.TrimEnd(new char[] { '>' }).Trim();
                        c += 1;
                    }
                }
                i += 1;
            }
        }
        
        /// <summary>
        /// Reads the "DX de" layout by fixed columns when the line has at least 75 characters:
        /// spotter from index 5 up to the first ':', frequency at 16–25, callsign at 26–38, notes
        /// at 39–69 and time at 70–74. The time is passed on as raw text and the spot's timestamp
        /// is the moment of receipt.
        /// </summary>
        private void ParseSpot(string data)
        {
            if (data.Length >= 75)
            {
                //Strip out the #: or the -#: , it can be either dependent on the telnet port, but the #: gets stripped on the ARCluster software 
                string spottedBy = data.Substring(5, data.IndexOf(':', 0) - 5).Trim().TrimEnd(new char[] {'#', '-'});
                string freq = data.Substring(16, 10).Trim();
                string callsign = data.Substring(26, 13).Trim();
                string notes = data.Substring(39, 31).Trim();
                string time = data.Substring(70, 5).Trim();
                
                if (Spotted != null)
                    Spotted(this, new DXSpottedEventArgs(data, spottedBy, callsign, freq, notes, time, DateTime.Now));
            }
            else
            {
                if (Text != null)
                    Text("SpotFailed: " + data, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Queues the command that asks the server for the latest spots
        /// </summary>
        public void GetSpots()
        {
            // Nothing is queued while disconnected; for example, a band filter of 20 on AR Cluster
            // queues "SH/DX WHERE BAND=20", and CC Cluster asks for 25 spots.
            if (IsConnected)
            {
                switch (DXServerType)
                {
                    case DXServerTypes.AR_Cluster:
                        if (_bandFilter > 0)
                        {
                            _waitingReturnEventCommands.Add("SH/DX WHERE BAND=" + _bandFilter.ToString());   
                        }
                        else
                        {
                            _waitingReturnEventCommands.Add("SH/DX");
                        }
                        break;
                    case DXServerTypes.CC_Cluster:
                        _waitingReturnEventCommands.Add("SHOW/MYDX/25");
                        break;
                    case DXServerTypes.CW_Skimmer:
                        _waitingReturnEventCommands.Add("SH/DX");
                        break;
                    case DXServerTypes.DX_Spider:
                        _waitingReturnEventCommands.Add("SH/DX");
                        break;
                    default:
                        _waitingReturnEventCommands.Add("SH/DX");
                        break;
                }
            }
        }
        
        /// <summary>
        /// Only CC Cluster gets a status command; ParseData raises a reply line starting with
        /// "Cluster" and containing "nodes" and "users" as Status.
        /// </summary>
        public void GetStatus()
        {
            if (IsConnected)
            {
                switch (DXServerType)
                {
                    case DXServerTypes.AR_Cluster:
                        break;
                    case DXServerTypes.CC_Cluster:
                        _waitingReturnEventCommands.Add("SHOW/CL");
                        break;
                }
            }
        }

        /// <summary>
        /// This is how to set a band-filter per telnet session on the server
        /// </summary>
        public void SetFilter(int band, bool allow)
        {
            // An allowed band is stored even when offline, so detection can replay it through
            // RejectAllBands after the next connect; a rejected band is not the one to keep.
            if (allow)
                _bandFilter = band;
            // AR Cluster only queues a reset to default, and its band choice lives in _bandFilter
            // for the spot query.
            if (IsConnected)
            {
                switch (DXServerType)
                {
                    case DXServerTypes.AR_Cluster:
                        _waitingReturnEventCommands.Add("SET DX DEFAULT");
                        break;
                    case DXServerTypes.CC_Cluster:
                        // 75 is treated as 80; bands not in AllowedBands, such as 60, queue
                        // nothing.
                        if (band == 75)
                            band = 80;
                        if (AllowedBands.Contains(band))
                        {
                            if (allow)
                                _waitingReturnEventCommands.Add("SET/FILTER DXBM/PASS " + band);
                            else
                                _waitingReturnEventCommands.Add("SET/FILTER DXBM/REJECT " + band);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// This is how to turn on all bands (no filter) for a telnet session on the server
        /// </summary>
        public void AllowAllBands()
        {
            // AR Cluster sends nothing, because clearing the stored band is enough for its spot
            // query to return all bands.
            _bandFilter = 0;
            if (IsConnected)
            {
                StringBuilder SB = new StringBuilder();
                switch (DXServerType)
                {
                    case DXServerTypes.AR_Cluster:
                        //maintain the pass data locally
                        _bandFilter = 0;
                        break;
                    case DXServerTypes.CC_Cluster:
                        SB.Append("SET/FILTER DXBM/PASS ");
                        foreach (int b in AllowedBands)
                        {
                            SB.Append(b + ",");
                        }
                        // Clears the filter first, then passes every listed band, giving
                        // "SET/FILTER DXBM/PASS 160,80,...,1" once the trailing comma is trimmed.
                        _waitingReturnEventCommands.Add("SET/NOFILTER");
                        _waitingReturnEventCommands.Add(SB.ToString().TrimEnd(new char[] { ',' }));    
                        break;  
                }
            }
        }
        /// <summary>
        /// This is how to allow a single band specified for this session on the server
        /// </summary>
        public void RejectAllBands(int except)
        {
            _bandFilter = except;
            if (IsConnected)
            {
                // Queues the allow-all commands first, so the reject list below applies on top of
                // a cleared filter.
                AllowAllBands();
                // AllowAllBands cleared the stored band.
                _bandFilter = except;
                StringBuilder SB = new StringBuilder();
                switch (DXServerType)
                {
                    case DXServerTypes.AR_Cluster:
                        //pass data is maintained locally
                        _bandFilter = except;
                        break;
                    case DXServerTypes.CC_Cluster:
                        // With except 20 this queues "SET/FILTER DXBM/REJECT
                        // 160,80,40,30,17,15,12,10,6,4,2,1"; a band that is not in the list
                        // rejects every listed band.
                        SB.Append("SET/FILTER DXBM/REJECT ");
                        foreach (int b in AllowedBands)
                        {
                            if (b != except)
                                SB.Append(b + ",");
                        }
                        _waitingReturnEventCommands.Add(SB.ToString().TrimEnd(new char[] { ',' }));
                        break;
                }
            }
        }
        
        /// <summary>
        /// Only CC Cluster queues a spot; empty notes are replaced by a single space in the "DX
        /// &lt;call&gt; &lt;freq&gt; &lt;notes&gt;" command.
        /// </summary>
        public void SendSpot(string dxcall, string freq, string notes)
        {
            if (IsConnected)
            {
                switch (DXServerType)
                {
                    case DXServerTypes.AR_Cluster:
                        break;
                    case DXServerTypes.CC_Cluster:
                        _waitingReturnEventCommands.Add("DX " + dxcall + " " + freq + " " + (notes.Length > 0? notes : " "));
                        break;
                }
            }
        }
        /// <summary>
        /// Writes at once, bypassing the queue and the ready flag, and appends CRLF. ASCII encoding
        /// turns non-ASCII characters into '?'. It returns false when there is no connected client
        /// or the write throws, and echoes successful sends as Text prefixed with "Sent: ".
        /// </summary>
        public bool SendString(string data)
        {
            if (_client != null && _client.Connected && data.Length >= 0)
            {
                data += "\r\n";
                //notes can contain non ascii
                try
                {
                    _client.GetStream().Write(Encoding.ASCII.GetBytes(data), 0, Encoding.ASCII.GetByteCount(data));
                    if (Text != null)
                    {
                        Text("Sent: " + data.TrimEnd(new char[] { '\r' }).TrimEnd(new char[] { '\n' }), EventArgs.Empty);
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }
    }
    
}
