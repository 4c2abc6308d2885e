/*
 * Wraps one serial port and the K3 driver built on it. The constructor only creates them, Connect
 * opens them through the driver and keeps the text of any failure for GetError, and Close shuts
 * them down. The Frequency, FrequencyB, Dropdown and Slider events are attached straight onto the
 * driver's events, so handlers get the K3 instance as sender. Commands and dropdown checks go to
 * the driver unchanged, and the static helpers convert frequency units and map hertz to an amateur
 * band.
 */
using System;

namespace IXVALIN
{
    /// <summary>
    /// A radio on a local serial port (the remote head), driven by a K3 driver, the only one
    /// there is; its config names SerialPort and SerialRate. Also frequency and band helpers.
    /// </summary>
    public class Radio
    {
        /// <summary>
        /// A unit; a value is its number of hertz.
        /// </summary>
        public enum FreqFormat { Hertz = 1, KiloHertz = 1000, MegaHertz = 1000000, Hz = Hertz, MHz = MegaHertz, HzString = Hertz, KHzString = KiloHertz }

        /// <summary>
        /// Bands[i] spans BandEdges[2i] to BandEdges[2i+1], in MHz with both edges included, so the
        /// edge array must keep two entries per band in the same order.
        /// </summary>
        private static readonly string[] Bands = { "160", "80", "60", "40", "30", "20", "17", "15", "12", "10", "6", "2" };
        private static readonly double[] BandEdges = { 1.8, 2.0, 3.5, 4.0, 5.25, 5.45, 7.0, 7.3, 10.1, 10.15, 14.0, 14.35, 18.068, 18.168, 21.0, 21.45, 24.89, 24.99, 28.0, 29.7, 50.0, 54.0, 144.0, 148.0 };

        private ComPort _port;
        private K3 _driver;
        private string _error = "";

        public event ItemDataEventHandler Button;

        public event ItemDataEventHandler Frequency
        {
            add { _driver.Frequency += value; }
            remove { _driver.Frequency -= value; }
        }

        public event ItemDataEventHandler FrequencyB
        {
            add { _driver.FrequencyB += value; }
            remove { _driver.FrequencyB -= value; }
        }

        public event ItemDataEventHandler Dropdown
        {
            add { _driver.Dropdown += value; }
            remove { _driver.Dropdown -= value; }
        }

        public event ItemDataEventHandler Slider
        {
            add { _driver.Slider += value; }
            remove { _driver.Slider -= value; }
        }

        public Radio(RadioConfig config)
        {
            // The port is created here but not opened; Connect opens it through the driver.
            _port = new ComPort(config.SerialPort, config.SerialBaudRate);
            _driver = new K3(_port);
        }

        public object GetRadioDriver
        {
            get { return _driver; }
        }

        public bool IsConnected
        {
            get { return _port.IsOpen; }
        }

        public bool Connect()
        {
            try
            {
                _driver.Open();
                return true;
            }
            catch (Exception e)
            {
                // The message stays until the next failure, and a later successful Connect does
                // not clear it.
                _error = e.Message;
                return false;
            }
        }

        public string GetError()
        {
            return _error;
        }

        public void Close()
        {
            _driver.Close();
        }

        public void SendStringToComPort(string data)
        {
            _driver.WriteToComport(data);
        }

        public void SetFrequency(string hz)
        {
            _driver.SetFrequency(hz);
        }

        public bool HasDropdown(string name)
        {
            return _driver.HasDropdown(name);
        }

        public bool HasDropdownItem(string name, string value)
        {
            return _driver.HasDropdownItem(name, value);
        }

        public void SetDropdown(string name, string value)
        {
            _driver.SetDropdown(name, value);
        }

        /// <summary>
        /// E.g. (MegaHertz, Hertz, "14.074") -> "14074000"; hertz are whole.
        /// </summary>
        public static string ConvertFreq(FreqFormat from, FreqFormat to, string value)
        {
            // Multiplies by from, rounds to whole hertz, then divides by to, so the result can
            // keep a fraction: (Hertz, KiloHertz, "14074500") gives "14074.5". Text that does not
            // parse counts as 0.
            return (Math.Round(Numeric.ToDouble(value) * (int)from) / (int)to).ToString();
        }

        /// <summary>
        /// The amateur band of a frequency in hertz, in metres ("20"), or "" outside the bands.
        /// </summary>
        public static string GetBandFromFreq(string hz)
        {
            // E.g. "14074000" is 14.074 MHz, which lies within 14.0 to 14.35, so i is 5 and the
            // result is "20".
            double mhz = Numeric.ToDouble(hz) / 1000000;
            for (int i = 0; i < Bands.Length; i++)
                if (mhz >= BandEdges[2 * i] && mhz <= BandEdges[2 * i + 1])
                    return Bands[i];
            return "";
        }
    }
}
