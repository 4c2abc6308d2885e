// Stands in for the remote station server (it commands a radio, here a K3 held as state): its data link and ObviTix's VoipServer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IXVALIN;
using ObviTix;
using RCFgui_Test;

namespace Station
{
    /// <summary>
    /// The data link (TCP, loopback): one UTF-8 text line a message, ending in CR LF.
    ///
    /// Client to station (IXVALIN.RadioClient; Protocol.cs classifies them):
    ///   login USER,MD5        exit        get id        get version        get slotcount
    ///   get memories START COUNT          get KEY (the state lines of KEY, e.g. "get button")
    ///   post::frequency::HZ   post::frequencyb::HZ   post::button::NAME::VALUE
    ///   post::band::METRES (tunes to the band's lower edge)
    ///   post::dropdown::NAME::VALUE   post::slider::NAME::VALUE   post::message::NAME::TEXT
    ///   post::ampbutton::NAME::VALUE   post::switchbutton::NAME::VALUE   post::chat::TEXT
    ///   post::activate::slot   post::request-tx (-club, -amp, -rotator, -switch, -tuner)
    ///   post::cwkey::1|0   post::cwelement::ELEMENT   str::K3 TEXT (e.g. "FA;")
    ///
    /// Station to client: "key::data" or "key::item::data", key = the name of the RadioClient
    /// event the line raises, lowercased: frequency::14074000, button::TX::1,
    /// list::Mode::LSB,USB,..., range::CW Speed::8,50, smeter::S6,6,15 (label,value,max),
    /// mem::NAME::INFO::HZ::MODE::FILTER::CTCSS::DCS::SHIFT::OFFSET, chat::USER::TEXT,
    /// k3_remote_cmd::FA00014074000; and so on; validlogin:: and invalidlogin:: carry no data;
    /// serialcwkeying::0|1 sets RadioClient.HasSerialCwKeying.
    ///
    /// On connect the station sends serverid and version. A right login gets validlogin and the
    /// whole state (lists before their values); a wrong one gets invalidlogin, and the link is
    /// closed. Every accepted setter is applied and echoed to every logged-in client; a rejected
    /// one (unknown name, value not in the list or range) is dropped. str:: answers the sender
    /// through k3_remote_cmd. Heartbeat (uptime) and time go out every 5 s. Pressing TX or TXd
    /// hands the VoIP talk to that user's session ("USER,MD5", as VoipClient sends it);
    /// releasing it gives the talk back to the station's audio.
    /// </summary>
    public class StationServer : IDisposable
    {
        /// <summary>
        /// Runs the data link on loopback TCP beside a VoipServer. One background thread accepts
        /// clients and greets each with serverid and version, a thread per client reads lines and
        /// hands each to Handle under one lock, and a timer broadcasts uptime and UTC time every 5
        /// seconds. Handle classifies each line with Protocol, refuses everything but allowed
        /// commands before login and refuses admin or super commands from anyone. It routes setters
        /// through Set, which checks the value against the state before Update stores it and echoes
        /// it to logged-in users. Pressing TX or TXd switches the VoIP server to that user's
        /// session.
        /// </summary>
        private class User
        {
            public TcpClient Tcp;
            public string Name = "";
            public string Session = "";
            public bool LoggedIn;
        }

        private static readonly string[] K3Modes = { "", "LSB", "USB", "CW", "FM", "AM", "DATA", "CW-R", "", "DATA-R" };
        private static readonly int[,] Bands = { { 160, 1800000, 2000000 }, { 80, 3500000, 4000000 }, { 60, 5330000, 5410000 }, { 40, 7000000, 7300000 }, { 30, 10100000, 10150000 }, { 20, 14000000, 14350000 }, { 17, 18068000, 18168000 }, { 15, 21000000, 21450000 }, { 12, 24890000, 24990000 }, { 10, 28000000, 29700000 }, { 6, 50000000, 54000000 } };

        private readonly object _lock = new object();
        private readonly string _login;
        private readonly List<User> _users = new List<User>();
        private readonly List<string> _memories = new List<string>();
        /// <summary>
        /// The radio exists only as this ordered map of state lines, so a setter changes strings
        /// here and reaches no rig, where the station server commands a real radio.
        /// </summary>
        private readonly OrderedDictionary _state = new OrderedDictionary();
        private readonly DateTime _started = DateTime.Now;
        private int _slots = 2;
        private TcpListener _listener;
        private VoipServer _voip;
        private Timer _heartbeat;

