/*
 * Drives a K3 head over a serial port. Open starts a timer that sends "FA;FB;MD;KS;" every 500 ms,
 * and the receive handler cuts the incoming ASCII into ';'-ended commands. Normally each command
 * goes to Answer, which raises Frequency, FrequencyB, Dropdown or Slider only for values that
 * changed; with K3ZeroMode set, nothing is polled and each command is passed whole to K3_TERM_CMD.
 * The setters write K3 commands straight to the port, and a PTTDetect watches CTS on the same
 * port; Close undoes what Open started.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace IXVALIN
{
    /// <summary>
    /// Driver of a K3 (or K3/0) head on a serial port. It polls the head and reports what its
    /// FA, FB, MD and KS answers change; in K3/0 mode it only frames the head's commands on ';'
    /// and passes each one on through K3_TERM_CMD.
    /// </summary>
    public class K3
    {
        /// <summary>
        /// Mode names by MD digit, as the station names them.
        /// </summary>
        private static readonly string[] Modes = { "", "LSB", "USB", "CW", "FM", "AM", "DATA", "CW-R", "", "DATA-R" };

        private ComPort _port;
        /// <summary>
        /// Holds the text after the last ';' until the rest of the command arrives, since one read
        /// can end in the middle of a command.
        /// </summary>
        private string _buffer = "";
        /// <summary>
        /// The last value seen for each two-letter command, which Answer uses to drop repeats;
        /// locking it also keeps two receive handlers from working on _buffer at once.
        /// </summary>
        private Dictionary<string, string> _last = new Dictionary<string, string>();
        private Timer _pollTimer;

        /// <summary>
        /// Volatile because the timer callback and the receive handler read it on other threads
        /// than the one that sets it.
        /// </summary>
        public volatile bool K3ZeroMode = false;

        public event ItemDataEventHandler K3_TERM_CMD;
        public event ItemDataEventHandler Frequency;
        public event ItemDataEventHandler FrequencyB;
        public event ItemDataEventHandler Dropdown;
        public event ItemDataEventHandler Slider;

        public K3(ComPort port)
        {
            _port = port;
            // Open opens the port before PTTDetect.Start runs, so PTTDetect never counts the port
            // as its own, and its Stop leaves the port for Close to shut.
            PTTDetect = new PTTDetect(port, PTTDetect.PTTPin.CTS, false);
        }

        public PTTDetect PTTDetect { get; private set; }

        public void Open()
        {
            if (!_port.IsOpen)
                _port.Open();
            _port.DataReceived += new SerialDataReceivedEventHandler(_port_DataReceived);
            PTTDetect.Start();
            // Due time 0, so the first poll goes out at once, then every 500 ms.
            _pollTimer = new Timer(Poll, null, 0, 500);
        }

        public void Close()
        {
            if (_pollTimer != null)
                _pollTimer.Dispose();
            PTTDetect.Stop();
            // Removing a newly built delegate works because delegates with the same target and
            // method compare equal.
            _port.DataReceived -= new SerialDataReceivedEventHandler(_port_DataReceived);
            if (_port.IsOpen)
                _port.Close();
        }

        public void WriteToComport(string data)
        {
            if (_port.IsOpen)
                _port.Write(data);
        }

        public void SetFrequency(string hz)
        {
            // Pads to eleven digits, so "14074000" is sent as "FA00014074000;".
            WriteToComport("FA" + hz.PadLeft(11, '0') + ";");
        }

        public bool HasDropdown(string name)
        {
            return name == "Mode";
        }

        public bool HasDropdownItem(string name, string value)
        {
            // Index 0 of Modes is "", so a result above 0 means a real mode name; "CW" gives 3.
            return HasDropdown(name) && value.Length > 0 && Array.IndexOf(Modes, value) > 0;
        }

        public void SetDropdown(string name, string value)
        {
            // E.g. "DATA-R" writes "MD9;".
            if (HasDropdownItem(name, value))
                WriteToComport("MD" + Array.IndexOf(Modes, value) + ";");
        }

        private void Poll(object state)
        {
            // A timer callback must not throw: the port may close under it.
            try
            {
                // With K3ZeroMode set, the timer keeps running but writes nothing.
                if (!K3ZeroMode)
                    WriteToComport("FA;FB;MD;KS;");
            }
            catch (Exception)
            {
            }
        }

        private void _port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            lock (_last)
            {
                _buffer += Encoding.ASCII.GetString(_port.ReadAllBytes());
                int i;
                while ((i = _buffer.IndexOf(';')) >= 0)
                {
                    // The command keeps its ';'. For example, "FA00014074000;" splits into "FA"
                    // and "00014074000", and anything under four characters, such as a bare "FA;",
                    // carries no value and is dropped.
                    string cmd = _buffer.Substring(0, i + 1);
                    _buffer = _buffer.Substring(i + 1);
                    if (K3ZeroMode)
                    {
                        if (K3_TERM_CMD != null)
                            K3_TERM_CMD(this, new ItemDataEventArgs("", cmd));
                    }
                    else if (cmd.Length > 3)
                        Answer(cmd.Substring(0, 2), cmd.Substring(2, cmd.Length - 3));
                }
            }
        }

        /// <summary>
        /// Reports an answer of the head when it differs from its last one.
        /// </summary>
        private void Answer(string command, string value)
        {
            string last;
            // The value is checked before it is stored, so the first answer of each command is
            // reported and an identical repeat is not.
            if (_last.TryGetValue(command, out last) && last == value)
                return;
            _last[command] = value;
            switch (command)
            {
                case "FA":
                    // Leading zeros are dropped, so "00014074000" reports "14074000" and an
                    // all-zero value reports "".
                    Report(Frequency, "", value.TrimStart('0'));
                    break;
                case "FB":
                    Report(FrequencyB, "", value.TrimStart('0'));
                    break;
                case "MD":
                    // Only the first character counts: "3" gives "CW". A non-digit gives -1, and
                    // digits 0 and 8 have empty names, so none of these reports anything.
                    int digit = "0123456789".IndexOf(value[0]);
                    if (digit > 0 && Modes[digit].Length > 0)
                        Report(Dropdown, "Mode", Modes[digit]);
                    break;
                case "KS":
                    // E.g. "KS025;" reports "25" under "CW Speed".
                    Report(Slider, "CW Speed", value.TrimStart('0'));
                    break;
            }
        }

        private void Report(ItemDataEventHandler handler, string item, string data)
        {
            if (handler != null)
                handler(this, new ItemDataEventArgs(item, data));
        }
    }
}
