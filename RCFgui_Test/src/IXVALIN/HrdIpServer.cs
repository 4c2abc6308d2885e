using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace IXVALIN
{
    /// <summary>
    /// Emulates the rig-control TCP server of Ham Radio Deluxe, so logging programs read and set
    /// the station's radio through the RadioClient. Before 4.5 a request is a line of text ending
    /// in CR, and so is its answer. From 4.5 on both are frames: four little-endian 32-bit words
    /// (the frame's size, 0x1234ABCD, 0xABCD1234, 0) and the text in UTF-16 ending in a 0 char.
    /// A request may start with a context ("[1] "); names in it write their spaces as '~' or are
    /// put in braces. Setters answer "OK"; the radio's new value comes with the station's echo.
    /// </summary>
    public class HrdIpServer : IDisposable
    {
        public enum EmulateVersion
        {
            v44Below,
            v45Above
        }

        private const uint Magic1 = 0x1234ABCD;
        private const uint Magic2 = 0xABCD1234;

        /// <summary>
        /// A bad request or a failure; the sender is the message.
        /// </summary>
        public event EventHandler Error;

        private RadioClient _radio;
        private EmulateVersion _version;
        private TcpListener _listener = null;
        private volatile bool _running = false;
        private List<TcpClient> _clients = new List<TcpClient>();

        public HrdIpServer(RadioClient radio, EmulateVersion version)
        {
            _radio = radio;
            _version = version;
        }

        public void Start(int port)
        {
            try
            {
                _listener = new TcpListener(IPAddress.Any, port);
                _listener.Start();
            }
            catch (Exception e)
            {
                OnError("HRD IP Server: unable to listen on port " + port + ": " + e.Message);
                return;
            }
            _running = true;
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            _running = false;
            if (_listener != null)
                _listener.Stop();
            lock (_clients)
            {
                foreach (TcpClient client in _clients)
                    client.Close();
                _clients.Clear();
            }
        }

        private void Listen()
        {
            while (_running)
            {
                try
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    lock (_clients)
                        _clients.Add(client);
                    Thread thread = new Thread(() => Serve(client));
                    thread.IsBackground = true;
                    thread.Start();
                }
                catch (Exception)
                {
                }
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    Stream stream = client.GetStream();
                    string request;
                    while (_running && (request = Read(stream)) != null)
                        Write(stream, Answer(request));
                }
            }
            catch (Exception e)
            {
                if (_running)
                    OnError("HRD IP Server: " + e.Message);
            }
            lock (_clients)
                _clients.Remove(client);
        }

        private string Answer(string request)
        {
            string text = Regex.Replace(request.Trim(), @"^\[\d+\]\s*", "");
            string[] words = text.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string command = String.Join(" ", words.Take(2)).ToLower();
            string rest = words.Length > 2 ? words[2] : "";
            string[] args = rest.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            RadioState state = _radio.RadioState;
            string value;
            try
            {
                switch (command)
                {
                    case "get context": return "1";
                    case "get id": return "Ham Radio Deluxe";
                    case "get version": return _version == EmulateVersion.v45Above ? "4.5" : "4.4";
                    case "get radios": return "1:" + state.radio;
                    case "get radio": return state.radio;
                    case "get vfo-count": return _radio.GetFrequencyB().Length > 0 ? "2" : "1";
                    case "get frequency": return _radio.GetFrequency();
                    case "get frequencies": return _radio.GetFrequency() + "-" + _radio.GetFrequencyB();
                    case "set frequency-hz": _radio.SetFrequency(args[0]); return "OK";
                    case "set frequencies-hz": _radio.SetFrequency(args[0]); _radio.SetFrequencyB(args[1]); return "OK";
                    case "get buttons": return _radio.GetButtons();
                    case "get button-select": return _radio.GetButton(Name(rest));
                    case "set button-select": _radio.SetButton(Name(args[0]), args[1]); return "OK";
                    case "get dropdowns": return _radio.GetDropdowns();
                    case "get dropdown-list": return state.list.TryGetValue(Name(rest), out value) ? value : "";
                    case "get dropdown-text": return Name(rest) + ": " + _radio.GetDropdown(Name(rest));
                    case "set dropdown": _radio.SetDropdown(Name(args[0]), Name(args[1])); return "OK";
                    case "get sliders": return _radio.GetSliders();
                    // Sliders are named after the radio: "get slider-range K3 CW~Speed".
                    case "get slider-range": return (state.range.TryGetValue(Name(args[args.Length - 1]), out value) ? value : "0,0") + ",1";
                    case "get slider-pos": return _radio.GetSlider(Name(args[args.Length - 1]));
                    case "set slider-pos": _radio.SetSlider(Name(args[args.Length - 2]), args[args.Length - 1]); return "OK";
                }
            }
            catch (IndexOutOfRangeException)
            {
            }
            OnError("HRD IP Server: bad request \"" + request + "\"");
            return "ERROR";
        }

        private static string Name(string text)
        {
            return text.Trim().Trim('{', '}').Replace('~', ' ');
        }

        /// <summary>
        /// The next request, or null when the client has closed the connection.
        /// </summary>
        private string Read(Stream stream)
        {
            if (_version == EmulateVersion.v44Below)
            {
                List<byte> line = new List<byte>();
                int b;
                while ((b = stream.ReadByte()) != '\r')
                {
                    if (b < 0)
                        return null;
                    if (b != '\n')
                        line.Add((byte)b);
                }
                return Encoding.Default.GetString(line.ToArray());
            }
            byte[] header = ReadBytes(stream, 16);
            if (header == null)
                return null;
            if (BitConverter.ToUInt32(header, 4) != Magic1 || BitConverter.ToUInt32(header, 8) != Magic2)
                throw new InvalidDataException("bad frame from a client");
            byte[] text = ReadBytes(stream, (int)BitConverter.ToUInt32(header, 0) - 16);
            return text == null ? null : Encoding.Unicode.GetString(text).Split('\0')[0];
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return null;
            return buffer;
        }

        private void Write(Stream stream, string text)
        {
            byte[] data;
            if (_version == EmulateVersion.v44Below)
            {
                data = Encoding.Default.GetBytes(text + "\r\n");
            }
            else
            {
                byte[] payload = Encoding.Unicode.GetBytes(text + "\0");
                data = new byte[16 + payload.Length];
                BitConverter.GetBytes(data.Length).CopyTo(data, 0);
                BitConverter.GetBytes(Magic1).CopyTo(data, 4);
                BitConverter.GetBytes(Magic2).CopyTo(data, 8);
                payload.CopyTo(data, 16);
            }
            stream.Write(data, 0, data.Length);
        }

        private void OnError(string message)
        {
            if (Error != null)
                Error(message, EventArgs.Empty);
        }
    }
}