        public StationServer(string user, string password)
        {
            _login = user + "," + RalsaRex.API.md5(password);
            string[] state =
            {
                "radio", "K3", "driver", "Elecraft K3", "serialcwkeying", "0",
                "frequency", "14074000", "frequencyb", "14074000", "band", "20", "smeter", "S6,6,15", "smeterb", "S0,0,15",
                "buttons", "TX,TXd,Test", "button::TX", "0", "button::TXd", "0", "button::Test", "0",
                "dropdowns", "Mode", "list::Mode", "LSB,USB,CW,FM,AM,DATA,CW-R,DATA-R", "dropdown::Mode", "USB",
                "sliders", "CW Speed", "range::CW Speed", "8,50", "slider::CW Speed", "20",
                "messages", "CW,DATA", "message::CW", "", "message::DATA", "",
                "ampenabled", "1", "ampname", "Amp", "ampfrequency", "14074000", "ampbutton::OPER", "0", "ampbutton::PWR", "1",
                "amprange::PowerOut", "0,1500", "ampslider::PowerOut", "0", "ampslider::SWR", "1.0", "ampstatus::Ready", "1",
                "switchenabled", "1", "switchname", "Antennas", "switchbuttons", "Beam,Dipole,Vertical",
                "switchbutton::Beam", "1", "switchbutton::Dipole", "0", "switchbutton::Vertical", "0",
                "radioopen", "1",
            };
            for (int i = 0; i < state.Length; i += 2)
                _state[state[i]] = state[i + 1];
            for (int i = 0; i < 60; i++)
            {
                int hz = 14000000 + i * 5000;
                _memories.Add("Memory " + (i + 1) + "::" + (hz < 14070000 ? "CW" : "Phone") + "::" + hz + "::" + (hz < 14070000 ? "CW" : "USB") + "::NULL::NULL::NULL::NULL::NULL");
            }
        }

