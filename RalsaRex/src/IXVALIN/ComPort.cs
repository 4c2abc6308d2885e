using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace IXVALIN
{
    /// <summary>
    /// A serial port that raises DataReceived and PinChanged itself (a reader thread and a pin
    /// poll), since SerialPort under Mono raises neither. A pseudo-terminal, which SerialPort can't
    /// open, is read and written as a file.
    /// </summary>
    public class ComPort
    {
        private SerialPort _serial;
        private string _path;
        private Stream _in;
        private Stream _out;
        private List<byte> _rx = new List<byte>();
        private object _writeLock = new object();
        private bool _rts, _cts, _dsr, _cd;

        public event SerialDataReceivedEventHandler DataReceived;
        public event SerialPinChangedEventHandler PinChanged;

        public ComPort(string name, int baud)
        {
            PortName = name;
            _path = DevicePath(name);
            _serial = new SerialPort(_path, baud);
            _serial.ReadTimeout = 200;
        }

        /// <summary>
        /// On Unix a port named without a '/' (e.g. "COM5") is the file of that name in the folder
        /// $RCF_COM_DIR (default /tmp); a path is used as it is.
        /// </summary>
        internal static string DevicePath(string name)
        {
            if (Path.DirectorySeparatorChar == '\\' || name.Contains("/"))
                return name;
            return Path.Combine(Environment.GetEnvironmentVariable("RCF_COM_DIR") ?? "/tmp", name);
        }

        public string PortName { get; private set; }

        public bool IsOpen { get; private set; }

        public void Open()
        {
            try
            {
                _serial.Open();
                _serial.RtsEnable = _rts;
                _in = _out = _serial.BaseStream;
            }
            catch (IOException)
            {
                // A pseudo-terminal has no modem lines, so SerialPort.Open fails on it.
                _in = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                _out = new FileStream(_path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            }
            IsOpen = true;
            new Thread(ReadThread) { IsBackground = true, Name = "ComPort " + PortName }.Start();
            if (_serial.IsOpen)
                new Thread(PinThread) { IsBackground = true, Name = "ComPort pins " + PortName }.Start();
        }

        public void Close()
        {
            IsOpen = false;
            if (_serial.IsOpen)
                _serial.Close();
            else if (_in != null)
            {
                _in.Dispose();
                _out.Dispose();
            }
            lock (_rx)
                Monitor.PulseAll(_rx);
        }

        public void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            lock (_writeLock)
            {
                _out.Write(bytes, 0, bytes.Length);
                _out.Flush();
            }
        }

        /// <summary>
        /// Waits for value and returns the text before it; value is consumed. Throws once the port
        /// is closed.
        /// </summary>
        public string ReadTo(string value)
        {
            lock (_rx)
            {
                while (true)
                {
                    if (!IsOpen)
                        throw new InvalidOperationException("The port is closed.");
                    string text = Encoding.ASCII.GetString(_rx.ToArray());
                    int i = text.IndexOf(value);
                    if (i >= 0)
                    {
                        _rx.RemoveRange(0, i + value.Length);
                        return text.Substring(0, i);
                    }
                    Monitor.Wait(_rx);
                }
            }
        }

        public int BytesToRead
        {
            get { lock (_rx) return _rx.Count; }
        }

        public byte[] ReadAllBytes()
        {
            lock (_rx)
            {
                byte[] bytes = _rx.ToArray();
                _rx.Clear();
                return bytes;
            }
        }

        public bool RtsEnable
        {
            get { return _rts; }
            set
            {
                _rts = value;
                if (_serial.IsOpen)
                    _serial.RtsEnable = value;
            }
        }

        public bool CtsHolding
        {
            get { return _cts; }
        }

        public bool DsrHolding
        {
            get { return _dsr; }
        }

        public bool CDHolding
        {
            get { return _cd; }
        }

        /// <summary>
        /// "73" -> { 0x73 }: two hex digits a byte.
        /// </summary>
        public static byte[] HexStringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        private void ReadThread()
        {
            Stream stream = _in;
            byte[] buffer = new byte[4096];
            while (IsOpen)
            {
                int n;
                try
                {
                    n = stream.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    break;
                }
                if (n <= 0)
                    break;
                lock (_rx)
                {
                    _rx.AddRange(buffer.Take(n));
                    Monitor.PulseAll(_rx);
                }
                // Raised on the thread pool, as SerialPort does, so a handler may wait in ReadTo
                // for the rest of a command.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    SerialDataReceivedEventHandler handler = DataReceived;
                    if (handler != null && IsOpen)
                        handler(this, (SerialDataReceivedEventArgs)NewArgs(typeof(SerialDataReceivedEventArgs), SerialData.Chars));
                });
            }
        }

        private void PinThread()
        {
            try
            {
                while (IsOpen && _serial.IsOpen)
                {
                    UpdatePins(_serial.CtsHolding, _serial.DsrHolding, _serial.CDHolding);
                    Thread.Sleep(10);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Takes the modem lines' state and raises PinChanged for each line that changed.
        /// </summary>
        protected void UpdatePins(bool cts, bool dsr, bool cd)
        {
            List<SerialPinChange> changes = new List<SerialPinChange>();
            if (cts != _cts) changes.Add(SerialPinChange.CtsChanged);
            if (dsr != _dsr) changes.Add(SerialPinChange.DsrChanged);
            if (cd != _cd) changes.Add(SerialPinChange.CDChanged);
            _cts = cts;
            _dsr = dsr;
            _cd = cd;
            foreach (SerialPinChange change in changes)
            {
                SerialPinChangedEventHandler handler = PinChanged;
                if (handler != null)
                    handler(this, (SerialPinChangedEventArgs)NewArgs(typeof(SerialPinChangedEventArgs), change));
            }
        }

        /// <summary>
        /// SerialPort's event args have only an internal constructor.
        /// </summary>
        private static object NewArgs(Type type, object eventType)
        {
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { eventType }, null);
        }
    }
}
