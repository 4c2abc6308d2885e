/*
 * Keeps one TCP session at a time with the station, turning its lines into events and a RadioState
 * and turning method calls into command lines. Connect builds a Link for the session, makes that
 * Link's RadioState the current one and starts a background reader bound to it. Dispatch splits
 * each line into key, item and value, stores state values and raises the event. Close is reached
 * from Disconnect or from the reader's end and acts once per Link, so either side may end the
 * session. Send writes under a lock and drops commands while no session exists.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IXVALIN
{
    /// <summary>
    /// Client of the station's data link: TCP, one line a message, the format written down at
    /// the top of stubs/Station/Station.cs. One reader thread raises the events in the order the
    /// lines arrive, each after RadioState holds its value. Setters only send: the state changes
    /// when the station echoes the new value. Sends may come from any thread.
    /// </summary>
    public class RadioClient : IRadio
    {
        /// <summary>
        /// Everything one session owns. The reader thread keeps its own Link, so a late line from
        /// an ended session lands in that session's State, not the current one.
        /// </summary>
        private class Link
        {
            public TcpClient Tcp;
            public Stream Stream;
            public Encoding Encoding;
            public RadioState State;
            /// <summary>
            /// 0 while the session is open and 1 once Close has acted; only Interlocked.Exchange
            /// sets it.
            /// </summary>
            public int Closed;
        }

        /// <summary>
        /// Milliseconds Connect waits for the TCP connection.
        /// </summary>
        private const int ConnectTimeout = 5000;

        private Link _link = null;
        /// <summary>
        /// Connect replaces it with each session's State, and nothing clears it on disconnect, so
        /// the getters keep returning the last session's values.
        /// </summary>
        private RadioState _state = new RadioState();
        /// <summary>
        /// Stops lines written from different threads from interleaving on the stream.
        /// </summary>
        private readonly object _sendLock = new object();

        /// <summary>
        /// Raised after each successful Connect; Disconnected once for each session, whichever
        /// side ends it. FatalError passes the error's text as sender.
        /// </summary>
        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler FatalError;
        public event EventHandler ValidLogin;
        public event EventHandler InvalidLogin;

        public event ItemDataEventHandler ServerID;
        public event ItemDataEventHandler Version;
        public event ItemDataEventHandler Driver;
        public event ItemDataEventHandler Radio;
        public event ItemDataEventHandler Info;
        public event ItemDataEventHandler Warning;
        public event ItemDataEventHandler Error;
        public event ItemDataEventHandler Auth;
        public event ItemDataEventHandler SlotCount;
        public event ItemDataEventHandler Heartbeat;
        public event ItemDataEventHandler Time;
        public event ItemDataEventHandler TOT;
        public event ItemDataEventHandler LastTuner;
        public event ItemDataEventHandler Alpha;
        public event ItemDataEventHandler RadioOpen;
        public event ItemDataEventHandler RadioInUse;
        public event ItemDataEventHandler RadioClosed;
        public event ItemDataEventHandler Frequency;
        public event ItemDataEventHandler FrequencyB;
        public event ItemDataEventHandler Smeter;
        public event ItemDataEventHandler SmeterB;
        public event ItemDataEventHandler Band;
        public event ItemDataEventHandler Buttons;
        public event ItemDataEventHandler Dropdowns;
        public event ItemDataEventHandler Sliders;
        public event ItemDataEventHandler Messages;
        public event ItemDataEventHandler Statuses;
        public event ItemDataEventHandler Button;
        public event ItemDataEventHandler Dropdown;
        public event ItemDataEventHandler Slider;
        public event ItemDataEventHandler Message;
        public event ItemDataEventHandler Status;
        public event ItemDataEventHandler List;
        public event ItemDataEventHandler Range;
        public event ItemDataEventHandler Transition;
        /// <summary>
        /// Item: one memory, "name::info::hz::mode::filter::ctcss::dcs::shift::offset".
        /// </summary>
        public event ItemDataEventHandler Mem;
        public event ItemDataEventHandler MemTotal;
        /// <summary>
        /// Data: the radio's raw K3 text, for a K3 remote head.
        /// </summary>
        public event ItemDataEventHandler K3_REMOTE_CMD;
        /// <summary>
        /// Item: the user, Data: the text.
        /// </summary>
        public event ItemDataEventHandler Chat;
        public event ItemDataEventHandler AmpEnabled;
        public event ItemDataEventHandler AmpName;
        public event ItemDataEventHandler AmpFrequency;
        public event ItemDataEventHandler AmpButton;
        public event ItemDataEventHandler AmpDropdown;
        public event ItemDataEventHandler AmpRange;
        public event ItemDataEventHandler AmpSlider;
        public event ItemDataEventHandler AmpStatus;
        public event ItemDataEventHandler AmpMessage;
        public event ItemDataEventHandler SwitchEnabled;
        public event ItemDataEventHandler SwitchName;
        public event ItemDataEventHandler SwitchButtons;
        public event ItemDataEventHandler SwitchButton;
        public event ItemDataEventHandler RotatorEnabled;

        public RadioState RadioState
        {
            get { return _state; }
        }

        /// <summary>
        /// The station's text is UTF-8 when set, ASCII otherwise; read at Connect.
        /// </summary>
        public bool UnicodeDataStream { get; set; }

        public bool HasSerialCwKeying { get; private set; }

        public bool IsConnected
        {
            get { return _link != null; }
        }

        /// <summary>
        /// Ends any session first. Returns false when the station can't be reached in time.
        /// </summary>
        public bool Connect(string host, int port)
        {
            // Ending the old session first raises its Disconnected before this session's
            // Connected.
            Disconnect();

            TcpClient tcp = new TcpClient();
            try
            {
                IAsyncResult result = tcp.BeginConnect(host, port, null, null);
                // TcpClient.Connect takes no timeout, so the asynchronous form is waited on for
                // ConnectTimeout instead.
                if (!result.AsyncWaitHandle.WaitOne(ConnectTimeout))
                {
                    tcp.Close();
                    return false;
                }
                // EndConnect throws when the attempt failed, and the catch turns that into false.
                tcp.EndConnect(result);
                // Turns off Nagle's algorithm so each short command line goes out at once.
                tcp.NoDelay = true;
            }
            catch (Exception)
            {
                tcp.Close();
                return false;
            }

            Link link = new Link();
            link.Tcp = tcp;
            link.Stream = tcp.GetStream();
            // The encoding is picked once per session, so changing UnicodeDataStream later only
            // affects the next Connect.
            link.Encoding = UnicodeDataStream ? Encoding.UTF8 : Encoding.ASCII;
            link.State = new RadioState();
            _state = link.State;
            HasSerialCwKeying = false;
            // _state and _link are set before Connected is raised, so Connected handlers can
            // already Send (e.g. Login) and read the new state. The reader starts only after they
            // return, so no line is dispatched before then.
            _link = link;

            if (Connected != null)
                Connected(this, EventArgs.Empty);

            Thread reader = new Thread(delegate() { Read(link); });
            reader.Name = "RadioClient";
            // A background thread does not keep the process alive if a session is left open.
            reader.IsBackground = true;
            reader.Start();
            return true;
        }

        public void Disconnect()
        {
            Link link = _link;
            if (link != null)
            {
                // Sent while _link still points at this link; a failed write is ignored and Close
                // runs anyway.
                Send("exit");
                Close(link);
            }
        }

        private void Close(Link link)
        {
            // Only the first caller passes, whether Disconnect or the reader's end, so
            // Disconnected fires once per Link.
            if (Interlocked.Exchange(ref link.Closed, 1) == 0)
            {
                // Clears _link only if it still holds this Link, so an old reader that ends after
                // a new Connect leaves the new session in place.
                Interlocked.CompareExchange(ref _link, null, link);
                // Closing the client makes the reader's blocked ReadLine return or throw. The
                // reader then finds Closed set and calls Close again, which does nothing.
                link.Tcp.Close();
                if (Disconnected != null)
                    Disconnected(this, EventArgs.Empty);
            }
        }

        private void Read(Link link)
        {
            try
            {
                // ReadLine splits on "\n", "\r" or "\r\n", which matches the "\r\n" that Send
                // appends.
                StreamReader reader = new StreamReader(link.Stream, link.Encoding);
                string line;
                // The loop ends when the station closes the stream (null) or when this side has
                // closed the Link.
                while ((line = reader.ReadLine()) != null && link.Closed == 0)
                    Dispatch(link.State, line);
            }
            catch (Exception ex)
            {
                // Errors caused by a local Close are not reported; only a failure of a live link
                // raises FatalError, with the message as sender.
                if (link.Closed == 0 && FatalError != null)
                    FatalError(ex.Message, EventArgs.Empty);
            }
            // Runs however the loop ended, so a session the station drops still clears _link and
            // raises Disconnected.
            Close(link);
        }

        private void Send(string command)
        {
            // _link is read once, so a concurrent Close cannot null it between the check and the
            // write.
            Link link = _link;
            if (link == null)
                return;
            // Encoded before taking the lock, so the lock covers only the write itself.
            byte[] bytes = link.Encoding.GetBytes(command + "\r\n");
            try
            {
                lock (_sendLock)
                    link.Stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                // The reader sees the broken link and ends the session.
            }
        }

        /// <summary>
        /// "key::data" or "key::item::data"; the key is the event's name lowercased.
        /// </summary>
        private void Dispatch(RadioState state, string line)
        {
            // Splits on the first two "::" only. "button::TX::1" gives key "button", item "TX",
            // value "1". "frequency::14074000" gives item "14074000" and value "".
            // "chat::user::a::b" keeps "a::b" as the value. A bare "validlogin" leaves data, item
            // and value empty.
            int i = line.IndexOf("::");
            // Lowercased so keys match in any case; keys the switch doesn't list are ignored.
            string key = (i < 0 ? line : line.Substring(0, i)).ToLower();
            string data = i < 0 ? "" : line.Substring(i + 2);
            int j = data.IndexOf("::");
            string item = j < 0 ? data : data.Substring(0, j);
            string value = j < 0 ? "" : data.Substring(j + 2);

            switch (key)
            {
                case "validlogin": Raise(ValidLogin); break;
                case "invalidlogin": Raise(InvalidLogin); break;
                case "serverid": Raise(ServerID, key, data); break;
                case "version": Raise(Version, key, data); break;
                case "driver": Raise(Driver, key, data); break;
                case "info": Raise(Info, key, data); break;
                case "warning": Raise(Warning, key, data); break;
                case "error": Raise(Error, key, data); break;
                case "auth": Raise(Auth, key, data); break;
                case "slotcount": Raise(SlotCount, key, data); break;
                case "heartbeat": Raise(Heartbeat, key, data); break;
                case "time": Raise(Time, key, data); break;
                case "tot": Raise(TOT, key, data); break;
                case "lasttuner": Raise(LastTuner, key, data); break;
                case "alpha": Raise(Alpha, key, data); break;
                case "radioopen": Raise(RadioOpen, key, data); break;
                case "radioinuse": Raise(RadioInUse, item, value); break;
                case "radioclosed": Raise(RadioClosed, key, data); break;
                // Read with Numeric.ToBool, so "1" or "True" turns it on; Connect resets it to
                // false for each session.
                case "serialcwkeying": HasSerialCwKeying = Numeric.ToBool(data); break;

                // The state field is stored before the event is raised, so handlers reading
                // RadioState already see the new value. Events that take the whole data pass the
                // key as Item, e.g. Frequency gets ("frequency", "14074000").
                case "radio": state.radio = data; Raise(Radio, key, data); break;
                case "frequency": state.frequency = data; Raise(Frequency, key, data); break;
                case "frequencyb": state.frequencyb = data; Raise(FrequencyB, key, data); break;
                case "smeter": state.smeter = data; Raise(Smeter, key, data); break;
                case "smeterb": state.smeterb = data; Raise(SmeterB, key, data); break;
                case "band": state.band = data; Raise(Band, key, data); break;
                // The event carries the raw list text, while the value SetNames returns is what
                // GetButtons, GetDropdowns and GetSliders later give. Buttons pass "0" to SetNames
                // where the other lists pass "".
                case "buttons": state.buttons = RadioState.SetNames(state.button, data, "0"); Raise(Buttons, key, data); break;
                case "dropdowns": state.dropdowns = RadioState.SetNames(state.dropdown, data, ""); Raise(Dropdowns, key, data); break;
                case "sliders": state.sliders = RadioState.SetNames(state.slider, data, ""); Raise(Sliders, key, data); break;
                case "messages": state.messages = RadioState.SetNames(state.message, data, ""); Raise(Messages, key, data); break;
                case "statuses": state.statuses = RadioState.SetNames(state.status, data, ""); Raise(Statuses, key, data); break;
                // Single items are stored by name: "slider::CW Speed::25" puts "25" under "CW
                // Speed" in state.slider before Slider fires.
                case "button": state.button[item] = value; Raise(Button, item, value); break;
                case "dropdown": state.dropdown[item] = value; Raise(Dropdown, item, value); break;
                case "slider": state.slider[item] = value; Raise(Slider, item, value); break;
                case "message": state.message[item] = value; Raise(Message, item, value); break;
                case "status": state.status[item] = value; Raise(Status, item, value); break;
                case "list": state.list[item] = value; Raise(List, item, value); break;
                case "range": state.range[item] = value; Raise(Range, item, value); break;
                // Transition, like chat and the amp and switch lines, is only raised and never
                // stored in RadioState.
                case "transition": Raise(Transition, item, value); break;

                // The whole data is both Item and Data, so the memory's "::"-separated fields stay
                // together.
                case "mem": Raise(Mem, data, data); break;
                case "memtotal": Raise(MemTotal, key, data); break;
                case "k3_remote_cmd": Raise(K3_REMOTE_CMD, key, data); break;
                case "chat": Raise(Chat, item, value); break;

                case "ampenabled": Raise(AmpEnabled, key, data); break;
                case "ampname": Raise(AmpName, key, data); break;
                case "ampfrequency": Raise(AmpFrequency, key, data); break;
                case "ampbutton": Raise(AmpButton, item, value); break;
                case "ampdropdown": Raise(AmpDropdown, item, value); break;
                case "amprange": Raise(AmpRange, item, value); break;
                case "ampslider": Raise(AmpSlider, item, value); break;
                case "ampstatus": Raise(AmpStatus, item, value); break;
                case "ampmessage": Raise(AmpMessage, item, value); break;
                case "switchenabled": Raise(SwitchEnabled, key, data); break;
                case "switchname": Raise(SwitchName, key, data); break;
                case "switchbuttons": Raise(SwitchButtons, key, data); break;
                case "switchbutton": Raise(SwitchButton, item, value); break;
                case "rotatorenabled": Raise(RotatorEnabled, key, data); break;
            }
        }

        /// <summary>
        /// Every event from Dispatch runs on the reader thread, so a handler that must act on
        /// another thread has to marshal there itself.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void Raise(ItemDataEventHandler handler, string item, string data)
        {
            if (handler != null)
                handler(this, new ItemDataEventArgs(item, data));
        }

        #region Reads of the state

        /// <summary>
        /// The getters read the current RadioState from the caller's thread while the reader thread
        /// writes it; no lock sits between them.
        /// </summary>
        public string GetFrequency() { return _state.frequency; }
        public string GetFrequencyB() { return _state.frequencyb; }
        public string GetSmeter() { return _state.smeter; }
        public string GetSmeterB() { return _state.smeterb; }
        public string GetBand() { return _state.band; }
        public string GetButtons() { return _state.buttons; }
        public string GetDropdowns() { return _state.dropdowns; }
        public string GetSliders() { return _state.sliders; }
        /// <summary>
        /// Single-item lookups go through RadioState.Get by the name exactly as the station sent
        /// it.
        /// </summary>
        public string GetButton(string name) { return RadioState.Get(_state.button, name); }
        public string GetDropdown(string name) { return RadioState.Get(_state.dropdown, name); }
        public string GetSlider(string name) { return RadioState.Get(_state.slider, name); }

        #endregion

        #region Commands to the station

        /// <summary>
        /// md5Password: the password's MD5 in lowercase hex.
        /// </summary>
        public void Login(string user, string md5Password) { Send("login " + user + "," + md5Password); }

        /// <summary>
        /// Each setter sends a "post::" line laid out like the station's own lines, e.g.
        /// SetButton("TX", "1") sends "post::button::TX::1".
        /// </summary>
        public void SetFrequency(string hz) { Send("post::frequency::" + hz); }
        public void SetFrequencyB(string hz) { Send("post::frequencyb::" + hz); }
        /// <summary>
        /// Band in metres, e.g. "20"; the station tunes the radio to it.
        /// </summary>
        public void SetBand(string band) { Send("post::band::" + band); }
        public void SetButton(string name, string value) { Send("post::button::" + name + "::" + value); }
        public void SetDropdown(string name, string value) { Send("post::dropdown::" + name + "::" + value); }
        public void SetSlider(string name, string value) { Send("post::slider::" + name + "::" + value); }
        public void SetMessage(string name, string text) { Send("post::message::" + name + "::" + text); }
        public void SetAmpButton(string name, string value) { Send("post::ampbutton::" + name + "::" + value); }
        public void SetSwitchButton(string name, string value) { Send("post::switchbutton::" + name + "::" + value); }

        public void RequestTxPermission() { Send("post::request-tx"); }
        public void RequestClubMembership() { Send("post::request-club"); }
        public void RequestAmpPermission() { Send("post::request-amp"); }
        public void RequestRotatorPermission() { Send("post::request-rotator"); }
        public void RequestSwitchPermission() { Send("post::request-switch"); }
        public void RequestTunerPermission() { Send("post::request-tuner"); }
        /// <summary>
        /// "get" requests separate their words with spaces, not "::": RequestMemories(0, 10) sends
        /// "get memories 0 10".
        /// </summary>
        public void RequestSlotCount() { Send("get slotcount"); }
        public void ActivateReservedSlot() { Send("post::activate::slot"); }
        public void RequestMemories(int start, int count) { Send("get memories " + start + " " + count); }

        public void SendChat(string text) { Send("post::chat::" + text); }
        /// <summary>
        /// Text for the radio to send in CW (or DATA): the radio's "CW" ("DATA") message.
        /// </summary>
        public void SendCWString(string text) { SetMessage("CW", text); }
        public void SendDATAString(string text) { SetMessage("DATA", text); }
        /// <summary>
        /// Serial CW keying, for a station that reports it (HasSerialCwKeying): one paddle element,
        /// or the key down and up.
        /// </summary>
        public void SendCWElement(string element) { Send("post::cwelement::" + element); }
        /// <summary>
        /// A key-down and its key-up go out as "post::cwkey::1" and "post::cwkey::0".
        /// </summary>
        public void SendCwKeyOn(object sender) { Send("post::cwkey::1"); }
        public void SendCwKeyOff(object sender) { Send("post::cwkey::0"); }
        /// <summary>
        /// Raw K3 text (e.g. "FA;") for the station's radio; its answer comes back as K3_REMOTE_CMD.
        /// </summary>
        public void SendK3TermCmd(string command) { Send("str::" + command); }

        #endregion
    }
}
