/*
 * Connects a desktop client to a remote station over a data link and a VOIP link, and attaches
 * local devices to those links: a loopback web server, speech output, an emulated IP server,
 * serial K3 emulators, a remote head, an external PTT input and a paddle. Settings come from small
 * comma-separated text files and XML files in the user data folder, and each property get reads
 * its file again. Run calls Init to build the form, web server, database and both clients, then
 * calls Start to parse a command-line link. ConnectToRemote opens both links, then
 * BeginConnectOtherDevices builds the side devices and passes their opening to a background
 * thread. DisconnectOtherDevices and DisconnectFromRemote undo this, and Stop tears everything
 * down.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Net;
using System.Net.NetworkInformation;

using IXVALIN;
using System.Speech.Synthesis;
using Simple;

using ObviTix;

namespace RCFgui_Test
{
    /// <summary>
    /// Audio Bridge Core, contains the Main Application class
    /// </summary>
    public class MainApp : IDisposable
    {
        /// <summary>
        /// Every path below is built once, when the type is first used, from the folder
        /// Utils.GetUserDataPath returns; a later change to that folder does not move these files.
        /// </summary>
        public static readonly string ConfigScreenFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "screen.txt";
        public static readonly string CWUserDetailsFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "CWdetails.txt";
        public static readonly string CWMacroFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "CWmacros.txt";
        public static readonly string CWSettingsFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "CWsettings.txt";
        public static readonly string LoginFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "login.txt";
        public static readonly string TTSEnabledFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "ttsenabled.txt";
        public static readonly string TTSConfigFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "ttsconfig.txt";
        public static readonly string OnlineXMLFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "online.xml";
        public static readonly string VoipDevicesFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "voip.txt";
        public static readonly string VoipLatencyFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "voip_latency.txt";
        public static readonly string VoxSettingsFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "voxsettings.txt";
        public static readonly string LayoutFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "layout.xml";
        public static readonly string DatabaseFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "Client.db";
        public static readonly string CrashFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "crash_report.txt";
        public static readonly string IpServerFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "ipserver.txt";
        public static readonly string RemoteHeadFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "remotehead.xml";
        public static readonly string ExternalPTTFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "externalptt.xml";
        public static readonly string ExternalKEYFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "externalkey.xml";
        public static readonly string ExternalPADFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "externalpad.xml";
        public static readonly string ExternalCATFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "externalcat.xml";
        public static readonly string FlashDetectedFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "flashdetected.txt";
        public static readonly string SkinPackFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "SkinPack.zip";
        public static readonly string SkinPackUrl = "http://download.skinhost.example/SkinPack.zip";
        /// <summary>
        /// The default skin, its background and the two control files are taken from the
        /// application folder, not user data; SkinFile and SkinBgFile fall back to the first two.
        /// </summary>
        public static readonly string DefaultSkinFile = Utils.GetApplicationPath() + Path.DirectorySeparatorChar + "skin.xml";
        public static readonly string DefaultSkinBg = Utils.GetApplicationPath() + Path.DirectorySeparatorChar + "skin.png";
        /// <summary>
        /// Both folder paths end with a separator, so file names can be appended directly, as
        /// SkinFile and Init do.
        /// </summary>
        public static readonly string SkinFolder = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "Skins" + Path.DirectorySeparatorChar;
        public static readonly string LayoutFolder = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "Layouts" + Path.DirectorySeparatorChar;
        public static readonly string FlashRadioControlFile = Utils.GetApplicationPath() + Path.DirectorySeparatorChar + "FlashRadioControl.swf";
        public static readonly string FlashRotatorControlFile = Utils.GetApplicationPath() + Path.DirectorySeparatorChar + "FlashRotatorControl.swf";

        /// <summary>
        /// Init hands both recorder paths to VoipClient.AudioDevice.
        /// </summary>
        public static readonly string PlayerRecorderFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "player.wav";
        public static readonly string CaptureRecorderFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "capture.wav";

        /// <summary>
        /// Init rewrites this file on each run with two virtual directory lines, mapping / to the
        /// user data folder and /Skins/ to its Skins subfolder, then points the web server at it.
        /// </summary>
        public static readonly string VirtualDirectoriesFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "vdirs.dat";
        public static readonly string VirtualDirectoriesPath = Utils.GetUserDataPath() + Path.DirectorySeparatorChar;

        /// <summary>
        /// Starts at 8080 and is replaced by Init with the port the web server actually listens on;
        /// being static and public, the chosen port can be read without an instance.
        /// </summary>
        public static int WebServerRandomPort = 8080;

        /// <summary>
        /// This class only renames it and wraps it in VirtualK3; with no instance set, the rename
        /// throws inside the CAT emulation try block and the user sees the K3 Emulation error box.
        /// </summary>
        public static RalsaRex.VirtualComPort vport;

        /// <summary>
        /// Guards Start and Stop so each runs its body once per cycle; volatile so a write from one
        /// thread is seen by others at once.
        /// </summary>
        private volatile bool IsRunning = false;

        private string _cOrbId = null;
        /// <summary>
        /// Defaults for a command-line connection; Start overwrites them when the link contains a
        /// host:port part.
        /// </summary>
        public string _cmdHost = "localhost";
        public int _cmdPort = 4525;
        public int _cmdVoipPort = 4526;
        public bool _cmdUnicode = true;

        /// <summary>
        /// Window measured from the moment the remote head is created. During the first five
        /// seconds the client's frequency and mode are pushed to the head. After that, the head's
        /// own changes are sent to the client. This keeps the two from overwriting each other while
        /// the head starts up.
        /// </summary>
        private TimeSpan _remoteHeadSyncTimeout = TimeSpan.FromSeconds(5);
        private DateTime _remoteHeadConnected = DateTime.Now;

        /// <summary>
        /// Set once the debug window has been subscribed to nine RadioClient events, so repeated
        /// connects do not stack handlers; DisconnectFromRemote clears it after removing them.
        /// </summary>
        private bool debugEventsAttached = false;

        /// <summary>
        /// Non-null only when the remote head's driver is exactly of type K3; it then carries the
        /// terminal-command and PTT subscriptions made in BeginConnectOtherDevices and
        /// ConnectToRemoteHeadAndOtherServices.
        /// </summary>
        private K3 _k3ZeroRemoteHead = null;
        /// <summary>
        /// Radio name from RadioClient's most recent Radio event; the sync timer tests whether it
        /// starts with K3, and DisconnectFromRemote empties it.
        /// </summary>
        private string _radioClientRadio = "";
        /// <summary>
        /// Created disarmed on the first Radio event and armed there; K30SyncTimerCallback re-arms
        /// or stops it, and Stop disposes it.
        /// </summary>
        private System.Threading.Timer _syncK30Timer = null;
        /// <summary>
        /// CW speed that the last ZK or YK step started from. A step is skipped while the slider
        /// still reads that value, so a burst of knob events arriving before the slider updates
        /// moves the speed by one, not by many.
        /// </summary>
        private int _lastSetSpeed = 0;
        public static bool K3ZeroAdminMode = false;

        /// <summary>
        /// Background thread that opens the side devices. It is non-null while running, so at most
        /// one is started, and it clears itself when it finishes.
        /// </summary>
        private Thread _connectToOtherServices = null;
        /// <summary>
        /// Keeps the six CwSideTone subscriptions from being added twice across reconnects.
        /// </summary>
        private bool cwSideToneEventsAttached = false;
        /// <summary>
        /// Last main mode seen by RadioClient_Dropdown; it decides when the straight key is enabled
        /// and whether decoded characters go out as DATA text.
        /// </summary>
        private string currMode = "";
        /// <summary>
        /// VOIP volume to restore after paddle keying mutes playback.
        /// </summary>
        private float _previousVol = 0;
        /// <summary>
        /// Set while the paddle's pin handler and mode/button handlers are wired. The pin names
        /// default to DCD for left and DSR for right, and are replaced from the paddle file on
        /// attach.
        /// </summary>
        private bool ExternalPadAttached = false;
        private string leftPadPin = "DCD";
        private string rightPadPin = "DSR";

        /// <summary>
        /// Re-entrancy flags: each turns its disconnect method into a no-op while that method is
        /// already running, and _disconnecting also makes ConnectToRemote return false during a
        /// disconnect.
        /// </summary>
        private bool _disconnectingOtherDevices = false;
        private bool _disconnecting = false;

        #region IDisposable Members

        /// <summary>
        /// Makes Dispose idempotent: only the first call reaches Stop, and only when disposing is
        /// true.
        /// </summary>
        private bool _disposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                if (disposing) { Stop(); }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Checks if the file skin.xml exists in the user skin folder.  If it does, use it, otherwise use our default skin.
        /// </summary>
        public static string SkinFile
        {
            // Checked on every get, so a skin copied into the folder while the program runs is
            // used at the next read; once Init has copied the default into the folder, the first
            // branch is normally taken.
            get
            {
                if (File.Exists(SkinFolder + "skin.xml"))
                    return SkinFolder + "skin.xml";
                else
                    return DefaultSkinFile;
            }
        }

        /// <summary>
        /// Checks if the file skin.png exists in the user skin folder.  If it does, use it, otherwise use our default.
        /// </summary>
        public static string SkinBgFile
        {
            get
            {
                if (File.Exists(SkinFolder + "skin.png"))
                    return SkinFolder + "skin.png";
                else
                    return DefaultSkinBg;
            }
        }

        /// <summary>
        /// Returns true if VOX is enabled
        /// </summary>
        public static bool VoxEnabled
        {
            get
            {
                // The VOX file is one comma-separated line of flag, delay in milliseconds and
                // gain. For example, with 1,800,0.7 VoxDelay returns 800 and VoxGain returns 0.7,
                // and the first field goes to Numeric.ToBool.
                if (File.Exists(VoxSettingsFile))
                    return Numeric.ToBool(File.ReadAllText(VoxSettingsFile).Split(',')[0]);
                else
                    return false;
            }
        }

        /// <summary>
        /// How long to deactivate PTT after VOX detection ends
        /// </summary>
        public static int VoxDelay
        {
            get
            {
                if (File.Exists(VoxSettingsFile))
                {
                    // A missing file, fewer than two fields, or a second field that is not an
                    // integer all give the default of 1000 ms.
                    string[] voxSettings = File.ReadAllText(VoxSettingsFile).Split(',');
                    if (voxSettings.Length > 1)
                    {
                        int noVoxDelay;
                        if (Int32.TryParse(voxSettings[1], out noVoxDelay))
                            return noVoxDelay;
                    }
                }
                return 1000;
            }
        }

        /// <summary>
        /// Gain setting for VOX
        /// </summary>
        public static float VoxGain
        {
            get
            {
                if (File.Exists(VoxSettingsFile))
                {
                    // float.TryParse uses the current culture, so the decimal separator in the
                    // file has to match it; any failure gives 0.5.
                    string[] voxSettings = File.ReadAllText(VoxSettingsFile).Split(',');
                    if (voxSettings.Length > 2)
                    {
                        float voxGain;
                        if (float.TryParse(voxSettings[2], out voxGain))
                            return voxGain;
                    }
                }
                return 0.5f;
            }
        }

        /// <summary>
        /// Returns true if HRD IP Server is enabled
        /// </summary>
        public static bool IpServerEnabled
        {
            get
            {
                // Same layout as the VOX file: first field is the enabled flag, second the port,
                // third the version.
                if (File.Exists(IpServerFile))
                    return Numeric.ToBool(File.ReadAllText(IpServerFile).Split(',')[0]);
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns the port that HRD IP Server is listening on
        /// </summary>
        public static int IpServerPort
        {
            get
            {
                if (File.Exists(IpServerFile))
                {
                    // Numeric.ToInt converts the second field; only a missing file or a line with
                    // one field gives the 7809 default.
                    string[] settings = File.ReadAllText(IpServerFile).Split(',');
                    if (settings.Length > 1)
                        return Numeric.ToInt(settings[1]);
                }
                return 7809;
            }
        }

        /// <summary>
        /// The version of HRD IP Server being emulated
        /// </summary>
        public HrdIpServer.EmulateVersion IpServerVersion
        {
            get
            {
                if (File.Exists(IpServerFile))
                {
                    string[] settings = File.ReadAllText(IpServerFile).Split(',');
                    // A substring test: a third field containing v4, such as v45, selects
                    // v45Above, while a missing third field or one without v4 gives v44Below.
                    // Unlike its neighbours, this property is an instance member.
                    if (settings.Length > 2 && settings[2].Contains("v4"))
                        return HrdIpServer.EmulateVersion.v45Above;
                }
                return HrdIpServer.EmulateVersion.v44Below;
            }
        }

        /// <summary>
        /// Returns true if the remote head is enabled.
        /// </summary>
        public static bool RemoteHeadEnabled
        {
            get
            {
                // Each of these XML-backed properties opens and parses its file on every read, so
                // code that tests several in a row, as BeginConnectOtherDevices does, rereads the
                // file each time.
                if (File.Exists(RemoteHeadFile))
                {
                    XmlDoc doc = new XmlDoc(RemoteHeadFile);
                    return doc.GetBool("EnableRemoteHead");
                }
                else
                    return false;
            }
        }

        public static RadioConfig RemoteHeadConfig
        {
            get
            {
                // Null when the file is absent; BeginConnectOtherDevices builds a Radio from it
                // only after RemoteHeadEnabled has returned true, which requires the file.
                if (File.Exists(RemoteHeadFile))
                    return new RadioConfig(RemoteHeadFile);
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns true if an external PTT device has been configured
        /// </summary>
        public static bool ExternalPTTEnabled
        {
            get
            {
                if (File.Exists(ExternalPTTFile))
                {
                    XmlDoc doc = new XmlDoc(ExternalPTTFile);
                    return doc.GetBool("EnableExternalPTT");
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns true if using the RTS line to turn on PTT
        /// </summary>
        public static bool ExternalPTTUseRTS
        {
            get
            {
                if (File.Exists(ExternalPTTFile))
                {
                    XmlDoc doc = new XmlDoc(ExternalPTTFile);
                    return doc.GetBool("UseRTS");
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns the name of the configured com port for external PTT
        /// </summary>
        public static string ExternalPTTComPort
        {
            get
            {
                if (File.Exists(ExternalPTTFile))
                {
                    XmlDoc doc = new XmlDoc(ExternalPTTFile);
                    return doc.GetValue("SerialPort");
                }
                else
                    return null;
            }
        }

        public static PTTDetect.PTTPin ExternalPTTComPortPin
        {
            get
            {
                if (File.Exists(ExternalPTTFile))
                {
                    XmlDoc doc = new XmlDoc(ExternalPTTFile);
                    // The pin is read from PttPin, falling back to SerialPin when PttPin is empty;
                    // a name other than CTS, DSR or DCD, like a missing file, yields CTS.
                    string pin = doc.GetValue("PttPin");
                    if (pin.Length == 0)
                        pin = doc.GetValue("SerialPin");
                    switch (pin)
                    {
                        case "CTS":
                            return PTTDetect.PTTPin.CTS;
                        case "DSR":
                            return PTTDetect.PTTPin.DSR;
                        case "DCD":
                            return PTTDetect.PTTPin.DCD;
                    }
                }
                return PTTDetect.PTTPin.CTS;
            }
        }

        public static bool ExternalPADEnabled
        {
            get
            {
                if (File.Exists(ExternalPADFile))
                {
                    XmlDoc doc = new XmlDoc(ExternalPADFile);
                    return doc.GetBool("EnableExternalPAD");
                }
                else
                    return false;
            }
        }

        public static bool ExternalPADUseRTS
        {
            get
            {
                if (File.Exists(ExternalPADFile))
                {
                    XmlDoc doc = new XmlDoc(ExternalPADFile);
                    return doc.GetBool("UseRTS");
                }
                else
                    return false;
            }
        }

        public static string ExternalPADComPort
        {
            get
            {
                if (File.Exists(ExternalPADFile))
                {
                    XmlDoc doc = new XmlDoc(ExternalPADFile);
                    return doc.GetValue("SerialPort");
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// LeftPad and RightPad are compared in ExternalPAD_PinChanged as the exact strings DCD,
        /// DSR or CTS; any other value maps that contact to no pin.
        /// </summary>
        public static string ExternalPADLeftPin
        {
            get
            {
                if (File.Exists(ExternalPADFile))
                {
                    XmlDoc doc = new XmlDoc(ExternalPADFile);
                    return doc.GetValue("LeftPad");
                }
                else
                    return null;
            }
        }

        public static string ExternalPADRightPin
        {
            get
            {
                if (File.Exists(ExternalPADFile))
                {
                    XmlDoc doc = new XmlDoc(ExternalPADFile);
                    return doc.GetValue("RightPad");
                }
                else
                    return null;
            }
        }

        public static bool CATEmulationEnabled
        {
            get
            {
                // Read through RadioConfig rather than XmlDoc, the same class
                // BeginConnectOtherDevices uses to get the CAT port names and baud rate.
                if (File.Exists(ExternalCATFile))
                    return new RadioConfig(ExternalCATFile).GetBool("CATEmulationEnabled");
                else
                    return false;
            }
        }

        /// <summary>
        /// A reference to the main UI for the Audio Bridge
        /// </summary>
        public MainForm MainForm { get; private set; }

        /// <summary>
        /// A reference to the SimpleWebServer
        /// </summary>
        public WebServer WebServer { get; private set; }

        /// <summary>
        /// A reference to the TTS
        /// </summary>
        public SpeechEngine TextToSpeech { get; private set; }

        /// <summary>
        /// A reference to the IXVALIN Client that manages the voip bridge
        /// </summary>
        public VoipClient VoipClient { get; private set; }

        /// <summary>
        /// A reference to the IXVALIN Client that manages the data connection.
        /// </summary>
        public RadioClient RadioClient { get; private set; }

        /// <summary>
        /// A reference to the TCP server that emulates HRD IP server
        /// </summary>
        public HrdIpServer HrdIpServer { get; private set; }

        /// <summary>
        /// A reference to the virtual COM port emulator
        /// </summary>
        public VirtualElecraftK3 VirtualK3 { get; private set; }

        /// <summary>
        /// A reference to the physical COM port emulator
        /// </summary>
        public VirtualElecraftK3 EmulateK3 { get; private set; }

        /// <summary>
        /// A reference to a serial port radio, used for a remote head.
        /// </summary>
        public Radio RemoteHead { get; private set; }

        /// <summary>
        /// A reference to the PTT detection class used for the external pusher PTT
        /// </summary>
        public PTTDetect ExternalPTT { get; private set; }

        /// <summary>
        /// A reference to the COM Port used for the external paddle
        /// </summary>
        public ComPort ExternalPAD { get; private set; }

        /// <summary>
        /// A reference to the Database class
        /// </summary>
        public Database Database { get; private set; }

        /// <summary>
        /// The current connection state of the data connection
        /// </summary>
        public bool IsConnected
        {
            // Either link counts: VOIP may outlive a data link that the station closed.
            get { if (RadioClient != null && RadioClient.IsConnected) return true; else if (VoipClient != null) return VoipClient.IsConnected; else return false; }
        }

        /// <summary>
        /// Returns the Orb ID string for this connection
        /// </summary>
        public string ConnectedToOrbId
        {
            get { return _cOrbId; }
        }

        public static string Username
        {
            get
            {
                if (File.Exists(LoginFile))
                {
                    // The login file is username and password separated by a comma; Username is
                    // the first field, or empty when there is no file.
                    return File.ReadAllText(LoginFile).Split(',')[0];
                }
                else
                    return "";
            }
        }

        public static string Password
        {
            get
            {
                if (File.Exists(LoginFile))
                {
                    // The stored second field is not returned as is but passed through
                    // RalsaRex.API.md5; the file is read twice, and a single field or no file
                    // gives an empty string.
                    if (File.ReadAllText(LoginFile).Split(',').Length > 1)
                        return RalsaRex.API.md5(File.ReadAllText(LoginFile).Split(',')[1]);
                }
                return "";
            }
        }

        public static bool DownloadSkinImageFromSkinFile(string skinToCopy, string saveAs)
        {
            // Loading the skin and reading skin/bgimage happen before the try block, so a missing
            // file or element throws to the caller instead of returning false; CDATA markers left
            // in the text are stripped to get the URL.
            XmlDocument doc = new XmlDocument();
            doc.Load(skinToCopy);
            string url = doc["skin"]["bgimage"].InnerText.Replace("<![CDATA[", "").Replace("]]>", "");

            // The download is named after the skin file: for a skin path ending in Blue.xml, the
            // raw image is saved as Blue.image in SkinFolder.
            int slashpos = skinToCopy.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            string imageName = skinToCopy.Substring(slashpos + 1);
            int dotpos = imageName.LastIndexOf('.');
            imageName = imageName.Substring(0, dotpos) + ".image";

            string[] content = null;
            try
            {
                using (WebClient client = new WebClient())
                {
                    // The Content-Type header is read from this WebClient right after the
                    // download, before the client is disposed.
                    client.DownloadFile(url, SkinFolder + imageName);
                    if (client.ResponseHeaders.AllKeys.Contains("Content-Type"))
                        content = client.ResponseHeaders.GetValues("Content-Type");
                }
                // The download is decoded through System.Drawing and saved as PNG at saveAs,
                // whatever its format was; the using block releases the file lock Image.FromFile
                // holds, so the raw file can be copied and deleted below.
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(SkinFolder + imageName))
                {
                    image.Save(saveAs, System.Drawing.Imaging.ImageFormat.Png);
                }
                // With a Content-Type, the raw file is kept as a copy with a matching extension
                // and the extensionless file is deleted; image/jpeg, for example, gives
                // Blue.image.jpg. Without the header, the .image file stays.
                if (content != null)
                {
                    if (content[0].Contains("jpeg") || content[0].Contains("jpg"))
                    {
                        File.Copy(SkinFolder + imageName, SkinFolder + imageName + ".jpg", true);
                    }
                    if (content[0].Contains("png"))
                    {
                        File.Copy(SkinFolder + imageName, SkinFolder + imageName + ".png", true);
                    }
                    if (content[0].Contains("gif"))
                    {
                        File.Copy(SkinFolder + imageName, SkinFolder + imageName + ".gif", true);
                    }
                    if (content[0].Contains("bmp"))
                    {
                        File.Copy(SkinFolder + imageName, SkinFolder + imageName + ".bmp", true);
                    }
                    File.Delete(SkinFolder + imageName);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Hands the fifth comma-separated field of the VOIP devices file to Numeric.ToBool; a
        /// missing file or fewer than five fields means WaveOut is used.
        /// </summary>
        private bool IsUsingDirectSound()
        {
            if (File.Exists(VoipDevicesFile))
            {
                string[] voipSettings = File.ReadAllText(VoipDevicesFile).Split(',');
                int counter = 0;
                foreach (string setting in voipSettings)
                {
                    switch (counter)
                    {
                        case 4:
                            return Numeric.ToBool(setting);
                    }
                    counter++;
                }
            }
            return false;
        }

        /// <summary>
        /// Handlers that touch the UI or show a message test this first, so before the form has
        /// been created and shown, and once it starts closing, voice and database events are
        /// ignored.
        /// </summary>
        private bool IsSafeToInvoke
        {
            get
            {
                return MainForm != null && !MainForm.IsDisposed && !MainForm.Disposing && MainForm.IsHandleCreated && MainForm.Created && MainForm.Visible;
            }
        }

        /// <summary>
        /// Create an instance of the MainApp class
        /// </summary>
        public MainApp()
        {
        }

        /// <summary>
        /// Only TCP listeners are examined: a port held by an outgoing connection or by UDP counts
        /// as free, and another process can still take the port before the web server binds it.
        /// </summary>
        public static bool IsPortAvailable(int port)
        {
            bool result = true;
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] conns = ipGlobalProperties.GetActiveTcpListeners();
            foreach (IPEndPoint endpoint in conns)
            {
                if (endpoint.Port == port)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        public void Init()
        {
            // Created first so later steps and handlers that go through MainForm find it; it is
            // not shown here.
            MainForm = new MainForm();

            // Port 8080 is tried first. If it is taken, a random port from 1024 to 8999 is picked,
            // because the upper bound of Next is exclusive. Only active TCP listeners are checked.
            // One generator serves every try, so a taken port is not drawn again and again.
            WebServerRandomPort = 8080;
            Random random = new Random();
            while (!IsPortAvailable(WebServerRandomPort))
                WebServerRandomPort = random.Next(1024, 9000);

            WebServer = new WebServer(WebServerRandomPort, IPAddress.Loopback);
            File.WriteAllText(VirtualDirectoriesFile, "/;" + VirtualDirectoriesPath + Environment.NewLine + "/Skins/;" + VirtualDirectoriesPath + "Skins\\" + Environment.NewLine);
            WebServer.VirtualDirectoriesFilePath = VirtualDirectoriesFile;

            // An exit request from AutoUpdate is turned into closing the main form.
            AutoUpdate.ExitRequest += new EventHandler(AutoUpdate_ExitRequest);

            // Seeds the user skin folder with the default skin and background; the copies happen
            // only when the files are missing, so later runs keep the user's versions.
            if (!Directory.Exists(SkinFolder)) Directory.CreateDirectory(SkinFolder);
            if (!File.Exists(SkinFolder + "skin.xml"))
                File.Copy(DefaultSkinFile, SkinFolder + "skin.xml");
            if (!File.Exists(SkinFolder + "skin.png"))
                File.Copy(DefaultSkinBg, SkinFolder + "skin.png");
            // Default layouts are copied only when the layout folder does not exist yet, from a
            // DefaultLayouts folder resolved against the current working directory; if creating
            // the folder fails, nothing is copied and the check runs again at the next start.
            if (!Directory.Exists(LayoutFolder))
            {
                DirectoryInfo source, destination;

                try
                {
                    Directory.CreateDirectory(LayoutFolder);
                    source = new DirectoryInfo(@"DefaultLayouts");
                    destination = new DirectoryInfo(LayoutFolder);
                }
                catch (Exception)
                {
                    source = null;
                    destination = null;
                }
                if (source != null && destination != null)
                    CopyFiles(source, destination, "*.xml", false);
            }

            // Seeds the user copy of Client.db.sql from the working directory only when no copy
            // exists beside the database file.
            if (!File.Exists(DatabaseFile + ".sql") && File.Exists("Client.db.sql"))
                File.Copy("Client.db.sql", DatabaseFile + ".sql");
            Database = new Database();
            // SettingsDatabase.DB is set before Load, so the settings read in
            // ConnectToRemoteHeadAndOtherServices go through this same instance.
            SettingsDatabase.DB = Database;

            // Subscribed before Load; during Init the form is not shown yet, so IsSafeToInvoke is
            // false and an update raised by this Load shows no message.
            Database.Updated += new EventHandler(Database_Updated);
            Database.Load();

            // Speech output is tried only on Win32, and a failure to construct it is swallowed,
            // leaving TextToSpeech null; Stop checks for that.
            if (Utils.IsWin32())
            {
                try
                {
                    TextToSpeech = new SpeechEngine();
                    TextToSpeech.App = this;
                }
                catch (Exception)
                {
                }
            }

            // The wave API and VOX settings are read once here, so later edits to those files take
            // effect at the next Init; only the JH09 terminal command changes VoiceDetection while
            // running.
            VoipClient = new VoipClient(IsUsingDirectSound() ? VoipAudioDevice.WaveDeviceType.DirectSound : VoipAudioDevice.WaveDeviceType.WaveOut);
            VoipClient.AudioDevice.PlayerRecorderFile = PlayerRecorderFile;
            VoipClient.AudioDevice.CaptureRecorderFile = CaptureRecorderFile;
            VoipClient.AudioDevice.VoiceDetection = VoxEnabled;
            VoipClient.AudioDevice.VoiceGain = VoxGain;
            VoipClient.AudioDevice.VoiceDelay = VoxDelay;
            VoipClient.AudioDevice.VoiceDetected += new EventHandler(AudioDevice_VoiceDetected);
            VoipClient.AudioDevice.VoiceEnded += new EventHandler(AudioDevice_VoiceEnded);

            // The Radio event drives the remote head sync timer, and K3_REMOTE_CMD forwards radio
            // commands to a K3 remote head.
            RadioClient = new RadioClient();
            RadioClient.Radio += new ItemDataEventHandler(RadioClient_Radio);
            RadioClient.K3_REMOTE_CMD += new ItemDataEventHandler(RadioClient_K3_REMOTE_CMD);
        }

        private void AutoUpdate_ExitRequest(object sender, EventArgs e)
        {
            MainForm.CloseThreadSafe();
        }

        /// <summary>
        /// Releases transmit when voice stops, preferring the TXd button over TX when the radio
        /// lists both; it sets the button to 0 without checking its current state.
        /// </summary>
        private void AudioDevice_VoiceEnded(object sender, EventArgs e)
        {
            if (IsSafeToInvoke)
            {
                if (RadioClient != null && RadioClient.IsConnected)
                {
                    if (CommaSeparatedValues.Contains(RadioClient.RadioState.buttons, "TXd"))
                    {
                        RadioClient.SetButton("TXd", "0");
                    }
                    else if (CommaSeparatedValues.Contains(RadioClient.RadioState.buttons, "TX"))
                    {
                        RadioClient.SetButton("TX", "0");
                    }
                }
            }
        }

        private void AudioDevice_VoiceDetected(object sender, EventArgs e)
        {
            if (IsSafeToInvoke)
            {
                if (RadioClient != null && RadioClient.IsConnected)
                {
                    // Voice keys transmit only when the current mode contains SB, AM, DV or FM, or
                    // when the radio reports no mode at all; in a mode named CW, for example,
                    // detection does nothing. A button already at 1 is not set again.
                    if (!(!RadioClient.GetDropdown("Mode").Contains("SB") && !RadioClient.GetDropdown("Mode").Contains("AM") && !RadioClient.GetDropdown("Mode").Contains("DV") && !RadioClient.GetDropdown("Mode").Contains("FM")) || RadioClient.GetDropdown("Mode").Length == 0)
                    {
                        if (CommaSeparatedValues.Contains(RadioClient.RadioState.buttons, "TXd") && RadioClient.RadioState.button["TXd"] != "1")
                        {
                            RadioClient.SetButton("TXd", "1");
                        }
                        else if (CommaSeparatedValues.Contains(RadioClient.RadioState.buttons, "TX") && RadioClient.RadioState.button["TX"] != "1")
                        {
                            RadioClient.SetButton("TX", "1");
                        }
                    }
                }
            }
        }

        private void Database_Updated(object sender, EventArgs e)
        {
            if (IsSafeToInvoke)
            {
                MessageBox.Show("Database updated to latest revision.");
            }
        }

        private void Start(string[] args)
        {
            // IsRunning makes Start run once until Stop clears it.
            if (!IsRunning)
            {
                IsRunning = true;

                // The form is given this instance before any command-line flags are set on it.
                MainForm.Init(this);
                
                if (args.Length != 0)
                {
                    string cmd = args[0].Substring("rcforb://".Length).TrimEnd('/');
                    if (cmd.Split(':').Length > 1)
                    {
                        _cmdHost = cmd.Split(':')[0].TrimEnd('/');
                        if (cmd.Split(':').Length > 1)
                            if (!Int32.TryParse(cmd.Split(':')[1].Split(',')[0].Split('/')[0].TrimEnd('/'), out _cmdPort))
                                _cmdPort = 4525;
                        if (cmd.Split(',').Length > 1)
                            if (!Int32.TryParse(cmd.Split(',')[1].Split('/')[0].TrimEnd('/'), out _cmdVoipPort))
                                _cmdVoipPort = 4526;
                        _cmdUnicode = true;
                        if (cmd.ToLower().Contains("false"))
                            _cmdUnicode = false;
                        // A lookup name is taken only when there are at least two slashes, so
                        // host:5000,5001/Name, with one slash, sets no name.
                        if (cmd.Split('/').Length > 2)
                            MainForm.RemoteToLookup = Uri.UnescapeDataString(cmd.Substring(cmd.LastIndexOf('/')).TrimStart('/').Trim());
                        MainForm.ConnectFromCommandLine = true;
                    }
                    else
                    {
                        // Without a colon, the whole text is a lookup key. A plain integer is
                        // passed on in normalised form, so 0042 becomes 42; anything else is
                        // HTML-decoded and then URL-unescaped.
                        int orbId;
                        if (Int32.TryParse(cmd, out orbId))
                        {
                            MainForm.RemoteToLookup = orbId.ToString();
                        }
                        else
                        {
                            MainForm.RemoteToLookup = Uri.UnescapeDataString(WebUtility.HtmlDecode(cmd));
                        }

                        MainForm.ConnectByRemoteLookup = true;
                    }
                }
            }
        }

        public Form Run(string[] args)
        {
            // Init has to come before Start, because Start calls MainForm.Init on the form Init
            // created; the form is returned for the caller to run.
            Init();
            Start(args);

            return MainForm;
        }
        
        public void Stop()
        {
            // Only a started instance is torn down; Dispose also reaches here, and a second call
            // does nothing.
            if (IsRunning)
            {
                IsRunning = false;

                // The web server closes first, then the sync timer is stopped and disposed so no
                // new tick starts once the remote head is gone.
                WebServer.Close();

                if (_syncK30Timer != null)
                {
                    _syncK30Timer.Change(Timeout.Infinite, Timeout.Infinite);
                    _syncK30Timer.Dispose();
                    _syncK30Timer = null;
                }

                if (TextToSpeech != null)
                {
                    TextToSpeech.Dispose();
                    TextToSpeech = null;
                }

                // Exceptions from disconnecting are swallowed so the side tone and oscillator are
                // still stopped and released afterwards.
                try
                {
                    DisconnectFromRemote();
                }
                catch (Exception)
                {
                }

                CwSideTone.StopSideToneGeneration();
                SineWaveOscillator.StopSineWave();
                SineWaveOscillator.Dispose();
            }
        }

        public bool ConnectToRemote(string host, int dataPort, int voipPort, bool unicode)
        {
            // Refused while DisconnectFromRemote is running, and when either client is absent
            // because Init has not run.
            if (!_disconnecting)
            {
                if (RadioClient != null && VoipClient != null)
                {
                    // Side devices are released and both links dropped before connecting, so a
                    // reconnect to another station starts without leftover devices.
                    DisconnectOtherDevices();

                    if (VoipClient.IsConnected) VoipClient.Disconnect();
                    if (RadioClient.IsConnected) RadioClient.Disconnect();

                    if (!debugEventsAttached)
                    {
                        RadioClient.Frequency += new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.FrequencyB += new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Button += new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Dropdown += new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.List += new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Slider += new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Range += new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Message += new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Status += new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        debugEventsAttached = true;
                    }
                    
                    RadioClient.UnicodeDataStream = unicode;

                    // Detached first, so repeated connects keep one subscription.
                    RadioClient.Buttons -= RadioClient_Buttons;
                    RadioClient.Buttons += RadioClient_Buttons;

                    if (!RadioClient.Connect(host, dataPort))
                        return false;

                    // VOIP is attempted only when voipPort is above 13, and its result is not
                    // checked, so the method reports success as soon as the data link is up.
                    if (voipPort > 13)
                    {
                        // Credentials are copied only when VOIP is not yet connected and a login
                        // file exists.
                        if (VoipClient != null && !VoipClient.IsConnected && File.Exists(LoginFile))
                        {
                            VoipClient.Username = Username;
                            VoipClient.Password = Password;
                        }
                        VoipClient.Connect(host, voipPort);
                        // Taken as the volume to restore after paddle muting.
                        _previousVol = MainForm.VoipControl.Volume;
                    }

                    // Side devices are built only after the data link is up, because they
                    // subscribe to RadioClient and several of them relay its state.
                    BeginConnectOtherDevices();

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Passes e.Data unchanged to SetAllowedButtons on each K3 emulator that exists; an
        /// emulator created later receives the list only at the next Buttons event.
        /// </summary>
        private void RadioClient_Buttons(object sender, ItemDataEventArgs e)
        {
            if (VirtualK3 != null)
                VirtualK3.SetAllowedButtons(e.Data);
            if (EmulateK3 != null)
                EmulateK3.SetAllowedButtons(e.Data);
        }

        /// <summary>
        /// Each Radio event records the radio name and, when a remote head is configured, rearms
        /// the sync timer to fire after one second and then every second.
        /// </summary>
        private void RadioClient_Radio(object sender, ItemDataEventArgs e)
        {
            if (_syncK30Timer == null)
                _syncK30Timer = new System.Threading.Timer(new TimerCallback(K30SyncTimerCallback), null, Timeout.Infinite, Timeout.Infinite);
            _radioClientRadio = e.Data;
            if (RemoteHeadEnabled)
                _syncK30Timer.Change(1000, 1000);
        }

        /// <summary>
        /// Runs on a thread-pool thread until the remote head has been synced once. It acts when
        /// the remote head is on, the data link is up, a K3 driver exists and the radio name starts
        /// with K3. Then, if the head is connected, it sends RRR; to the radio and stops the timer.
        /// If the head is not connected, or no K3 driver exists yet, it retries every 500 ms. In
        /// every other case the timer stops until the next Radio event.
        /// </summary>
        private void K30SyncTimerCallback(Object t)
        {
            // Stop and a disconnect null these fields on their own threads while a tick may be
            // running here, so the tick reads each once; a timer that Stop has disposed throws on
            // Change, and the tick then ends.
            System.Threading.Timer syncTimer = _syncK30Timer;
            K3 k3ZeroRemoteHead = _k3ZeroRemoteHead;
            Radio remoteHead = RemoteHead;
            if (syncTimer == null) return;
            try
            {
                if (RemoteHeadEnabled && RadioClient != null && RadioClient.IsConnected)
                {
                    if (k3ZeroRemoteHead != null)
                    {
                        // K3ZeroMode follows the radio name on every tick, so a radio whose name
                        // does not start with K3 turns it off.
                        k3ZeroRemoteHead.K3ZeroMode = _radioClientRadio.StartsWith("K3");

                        if (_radioClientRadio.StartsWith("K3"))
                        {
                            if (remoteHead != null && remoteHead.IsConnected)
                            {
                                if (RadioClient != null && RadioClient.IsConnected) RadioClient.SendK3TermCmd("RRR;");
                            }
                            else
                            {
                                syncTimer.Change(500, 500);
                                return;
                            }
                        }
                    }
                    else
                    {
                        syncTimer.Change(500, 500);
                        return;
                    }
                }

                syncTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Handles terminal commands arriving from a K3 remote head. Each one is logged, and the
        /// rest of the handling needs the data link. WG sets the VOIP volume slider and WH is
        /// dropped. ZK and YK step the CW speed or mic gain, and JH09 toggles VOX. Anything else is
        /// forwarded to the radio unchanged.
        /// </summary>
        private void _k3ZeroRemoteHead_K3_TERM_CMD(object sender, ItemDataEventArgs e)
        {
            if (MainForm != null && MainForm._debugWindow != null) MainForm._debugWindow.AppendLog(e.Data);

            if (RadioClient != null && RadioClient.IsConnected)
            {
                if (e.Data.StartsWith("WG"))
                {
                    // The text between WG and the semicolon becomes bytes, and the first byte is
                    // scaled so that 230 is full volume: 115 gives 0.5, 230 or more gives 1.0, and
                    // 0 to 2 fall below 0.01 and give silence.
                    byte[] bytes = ComPort.HexStringToByteArray(e.Data.Substring(2).TrimEnd(';'));
                    float level = (float)Math.Min(bytes[0] / 230.0, 1.0);
                    if (level < 0.01) level = 0;
                    MainForm.VoipControl.UpdateVolumeSliderPos(level);
                }
                else if (e.Data.StartsWith("WH"))
                {
                }
                else if (e.Data.StartsWith("ZK"))
                {
                    // In admin mode the knob command goes to the radio as is. Otherwise ZK raises
                    // the CW speed by one, up to 50, in CW modes, and moves the mic slider up two
                    // ticks in other modes.
                    if (K3ZeroAdminMode)
                    {
                        RadioClient.SendK3TermCmd(e.Data);
                    }
                    else
                    {
                        if (RadioClient.GetDropdown("Mode").Contains("CW"))
                        {
                            // int.Parse throws if the slider text is not an integer. Repeat guard
                            // example: a reading of 20 sets 21 and remembers 20; another ZK that
                            // still reads 20 is ignored, and once the slider reads 21 the next ZK
                            // sets 22.
                            int speed = int.Parse(RadioClient.GetSlider("CW Speed"));
                            if (speed < 50 && speed != _lastSetSpeed)
                            {
                                _lastSetSpeed = speed;
                                RadioClient.SetSlider("CW Speed", (_lastSetSpeed + 1).ToString());
                            }
                        }
                        else
                        {
                            MainForm.VoipControl.TickMicSliderPosUp();
                            MainForm.VoipControl.TickMicSliderPosUp();
                        }
                    }
                }
                else if (e.Data.StartsWith("YK"))
                {
                    // Mirror of ZK: YK lowers the CW speed by one, to no less than 8, or moves the
                    // mic slider down two ticks, with the same repeat guard.
                    if (K3ZeroAdminMode)
                    {
                        RadioClient.SendK3TermCmd(e.Data);
                    }
                    else
                    {
                        if (RadioClient.GetDropdown("Mode").Contains("CW"))
                        {
                            int speed = int.Parse(RadioClient.GetSlider("CW Speed"));
                            if (speed > 8 && speed != _lastSetSpeed)
                            {
                                _lastSetSpeed = speed;
                                RadioClient.SetSlider("CW Speed", (_lastSetSpeed - 1).ToString());
                            }
                        }
                        else
                        {
                            MainForm.VoipControl.TickMicSliderPosDwn();
                            MainForm.VoipControl.TickMicSliderPosDwn();
                        }
                    }
                }
                else if (e.Data.StartsWith("JH09"))
                {
                    // Fixed DB command sequences are sent to the radio in this order around the
                    // toggle; the set sent after the toggle depends on whether VOX is now on.
                    RadioClient.SendK3TermCmd("DBV;");
                    RadioClient.SendK3TermCmd("DBO;");
                    RadioClient.SendK3TermCmd("DBX;");
                    RadioClient.SendK3TermCmd("DB ;");

                    // Toggles VOX on the live audio device only; the VOX file is unchanged, so the
                    // next Init restores the saved setting.
                    VoipClient.AudioDevice.VoiceDetection = !VoipClient.AudioDevice.VoiceDetection;
                    MainForm.VoipControl.UpdateVoxButton();

                    if (VoipClient.AudioDevice.VoiceDetection)
                    {
                        RadioClient.SendK3TermCmd("DB ;");
                        RadioClient.SendK3TermCmd("DBO;");
                        RadioClient.SendK3TermCmd("DBN;");
                    }
                    else
                    {
                        RadioClient.SendK3TermCmd("DBO;");                        
                        RadioClient.SendK3TermCmd("DBF;");
                        RadioClient.SendK3TermCmd("DBF;");
                    }
                }
                else
                {
                    RadioClient.SendK3TermCmd(e.Data);
                }
            }
        }

        private void RadioClient_K3_REMOTE_CMD(object sender, ItemDataEventArgs e)
        {
            // Radio commands reach the head only when its driver's runtime type is exactly K3, and
            // the string is written to the head's serial port unchanged.
            if (RemoteHead != null && RemoteHead.IsConnected && RemoteHead.GetRadioDriver.GetType() == typeof(K3))
                RemoteHead.SendStringToComPort(e.Data);
        }

        private void RemoteHead_Slider(object sender, ItemDataEventArgs e)
        {
            // Head-to-client handlers act only after five seconds have passed since the head was
            // created, and only for sliders, dropdown items and buttons the radio actually has, so
            // a head with different controls cannot set unknown ones.
            if (DateTime.Now - _remoteHeadConnected > _remoteHeadSyncTimeout)
                if (RadioClient != null && RadioClient.IsConnected && RadioClient.RadioState.HasSlider(e.Item) && RadioClient.RadioState.HasSliderValue(e.Item, e.Data))
                    RadioClient.SetSlider(e.Item, e.Data);
        }

        private void RemoteHead_Dropdown(object sender, ItemDataEventArgs e)
        {
            if (DateTime.Now - _remoteHeadConnected > _remoteHeadSyncTimeout)
                if (RadioClient != null && RadioClient.IsConnected && RadioClient.RadioState.HasDropdown(e.Item) && RadioClient.RadioState.HasDropdownItem(e.Item, e.Data))
                    RadioClient.SetDropdown(e.Item, e.Data);
        }

        private void RemoteHead_Button(object sender, ItemDataEventArgs e)
        {
            if (DateTime.Now - _remoteHeadConnected > _remoteHeadSyncTimeout)
                if (RadioClient != null && RadioClient.IsConnected && RadioClient.RadioState.HasButton(e.Item))
                    RadioClient.SetButton(e.Item, e.Data);
        }

        private void RemoteHead_FrequencyB(object sender, ItemDataEventArgs e)
        {
            if (DateTime.Now - _remoteHeadConnected > _remoteHeadSyncTimeout)
                if (RadioClient != null && RadioClient.IsConnected)
                    RadioClient.SetFrequencyB(e.Data);
        }

        /// <summary>
        /// Frequencies from the head are checked only against the link state and the five-second
        /// window, not against the radio's capabilities.
        /// </summary>
        private void RemoteHead_Frequency(object sender, ItemDataEventArgs e)
        {
            if (DateTime.Now - _remoteHeadConnected > _remoteHeadSyncTimeout)
                if (RadioClient != null && RadioClient.IsConnected)
                    RadioClient.SetFrequency(e.Data);
        }

        /// <summary>
        /// Shared by the external PTT device and the K3 head's PTT detector. Like the VOX handlers
        /// it prefers TXd over TX, but it has no form check, so it works while the form is hidden.
        /// </summary>
        private void ExternalPTT_PTTOff(object sender, EventArgs e)
        {
            if (RadioClient != null && RadioClient.IsConnected)
            {
                if (CommaSeparatedValues.Contains(RadioClient.RadioState.buttons, "TXd"))
                {
                    RadioClient.SetButton("TXd", "0");
                }
                else if (CommaSeparatedValues.Contains(RadioClient.RadioState.buttons, "TX"))
                {
                    RadioClient.SetButton("TX", "0");
                }
            }
        }

        private void ExternalPTT_PTTOn(object sender, EventArgs e)
        {
            if (RadioClient != null && RadioClient.IsConnected)
            {
                if (CommaSeparatedValues.Contains(RadioClient.RadioState.buttons, "TXd") && RadioClient.RadioState.button["TXd"] != "1")
                {
                    RadioClient.SetButton("TXd", "1");
                }
                else if (CommaSeparatedValues.Contains(RadioClient.RadioState.buttons, "TX") && RadioClient.RadioState.button["TX"] != "1")
                {
                    RadioClient.SetButton("TX", "1");
                }
            }
        }

        /// <summary>
        /// Starts at most one opening thread; a call while one is alive does nothing, and no second
        /// online log is made. The thread opens the remote head, both K3 emulators, the PTT
        /// detector and the paddle, reports failures by message box, and applies side-tone
        /// settings. The online log call runs on the calling thread right after the thread starts.
        /// </summary>
        private void ConnectToRemoteHeadAndOtherServices()
        {
            if (_connectToOtherServices == null)
            {
                _connectToOtherServices = new Thread(() =>
                {
                    try
                    {
                        // Side-tone output follows the VOIP playback device and wave API; a
                        // latency under 100 ms selects the low-latency side tone, so 80 ms does
                        // and 150 ms does not.
                        string playBackDevice = MainForm.VoipControl.GetLastPlaybackDevice();
                        SineWaveOscillator.UseDirectSound = VoipClient.AudioDevice.WaveType == VoipAudioDevice.WaveDeviceType.DirectSound;
                        SineWaveOscillator.PlaybackDevice = VoipAudioDevice.GetDirectSoundDevice(playBackDevice);
                        SineWaveOscillator.DeviceNumber = VoipAudioDevice.GetWaveOutDevice(playBackDevice);
                        TimeSpan latency = VoipClient.DesiredDeviceLatency;
                        SineWaveOscillator.LowLatencySideTone = latency.TotalMilliseconds < 100;

                        _previousVol = MainForm.VoipControl.Volume;
                        if (!cwSideToneEventsAttached)
                        {
                            CwSideTone.ElementSent += new EventHandler(CwSideTone_ElementSent);
                            CwSideTone.BeginPaddle += new EventHandler(CwSideTone_BeginPaddle);
                            CwSideTone.EndPaddle += new EventHandler(CwSideTone_EndPaddle);
                            CwSideTone.StringDecoded += new EventHandler(CwSideTone_StringDecoded);
                            CwSideTone.KeyOn += new EventHandler(CwSideTone_KeyOn);
                            CwSideTone.KeyOff += new EventHandler(CwSideTone_KeyOff);
                            cwSideToneEventsAttached = true;
                        }

                        // PTT from a K3 head goes to the same handlers as the external PTT device;
                        // a failed head connect is reported together with the head's error text.
                        if (RemoteHead != null)
                        {
                            if (_k3ZeroRemoteHead != null)
                            {
                                _k3ZeroRemoteHead.PTTDetect.PTTOn += new EventHandler(ExternalPTT_PTTOn);
                                _k3ZeroRemoteHead.PTTDetect.PTTOff += new EventHandler(ExternalPTT_PTTOff);
                            }

                            if (!RemoteHead.Connect())
                            {
                                ShowMessboxSafe("Remote Head Error", "Unable to connect to Remote Head. " + Environment.NewLine + Environment.NewLine + RemoteHead.GetError());
                            }
                        }
                        if (EmulateK3 != null)
                        {
                            try
                            {
                                EmulateK3.Connect();
                            }
                            catch (Exception e)
                            {
                                ShowMessboxSafe("K3 Emulation", "Unable to start Elecraft K3 emulation on physical serial port!" + Environment.NewLine + Environment.NewLine + e.Message);
                            }
                        }
                        if (VirtualK3 != null)
                        {
                            try
                            {
                                VirtualK3.Connect();
                            }
                            catch (Exception e)
                            {
                                ShowMessboxSafe("K3 Emulation", "Unable to start Elecraft K3 emulation on virtual serial port!" + Environment.NewLine + Environment.NewLine + e.Message);
                            }
                        }
                        // Skipped when already started, so a second pass does not start it twice;
                        // on failure, LastException supplies the message.
                        if (ExternalPTTEnabled && ExternalPTT != null && !ExternalPTT.IsStarted)
                        {
                            if (!ExternalPTT.Start())
                                ShowMessboxSafe("PTT Detection Error", "Unable to start PTT Detection!" + Environment.NewLine + Environment.NewLine + ExternalPTT.LastException.Message);
                        }
                        // The paddle is attached once per connection. Side-tone generation starts
                        // with the straight key disabled, then the port is opened and RTS raised
                        // if configured. From then on, RadioClient Button and Dropdown events
                        // decide when the straight key is enabled. An open failure is reported,
                        // but the pin handler is still attached.
                        if (ExternalPADEnabled && ExternalPAD != null && !ExternalPadAttached)
                        {
                            ExternalPadAttached = true;
                            leftPadPin = ExternalPADLeftPin;
                            rightPadPin = ExternalPADRightPin;

                            CwSideTone.BeginSideToneGeneration();
                            CwSideTone.KeyEnabled = false;
                            try
                            {
                                if (!ExternalPAD.IsOpen) ExternalPAD.Open();
                            }
                            catch (Exception ex)
                            {
                                ShowMessboxSafe("Paddle Detection Error", "Unable to start Paddle Detection!" + Environment.NewLine + Environment.NewLine + ex.Message);
                            }
                            try
                            {
                                if (ExternalPADUseRTS)
                                    ExternalPAD.RtsEnable = true;
                            }
                            catch (Exception)
                            {
                            }
                            ExternalPAD.PinChanged += new System.IO.Ports.SerialPinChangedEventHandler(ExternalPAD_PinChanged);
                            RadioClient.Button += new ItemDataEventHandler(RadioClient_Button);
                            RadioClient.Dropdown += new ItemDataEventHandler(RadioClient_Dropdown);
                        }

                        // Empty settings fall back to defaults: straight-key side tone on, weight
                        // 1.05 and pitch 620.
                        if (SettingsDatabase.DB.GetSetting("sidetoneEnabled").Length > 0)
                            CwSideTone.StraightKeySideToneEnabled = Numeric.ToBool(SettingsDatabase.DB.GetSetting("sidetoneEnabled"));
                        else
                            CwSideTone.StraightKeySideToneEnabled = true;
                        if (SettingsDatabase.DB.GetSetting("sidetoneWeight").Length > 0)
                            CwSideTone.CwWeight = Numeric.ToDouble(SettingsDatabase.DB.GetSetting("sidetoneWeight"));
                        else
                            CwSideTone.CwWeight = 1.05;
                        if (SettingsDatabase.DB.GetSetting("sidetonePitch").Length > 0)
                            CwSideTone.Frequency = Numeric.ToInt(SettingsDatabase.DB.GetSetting("sidetonePitch"));
                        else
                            CwSideTone.Frequency = 620;
                        // Clearing the field lets a later call start a new thread; the abort path
                        // also clears it when DisconnectOtherDevices aborts a thread that overran
                        // its one-second wait.
                        _connectToOtherServices = null;
                    }
                    catch (ThreadAbortException)
                    {
                        _connectToOtherServices = null;
                    }
                });
                _connectToOtherServices.IsBackground = true;
                _connectToOtherServices.Start();

                string error;
                RalsaRex.API.LogUserOnline(Username, Password, out error, ConnectedToOrbId);
            }
        }

        /// <summary>
        /// Only the Test button matters. Test turned off while the mode contains CW enables the
        /// straight key and disables the external PTT. Any other Test change, including turning it
        /// on, gives keying back to the PTT and disables the key.
        /// </summary>
        private void RadioClient_Button(object sender, ItemDataEventArgs e)
        {
            if (e.Item == "Test" && !Numeric.ToBool(e.Data) && currMode.Contains("CW"))
            {
                if (ExternalPTT != null) ExternalPTT.Enabled = false;
                CwSideTone.KeyEnabled = true;
            }
            else if (e.Item == "Test")
            {
                if (ExternalPTT != null) ExternalPTT.Enabled = true;
                CwSideTone.KeyEnabled = false;
            }
        }

        private void RadioClient_Dropdown(object sender, ItemDataEventArgs e)
        {
            // Only the main mode dropdown is tracked: names containing mode are taken unless they
            // also contain (s), data or sub, all compared in lower case, so Mode counts but Data
            // Mode or Sub Mode do not.
            if (e.Item.ToLower().Contains("mode") && !e.Item.ToLower().Contains("(s)") && !e.Item.ToLower().Contains("data") && !e.Item.ToLower().Contains("sub"))
            {
                currMode = e.Data;
                // Entering a CW mode with Test off moves keying to the straight key; any other
                // mode returns keying to the PTT.
                if (e.Data.Contains("CW") && !Numeric.ToBool(RadioClient.GetButton("Test")))
                {
                    if (ExternalPTT != null) ExternalPTT.Enabled = false;
                    CwSideTone.KeyEnabled = true;
                }
                else
                {
                    if (ExternalPTT != null) ExternalPTT.Enabled = true;
                    CwSideTone.KeyEnabled = false;
                }
            }
        }

        /// <summary>
        /// Key down and key up reach the radio only when it supports serial CW keying; otherwise
        /// CwSideTone_StringDecoded sends decoded text instead.
        /// </summary>
        private void CwSideTone_KeyOff(object sender, EventArgs e)
        {
            if (RadioClient != null && RadioClient.IsConnected && RadioClient.HasSerialCwKeying)
                RadioClient.SendCwKeyOff(sender);
        }

        private void CwSideTone_KeyOn(object sender, EventArgs e)
        {
            if (RadioClient != null && RadioClient.IsConnected && RadioClient.HasSerialCwKeying)
                RadioClient.SendCwKeyOn(sender);
        }

        private void CwSideTone_StringDecoded(object sender, EventArgs e)
        {
            if (RadioClient != null && RadioClient.IsConnected)
            {
                // In a DATA mode, decoded characters go out as DATA text. Otherwise they go as CW
                // text only when the radio lacks serial keying, since with serial keying the
                // elements were already sent. The text is echoed to the CW window in both cases.
                if (currMode.Contains("DATA"))
                {
                    RadioClient.SendDATAString(sender.ToString());
                }
                else if (!RadioClient.HasSerialCwKeying)
                {
                    RadioClient.SendCWString(sender.ToString());
                }
                MainForm._cwWindow.UpdateTextBoxInQueue(sender.ToString());
            }
        }

        private void CwSideTone_ElementSent(object sender, EventArgs e)
        {
            // Single elements are sent only with serial keying and outside DATA mode, after the CW
            // window gets a chance to adjust the weight.
            if (RadioClient != null && RadioClient.IsConnected && RadioClient.HasSerialCwKeying && !currMode.Contains("DATA"))
            {
                MainForm._cwWindow.SetCwWeightIfNeedBe();
                RadioClient.SendCWElement(sender.ToString());
            }
        }

        /// <summary>
        /// Restores the volume BeginPaddle muted. At 0.6, for example, BeginPaddle saves 0.6 and
        /// sets 0, and this sets 0.6 back. If nothing has been saved yet but the volume is above 0,
        /// the current volume becomes the saved value.
        /// </summary>
        private void CwSideTone_EndPaddle(object sender, EventArgs e)
        {
            if (_previousVol == 0 && VoipClient.Volume > 0)
                _previousVol = VoipClient.Volume;

            if (VoipClient.Volume != _previousVol)
            {
                VoipClient.Volume = _previousVol;
            }
        }

        private void CwSideTone_BeginPaddle(object sender, EventArgs e)
        {
            // A volume already at 0 is left alone, so a second BeginPaddle does not overwrite the
            // saved level with 0.
            if (VoipClient.Volume != 0)
            {
                _previousVol = VoipClient.Volume;
                VoipClient.Volume = 0;
            }
        }

        private delegate void StringStringParameterDelegate(string title, string message);

        /// <summary>
        /// Used both from the background opening thread and from the caller's thread. Off the UI
        /// thread it reposts itself with BeginInvoke and returns at once; on the UI thread it shows
        /// the box owned by the form, or unowned if the form is gone.
        /// </summary>
        private void ShowMessboxSafe(string title, string message)
        {
            if (MainForm.InvokeRequired)
            {
                if (MainForm != null && !MainForm.IsDisposed)
                    MainForm.BeginInvoke(new StringStringParameterDelegate(ShowMessboxSafe), new object[] { title, message });
            }
            else
            {
                if (MainForm != null && !MainForm.IsDisposed)
                    MessageBox.Show(MainForm, message, title);
                else
                    MessageBox.Show(message, title);
            }
        }

        /// <summary>
        /// Client-to-head sync works only in the first five seconds after the head is created,
        /// pushing the current frequency and mode; after that the RemoteHead_ handlers carry
        /// changes the other way.
        /// </summary>
        private void RemoteHeadRadioClient_Frequency(object sender, ItemDataEventArgs e)
        {
            if (DateTime.Now - _remoteHeadConnected < _remoteHeadSyncTimeout)
                RemoteHead.SetFrequency(e.Data);
        }

        private void RemoteHeadRadioClient_Dropdown(object sender, ItemDataEventArgs e)
        {
            // A mode is pushed only when the head has that dropdown and that item.
            if (DateTime.Now - _remoteHeadConnected < _remoteHeadSyncTimeout)
                if (RemoteHead.HasDropdown(e.Item) && RemoteHead.HasDropdownItem(e.Item, e.Data))
                    RemoteHead.SetDropdown(e.Item, e.Data);
        }

        /// <summary>
        /// Builds each side device that is enabled and not yet present, then calls
        /// ConnectToRemoteHeadAndOtherServices to open them; construction happens on the caller's
        /// thread, opening on the background thread.
        /// </summary>
        private void BeginConnectOtherDevices()
        {
            ComPort catPort = null;
            ComPort pttPort = null;
            ComPort padPort = null;

            // The emulated IP server shares RadioClient and starts listening on its configured
            // port right here, unlike the other devices, which are opened later.
            if (IpServerEnabled && HrdIpServer == null)
            {
                HrdIpServer = new HrdIpServer(RadioClient, IpServerVersion);
                HrdIpServer.Error += new EventHandler(MainForm._debugWindow.OnDebugLog);
                HrdIpServer.Start(IpServerPort);
            }

            if (RemoteHeadEnabled && RemoteHead == null)
            {
                RemoteHead = new Radio(RemoteHeadConfig);
                // Marks the start of the five-second window used by the sync handlers.
                _remoteHeadConnected = DateTime.Now;
                if (RemoteHead.GetRadioDriver.GetType() == typeof(K3))
                {
                    _k3ZeroRemoteHead = (K3)RemoteHead.GetRadioDriver;
                    // K3ZeroMode starts on; the sync timer then keeps it in step with the radio
                    // name.
                    _k3ZeroRemoteHead.K3ZeroMode = true;
                    _k3ZeroRemoteHead.K3_TERM_CMD += new ItemDataEventHandler(_k3ZeroRemoteHead_K3_TERM_CMD);
                }
                RemoteHead.Frequency += new ItemDataEventHandler(RemoteHead_Frequency);
                RemoteHead.FrequencyB += new ItemDataEventHandler(RemoteHead_FrequencyB);
                RemoteHead.Button += new ItemDataEventHandler(RemoteHead_Button);
                RemoteHead.Dropdown += new ItemDataEventHandler(RemoteHead_Dropdown);
                RemoteHead.Slider += new ItemDataEventHandler(RemoteHead_Slider);
                RadioClient.Frequency += new ItemDataEventHandler(RemoteHeadRadioClient_Frequency);
                RadioClient.Dropdown += new ItemDataEventHandler(RemoteHeadRadioClient_Dropdown);
            }

            if (CATEmulationEnabled)
            {
                try
                {
                    RadioConfig cfg = new RadioConfig(ExternalCATFile);
                    // One CAT file can drive both a physical port and a virtual port, and each is
                    // set up only when its name is non-empty; an error in either is shown once and
                    // ends the rest of this block.
                    if (cfg.SerialPort.Length > 0)
                    {
                        catPort = new ComPort(cfg.SerialPort, cfg.SerialBaudRate);
                        EmulateK3 = new VirtualElecraftK3(catPort, RadioClient);
                        EmulateK3.Info += new EventHandler(MainForm._debugWindow.OnDebugLog);
                        EmulateK3.Error += new EventHandler(MainForm._debugWindow.OnDebugLog);
                    }
                    if (cfg.VirtualSerialPort.Length > 0)
                    {
                        vport.PortName = cfg.VirtualSerialPort;
                        VirtualK3 = new VirtualElecraftK3(vport, RadioClient);
                        VirtualK3.Info += new EventHandler(MainForm._debugWindow.OnDebugLog);
                        VirtualK3.Error += new EventHandler(MainForm._debugWindow.OnDebugLog);
                    }
                }
                catch (Exception ex)
                {
                    ShowMessboxSafe("K3 Emulation", "Unable to start K3 Emulation!" + Environment.NewLine + Environment.NewLine + ex.Message);
                }
            }

            if (ExternalPTTEnabled && ExternalPTT == null)
            {
                // Serial ports are shared by name within this call. The PTT detector reuses the
                // CAT port when the names match, and the paddle reuses the CAT port, or else the
                // PTT port. For example, with CAT on COM3, PTT on COM3 and paddle on COM4, CAT and
                // PTT share one port at the CAT baud rate and the paddle gets a new port at
                // 115200. Only ports created in this same call are shared.
                if (catPort != null && catPort.PortName == ExternalPTTComPort)
                {
                    pttPort = catPort;
                }
                else
                {
                    pttPort = new ComPort(ExternalPTTComPort, 38400);
                    // On a port opened only for pin sensing, incoming bytes are read and discarded
                    // so they do not pile up in the receive buffer.
                    pttPort.DataReceived += (o, e) =>
                        {
                            while (pttPort.BytesToRead > 0)
                                pttPort.ReadAllBytes();
                        };
                }
                ExternalPTT = new PTTDetect(pttPort, ExternalPTTComPortPin, ExternalPTTUseRTS);
                ExternalPTT.PTTOn += new EventHandler(ExternalPTT_PTTOn);
                ExternalPTT.PTTOff += new EventHandler(ExternalPTT_PTTOff);
            }

            if (ExternalPADEnabled && ExternalPAD == null)
            {
                if (catPort != null && catPort.PortName == ExternalPADComPort)
                {
                    padPort = catPort;
                }
                else if (pttPort != null && pttPort.PortName == ExternalPADComPort)
                {
                    padPort = pttPort;
                }
                else
                {
                    padPort = new ComPort(ExternalPADComPort, 115200);
                    padPort.DataReceived += (o, e) =>
                    {
                        while (padPort.BytesToRead > 0)
                            padPort.ReadAllBytes();
                    };
                }
                ExternalPAD = padPort;
            }

            ConnectToRemoteHeadAndOtherServices();
        }

        /// <summary>
        /// Maps pin changes to paddle contacts: a changed line sets the left contact if it is named
        /// as left, otherwise the right contact if it is named as right. An unmapped DCD or DSR
        /// change is ignored, but an unmapped CTS change drives the straight key. Every exception
        /// is swallowed.
        /// </summary>
        private void ExternalPAD_PinChanged(object sender, System.IO.Ports.SerialPinChangedEventArgs e)
        {
            try
            {
                if (ExternalPAD != null && ExternalPAD.IsOpen)
                {
                    switch (e.EventType)
                    {
                        case System.IO.Ports.SerialPinChange.CDChanged:
                            if (leftPadPin == "DCD") CwSideTone.LeftPad = ExternalPAD.CDHolding;
                            else if (rightPadPin == "DCD") CwSideTone.RightPad = ExternalPAD.CDHolding;
                            break;
                        case System.IO.Ports.SerialPinChange.DsrChanged:
                            if (leftPadPin == "DSR") CwSideTone.LeftPad = ExternalPAD.DsrHolding;
                            else if (rightPadPin == "DSR") CwSideTone.RightPad = ExternalPAD.DsrHolding;
                            break;
                        case System.IO.Ports.SerialPinChange.CtsChanged:
                            if (leftPadPin == "CTS") CwSideTone.LeftPad = ExternalPAD.CtsHolding;
                            else if (rightPadPin == "CTS") CwSideTone.RightPad = ExternalPAD.CtsHolding;
                            else CwSideTone.Key = ExternalPAD.CtsHolding;
                            break;
                    }
                }
            }
            catch (System.UnauthorizedAccessException)
            {
            }
            catch (System.AccessViolationException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The order matters. The opening thread is waited on first, for up to one second and then
        /// aborted, so it cannot open a device that is being released below. Each device is then
        /// unsubscribed, closed and set to null, and the null is set even when closing throws.
        /// Removing handlers with new delegate instances works because delegates compare equal by
        /// target and method.
        /// </summary>
        public void DisconnectOtherDevices()
        {
            if (!_disconnectingOtherDevices)
            {
                _disconnectingOtherDevices = true;
                try
                {
                    if (_connectToOtherServices != null && _connectToOtherServices.IsAlive)
                    {
                        if (!_connectToOtherServices.Join(1000))
                            _connectToOtherServices.Abort();
                    }
                    _connectToOtherServices = null;
                }
                catch (Exception)
                {
                    _connectToOtherServices = null;
                }
                if (HrdIpServer != null)
                {
                    HrdIpServer.Error -= new EventHandler(MainForm._debugWindow.OnDebugLog);
                    HrdIpServer.Dispose();
                    HrdIpServer = null;
                }
                if (EmulateK3 != null)
                {
                    try
                    {
                        EmulateK3.Info -= new EventHandler(MainForm._debugWindow.OnDebugLog);
                        EmulateK3.Error -= new EventHandler(MainForm._debugWindow.OnDebugLog);
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        EmulateK3.Disconnect();
                        EmulateK3 = null;
                    }
                    catch (Exception)
                    {
                        EmulateK3 = null;
                    }
                }
                if (VirtualK3 != null)
                {
                    try
                    {
                        VirtualK3.Info -= new EventHandler(MainForm._debugWindow.OnDebugLog);
                        VirtualK3.Error -= new EventHandler(MainForm._debugWindow.OnDebugLog);
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        VirtualK3.Disconnect();
                        VirtualK3 = null;
                    }
                    catch (Exception)
                    {
                        VirtualK3 = null;
                    }
                }
                if (_k3ZeroRemoteHead != null)
                {
                    _k3ZeroRemoteHead.K3ZeroMode = false;
                    _k3ZeroRemoteHead.PTTDetect.PTTOn -= new EventHandler(ExternalPTT_PTTOn);
                    _k3ZeroRemoteHead.PTTDetect.PTTOff -= new EventHandler(ExternalPTT_PTTOff);
                    _k3ZeroRemoteHead.K3_TERM_CMD -= new ItemDataEventHandler(_k3ZeroRemoteHead_K3_TERM_CMD);
                    // The K3 head leaves K3ZeroMode and is sent RRN; before its reference is
                    // dropped.
                    _k3ZeroRemoteHead.WriteToComport("RRN;");
                    _k3ZeroRemoteHead = null;
                }
                if (RemoteHead != null)
                {
                    RemoteHead.Frequency -= new ItemDataEventHandler(RemoteHead_Frequency);
                    RemoteHead.FrequencyB -= new ItemDataEventHandler(RemoteHead_FrequencyB);
                    RemoteHead.Button -= new ItemDataEventHandler(RemoteHead_Button);
                    RemoteHead.Dropdown -= new ItemDataEventHandler(RemoteHead_Dropdown);
                    RemoteHead.Slider -= new ItemDataEventHandler(RemoteHead_Slider);
                    // The client-to-head sync handlers are removed along with the head, so a later
                    // head starts with its own window.
                    RadioClient.Frequency -= new ItemDataEventHandler(RemoteHeadRadioClient_Frequency);
                    RadioClient.Dropdown -= new ItemDataEventHandler(RemoteHeadRadioClient_Dropdown);
                    try
                    {
                        RemoteHead.Close();
                        RemoteHead = null;
                    }
                    catch (Exception)
                    {
                        RemoteHead = null;
                    }
                }
                try
                {
                    if (ExternalPTT != null)
                    {
                        ExternalPTT.Stop();
                        ExternalPTT = null;
                    }
                }
                catch (Exception)
                {
                    ExternalPTT = null;
                }
                if (cwSideToneEventsAttached)
                {
                    cwSideToneEventsAttached = false;
                    CwSideTone.ElementSent -= new EventHandler(CwSideTone_ElementSent);
                    CwSideTone.BeginPaddle -= new EventHandler(CwSideTone_BeginPaddle);
                    CwSideTone.EndPaddle -= new EventHandler(CwSideTone_EndPaddle);
                    CwSideTone.StringDecoded -= new EventHandler(CwSideTone_StringDecoded);
                    CwSideTone.KeyOn -= new EventHandler(CwSideTone_KeyOn);
                    CwSideTone.KeyOff -= new EventHandler(CwSideTone_KeyOff);
                }
                try
                {
                    // Only an attached paddle is torn down, and ExternalPAD may be the same object
                    // as the CAT or PTT port; it is closed here in either case.
                    if (ExternalPAD != null && ExternalPadAttached)
                    {
                        ExternalPadAttached = false;
                        CwSideTone.StopSideToneGeneration();
                        RadioClient.Button -= new ItemDataEventHandler(RadioClient_Button);
                        RadioClient.Dropdown -= new ItemDataEventHandler(RadioClient_Dropdown);
                        ExternalPAD.PinChanged -= new System.IO.Ports.SerialPinChangedEventHandler(ExternalPAD_PinChanged);
                        if (ExternalPAD.IsOpen) ExternalPAD.Close();
                        ExternalPAD = null;
                    }
                }
                catch (Exception)
                {
                    ExternalPAD = null;
                }

                _disconnectingOtherDevices = false;
            }
        }

        /// <summary>
        /// Drops the side devices first, then the debug subscriptions, then the data link and
        /// finally VOIP; each step is guarded, so a failure does not stop the steps after it.
        /// Clearing the radio name means a sync tick that is still pending sees no K3 radio.
        /// </summary>
        public void DisconnectFromRemote()
        {
            if (!_disconnecting)
            {
                _disconnecting = true;

                try
                {
                    _radioClientRadio = "";
                    DisconnectOtherDevices();
                }
                catch (Exception)
                {
                }

                if (RadioClient != null)
                {
                    if (debugEventsAttached)
                    {
                        debugEventsAttached = false;
                        RadioClient.Frequency -= new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.FrequencyB -= new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Button -= new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Dropdown -= new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.List -= new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Slider -= new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Range -= new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Message -= new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                        RadioClient.Status -= new ItemDataEventHandler(MainForm._debugWindow.OnDebugLog);
                    }
                    try
                    {
                        if (RadioClient.IsConnected)
                            RadioClient.Disconnect();
                    }
                    catch (Exception)
                    {
                    }
                }

                try
                {
                    if (VoipClient != null)
                    {
                        if (VoipClient.IsConnected)
                            VoipClient.Disconnect();
                    }
                }
                catch (Exception)
                {
                }

                _disconnecting = false;
            }
        }

        /// <summary>
        /// Copies only the top level of source matching searchPattern, creating the destination if
        /// needed. With overwrite false, an existing file makes CopyTo throw IOException, which is
        /// swallowed, so existing files are kept; access errors skip a file the same way. Other
        /// exceptions, such as a missing source folder raised by GetFiles, reach the caller.
        /// </summary>
        public static void CopyFiles(DirectoryInfo source, DirectoryInfo destination, string searchPattern = "*.xml", bool overwrite = false)
        {
            List<FileInfo> fileList = new List<FileInfo>();

            fileList.AddRange(source.GetFiles(searchPattern));

            if (!destination.Exists)
            {
                destination.Create();
            }

            foreach (FileInfo file in fileList)
            {
                try
                {
                    file.CopyTo(destination.FullName + @"\" + file.Name, overwrite);
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