        /// <summary>
        /// Usage: Station.exe [dataPort 4525] [voipPort 4526] [user "user"] [password "pass"].
        /// </summary>
        public static void Main(string[] args)
        {
            int dataPort = args.Length > 0 ? int.Parse(args[0]) : 4525;
            int voipPort = args.Length > 1 ? int.Parse(args[1]) : 4526;
            string user = args.Length > 2 ? args[2] : "user";
            string password = args.Length > 3 ? args[3] : "pass";
            using (StationServer station = new StationServer(user, password))
            {
                if (!station.Start(dataPort, voipPort))
                {
                    Console.WriteLine("Station: could not listen on ports " + dataPort + " and " + voipPort);
                    return;
                }
                Console.WriteLine("Station: data on 127.0.0.1:" + dataPort + ", VoIP on " + voipPort + ", login " + user + " / " + password);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public bool Start(int dataPort, int voipPort)
        {
            _voip = new VoipServer(VoipAudioDevice.WaveDeviceType.WaveFunc);
            if (!_voip.Start(voipPort))
                return false;
            try
            {
                _listener = new TcpListener(IPAddress.Loopback, dataPort);
                _listener.Start();
            }
            catch (SocketException)
            {
                _voip.Stop(false);
                return false;
            }
            Thread accept = new Thread(Accept);
            accept.IsBackground = true;
            accept.Start();
            _heartbeat = new Timer(delegate
            {
                TimeSpan up = DateTime.Now - _started;
                lock (_lock)
                {
                    Broadcast("heartbeat::" + (int)up.TotalHours + up.ToString(@"\:mm\:ss"));
                    Broadcast("time::" + DateTime.UtcNow.ToString("HH:mm:ss"));
                }
            }, null, 5000, 5000);
            return true;
        }

        public void Dispose()
        {
            if (_heartbeat != null)
                _heartbeat.Dispose();
            if (_listener != null)
                _listener.Stop();
            lock (_lock)
                foreach (User user in _users)
                    user.Tcp.Close();
            if (_voip != null)
            {
                _voip.Stop(false);
                _voip.Dispose();
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    User user = new User { Tcp = _listener.AcceptTcpClient() };
                    lock (_lock)
                    {
                        _users.Add(user);
                        Send(user, "serverid::Station");
                        Send(user, "version::1.0");
                    }
                    Thread reader = new Thread(delegate() { Read(user); });
                    reader.IsBackground = true;
                    reader.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void Read(User user)
        {
            try
            {
                StreamReader reader = new StreamReader(user.Tcp.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                    lock (_lock)
                        Handle(user, line.Trim('\r', '\n', '\t'));
            }
            catch (Exception)
            {
                // The link was closed.
            }
            lock (_lock)
                _users.Remove(user);
            user.Tcp.Close();
        }

        private void Send(User user, string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
            try
            {
                user.Tcp.GetStream().Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                user.Tcp.Close();
            }
        }

        private void Broadcast(string line)
        {
            foreach (User user in _users)
                if (user.LoggedIn)
                    Send(user, line);
        }

        private void Handle(User user, string command)
        {
            Protocol.CommandType type = Protocol.GetType(command);
            if (!user.LoggedIn && type != Protocol.CommandType.allow)
            {
                Send(user, "error::Please log in first.");
                return;
            }
            if (type == Protocol.CommandType.admin || type == Protocol.CommandType.super)
            {
                Send(user, "auth::Only the station's owner may do that.");
                return;
            }

            switch (Protocol.GetAction(command))
            {
                case Protocol.Action.setlogin:
                    string login = Protocol.GetData(command);
                    if (login != _login)
                    {
                        Send(user, "invalidlogin::");
                        user.Tcp.Close();
                        return;
                    }
                    user.Name = login.Split(',')[0];
                    user.Session = login;
                    user.LoggedIn = true;
                    Send(user, "validlogin::");
                    foreach (DictionaryEntry entry in _state)
                        Send(user, entry.Key + "::" + entry.Value);
                    break;
                case Protocol.Action.exit:
                    user.Tcp.Close();
                    break;
                case Protocol.Action.id:
                    Send(user, "serverid::Station");
                    break;
                case Protocol.Action.version:
                    Send(user, "version::1.0");
                    break;
                case Protocol.Action.setfreq:
                case Protocol.Action.setfreqb:
                case Protocol.Action.setbutn:
                case Protocol.Action.setdpdw:
                case Protocol.Action.setsldr:
                case Protocol.Action.setmsg:
                    Set(user, command.Substring("post::".Length));
                    break;
                case Protocol.Action.setband:
                    for (int b = 0; b < Bands.GetLength(0); b++)
                        if (Bands[b, 0].ToString() == command.Substring("post::band::".Length))
                            Set(user, "frequency::" + Bands[b, 1]);
                    break;
                case Protocol.Action.chat:
                    Broadcast("chat::" + user.Name + "::" + Protocol.GetData(command));
                    break;
                case Protocol.Action.sendstringtoradio:
                    K3(user, command.Substring("str::".Length));
                    break;
                case Protocol.Action.memories:
                    string[] page = Protocol.GetData(command).Split(' ');
                    int start = Numeric.ToInt(page[0]), count = page.Length > 1 ? Numeric.ToInt(page[1]) : 20;
                    Send(user, "memtotal::" + _memories.Count);
                    for (int i = Math.Max(start, 0); i < _memories.Count && i < start + count; i++)
                        Send(user, "mem::" + _memories[i]);
                    break;
                case Protocol.Action.activate_slot:
                    if (_slots > 0)
                        Send(user, "info::Reserved slot activated; " + --_slots + " left.");
                    else
                        Send(user, "error::No reserved slots left.");
                    break;
                default:
                    if (command.StartsWith("post::request-"))
                        Send(user, "info::Request received: " + command.Substring("post::request-".Length) + ".");
                    else if (command.StartsWith("post::ampbutton::") || command.StartsWith("post::switchbutton::"))
                        Set(user, command.Substring("post::".Length));
                    else if (command == "get slotcount")
                        Send(user, "slotcount::" + _slots);
                    else if (command.StartsWith("get "))
                        foreach (DictionaryEntry entry in _state)
                            if (Protocol.GetDataKey((string)entry.Key) == command.Substring(4))
                                Send(user, entry.Key + "::" + entry.Value);
                    break;
            }
        }

        /// <summary>
        /// "kind::value" or "kind::name::value", for a value the state already holds.
        /// </summary>
        private void Set(User user, string setter)
        {
            int i = setter.LastIndexOf("::");
            if (i < 0 || !_state.Contains(setter.Substring(0, i)))
                return;
            string key = setter.Substring(0, i), value = setter.Substring(i + 2);
            string kind = Protocol.GetDataKey(key), name = Protocol.GetDataValue(key);
            long hz = 0;
            int n;
            switch (kind)
            {
                case "frequency":
                case "frequencyb":
                    if (!long.TryParse(value, out hz) || hz <= 0)
                        return;
                    value = hz.ToString();
                    break;
                case "button":
                case "ampbutton":
                case "switchbutton":
                    value = Numeric.FromBool(Numeric.ToBool(value));
                    break;
                case "dropdown":
                    if (!CommaSeparatedValues.Contains((string)_state["list::" + name], value))
                        return;
                    break;
                case "slider":
                    string range = (string)_state["range::" + name];
                    if (!int.TryParse(value, out n) || n < Numeric.ToInt(CommaSeparatedValues.ElementAt(range, 0)) || n > Numeric.ToInt(CommaSeparatedValues.ElementAt(range, 1)))
                        return;
                    value = n.ToString();
                    break;
                case "message":
                    break;
                default:
                    return;
            }

            // One antenna at a time.
            if (kind == "switchbutton" && value == "1")
                foreach (string other in CommaSeparatedValues.Split((string)_state["switchbuttons"]))
                    if ((string)_state["switchbutton::" + other] == "1" && other != name)
                        Update("switchbutton::" + other, "0");
            Update(key, value);
            if (kind == "frequency")
            {
                string band = "";
                for (int b = 0; b < Bands.GetLength(0); b++)
                    if (hz >= Bands[b, 1] && hz <= Bands[b, 2])
                        band = Bands[b, 0].ToString();
                if (band != (string)_state["band"])
                    Update("band", band);
                Update("ampfrequency", value);
            }
            if (kind == "button" && (name == "TX" || name == "TXd"))
            {
                if (value == "1")
                    _voip.RecvAudio(user.Session);
                else
                    _voip.SendAudio();
                Broadcast("transition::TX::" + value);
            }
            Broadcast("lasttuner::" + user.Name);
        }

        private void Update(string key, string value)
        {
            _state[key] = value;
            Broadcast(key + "::" + value);
        }

        /// <summary>
        /// Reads (ID; FA; FB; MD; KS;) are answered from the state, sets (FA..., FB..., MD.,
        /// KS...) go through the setters; other commands are ignored.
        /// </summary>
        private void K3(User user, string text)
        {
            string reply = "";
            foreach (string part in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string command = part.Trim().ToUpper();
                if (command.Length < 2)
                    continue;
                string arg = command.Substring(2);
                switch (command.Substring(0, 2))
                {
                    case "ID":
                        reply += "ID017;";
                        break;
                    case "FA":
                    case "FB":
                        string key = command.StartsWith("FA") ? "frequency" : "frequencyb";
                        if (arg.Length == 0)
                            reply += command + ((string)_state[key]).PadLeft(11, '0') + ";";
                        else
                            Set(user, key + "::" + arg);
                        break;
                    case "MD":
                        if (arg.Length == 0)
                            reply += "MD" + Array.IndexOf(K3Modes, (string)_state["dropdown::Mode"]) + ";";
                        else if (Numeric.ToInt(arg) > 0 && Numeric.ToInt(arg) < K3Modes.Length)
                            Set(user, "dropdown::Mode::" + K3Modes[Numeric.ToInt(arg)]);
                        break;
                    case "KS":
                        if (arg.Length == 0)
                            reply += "KS" + ((string)_state["slider::CW Speed"]).PadLeft(3, '0') + ";";
                        else
                            Set(user, "slider::CW Speed::" + Numeric.ToInt(arg));
                        break;
                }
            }
            if (reply.Length > 0)
                Send(user, "k3_remote_cmd::" + reply);
        }
    }
}
