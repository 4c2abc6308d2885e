/*
 * Hosts a Flash rotator panel in a docking window and keeps it told of the client's connection and
 * rotator state. Init attaches to the client's events, whose handlers store the state in fields
 * and call UpdatePanel. UpdatePanel moves to the UI thread and sends SetConnected and SetEnabled
 * through ExternalInterfaceSerializer, but only after the movie has called OnAdded back through
 * FlashCall. Closing the window detaches from the client.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AxShockwaveFlashObjects;
using Flash.External;
using WeifenLuo.WinFormsUI.Docking;
using IXVALIN;

namespace RCFgui_Test
{
    /// <summary>
    /// A docked window that hosts the Flash rotator panel. It tells the panel whether the client is
    /// connected and whether the station's rotator is enabled. The panel gets the last state again
    /// when it reports OnAdded, since the window may be shown (and the panel loaded) after the
    /// events came.
    /// </summary>
    public class FlashRotatorControlWindow : DockContent
    {
        private RadioClient _client = null;
        /// <summary>
        /// Keeps RemoveEvents from detaching twice when both closing and a later Init call it.
        /// </summary>
        private bool _eventsAttached = false;
        /// <summary>
        /// Set when the panel reports OnAdded. It gates every call into the panel.
        /// </summary>
        private bool _flashExternalInterfaceReady = false;
        private bool _connected = false;
        /// <summary>
        /// Held as the "0" or "1" string sent to the panel.
        /// </summary>
        private string _rotatorEnabled = "0";

        public FlashRotatorControlWindow()
        {
            InitializeComponent();

            this.SuspendLayout();
            axShockwaveFlash1.Menu = false;
            axShockwaveFlash1.AllowNetworking = "all";
            // Script access must be allowed for the movie's ExternalInterface calls to reach
            // FlashCall.
            axShockwaveFlash1.AllowScriptAccess = "always";
            // Hooked before the movie loads so the panel's first OnAdded is not missed.
            axShockwaveFlash1.FlashCall += new _IShockwaveFlashEvents_FlashCallEventHandler(axShockwaveFlash_FlashCall);
            axShockwaveFlash1.EmbedMovie = true;
            this.ResumeLayout(true);

            this.FormClosing += new FormClosingEventHandler(FlashRotatorControlWindow_FormClosing);

            try
            {
                axShockwaveFlash1.LoadMovie(0, MainApp.FlashRotatorControlFile);
                axShockwaveFlash1.Play();
            }
            catch (Exception err)
            {
                // If loading fails the movie never reports OnAdded, so UpdatePanel never calls
                // into it.
                Console.WriteLine(err);
            }
        }

        private void FlashRotatorControlWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Detaches here so client events raised after closing do not reach this window.
            RemoveEvents();
        }

        public void Init(RadioClient client)
        {
            // A second Init detaches from the previous client first.
            RemoveEvents();

            _client = client;
            if (_client != null)
            {
                _client.Connected += new EventHandler(_client_Connected);
                _client.Disconnected += new EventHandler(_client_Disconnected);
                _client.RotatorEnabled += new ItemDataEventHandler(_client_RotatorEnabled);
                _eventsAttached = true;
            }
        }

        public void RemoveEvents()
        {
            if (_client != null && _eventsAttached)
            {
                _eventsAttached = false;
                // Removing a new delegate works because delegates compare equal by target and
                // method.
                _client.Connected -= new EventHandler(_client_Connected);
                _client.Disconnected -= new EventHandler(_client_Disconnected);
                _client.RotatorEnabled -= new ItemDataEventHandler(_client_RotatorEnabled);
            }
        }

        public bool IsSafeToInvoke
        {
            get
            {
                try
                {
                    return !this.IsDisposed && !this.Disposing && this.IsHandleCreated;
                }
                catch (Exception)
                {
                    // Any exception from these checks counts as not safe to invoke.
                    return false;
                }
            }
        }

        /// <summary>
        /// Lets UpdatePanel repost itself through BeginInvoke.
        /// </summary>
        private delegate void FuncParameterDelegate();

        private void _client_Connected(object sender, EventArgs e)
        {
            _connected = true;
            UpdatePanel();
        }

        private void _client_Disconnected(object sender, EventArgs e)
        {
            _connected = false;
            // A disconnect also clears the rotator flag, so the panel shows it disabled.
            _rotatorEnabled = "0";
            UpdatePanel();
        }

        private void _client_RotatorEnabled(object sender, ItemDataEventArgs e)
        {
            // The event data is read as a bool and written back as "0" or "1".
            _rotatorEnabled = Numeric.FromBool(Numeric.ToBool(e.Data));
            UpdatePanel();
        }

        /// <summary>
        /// Passes the state to the panel on the UI thread; before OnAdded it waits for OnAdded.
        /// </summary>
        private void UpdatePanel()
        {
            // BeginInvoke needs a live handle, so nothing is posted to a disposed or unshown
            // window.
            if (IsSafeToInvoke)
            {
                // The reposted call reads the fields when it runs on the UI thread, so it sends
                // the latest state.
                if (InvokeRequired)
                    BeginInvoke(new FuncParameterDelegate(UpdatePanel));
                else if (_flashExternalInterfaceReady && axShockwaveFlash1 != null)
                {
                    ExternalFlashCall("SetConnected", new object[] { Numeric.FromBool(_connected) });
                    ExternalFlashCall("SetEnabled", new object[] { _rotatorEnabled });
                }
            }
        }

        private object ExternalFlashCall(string name, object[] args)
        {
            try
            {
                // The invoke XML goes through CallFunction, and the XML it returns is decoded.
                return ExternalInterfaceSerializer.DecodeResult(axShockwaveFlash1.CallFunction(ExternalInterfaceSerializer.EncodeInvoke(name, args)));
            }
            catch (Exception)
            {
                // Any failure gives "", which the callers here ignore.
                return "";
            }
        }

        private void axShockwaveFlash_FlashCall(object sender, _IShockwaveFlashEvents_FlashCallEvent e)
        {
            try
            {
                ExternalInterfaceCall call = ExternalInterfaceSerializer.DecodeInvoke(e.request);
                // Only OnAdded changes anything: it marks the panel ready and sends the state it
                // may have missed.
                if (call.FunctionName == "OnAdded")
                {
                    _flashExternalInterfaceReady = true;
                    UpdatePanel();
                }
                // Every call that decodes is answered with true.
                axShockwaveFlash1.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(true));
            }
            catch (Exception)
            {
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.axShockwaveFlash1 = new AxShockwaveFlash();
            this.labelLoading = new Label();
            ((ISupportInitialize)(this.axShockwaveFlash1)).BeginInit();
            this.SuspendLayout();
            // 
            // axShockwaveFlash1
            // 
            this.axShockwaveFlash1.Dock = DockStyle.Fill;
            this.axShockwaveFlash1.Enabled = true;
            this.axShockwaveFlash1.Location = new Point(0, 0);
            this.axShockwaveFlash1.Name = "axShockwaveFlash1";
            this.axShockwaveFlash1.Size = new Size(300, 300);
            this.axShockwaveFlash1.TabIndex = 0;
            // 
            // labelLoading
            // 
            this.labelLoading.BackColor = SystemColors.ControlLightLight;
            this.labelLoading.Dock = DockStyle.Fill;
            this.labelLoading.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelLoading.Location = new Point(0, 0);
            this.labelLoading.Name = "labelLoading";
            this.labelLoading.Size = new Size(300, 300);
            this.labelLoading.TabIndex = 1;
            this.labelLoading.Text = "Loading Rotator Control...";
            this.labelLoading.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // FlashRotatorControlWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(300, 300);
            this.Controls.Add(this.axShockwaveFlash1);
            this.Controls.Add(this.labelLoading);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FlashRotatorControlWindow";
            this.Text = "Rotator";
            ((ISupportInitialize)(this.axShockwaveFlash1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private IContainer components = null;
        private AxShockwaveFlash axShockwaveFlash1;
        private Label labelLoading;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
