/*
 * Emulates a transceiver that speaks a two-letter, semicolon-terminated command protocol, linking
 * a host program on a real serial port or a virtual COM port to an IRadio. Received text is cut at
 * each ';', trimmed and passed to ProcessCommand. ProcessCommand either answers a query at once
 * through WriteToPort, using the radio's current state or a fixed value, or turns a set command
 * into a queued SetCommandStruct. A background thread started by Connect takes that queue one
 * entry every 50 ms and calls the IRadio setters, so radio changes happen off the port's receive
 * path. In the other direction, IRadio events push unsolicited reports to the port, but only after
 * the host has turned auto-information on with an AI command. Connect must run before traffic is
 * handled; Disconnect stops the queue thread, removes the handlers and closes the ports.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using AxVSPortLib;



namespace IXVALIN
{
    /// <summary>
    /// Serves one connection: the constructor used decides whether _port or _vport is set.
    /// WriteToPort sends every reply to whichever of the two is open.
    /// </summary>
    public class VirtualElecraftK3
    {
        /// <summary>
        /// Static, so it is shared by every instance. While it is true, RTS changes from the
        /// virtual port are dropped. It is set again whenever the virtual port closes, and cleared
        /// by the first RTS event that arrives more than 2 seconds after the last open or close.
        /// </summary>
        private static bool ignoreRTS = true;
        /// <summary>
        /// Static time of the last open or close of the virtual port; the 2-second RTS quiet period
        /// is counted from here.
        /// </summary>
        private static DateTime vportOpenedAt = DateTime.Now;
        
        /// <summary>
        /// Appended verbatim to the RV reply, so "RV" is answered "RV05.00;".
        /// </summary>
        private string _driverVer = "05.00";
        /// <summary>
        /// Serialises the real port's DataReceived handler, so two receive events never read and
        /// parse at the same time.
        /// </summary>
        private object comReadWriteLock = new object();
        /// <summary>
        /// Makes Connect add the IRadio handlers only once, and makes Disconnect remove them only
        /// once.
        /// </summary>
        private bool eventsAttached = false;
        /// <summary>
        /// Real serial port; only the ComPort constructor sets it.
        /// </summary>
        private ComPort _port;
        /// <summary>
        /// Virtual COM port; only the VirtualComPort constructor sets it.
        /// </summary>
        private RalsaRex.VirtualComPort _vport;
        private IRadio _radio;
        /// <summary>
        /// Auto-information level set by the host's AI command. While it is Off, the IRadio event
        /// handlers write nothing and the host has to poll.
        /// </summary>
        private AIModes AIMode = AIModes.Off;
        /// <summary>
        /// Set by the K2 command. K22 and K23 change the form of the GT, NB, PC, KY and FW replies.
        /// </summary>
        private K2Modes K2Mode = K2Modes.K20;
        /// <summary>
        /// Set by the K3 command. K31 changes the FW reply and scales S-meter readings onto 0..21
        /// instead of 0..15.
        /// </summary>
        private K3Modes K3Mode = K3Modes.K30;
        /// <summary>
        /// Button list reported by the radio's Buttons event. The only use is a substring test for
        /// "TXd", which decides which button works as PTT.
        /// </summary>
        private string allowedButtons = "";
        /// <summary>
        /// Characters trimmed from both ends of each received command before it is parsed.
        /// </summary>
        private char[] badChars = new char[] { (char)0, '\r', '\n', '\r', (char)0 };

        /// <summary>
        /// Log channel. The message string is passed as the sender and EventArgs.Empty as the
        /// arguments; it carries "SET:", "CW:", "DATA:", "UNKOWN:" and similar lines.
        /// </summary>
        public event EventHandler Info;

        /// <summary>
        /// Raised the same way as Info, for a virtual port that can be neither created nor
        /// reattached, or for an exception while reading the real port.
        /// </summary>
        public event EventHandler Error;

        private void OnInfo(string data)
        {
            // With no subscriber the message is simply discarded.
            if (Info != null) Info(data, EventArgs.Empty);
        }

        private void OnError(string data)
        {
            // With no subscriber the error text is lost.
            if (Error != null) Error(data, EventArgs.Empty);
        }

        /// <summary>
        /// Collects text read from the virtual port until a ';' completes a command. A partial
        /// command waits here between OnRxChar events.
        /// </summary>
        private string _strBuffer = "";
        /// <summary>
        /// Taken around appends to _strBuffer and around every virtual-port write, so a read and a
        /// write on that port never interleave.
        /// </summary>
        private object vPortLock = new object();

        /// <summary>
        /// Frequency change per step for UP/DN and the step letters. It is public and volatile, so
        /// another thread can change it while commands are parsed.
        /// </summary>
        public volatile int UpDnStepSize = 10;
        /// <summary>
        /// Step multiplier of the last step command; it only carries that value into the frequency
        /// arithmetic.
        /// </summary>
        private int stepCount = 1;
        /// <summary>
        /// Target A frequency worked out by a step command; SetFrequency then overwrites it with
        /// the parsed value it receives.
        /// </summary>
        private double newFrequency = 0;
        
        /// <summary>
        /// Last A frequency that SetFrequency queued. The same value is queued again only after
        /// more than one second.
        /// </summary>
        private double lastFrequency = 0;
        /// <summary>
        /// Last parsed B frequency, written by SetFrequencyB.
        /// </summary>
        private double newFrequencyB = 0;

        /// <summary>
        /// Last B frequency that SetFrequencyB queued, used for the same one-second repeat check.
        /// </summary>
        private double lastFrequencyB = 0;
        /// <summary>
        /// Time of the last queued A or B frequency. It is shared, so a B change also restarts the
        /// one-second window for A.
        /// </summary>
        private DateTime lastfreqchange = DateTime.MinValue;
        
        private object lockcmdsToSent = new object();
        /// <summary>
        /// Pending radio changes, oldest first. It holds at most one entry per Type and Item pair
        /// and at most 12 entries, and is guarded by locking the list itself.
        /// </summary>
        private List<SetCommandStruct> _cmdsToSend = new List<SetCommandStruct>();

        /// <summary>
        /// True between Connect and Disconnect; the queue thread's loop ends once it is false.
        /// </summary>
        private bool _isRunning = false;

        /// <summary>
        /// Emulator on a real serial port. The port may still be closed here; Connect opens it.
        /// </summary>
        public VirtualElecraftK3(ComPort port, IRadio radio)
        {
            _port = port;
            _radio = radio;
        }

        /// <summary>
        /// Emulator on a virtual COM port; Connect creates it or reattaches to it.
        /// </summary>
        public VirtualElecraftK3(RalsaRex.VirtualComPort port, IRadio radio)
        {
            _vport = port;
            _radio = radio;
        }

        /// <summary>
        /// Finalizer. It calls Disconnect so the queue loop ends and the ports close even if the
        /// owner never did so.
        /// </summary>
        ~VirtualElecraftK3()
        {
            Disconnect();
        }

        /// <summary>
        /// Keeps the first non-empty list and ignores later ones. An empty value leaves the field
        /// open to be set later.
        /// </summary>
        public void SetAllowedButtons(string data)
        {
            //if allowed buttons has not been set yet, then set it
            if (!(allowedButtons.Length > 0)) allowedButtons = data;
        }

        /// <summary>
        /// Must run before any command is handled. It marks the instance as running, opens or
        /// creates the ports, hooks the radio events once and starts the thread that applies queued
        /// changes.
        /// </summary>
        public void Connect()
        {
            // Set before the thread starts, so ProcessSetCommandsThread does not leave its loop on
            // the first check.
            _isRunning = true;

            if (_port != null)
            {
                // Opens the port only when needed, then subscribes so that every arrival runs
                // _port_DataReceived.
                if (!_port.IsOpen) _port.Open();
                _port.DataReceived += new SerialDataReceivedEventHandler(_port_DataReceived);
            }

            if (_vport != null)
            {
                // The virtual port is created inside its own Invoke call, so creation and handler
                // wiring run where that object expects them.
                _vport.Invoke((Action)delegate()
                {
                    // Tries to create the port first and falls back to reattaching. Error is
                    // raised only when both fail.
                    if (!_vport.CreatePort() && !_vport.ReAttach())
                        OnError("Unable to Create or Re-Attach to Virtual Com Port (" + _vport.PortName + ")");
                    
                    //if a virtual com port was specified, then listen for its open/close status
                    if (_vport.IsOpen)
                    {
                        // Only open/close is hooked here. The RTS and character handlers are added
                        // later by VirtualComPort_OnOpenClose, when the host actually opens the
                        // port.
                        _vport.ComPort.OnOpenClose += new _IVSPortAxEvents_OnOpenCloseEventHandler(VirtualComPort_OnOpenClose);
                    }
                });
            }

            //attach events
            if (!eventsAttached)
            {
                if (_radio != null)
                {
                    // Each radio event feeds one push handler; all of them except Buttons answer
                    // only when AIMode is not Off.
                    _radio.Frequency += new ItemDataEventHandler(_radio_Frequency);
                    _radio.FrequencyB += new ItemDataEventHandler(_radio_FrequencyB);
                    _radio.Smeter += new ItemDataEventHandler(_radio_Smeter);
                    _radio.Buttons += new ItemDataEventHandler(_radio_Buttons);
                    _radio.Button += new ItemDataEventHandler(_radio_Button);
                    _radio.Dropdown += new ItemDataEventHandler(_radio_Dropdown);
                    _radio.Slider += new ItemDataEventHandler(_radio_Slider);
                }

                eventsAttached = true;
            }

            // A background thread does not keep the process alive; this one ends when Disconnect
            // clears _isRunning.
            Thread t = new Thread(ProcessSetCommandsThread);
            t.Name = "VirtualElecraftK3_ProcessSetCommandsThread";
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Receives the radio's button list; SetAllowedButtons keeps only the first non-empty
        /// report.
        /// </summary>
        void _radio_Buttons(object sender, ItemDataEventArgs e)
        {
            //set allowed buttons (which will be set by RalsaRex once)
            SetAllowedButtons(e.Data);
        }

        /// <summary>
        /// Runs whenever the host opens or closes the virtual port. Opening hooks RTS and incoming
        /// characters. Closing re-arms ignoreRTS and unhooks both, swallowing errors from removing
        /// a handler that may not be attached. Either way the time stamp restarts the 2-second RTS
        /// quiet period.
        /// </summary>
        void VirtualComPort_OnOpenClose(object sender, _IVSPortAxEvents_OnOpenCloseEvent e)
        {
            vportOpenedAt = DateTime.Now;

            if (e.opened)
            {
                _vport.ComPort.OnRTS += new _IVSPortAxEvents_OnRTSEventHandler(VirtualComPort_OnRTS);
                _vport.ComPort.OnRxChar += new _IVSPortAxEvents_OnRxCharEventHandler(ComPort_OnRxChar);
            }
            else
            {
                // Re-arming here means the next open again ignores RTS for 2 seconds.
                ignoreRTS = true;
                try
                {
                    _vport.ComPort.OnRTS -= new _IVSPortAxEvents_OnRTSEventHandler(VirtualComPort_OnRTS);
                }
                catch (Exception) { }
                
                try
                {
                    _vport.ComPort.OnRxChar -= new _IVSPortAxEvents_OnRxCharEventHandler(ComPort_OnRxChar);	
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Maps the host's RTS line to PTT. Events within 2 seconds of the last open or close are
        /// dropped. The first event after that clears ignoreRTS and is itself acted on. Example:
        /// the port opens at t=0; RTS at t=1 is ignored, and RTS at t=3 keys the radio.
        /// </summary>
        void VirtualComPort_OnRTS(object sender, _IVSPortAxEvents_OnRTSEvent e)
        {
            //ignore any RTS transitions (set by VSPort) when first starting
            if (ignoreRTS)
            {
                // The elapsed time is checked only when an RTS event arrives, so the flag can stay
                // set long after 2 seconds if RTS does not change.
                if ((DateTime.Now - vportOpenedAt).TotalSeconds > 2) ignoreRTS = false;
            }

            if (!ignoreRTS)
            {
                //set ptt (if allowed)
                string button = "TX";
                // Uses TXd when the reported button list mentions it, otherwise TX. The TX and RX
                // commands make the same choice.
                if (allowedButtons.Contains("TXd")) button = "TXd"; else button = "TX";
            
                // "1" keys and "0" unkeys; the change is queued, not applied at once.
                SetButton(button, e.rts ? "1" : "0");
                OnInfo("SET: " + button + " " + e.rts.ToString());
            }
        }

        /// <summary>
        /// Returns at once unless the instance is running, so a second call, including the
        /// finalizer's, does nothing. Clearing _isRunning ends the queue loop even if entries are
        /// still waiting.
        /// </summary>
        public void Disconnect()
        {
            if (_isRunning)
            {
                _isRunning = false;

                if (eventsAttached)
                {
                    //detach events
                    eventsAttached = false;

                    if (_radio != null)
                    {
                        // Removing the same methods that Connect added stops any further push
                        // reports to the port.
                        _radio.Frequency -= new ItemDataEventHandler(_radio_Frequency);
                        _radio.FrequencyB -= new ItemDataEventHandler(_radio_FrequencyB);
                        _radio.Smeter -= new ItemDataEventHandler(_radio_Smeter);
                        _radio.Buttons -= new ItemDataEventHandler(_radio_Buttons);
                        _radio.Button -= new ItemDataEventHandler(_radio_Button);
                        _radio.Dropdown -= new ItemDataEventHandler(_radio_Dropdown);
                        _radio.Slider -= new ItemDataEventHandler(_radio_Slider);
                    }
                    
                    // Stops parsing from the real port before it is closed below.
                    if (_port != null) _port.DataReceived -= new SerialDataReceivedEventHandler(_port_DataReceived);

                    // The virtual port's handlers are removed only while it is still open.
                    if (_vport != null && _vport.IsOpen)
                    {
                        _vport.ComPort.OnOpenClose -= new _IVSPortAxEvents_OnOpenCloseEventHandler(VirtualComPort_OnOpenClose);

                        //the rts/rx handlers may not be attached, so ignore any error
                        try
                        {
                            _vport.ComPort.OnRTS -= new _IVSPortAxEvents_OnRTSEventHandler(VirtualComPort_OnRTS);
                        }
                        catch (Exception) { }
                        try
                        {
                            _vport.ComPort.OnRxChar -= new _IVSPortAxEvents_OnRxCharEventHandler(ComPort_OnRxChar);
                        }
                        catch (Exception) { }
                    }
                }

                // The real port is closed only if it is open.
                if (_port != null && _port.IsOpen) _port.Close();

                if (_vport != null && _vport.IsOpen)
                {
                    // Closed through Invoke, the same way Connect created it.
                    _vport.Invoke((Action)delegate()
                    {
                        _vport.Close();
                    });
                }
            }
        }

        /// <summary>
        /// In AI2 and AI3, a move of the CW Speed slider pushes a fresh KS report. Other sliders,
        /// and the other levels, send nothing.
        /// </summary>
        void _radio_Slider(object sender, ItemDataEventArgs e)
        {
            switch (AIMode)
            {
                // Every push handler starts with this guard, so nothing unsolicited goes out until
                // the host sends AI1, AI2 or AI3.
                case AIModes.Off:
                    //no response if auto-information is turned off, the host always polls the K3
                    break;
                case AIModes.AI1:
                    break; //break out
                case AIModes.AI2:
                case AIModes.AI3:
                    //it is possible to disable the auto-info-reports by AI1 or AI0, and re-enable it with AI2 or AI3 again 
                    //without this, you can not control your PC-keyer as long and pitch controls are blocked
                    switch (e.Item)
                    {
                        case "CW Speed":
                            WriteToPort(GenerateKS_RSP());
                            break;
                    }

                    break; //break out 
                
                default:
                    break; //break out
            }
        }

        /// <summary>
        /// Pushes mode-related reports on dropdown changes. AI1 answers a Mode change with the full
        /// IF line. AI2 sends MD$, MD or AN for Sub Mode, Mode and Antenna. AI3 sends the IF line
        /// for Mode instead of MD. Data Mode changes send nothing at any level.
        /// </summary>
        void _radio_Dropdown(object sender, ItemDataEventArgs e)
        {
            switch (AIMode)
            {
                case AIModes.Off:
                    //no response if auto-information is turned off, the host always polls the K3
                    break;
                case AIModes.AI1:
                    switch (e.Item)
                    {
                        case "Mode":
                            WriteToPort(GenerateIF_RSP());
                            break;
                    }

                    break;
                case AIModes.AI2:

                    switch (e.Item)
                    {
                        case "Sub Mode":
                            WriteToPort(GenerateMD_RSP(true));
                            break;
                        case "Data Mode":
                            break;
                        case "Mode":
                            WriteToPort(GenerateMD_RSP(false));
                            break;
                        case "Antenna":
                            WriteToPort(GenerateAN_RSP());
                            break;
                    }

                    break;
                case AIModes.AI3:

                    //The K3 will send the normal IF sentence when a mode changes or split is turned on/off, but not when the dial is turned as other sliders.
                    switch (e.Item)
                    {
                        case "Sub Mode":
                            WriteToPort(GenerateMD_RSP(true));
                            break;
                        case "Mode":
                            WriteToPort(GenerateIF_RSP());
                            break;
                        case "Antenna":
                            WriteToPort(GenerateAN_RSP());
                            break;
                    }

                    break;
                default:
                    break; //break out
            }
        }


        /// <summary>
        /// At any AI level, a Split change sends "FR0;" followed by "FT1;" when Split turns on, or
        /// "FT0;" when it turns off.
        /// </summary>
        void _radio_Button(object sender, ItemDataEventArgs e)
        {
            switch (AIMode)
            {
                case AIModes.Off:
                    //no response if auto-information is turned off, the host always polls the K3
                    break;
                case AIModes.AI1:
                case AIModes.AI2:
                case AIModes.AI3:
                    switch (e.Item)
                    {
                        case "Split":
                            if (Numeric.ToBool(e.Data))
                            {
                                // Both commands go out in a single write.
                                WriteToPort("FR0;FT1;");
                            }
                            else
                            {
                                WriteToPort("FR0;FT0;");
                            }
                            break;
                    }
                    break;
                default:
                    break; //break out
            }
        }

        /// <summary>
        /// At every AI level this sends the fixed string SM0006;, whatever the meter reads. Polled
        /// SM queries use GenerateSM_RSP instead.
        /// </summary>
        private void _radio_Smeter(object sender, ItemDataEventArgs e)
        {
            switch (AIMode)
            {
                case AIModes.Off:
                    //no response if auto-information is turned off, the host always polls the K3
                    break;
                case AIModes.AI1:
                    WriteToPort("SM0006;");
                    break;
                case AIModes.AI2:
                    WriteToPort("SM0006;");
                    break;
                case AIModes.AI3:
                    WriteToPort("SM0006;");
                    break;
                default:
                    break; //break out
            }
        }

        /// <summary>
        /// AI2 and AI3 push the B frequency as FB plus 11 zero-padded digits; AI1 sends nothing.
        /// </summary>
        private void _radio_FrequencyB(object sender, ItemDataEventArgs e)
        {
            switch (AIMode)
            {
                case AIModes.Off:
                    //no response if auto-information is turned off, the host always polls the K3
                    break;
                case AIModes.AI1:
                    break;
                case AIModes.AI2:
                case AIModes.AI3:
                    if (AIMode == AIModes.AI2 || AIMode == AIModes.AI3)
                    {
                        string freq = _radio.GetFrequencyB();
                        // Left padding to 11 digits: "7074000" becomes "00007074000", sent as
                        // "FB00007074000;".
                        freq = freq.PadLeft(11, '0');
                        WriteToPort("FB" + freq + ";");
                    }
                    break;
                default:
                    break; //break out
            }
        }

        /// <summary>
        /// AI1 and AI3 answer an A-frequency change with the full IF line. AI2 sends only FA plus
        /// 11 padded digits, in the same form as the FA query.
        /// </summary>
        private void _radio_Frequency(object sender, ItemDataEventArgs e)
        {
            switch (AIMode)
            {
                case AIModes.Off:
                    //no response if auto-information is turned off, the host always polls the K3
                    break;
                case AIModes.AI1:
                    WriteToPort(GenerateIF_RSP());
                    break;
                case AIModes.AI2:

                    if (AIMode == AIModes.AI2)
                    {
                        string freq = _radio.GetFrequency();
                        freq = freq.PadLeft(11, '0');
                        WriteToPort("FA" + freq + ";");
                    }

                    break;
                case AIModes.AI3:
                    WriteToPort(GenerateIF_RSP());
                    break;
                default:
                    break; //break out
            }
        }

        /// <summary>
        /// Runs on the serial port's receive event. Under comReadWriteLock it reads up to each ';',
        /// trims badChars and parses, until no bytes remain. Any exception is reported through
        /// Error.
        /// </summary>
        private void _port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            lock (comReadWriteLock)
            {
                try
                {
                    while (_port != null && _port.IsOpen && _port.BytesToRead > 0) ProcessCommand(_port.ReadTo(";").Trim(badChars));
                }
                catch (Exception ex)
                {
                    OnError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Appends the virtual port's new characters to _strBuffer, then parses every complete
        /// command in it. Example: the buffer "FA;IF;F" yields "FA" and then "IF", and "F" is kept
        /// for a later event.
        /// </summary>
        private void ComPort_OnRxChar(object sender, _IVSPortAxEvents_OnRxCharEvent e)
        {
            lock (vPortLock)
            {
                // Only the append is under vPortLock; the parsing below runs outside it.
                _strBuffer += _vport.ComPort.ReadStr();
            }

            //process bufferer
            bool more = _strBuffer.Contains(";");

            if (more)
            {
                while (more)
                {
                    //new string to process
                    string[] tmp = _strBuffer.Split(';');
                    // The text before the first ';' is one command. The loop runs only while a ';'
                    // exists, so the split always has at least two parts.
                    string str = tmp[0];

                    //remove from buffer
                    if (tmp.Length > 1) _strBuffer = _strBuffer.Substring(str.Length + 1);
                    // The command plus its ';' has already left the buffer, so a reply written
                    // during parsing cannot be read back as input.
                    ProcessCommand(str.Trim(badChars));

                    // A trailing command without its ';' stays in the buffer until the rest arrives.
                    more = _strBuffer.Contains(";");
                }
            }
        }

        /// <summary>
        /// Central dispatcher. Text of two or more characters picks a case by its first two
        /// letters, upper-cased; a single character is a one-step frequency move. In most cases the
        /// bare prefix is a query, answered from radio state or with a fixed value. A longer
        /// command is a set, which is either queued for the radio or only logged through Info. The
        /// length that divides query from set is 2 or 3 depending on the command, so forms such as
        /// "AG$" still count as queries.
        /// </summary>
        private void ProcessCommand(string read)
        {
            if (read.Length > 1)
            {
                // Upper-casing makes matching case-insensitive. KY keeps the original text so that
                // message case is preserved.
                string readUpper = read.ToUpper();

                switch (readUpper.Substring(0, 2))
                {
                    case "AG":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            // Same reply shape with or without '$', e.g. "AG$" gets "AG$000;".
                            if (readUpper.Contains("AG$")) WriteToPort("AG$000;");
                            else WriteToPort("AG000;");
                        }
                        break;
                    // Text containing AI0..AI4 sets the level, with AI4 mapped to AI2. A bare AI,
                    // or AI with any other digit, is answered with the current level.
                    case "AI":
                        if (readUpper.Contains("AI0")) AIMode = AIModes.Off;
                        else if (readUpper.Contains("AI1")) AIMode = AIModes.AI1;
                        else if (readUpper.Contains("AI2")) AIMode = AIModes.AI2;
                        else if (readUpper.Contains("AI3")) AIMode = AIModes.AI3;
                        else if (readUpper.Contains("AI4")) AIMode = AIModes.AI2;
                        else
                        {
                            //we need to respond AI with the current memory mode (ie AI3, AI2, AI1 or AI0)
                            if (AIMode == AIModes.AI3) WriteToPort("AI3;");
                            else if (AIMode == AIModes.AI2) WriteToPort("AI2;");
                            else if (AIMode == AIModes.AI1) WriteToPort("AI1;");
                            else WriteToPort("AI0;");
                        }
                        break;
                    // "AN1" or "AN2" select the Antenna entry One or Two, but only when the radio
                    // has an Antenna dropdown. A bare AN reports the antenna through
                    // GenerateAN_RSP.
                    case "AN":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);

                            if (_radio != null)
                            {
                                if (_radio.RadioState.dropdown.ContainsKey("Antenna"))
                                {
                                    if (readUpper.StartsWith("AN1"))
                                        SetDropdown("Antenna", "One");
                                    else if (readUpper.StartsWith("AN2"))
                                        SetDropdown("Antenna", "Two");
                                }
                            }
                        }
                        else
                        {
                            WriteToPort(GenerateAN_RSP());
                        }
                        break;
                    case "AP":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("AP0;");
                        }
                        break;
                    // Answers BG00T; while TX or TXd is on and BG00R; otherwise, whatever follows
                    // BG.
                    case "BG":
                        if (_radio != null)
                        {
                            if (Numeric.ToBool(_radio.GetButton("TX"))) WriteToPort("BG00T;");
                            else if (Numeric.ToBool(_radio.GetButton("TXd"))) WriteToPort("BG00T;");
                            else WriteToPort("BG00R;");
                        }
                        break;
                    case "BN":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort(GenerateBN_RSP());
                        }
                        break;
                    // Like most set-only cases, a longer BW is logged and nothing else. A bare or
                    // three-character BW gets the fixed "BW2800;".
                    case "BW":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("BW2800;");
                        }
                        break;
                    case "CP":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("CP000;");
                        }
                        break;
                    case "CW":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("CW60;");
                        }
                        break;
                    // These codes get a bare ";" whatever follows them.
                    case "DB": //PowerSDR? - no such command
                        WriteToPort(";");
                        break;
                    case "DS": //PowerSDR? - no such command
                        WriteToPort(";");
                        break;
                    // DN followed by a digit above 1 steps down by UpDnStepSize × digit × 10;
                    // otherwise it steps down by UpDnStepSize × 10. With a step size of 10, "DN5"
                    // lowers the frequency by 500, and "DN" or "DN1" lowers it by 100. The result
                    // is queued through SetFrequency.
                    case "DN":
                        if (read.Length > 2 && Numeric.IsNumeric(read[2].ToString()) && Numeric.ToInt(read[2].ToString()) > 1)
                        {
                            stepCount = Numeric.ToInt(read[2].ToString());
                            // Works from the radio's reported frequency, not from a previously
                            // queued target, so quick repeats can start from a value that has not
                            // yet been updated.
                            newFrequency = Numeric.ToDouble(_radio.RadioState.frequency) - (UpDnStepSize * (stepCount * 10));

                            SetFrequency(newFrequency.ToString());
                        }
                        else
                        {
                            stepCount = 10;
                            newFrequency = Numeric.ToDouble(_radio.RadioState.frequency) - (UpDnStepSize * stepCount);

                            SetFrequency(newFrequency.ToString());
                        }
                        break;
                    // Exact set forms DT0..DT3 map to the Data Mode entries DATA, AFSK, FSK and
                    // PSK, and only when that dropdown exists; any other set text is only logged.
                    case "DT":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);

                            if (_radio != null)
                            {
                                if (_radio.RadioState.dropdown.ContainsKey("Data Mode"))
                                {
                                    switch (readUpper)
                                    {
                                        case "DT0":
                                            SetDropdown("Data Mode", "DATA");
                                            break;
                                        case "DT1":
                                            SetDropdown("Data Mode", "AFSK");
                                            break;
                                        case "DT2":
                                            SetDropdown("Data Mode", "FSK");
                                            break;
                                        case "DT3":
                                            SetDropdown("Data Mode", "PSK");
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            WriteToPort(GenerateDT_RSP());
                        }
                        break;
                    case "DV":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("DV0;");
                        }
                        break;
                    case "ES":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("ES0;");
                        }
                        break;
                    // Set example: "FA00014074000" loses "FA" and its leading zeros to become
                    // "14074000", which is queued only if it is numeric. The query pads the
                    // radio's A frequency to 11 digits.
                    case "FA":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                            string tmp = readUpper.Replace("FA", "").TrimStart('0');
                            if (Numeric.IsNumeric(tmp))
                            {
                                if (_radio != null) SetFrequency(tmp);
                            }
                        }
                        else
                        {
                            // The query calls _radio directly, so it depends on a radio being
                            // present.
                            WriteToPort("FA" + _radio.GetFrequency().PadLeft(11, '0') + ";");
                        }
                        break;
                    // Handled like FA, but for the B frequency through SetFrequencyB and
                    // GetFrequencyB.
                    case "FB":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                            string tmp = readUpper.Replace("FB", "").TrimStart('0');
                            if (Numeric.IsNumeric(tmp))
                            {
                                if (_radio != null) SetFrequencyB(tmp);
                            }
                        }
                        else
                        {
                            WriteToPort("FB" + _radio.GetFrequencyB().PadLeft(11, '0') + ";");
                        }
                        break;
                    // Any FR set, whatever its digit, turns Split off if it is on. The query
                    // always answers "FR0;".
                    case "FR":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);

                            if (_radio != null && _radio.RadioState.button.ContainsKey("Split") && Numeric.ToBool(_radio.GetButton("Split")))
                                SetButton("Split", "0");
                        }
                        else
                        {
                            WriteToPort("FR0;");
                        }
                        break;
                    // FT1 turns Split on and FT0 turns it off, each only when that changes the
                    // state. The query reads the Split button. A radio without Split counts as
                    // split when VFO A is on without Tx-m, or VFO B is on without Tx-s.
                    case "FT":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);

                            if (_radio != null && _radio.RadioState.button.ContainsKey("Split"))
                            {
                                if (readUpper.StartsWith("FT1") && !Numeric.ToBool(_radio.GetButton("Split")))
                                    SetButton("Split", "1");
                                else if (readUpper.StartsWith("FT0") && Numeric.ToBool(_radio.GetButton("Split")))
                                    SetButton("Split", "0");
                            }
                        }
                        else
                        {
                            if (_radio != null)
                            {
                                bool splitOn = false;
                                if (_radio.RadioState.HasButton("Split"))
                                    splitOn = Numeric.ToBool(_radio.GetButton("Split"));
                                else
                                {
                                    if (_radio.RadioState.HasButton("VFO A") && _radio.RadioState.HasButton("Tx-m"))
                                    {
                                        if (_radio.GetButton("VFO A") == "1" && _radio.GetButton("Tx-m") != "1")
                                            splitOn = true;
                                    }
                                    if (_radio.RadioState.HasButton("VFO B") && _radio.RadioState.HasButton("Tx-s"))
                                    {
                                        if (_radio.GetButton("VFO B") == "1" && _radio.GetButton("Tx-s") != "1")
                                            splitOn = true;
                                    }
                                }

                                if (splitOn) WriteToPort("FT1;");
                                else WriteToPort("FT0;");
                            }
                        }
                        break;
                    // FW and FW$ are queries answered by GenerateFW_RSP; longer forms are logged.
                    case "FW":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            if (readUpper.StartsWith("FW$")) WriteToPort(GenerateFW_RSP(true));
                            else WriteToPort(GenerateFW_RSP(false));
                        }
                        break;
                    // The GT reply gains a digit in K22 and K23 mode.
                    case "GT":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            if (K2Mode == K2Modes.K22 || K2Mode == K2Modes.K23) WriteToPort("GT0021;");
                            else WriteToPort("GT002;");
                        }
                        break;
                    case "IC": //PowerSDR? - no such command
                        WriteToPort(";");
                        break;
                    case "ID":
                        WriteToPort("ID017;");
                        break;
                    // IF always returns the full status line, whatever follows the prefix.
                    case "IF":
                        WriteToPort(GenerateIF_RSP());
                        break;
                    case "IS":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("IS 1500;");
                        }
                        break;
                    // Only the exact forms K20..K23 change the mode. Every K2 command, the bare
                    // query included, gets the current enum name back, e.g. "K22;".
                    case "K2":
                        //note: you can only change K2 mode
                        switch (readUpper)
                        {
                            case "K20":
                                K2Mode = K2Modes.K20;
                                break;
                            case "K21":
                                K2Mode = K2Modes.K21;
                                break;
                            case "K22":
                                K2Mode = K2Modes.K22;
                                break;
                            case "K23":
                                K2Mode = K2Modes.K23;
                                break;
                        }

                        // Relies on the enum names matching the wire text, so renaming a K2Modes
                        // member changes this reply.
                        WriteToPort(K2Mode + ";");

                        break;
                    // Same pattern as K2: only K30 or K31 change the mode, and every form echoes
                    // the current one.
                    case "K3":
                        //compatibility command for K3
                        switch (readUpper)
                        {
                            case "K30":
                                K3Mode = K3Modes.K30;
                                break;
                            case "K31":
                                K3Mode = K3Modes.K31;
                                break;
                        }

                        WriteToPort(K3Mode.ToString() + ";");

                        break;
                    // The set value loses "KS" and its leading zeros, so "KS025" sends "25" to the
                    // CW Speed slider, if that slider exists. The query is answered by
                    // GenerateKS_RSP.
                    case "KS":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);

                            if (_radio != null && _radio.RadioState.slider.ContainsKey("CW Speed"))
                            {
                                SetSlider("CW Speed", readUpper.Replace("KS", "").TrimStart('0'));
                            }
                        }
                        else
                        {
                            WriteToPort(GenerateKS_RSP());
                        }
                        break;
                    // "KY@" or "KY0" press Stop if the radio has it. Other KY text is sent,
                    // trimmed and in its original case, as a CW or DATA message depending on the
                    // current Mode. A bare KY reports KY0; in K20/K21 mode and KY2; in K22/K23
                    // mode.
                    case "KY":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);

                            if (_radio != null)
                            {
                                if (readUpper.Length == 3 && (readUpper[2] == '@' || readUpper[2] == '0'))
                                {
                                    if (_radio.RadioState.HasButton("Stop")) _radio.SetButton("Stop", "1");
                                    //gracefully do nothing
                                }
                                else
                                {
                                    if (_radio.GetDropdown("Mode").Contains("CW"))
                                    {
                                        if (_radio.RadioState.message.ContainsKey("CW"))
                                        {
                                            // Makes the next RX command be logged and skipped
                                            // instead of unkeying; a TX command clears the flag.
                                            kyKeyingIgnoreTxOffOnce = true;
                                            OnInfo("CW: " + read.Substring(2, read.Length - 2).Trim());
                                            SetMessage("CW", read.Substring(2, read.Length - 2).Trim());
                                        }
                                    }
                                    else if (_radio.GetDropdown("Mode").Contains("DATA"))
                                    {
                                        if (_radio.RadioState.message.ContainsKey("DATA"))
                                        {
                                            kyKeyingIgnoreTxOffOnce = true;
                                            OnInfo("DATA: " + read.Substring(2, read.Length - 2).Trim());
                                            SetMessage("DATA", read.Substring(2, read.Length - 2).Trim());
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            switch (K2Mode)
                            {
                                case K2Modes.K20:
                                case K2Modes.K21:
                                    WriteToPort("KY0;");
                                    break;
                                case K2Modes.K22:
                                case K2Modes.K23:
                                    WriteToPort("KY2;");
                                    break;
                            }
                        }
                        break;
                    case "LK":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("LK0;");
                        }
                        break;
                    case "LN":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("LN0;");
                        }
                        break;
                    // val is the query length: 2 for MD, 3 for MD$. A longer command names a mode
                    // by its digit, which GetModeStringFromMD turns into a dropdown entry. An
                    // unknown digit gives an empty string and changes nothing.
                    case "MD":
                        int val = 2;

                        if (readUpper.StartsWith("MD$")) val = 3;

                        if (readUpper.Length > val)
                        {
                            OnInfo("SET: " + readUpper);

                            if (readUpper.StartsWith("MD$"))
                            {
                                // MD$ sets Sub Mode only, even though GetModeStringFromMD may have
                                // checked the entries of Mode(s) or ModeB.
                                if (GetModeStringFromMD(readUpper).Length > 0)
                                {
                                    if (_radio != null)
                                        if (_radio.RadioState.dropdown.ContainsKey("Sub Mode"))
                                            SetDropdown("Sub Mode", GetModeStringFromMD(readUpper));
                                }
                            }
                            else if (readUpper.StartsWith("MD"))
                            {
                                if (GetModeStringFromMD(readUpper).Length > 0)
                                {
                                    if (_radio != null)
                                        if (_radio.RadioState.dropdown.ContainsKey("Mode"))
                                            SetDropdown("Mode", GetModeStringFromMD(readUpper));
                                }
                            }
                        }
                        else
                        {
                            if (readUpper.StartsWith("MD$")) WriteToPort(GenerateMD_RSP(true));
                            else if (readUpper.StartsWith("MD")) WriteToPort(GenerateMD_RSP(false));
                        }
                        break;
                    case "MG":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("MG000;");
                        }
                        break;
                    case "ML":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("ML000;");
                        }
                        break;
                    case "NB":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            // The NB reply gains a digit in K22 and K23 mode.
                            if (K2Mode == K2Modes.K22 || K2Mode == K2Modes.K23) WriteToPort("NB00;");
                            else WriteToPort("NB0;");
                        }
                        break;
                    case "NL":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            if (readUpper.Contains("NL$")) WriteToPort("NL$0000;");
                            else WriteToPort("NL0000;");
                        }
                        break;
                    case "OM": //PowerSDR? - no such command
                        WriteToPort("OM AP----------;");
                        break;
                    case "PA":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("PA0;");
                        }
                        break;
                    case "PC":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            if (K2Mode == K2Modes.K22 || K2Mode == K2Modes.K23) WriteToPort("PC0000;");
                            else WriteToPort("PC000;");
                        }
                        break;
                    case "PS":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("PS1;");
                        }
                        break;
                    case "RA": //no reply in K22 mode == "?;" error
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            if (readUpper.Contains("RA$")) WriteToPort("RA$00;");
                            else WriteToPort("RA00;");
                        }
                        break;
                    // RC presses CLR when the radio has it, whatever follows the prefix.
                    case "RC":
                        //clear rit/xit
                        if (_radio.RadioState.button.ContainsKey("CLR")) SetButton("CLR", "1");
                        break;
                    case "RG":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            if (readUpper.Contains("RG$")) WriteToPort("RG$000;");
                            else WriteToPort("RG000;");
                        }
                        break;
                    case "RT":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("RT0;");
                        }
                        break;
                    case "RO": //PowerSDR? - no such command
                        WriteToPort("RO+0000;");
                        break;
                    // Echoes the upper-cased command followed by _driverVer.
                    case "RV":
                        WriteToPort(readUpper + _driverVer + ";");
                        break;
                    // Unkeys through TXd or TX. If a KY message set kyKeyingIgnoreTxOffOnce, this
                    // one RX is only logged and the flag is cleared.
                    case "RX":
                        if (_radio != null)
                        {
                            if (kyKeyingIgnoreTxOffOnce)
                            {
                                kyKeyingIgnoreTxOffOnce = false;
                                OnInfo("RX_IGNORE_BY_KY: " + readUpper);
                            }
                            else
                            {
                                //clear ptt (if allowed)
                                OnInfo("SET: " + readUpper);

                                if (allowedButtons.Contains("TXd")) SetButton("TXd", "0");
                                else SetButton("TX", "0");
                            }
                        }
                        break;
                    case "SB":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("SB0;");
                        }
                        break;
                    case "SD":
                        WriteToPort("SD0000;");
                        break;
                    // SM and SM$ are always answered with a reading from GenerateSM_RSP, whatever
                    // their length.
                    case "SM":
                        if (readUpper.StartsWith("SM$")) WriteToPort(GenerateSM_RSP(true));
                        else WriteToPort(GenerateSM_RSP(false));
                        break;
                    case "SQ":
                        if (readUpper.Length > 3)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            if (readUpper.StartsWith("SQ$")) WriteToPort("SQ$000;");
                            else WriteToPort("SQ000;");
                        }
                        break;
                    // Hands the full upper-cased command to ProcessSwitchEmulationCommand.
                    case "SW":
                        ProcessSwitchEmulationCommand(readUpper);
                        break;
                    // Answers TQ1; while TX or TXd is on and TQ0; otherwise.
                    case "TQ":
                        if (_radio != null)
                        {
                            if (Numeric.ToBool(_radio.GetButton("TX"))) WriteToPort("TQ1;");
                            else if (Numeric.ToBool(_radio.GetButton("TXd"))) WriteToPort("TQ1;");
                            else WriteToPort("TQ0;");
                        }
                        break;
                    // Clears the KY flag so a later RX unkeys normally, then keys through TXd or
                    // TX.
                    case "TX":
                        if (_radio != null)
                        {
                            //asking to go to tx turns kyKeyingIgnoreTxOffOnce off
                            kyKeyingIgnoreTxOffOnce = false;

                            OnInfo("SET: " + readUpper);

                            //set ptt (if allowed)
                            if (allowedButtons.Contains("TXd")) SetButton("TXd", "1");
                            else SetButton("TX", "1");
                        }
                        break;
                    // Mirror of DN: with a step size of 10, "UP5" adds 500 and "UP" adds 100.
                    case "UP":
                        //change frequency +10hZ / 3Khz
                        if (read.Length > 2 && Numeric.IsNumeric(read[2].ToString()) && Numeric.ToInt(read[2].ToString()) > 1)
                        {
                            stepCount = Numeric.ToInt(read[2].ToString());
                            newFrequency = Numeric.ToDouble(_radio.RadioState.frequency) + (UpDnStepSize * (stepCount * 10));

                            SetFrequency(newFrequency.ToString());
                        }
                        else
                        {
                            stepCount = 10;
                            newFrequency = Numeric.ToDouble(_radio.RadioState.frequency) + (UpDnStepSize * stepCount);

                            SetFrequency(newFrequency.ToString());
                        }
                        break;
                    case "VX": //PowerSDR? - no such command
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("VX0;");
                        }
                        break;
                    // Only the exact "XF" is answered, with XF1;; any longer form is logged.
                    case "XF":
                        if (readUpper == "XF") WriteToPort("XF1;");
                        else OnInfo("SET: " + readUpper);
                        //note: sending XF1; globally will break things like PowerSDR in K22 mode
                        break;
                    case "XT":
                        if (readUpper.Length > 2)
                        {
                            OnInfo("SET: " + readUpper);
                        }
                        else
                        {
                            WriteToPort("XT0;");
                        }
                        break;
                    // Two-character step-ups: Z1..Z9 add UpDnStepSize × the digit, and U0 adds 3
                    // steps. With a step size of 10, "Z4" adds 40 and "U0" adds 30.
                    case "U0":
                    case "Z1":
                    case "Z2":
                    case "Z3":
                    case "Z4":
                    case "Z5":
                    case "Z6":
                    case "Z7":
                    case "Z8":
                    case "Z9":
                        // The digit is parsed first; a leading 'U' then overrides it with 3.
                        stepCount = Numeric.ToInt(read[1].ToString());
                        if (read[0].ToString().ToUpper() == "U") stepCount = 3;
                        newFrequency = Numeric.ToDouble(_radio.RadioState.frequency) + (UpDnStepSize * stepCount);
                        SetFrequency(newFrequency.ToString());
                        break;
                    // Two-character step-downs: "Y2" subtracts 2 steps and "D0" subtracts 3, so 20
                    // and 30 with a step size of 10.
                    case "D0":
                    case "Y1":
                    case "Y2":
                    case "Y3":
                    case "Y4":
                    case "Y5":
                    case "Y6":
                    case "Y7":
                    case "Y8":
                    case "Y9":
                        stepCount = Numeric.ToInt(read[1].ToString());
                        if (read[0].ToString().ToUpper() == "D") stepCount = 3;
                        newFrequency = Numeric.ToDouble(_radio.RadioState.frequency) - (UpDnStepSize * stepCount);
                        SetFrequency(newFrequency.ToString());
                        break;
                    // Unrecognised prefixes get no reply, only a log line.
                    default:
                        OnInfo("UNKOWN: " + readUpper);
                        break;
                }
            }
            else if (read.Length > 0)
            {
                // uppdate frequency 1,3,5,7hz
                switch (read.ToUpper()[0])
                {
                    // A lone U or Z raises the frequency by one step and a lone D or Y lowers it
                    // by one. Any other single character is ignored.
                    case 'U':
                    case 'Z':
                        stepCount = 1;
                        newFrequency = Numeric.ToDouble(_radio.RadioState.frequency) + (UpDnStepSize * stepCount);
                        SetFrequency(newFrequency.ToString());
                        break;
                    case 'D':
                    case 'Y':
                        stepCount = 1;
                        newFrequency = Numeric.ToDouble(_radio.RadioState.frequency) - (UpDnStepSize * stepCount);
                        SetFrequency(newFrequency.ToString());
                        break;
                }
            }
        }

        //write to main com (if open) and virtual serial port
        private void WriteToPort(string data)
        {
            //main com
            if (_port != null && _port.IsOpen) _port.Write(data);

            //vserial
            lock (vPortLock)
            {
                // Every reply goes to both ports when both are open. Each virtual write waits 10
                // ms first and runs under vPortLock; the real-port write happens outside that
                // lock.
                if (_vport != null && _vport.IsOpen)
                {
                    System.Threading.Thread.Sleep(10);
                    _vport.ComPort.WriteStr(data);
                }
            }
        }

        /// <summary>
        /// Handles SW commands that name a button position. Each known code flips a radio button by
        /// reading its current state and queueing the opposite, but only when the radio has that
        /// button. Unknown codes are only logged.
        /// </summary>
        private void ProcessSwitchEmulationCommand(string data)
        {
            switch (data)
            {
                //Example from K3 Manual:
                //- Suppose Button #13 switches split on/off when you click it.When you issue SWH13;, you toggle the split button, without necessarily being interested in the state of the button.Please note that SWH13; is not a toggle command!
                case "SWH13" /* Split */:
                    if (_radio.RadioState.button.ContainsKey("Split")) SetButton("Split", Numeric.FromBool(!Numeric.ToBool(_radio.GetButton("Split"))));
                    break;

                //- Suppose Button#11 is labeled A<>B. In that case you can
                //switch the radio to VFO B by issuing SWT11;.Please note that
                //SWT11; is not a toggle command; you just press the button
                //without checking its function or status.
                case "SWT11" /* A / B */:
                    // Toggles the "A / B" button through the same read-then-invert step as Split.
                    if (_radio.RadioState.button.ContainsKey("A / B")) SetButton("A / B", Numeric.FromBool(!Numeric.ToBool(_radio.GetButton("A / B"))));
                    break;
                case "SWT21" /* M1 */:
                    if (_radio.RadioState.button.ContainsKey("M1")) SetButton("M1", Numeric.FromBool(!Numeric.ToBool(_radio.GetButton("M1"))));
                    break;
                case "SWT31" /* M2 */:
                    if (_radio.RadioState.button.ContainsKey("M2")) SetButton("M2", Numeric.FromBool(!Numeric.ToBool(_radio.GetButton("M2"))));
                    break;
                case "SWT35" /* M3 */:
                    if (_radio.RadioState.button.ContainsKey("M3")) SetButton("M3", Numeric.FromBool(!Numeric.ToBool(_radio.GetButton("M3"))));
                    break;
                case "SWT39" /* M4 */:
                    if (_radio.RadioState.button.ContainsKey("M4")) SetButton("M4", Numeric.FromBool(!Numeric.ToBool(_radio.GetButton("M4"))));
                    break;
                case "SWT37" /* REC */:
                    if (_radio.RadioState.button.ContainsKey("REC")) SetButton("REC", Numeric.FromBool(!Numeric.ToBool(_radio.GetButton("REC"))));
                    break;
                default:
                    OnInfo("SET: " + data);
                    break;
            }
        }

        /// <summary>
        /// Maps the digit or letter after MD or MD$ to a mode name. For MD$ the dropdown whose
        /// entries are checked is the last one found among Mode(s), ModeB and Sub Mode, so Sub Mode
        /// wins when several exist. Cases 6, 7 and 9 adapt to the entries that dropdown offers;
        /// unknown codes return "".
        /// </summary>
        private string GetModeStringFromMD(string MD)
        {
            bool sub = MD.Contains("$");

            string modesName = "Mode";
            if (sub)
            {
                //is there a Mode(s) dropdown menu?
                if (_radio.RadioState.HasDropdown("Mode(s)")) modesName = "Mode(s)";
                //is there a ModeB dropdown menu?
                if (_radio.RadioState.HasDropdown("ModeB")) modesName = "ModeB";

                //LEGACY RUNTIMERADIO CODE
                if (_radio.RadioState.HasDropdown("Sub Mode")) modesName = "Sub Mode";
            }

            // Strips the leading letters and '$', so "MD$7" leaves "7".
            switch (MD.TrimStart('M').TrimStart('D').TrimStart('$'))
            {
                case "1": //LSB
                    return "LSB";
                case "2": //USB
                    return "USB";
                case "3": //CW
                    return "CW";
                case "4": //FM
                    return "FM";
                case "5": //AM
                    return "AM";
                // Prefers FSK, then DATA, and falls back to USB when the dropdown has neither.
                case "6": //DATA (FSK on K3)
                    if (_radio.RadioState.HasDropdownItem(modesName, "FSK"))
                        return "FSK";
                    if (!_radio.RadioState.HasDropdownItem(modesName, "DATA"))
                        return "USB";
                    return "DATA";
                // Returns CW-R unless it is missing and CWL or CW Reverse is offered, checked in
                // that order.
                case "7": //CW-R (CWL on KX3)
                    if (!_radio.RadioState.HasDropdownItem(modesName, "CW-R"))
                    {
                        if (_radio.RadioState.HasDropdownItem(modesName, "CWL"))
                            return "CWL";
                        if (_radio.RadioState.HasDropdownItem(modesName, "CW Reverse"))
                            return "CW Reverse";
                    }
                    return "CW-R";
                case "8": //PKT-LSB
                    return "PKT-L";
                // Prefers FSK-R, then DATA-R, and falls back to USB.
                case "9": //PKT
                    if (_radio.RadioState.HasDropdownItem(modesName, "FSK-R"))
                        return "FSK-R";
                    if (!_radio.RadioState.HasDropdownItem(modesName, "DATA-R"))
                        return "USB";
                    return "DATA-R";
                case "A": //PKT-FM
                    return "PKT-FM"; //FM-R on KX3
                case "B": //FM-N
                    return "FM-N";
                case "C": //PKT-USB
                    return "PKT-U";
                case "E": //C4FM (not K3);
                    return "C4FM";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Linear rescale in integer arithmetic: (value − OldMin) × NewRange ÷ OldRange + NewMin,
        /// with the fraction dropped. For example 8 on 0..20 mapped to 0..15 gives 120 ÷ 20 = 6.
        /// OldMax must differ from OldMin; GenerateSM_RSP makes sure its maximum is above the
        /// value.
        /// </summary>
        private int GetNewValueFromNewRange(int OldValue, int OldMax, int OldMin, int NewMax, int NewMin)
        {
            int OldRange = OldMax - OldMin;
            int NewRange = NewMax - NewMin;
            return (((OldValue - OldMin) * NewRange) / OldRange) + NewMin;
        }

        /// <summary>
        /// Antenna One reports AN1 and Two reports AN2; anything else, or no radio, also reports
        /// AN1.
        /// </summary>
        private string GenerateAN_RSP()
        {
            if (_radio != null)
            {
                if (_radio.GetDropdown("Antenna") == "One") return "AN1;";
                else if (_radio.GetDropdown("Antenna") == "Two") return "AN2;";
            }

            return "AN1;";
        }

        /// <summary>
        /// Maps the band name to a two-digit index, e.g. "40" gives "BN03;". Unknown bands report
        /// BN05.
        /// </summary>
        private string GenerateBN_RSP()
        {
            switch (_radio.GetBand())
            {
                case "160": return "BN00;";
                case "80": return "BN01;";
                case "60": return "BN02;";
                case "40": return "BN03;";
                case "30": return "BN04;";
                case "20": return "BN05;";
                case "17": return "BN06;";
                case "15": return "BN07;";
                case "12": return "BN08;";
                case "10": return "BN09;";
                case "6": return "BN10;";
                default: return "BN05;";
            }
        }

        /// <summary>
        /// Maps the Data Mode entry to a DT digit. Unknown entries report 3, the same as PSK.
        /// </summary>
        private string GenerateDT_RSP()
        {
            string to_return = "DT";
            switch (_radio.GetDropdown("Data Mode"))
            {
                case "DATA":
                    to_return += "0;";
                    break;
                case "AFSK":
                    to_return += "1;";
                    break;
                case "FSK":
                    to_return += "2;";
                    break;
                case "PSK":
                    to_return += "3;";
                    break;
                default:
                    to_return += "3;";
                    break;
            }

            return to_return;
        }

        /// <summary>
        /// Builds the MD or MD$ reply from the Mode dropdown, or from the sub dropdown chosen with
        /// the same priority as GetModeStringFromMD. Several names share a digit: "SAM" gives
        /// "MD5;", and "CWL" on the sub side gives "MD$7;". Unmatched entries report 2.
        /// </summary>
        private string GenerateMD_RSP(bool sub)
        {
            string to_return = "MD";
            if (sub) to_return += "$";

            string modesName = "Mode";
            if (sub)
            {
                //is there a Mode(s) dropdown menu?
                if (_radio.RadioState.HasDropdown("Mode(s)")) modesName = "Mode(s)";
                //is there a ModeB dropdown menu?
                if (_radio.RadioState.HasDropdown("ModeB")) modesName = "ModeB";

                //LEGACY RUNTIMERADIO CODE
                if (_radio.RadioState.HasDropdown("Sub Mode")) modesName = "Sub Mode";
            }

            switch (_radio.GetDropdown(modesName))
            {
                case "SAM":
                case "AM":
                    to_return += "5;";
                    break;
                case "PKT":
                case "FM Narrow":
                case "WFM":
                case "FM":
                    to_return += "4;";
                    break;
                case "LSB":
                    to_return += "1;";
                    break;
                case "USB":
                    to_return += "2;";
                    break;
                case "CW Narrow":
                case "CW":
                    to_return += "3;";
                    break;
                case "DATA":
                    to_return += "6;";
                    break;
                case "DATA-R":
                    to_return += "9;";
                    break;
                case "CWL":
                case "CW Reverse":
                case "CW-R":
                    to_return += "7;";
                    break;
                default:
                    to_return += "2;";
                    break;
            }

            return to_return;
        }

        /// <summary>
        /// Builds the IF status line from radio state: the 11-digit A frequency, fixed filler, then
        /// the TX flag, mode digit, split flag and data sub-mode at set positions. Without a radio
        /// every field keeps its default, and the frequency stays the single digit "0".
        /// </summary>
        private string GenerateIF_RSP()
        {
            string freq = "0";
            string txFlag = "0";
            string splitFlag = "0";
            string dataSubMode = "0";
            string modeDigit = "2"; //default USB

            if (_radio != null)
            {
                freq = _radio.GetFrequency().PadLeft(11, '0');
            }

            if (_radio != null){
                // Transmitting means TX or TXd is on, the same test as BG and TQ.
                if	(Numeric.ToBool(_radio.GetButton("TX"))) txFlag = "1";
                else if (Numeric.ToBool(_radio.GetButton("TXd"))) txFlag = "1";
            }

            if (_radio != null) {
                // Split is decided exactly as in the FT query, including the fallback to VFO
                // A/Tx-m and VFO B/Tx-s.
                bool splitOn = false;
                if (_radio.RadioState.HasButton("Split"))
                    splitOn = Numeric.ToBool(_radio.GetButton("Split"));
                else
                {
                    if (_radio.RadioState.HasButton("VFO A") && _radio.RadioState.HasButton("Tx-m"))
                    {
                        if (_radio.GetButton("VFO A") == "1" && _radio.GetButton("Tx-m") != "1")
                            splitOn = true;
                    }
                    if (_radio.RadioState.HasButton("VFO B") && _radio.RadioState.HasButton("Tx-s"))
                    {
                        if (_radio.GetButton("VFO B") == "1" && _radio.GetButton("Tx-s") != "1")
                            splitOn = true;
                    }
                }

                if (splitOn) splitFlag = "1";
            }
			
            if (_radio != null) {	
                // The data sub-mode is filled only in DATA or DATA-R; in every other mode it stays
                // "0".
                if	(_radio.GetDropdown("Mode") == "DATA" || _radio.GetDropdown("Mode") == "DATA-R") {
                    switch (_radio.GetDropdown("Data Mode")) {
                        case "DATA":
                            dataSubMode = "0";	
                            break;			
                        case "AFSK":
                            dataSubMode = "1";	
                            break;			
                        case "FSK":
                            dataSubMode = "2";	
                            break;			
                        case "PSK":
                            dataSubMode = "3";	
                            break;									
                    }			
                }
            }

            modeDigit = "2";
            if (_radio != null)
            {
                // This map knows fewer names than GenerateMD_RSP, so for example "CWL" or "SAM"
                // report 2 here.
                switch (_radio.GetDropdown("Mode"))
                {
                    case "AM":
                        modeDigit = "5";
                        break;
                    case "FM":
                        modeDigit = "4";
                        break;
                    case "LSB":
                        modeDigit = "1";
                        break;
                    case "USB":
                        modeDigit = "2";
                        break;
                    case "CW":
                        modeDigit = "3";
                        break;
                    case "DATA":
                        modeDigit = "6";
                        break;
                    case "DATA-R":
                        modeDigit = "9";
                        break;
                    case "CW-R":
                        modeDigit = "7";
                        break;
                    default:
                        modeDigit = "2";
                        break;
                }
            }
			
            // Example: A at 14074000, USB, receiving, no split, no data mode gives "IF00014074000
            // +000000 0002000001 ;".
            return "IF" + freq + "     +000000 00" + txFlag + modeDigit + "00" + splitFlag + "0" + dataSubMode + "1 ;";
        }

        /// <summary>
        /// FW reply. K22 mode with K3Mode other than K31 gives the longer form; every other
        /// combination returns the same short form, with or without '$'.
        /// </summary>
        private string GenerateFW_RSP(bool sub)
        {
            if (K2Mode == K2Modes.K22 && K3Mode != K3Modes.K31)
            {
                if (sub) return "FW$028010;";
                else return "FW028010;";
            }

            switch (K3Mode)
            {
                case K3Modes.K31:
                    if (sub) return "FW$0280;";
                    else return "FW0280;";
                case K3Modes.K30:
                    if (sub) return "FW$0280;";
                    else return "FW0280;";
            }

            //default
            if (sub) return "FW$0280;";
            else return "FW0280;";
        }

        /// <summary>
        /// Reads CW Speed, clamps it to 8..50 and pads it to three digits: 5 gives "KS008;" and 25
        /// gives "KS025;". Without the slider the reply is "KS018;".
        /// </summary>
        private string GenerateKS_RSP()
        {
            if (_radio != null && _radio.RadioState.slider.ContainsKey("CW Speed"))
            {
                int speed = Numeric.ToInt(_radio.GetSlider("CW Speed"));
                if (speed < 8) speed = 8;
                if (speed > 50) speed = 50;
                return "KS" + (speed.ToString().PadLeft(3,'0')) + ";";
            }
            else return "KS018;";
        }

        /// <summary>
        /// Reads the meter as comma-separated values, with element 1 the reading and element 2 its
        /// maximum. It rescales the reading onto 0..15, or 0..21 in K31 mode, and pads it to four
        /// digits. Example: reading 8 with maximum 20 gives "SM0006;".
        /// </summary>
        private string GenerateSM_RSP(bool sub)
        {
            string sm = "0";
            if (_radio != null)
            {
                sm = _radio.GetSmeter();
                // For SM$ the sub-receiver meter replaces the main one.
                if (sub) sm = _radio.GetSmeterB();
            }

            int val = Numeric.ToInt(CommaSeparatedValues.ElementAt(sm, 1));
            //Values from 0-15 (13-18 are used when the receiver input is approaching 
            //strong signal levels. 16-30 are used for strong signal levels.)
            int maximum = Numeric.ToInt(CommaSeparatedValues.ElementAt(sm, 2));
            //make sure the maximum is above the value
            while (maximum <= val)
            {
                maximum++;
            }

            int scaled = GetNewValueFromNewRange(val, maximum, 0, 15, 0);

            //KX3?
            if (K3Mode == K3Modes.K31)
                scaled = GetNewValueFromNewRange(val, maximum, 0, 21, 0);

            if (sub) return "SM$" + (scaled.ToString().PadLeft(4, '0')) + ";";
            else return "SM" + (scaled.ToString().PadLeft(4, '0')) + ";";
        }

        /// <summary>
        /// Set by a KY text message and cleared by TX or by the one RX it causes to be skipped. It
        /// is public and volatile so other threads see changes.
        /// </summary>
        public volatile bool kyKeyingIgnoreTxOffOnce = false;

        #region Queue For Set Commands

        /// <summary>
        /// Parses and queues an A-frequency change. A value equal to the last queued one is dropped
        /// unless more than a second has passed; 14074000 sent twice within half a second is queued
        /// once. The original string, not the parsed double, is what goes to the radio.
        /// </summary>
        private void SetFrequency(string freq)
        {
            newFrequency = Numeric.ToDouble(freq);
            if (lastFrequency != newFrequency || (DateTime.Now - lastfreqchange).TotalSeconds > 1)
            {
                lastfreqchange = DateTime.Now;
                lastFrequency = newFrequency;
                SetCommand("freq", "freq", freq);
            }
        }

        /// <summary>
        /// Same as SetFrequency for the B frequency, but it shares lastfreqchange with A.
        /// </summary>
        private void SetFrequencyB(string freq)
        {
            newFrequencyB = Numeric.ToDouble(freq);
            if (lastFrequencyB != newFrequencyB || (DateTime.Now - lastfreqchange).TotalSeconds > 1)
            {
                lastfreqchange = DateTime.Now;
                lastFrequencyB = newFrequencyB;
                SetCommand("freqb", "freqb", freq);
            }
        }

        /// <summary>
        /// This and the three setters below only tag a change with its kind, which
        /// ProcessSetCommandsThread uses to pick the IRadio call.
        /// </summary>
        private void SetButton(string item, string data)
        {
            SetCommand("button", item, data);
        }

        private void SetDropdown(string item, string data)
        {
            SetCommand("dropdown", item, data);
        }

        private void SetSlider(string item, string data)
        {
            SetCommand("slider", item, data);
        }

        private void SetMessage(string item, string data)
        {
            SetCommand("message", item, data);
        }

        /// <summary>
        /// Merges changes. A pending entry with the same type and item has its data replaced in
        /// place, so only the newest value is sent and the queue keeps its order. A new key is
        /// dropped while 12 entries wait; three fast CW Speed changes, for example, become one
        /// entry.
        /// </summary>
        private void SetCommand(string type, string item, string data)
        {
            lock (_cmdsToSend)
            {
                SetCommandStruct cmd = new SetCommandStruct(type, item, data);
                if (IsCommandPending(cmd))
                {
                    UpdatePendingCommand(cmd);
                }
                else
                {
                    //ignore adding anymore if we are behind by 12 commands
                    if (_cmdsToSend.Count < 12) _cmdsToSend.Add(cmd);
                }
            }
        }

        /// <summary>
        /// Matches on Type and Item only; Data is ignored.
        /// </summary>
        private bool IsCommandPending(SetCommandStruct cmd)
        {
            foreach (SetCommandStruct c in _cmdsToSend)
            {
                if (c.Type == cmd.Type && c.Item == cmd.Item) return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the index of the matching entry, inserts the new one there and removes the old
        /// one, which is now one place later. Example: for [freq, button TX] and a new TX value, f
        /// is 1; the insert gives [freq, new, old], and RemoveAt(2) drops the old entry.
        /// </summary>
        private void UpdatePendingCommand(SetCommandStruct cmd)
        {
            //This will replace the OLD data with the NEW data by removing the old and adding the new
            //basically, is the new data better at the old data location in the list?

            int i = 0;
            int f = -1;

            foreach (SetCommandStruct c in _cmdsToSend)
            {
                if (c.Type == cmd.Type && c.Item == cmd.Item) f = i;
                i++;
            }

            //so long as its found, move it
            if (f >= 0)
            {
                //add it to where the old one was
                _cmdsToSend.Insert(f, cmd);
                //remove the old one (but adjust as its now not at idx f)
                _cmdsToSend.RemoveAt(f + 1);
            }
        }

        /// <summary>
        /// While running, every 50 ms it sends the oldest queued change to the radio and removes
        /// it, so at most about 20 changes per second reach the radio. The list lock is held during
        /// the radio call, so SetCommand waits for it. Entries of an unknown type are removed
        /// without effect, and entries left when _isRunning clears are not sent.
        /// </summary>
        private void ProcessSetCommandsThread()
        {
            while (_isRunning)
            {
                lock (_cmdsToSend)
                {
                    if (_cmdsToSend.Count > 0)
                    {
                        switch (_cmdsToSend[0].Type)
                        {
                            case "freq":
                                _radio.SetFrequency(_cmdsToSend[0].Data);
                                break;
                            case "freqb":
                                _radio.SetFrequencyB(_cmdsToSend[0].Data);
                                break;
                            case "button":
                                _radio.SetButton(_cmdsToSend[0].Item, _cmdsToSend[0].Data);
                                break;
                            case "dropdown":
                                _radio.SetDropdown(_cmdsToSend[0].Item, _cmdsToSend[0].Data);
                                break;
                            case "slider":
                                _radio.SetSlider(_cmdsToSend[0].Item, _cmdsToSend[0].Data);
                                break;
                            case "message":
                                _radio.SetMessage(_cmdsToSend[0].Item, _cmdsToSend[0].Data);
                                break;
                        }
                        // The entry is removed only after the radio call returns.
                        _cmdsToSend.RemoveAt(0);
                    }
                }

                // The sleep happens outside the lock, so the parsing threads can queue changes in
                // between.
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// One queued change: Type picks the IRadio setter, Item names the control, and Data is the
        /// value as text. Issued records when the entry was created.
        /// </summary>
        private class SetCommandStruct
        {
            public DateTime Issued;
            public string Type;
            public string Item;
            public string Data;

            public SetCommandStruct(string type, string item, string data)
            {
                Issued = DateTime.Now;
                Type = type;
                Item = item;
                Data = data;
            }
        }

        #endregion

        #region Enumated Values

        /// <summary>
        /// Off is the first member and also the field's initial value.
        /// </summary>
        private enum AIModes { Off, AI1, AI2, AI3 };
        private enum K2Modes { K20, K21, K22, K23 };
        /// <summary>
        /// K31 is listed first, so default(K3Modes) is K31, while the K3Mode field is explicitly
        /// set to K30.
        /// </summary>
        private enum K3Modes { K31, K30 };

        #endregion
    }
}
