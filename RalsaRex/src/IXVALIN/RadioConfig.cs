namespace IXVALIN
{
    /// <summary>
    /// A radio's serial settings, as the CAT emulation and remote head files hold them.
    /// </summary>
    public class RadioConfig : XmlDoc
    {
        public RadioConfig(string path) : base(path)
        {
        }

        public string SerialPort
        {
            get { return GetValue("SerialPort"); }
        }

        public int SerialBaudRate
        {
            get { return GetInt("SerialRate"); }
        }

        public string VirtualSerialPort
        {
            get { return GetValue("VSPort"); }
        }
    }
}
