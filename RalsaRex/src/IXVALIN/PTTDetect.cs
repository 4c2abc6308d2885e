using System;
using System.IO.Ports;

namespace IXVALIN
{
    /// <summary>
    /// Watches one modem line of a serial port (a foot switch or a head's PTT): PTTOn when it
    /// rises, PTTOff when it falls, while Enabled.
    /// </summary>
    public class PTTDetect
    {
        public enum PTTPin { CTS, DSR, DCD }

        private ComPort _port;
        private PTTPin _pin;
        private bool _useRts;
        private bool _opened = false;
        private bool _state = false;

        public event EventHandler PTTOn;
        public event EventHandler PTTOff;

        public PTTDetect(ComPort port, PTTPin pin, bool useRts)
        {
            _port = port;
            _pin = pin;
            _useRts = useRts;
            Enabled = true;
        }

        public bool Enabled { get; set; }

        public bool IsStarted { get; private set; }

        public Exception LastException { get; private set; }

        /// <summary>
        /// Opens the port if it is closed and, with useRts, raises RTS to feed the switch.
        /// </summary>
        public bool Start()
        {
            try
            {
                if (!_port.IsOpen)
                {
                    _port.Open();
                    _opened = true;
                }
                if (_useRts)
                    _port.RtsEnable = true;
                _state = Holding();
                _port.PinChanged += new SerialPinChangedEventHandler(_port_PinChanged);
                IsStarted = true;
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// Closes the port only if Start opened it.
        /// </summary>
        public void Stop()
        {
            _port.PinChanged -= new SerialPinChangedEventHandler(_port_PinChanged);
            if (_opened && _port.IsOpen)
                _port.Close();
            _opened = false;
            IsStarted = false;
        }

        private bool Holding()
        {
            switch (_pin)
            {
                case PTTPin.DSR:
                    return _port.DsrHolding;
                case PTTPin.DCD:
                    return _port.CDHolding;
                default:
                    return _port.CtsHolding;
            }
        }

        private void _port_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            bool state = Holding();
            if (state == _state)
                return;
            _state = state;
            EventHandler handler = state ? PTTOn : PTTOff;
            if (Enabled && handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
