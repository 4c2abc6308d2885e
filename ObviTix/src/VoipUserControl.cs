/*
 * A Windows Forms control that creates a VoipClient for the WaveFunc device type when constructed
 * and disposes it along with the control. It exposes connection settings and whether that client
 * is connected.
 */
using System.Windows.Forms;

namespace ObviTix
{
    public partial class VoipUserControl : UserControl
    {
        internal VoipClient _client;

        public VoipUserControl()
        {
            InitializeComponent();

            InitializeInternals();
        }


        /// <summary>
        /// The client is disposed only on a managed dispose while components is set, and
        /// InitializeComponent always creates components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                if (_client != null)
                    _client.Dispose();

                components.Dispose();
            }
            base.Dispose(disposing);
        }


        internal void InitializeInternals()
        {
            _client = new VoipClient(VoipAudioDevice.WaveDeviceType.WaveFunc);
        }



        #region "Public properties"

        public string Host { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public bool IsConnected
        {
            get
            {
                return (_client != null && _client.IsConnected);
            }
        }
        #endregion
    }
}
