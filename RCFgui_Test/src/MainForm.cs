/*
 * Main window of the client: it hosts a docking panel of tool windows, reacts to events from the
 * radio client, and opens a connection to a remote station. Construction only wires things up. The
 * one-shot Shown handler restores window geometry, settings and the dock layout, then may start a
 * connection from the command line or from a remote-name lookup, and begins an update check. Each
 * connect path (lobby, New Connection dialog, history menu, lookup) fills the shared _dlg* fields
 * and records them in the history file. ConnectToRemote then opens the radio window. When that
 * window reports ready, the tool windows are bound to the client and a thread-pool worker makes
 * the network connection. Closing the radio window disconnects, and closing the form saves the
 * screen and tears everything down.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Net;
using System.Timers;
using System.Threading;
using System.Diagnostics;
using WeifenLuo.WinFormsUI.Docking;
using RalsaRex;
using RCFgui_Test.Dialogs;
using IXVALIN;

namespace RCFgui_Test
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Set by Init. The startup sequence in Form1_Shown uses it, and many menu handlers
        /// dereference it or its RadioClient directly. Init must therefore run before the form is
        /// shown.
        /// </summary>
        private MainApp _app;
        /// <summary>
        /// A non-null value means a radio window is open. The lobby, dialog and history connect
        /// paths test it to choose between connecting at once and asking about the existing
        /// connection. It is cleared in _flRadioWindow_FormClosed, in ShowConnectionFailedDialog
        /// and in DestroyAllDocuments.
        /// </summary>
        private FlashRadioControlWindow _flRadioWindow;
        private AmpControlWindow _ampWindow;
        /// <summary>
        /// Can stay null when constructing the window throws in InitRotatorWindow, so
        /// InitAllDocuments and the close path test it before use.
        /// </summary>
        private FlashRotatorControlWindow _flRotatorWindow;
        private AntennaSwitchWindow _switchWindow;
        private NumBandPadWindow _numpadWindow;
        private ChatWindow _chatWindow;
        private LobbyWindow _lobbyWindow;
        private YourAccountWindow _yourAccountWindow;
        private LogbookWindow _logbookWindow;
        private DxSpotsWindow _dxspotsWindow;
        private MemoriesWindow _memoriesWindow;
        private TuningWindow _tuningWindow;
        /// <summary>
        /// Public, like _clockWindow and _debugWindow, so code outside the form can reach these
        /// windows. All three are cleared together with the other documents in DestroyAllDocuments.
        /// </summary>
        public CWKeyingWindow _cwWindow;
        private ActivityLogWindow _activityLogWindow;
        public ClockWindow _clockWindow;
        public DebugWindow _debugWindow;
        /// <summary>
        /// Exposes the designer's voipControl1; the constructor assigns it right after
        /// InitializeComponent.
        /// </summary>
        public VoipControl VoipControl { get; private set; }
        /// <summary>
        /// Read once in Form1_Shown. When true, the host, ports and unicode flag come from
        /// MainApp's _cmd* fields, and RemoteToLookup, if set, becomes the display name.
        /// </summary>
        public bool ConnectFromCommandLine { get; set; }
        /// <summary>
        /// Checked in Form1_Shown only when ConnectFromCommandLine is false. It starts an API
        /// lookup of RemoteToLookup, and it is reset to false when the radio window closes.
        /// </summary>
        public bool ConnectByRemoteLookup {get;set;}
        /// <summary>
        /// Name of the remote used by the lookup path, and the display name on the command-line
        /// path. It is cleared when the radio window closes.
        /// </summary>
        public string RemoteToLookup {get;set;}

        /// <summary>
        /// Prevents the debug window's OnDebugLog from being subscribed twice to the client events.
        /// LoadLayout sets it after subscribing, and DestroyAllDocuments clears it after
        /// unsubscribing. Because LoadLayout destroys first, each reload moves the subscriptions to
        /// the new debug window.
        /// </summary>
        private bool debugWindowEventsAttached = false;
        /// <summary>
        /// Connection parameters shared by every connect path. The lobby, the dialog and the
        /// history menu write them on the UI thread. LookupOrbDetailsThread writes them on a
        /// background thread. ConnectToRemote, PerformFlashReadyConnection (on the thread pool),
        /// the history writer and the failure dialog all read them.
        /// </summary>
        private string _dlgHost, _dlgOrbId = "", _dlgRemoteName = "";
        /// <summary>
        /// Port for the radio link and port for the voice link. ConnectToRemote shows both in the
        /// window title as host:port,voipPort when no remote name is known.
        /// </summary>
        private int _dlgPort, _dlgVoipPort;
        private bool _dlgUnicode;

        /// <summary>
        /// These delegate types let each event handler post itself back to the UI thread through
        /// BeginInvoke with the same arguments it received.
        /// </summary>
        private delegate void FuncParameterDelegate();
        private delegate void ObjectParameterDelegate(object sender);
        private delegate void ObjectEventParameterDelegate(object sender, EventArgs e);
        private delegate void ObjectItemDataParameterDelegate(object sender, ItemDataEventArgs e);
        private delegate void ObjectElapsedEventArgsDelegate(object sender, ElapsedEventArgs e);

        /// <summary>
        /// True only while the window handle exists and the form is neither disposed nor disposing.
        /// Handlers test it before BeginInvoke, because posting to a form without a handle fails.
        /// When it is false, the event or call is dropped without effect.
        /// </summary>
        private bool IsSafeToInvoke
        {
            get { return (!this.IsDisposed && !this.Disposing && this.IsHandleCreated); }
        }

        /// <summary>
        /// Sets DPI scaling before InitializeComponent, which assigns the same values again.
        /// Handle-dependent work is left to the Shown handler.
        /// </summary>
        public MainForm()
        {
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            Icon = Properties.Resources.OrbIcon;
            InitializeComponent();

            VoipControl = voipControl1;
            ConnectFromCommandLine = false;
            ConnectByRemoteLookup = false;
            RemoteToLookup = "";
            // Publishes the first virtual COM port control through MainApp's static vport so other
            // code can reach it.
            MainApp.vport = virtualComPort1;
            // The dock panel stays hidden until Form1_Shown has built and docked all documents, so
            // the half-built layout is not drawn.
            this.dockPanel1.Visible = false;

            // Shown fires once the window is visible and has a handle. The handler removes itself
            // on entry so its startup work runs a single time.
            this.Shown += Form1_Shown;
            FormClosing += MainForm_FormClosing;
        } // END FUNC

        #region Public Functions
        /// <summary>
        /// Callable from any thread: off the UI thread it reposts itself with BeginInvoke and
        /// returns. If the handle is gone or the form is disposing, nothing happens.
        /// </summary>
        public void CloseThreadSafe()
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new FuncParameterDelegate(CloseThreadSafe));
                    return;
                }

                this.Close();
            }
        } // END FUNC
        #endregion Public Functions

        #region Internal Functions
        /// <summary>
        /// Two startup settings. First, the skin image is downloaded when the database flag
        /// skinUpdate1 reads false, and the flag is then saved as "1" so later starts skip the
        /// download. Second, on Win32 only, text-to-speech is restored from the file written by
        /// enabledToolStripMenuItem_Click.
        /// </summary>
        private void LoadSettings()
        {
            // Skin Update Check
            bool skinUpdate1 = IXVALIN.Numeric.ToBool(_app.Database.GetSetting("skinUpdate1"));
            if (!skinUpdate1)
            {
                // download skin-image (only the first time)
                MainApp.DownloadSkinImageFromSkinFile(MainApp.SkinFile, MainApp.SkinBgFile);
                _app.Database.SaveSetting("skinUpdate1", "1");
            }

            if (Utils.IsWin32())
            {
                if (File.Exists(MainApp.TTSEnabledFile))
                {
                    // The file holds the Checked state as text ("True" or "False"), which
                    // Numeric.ToBool turns back into a flag. A missing file leaves speech off and
                    // the menu unchecked.
                    if (IXVALIN.Numeric.ToBool(File.ReadAllText(MainApp.TTSEnabledFile)))
                    {
                        enabledToolStripMenuItem.Checked = true;
                        // Speech is enabled only if the engine has not flagged an exception. The
                        // menu check is set either way.
                        if ((_app != null) && (_app.TextToSpeech != null) && !_app.TextToSpeech.SpeechExceptioned) _app.TextToSpeech.EnableSpeech();
                    }
                }
            }
        }

        /// <summary>
        /// Stores the application object and subscribes to the radio client's events. With no
        /// RadioClient, nothing is subscribed and the VoIP control is not initialized. These
        /// subscriptions stay for the lifetime of the form.
        /// </summary>
        public void Init(MainApp app)
        {
            _app = app;
            if (_app.RadioClient != null)
            {
                if (_app.VoipClient != null)
                {
                    // The VoIP control needs both clients, so it is initialized only when a
                    // VoipClient exists as well.
                    voipControl1.Init(_app.VoipClient, _app.RadioClient);
                }

                _app.RadioClient.ServerID += new ItemDataEventHandler(RadioClient_ServerID);
                _app.RadioClient.Auth += new ItemDataEventHandler(RadioClient_Auth);
                _app.RadioClient.Error += new ItemDataEventHandler(RadioClient_Error);
                _app.RadioClient.Warning += new ItemDataEventHandler(RadioClient_Warning);
                _app.RadioClient.InvalidLogin += new EventHandler(RadioClient_InvalidLogin);
                _app.RadioClient.Info += new ItemDataEventHandler(RadioClient_Info);
                _app.RadioClient.SlotCount += new ItemDataEventHandler(RadioClient_SlotCount);
                _app.RadioClient.RotatorEnabled += new ItemDataEventHandler(RadioClient_RotatorEnabled);
                _app.RadioClient.SwitchEnabled += new ItemDataEventHandler(RadioClient_SwitchEnabled);
                _app.RadioClient.AmpEnabled += new ItemDataEventHandler(RadioClient_AmpEnabled);
            }
        } // END FUNC

        /// <summary>
        /// Only moves the call onto the UI thread. Once there, it returns without acting on the
        /// event.
        /// </summary>
        private void RadioClient_AmpEnabled(object sender, ItemDataEventArgs e)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new ObjectItemDataParameterDelegate(RadioClient_AmpEnabled), new object[] { sender, e });
                    return;
                }
            }
        } // END FUNC

        /// <summary>
        /// Same pattern as RadioClient_AmpEnabled: it marshals to the UI thread and takes no
        /// further action.
        /// </summary>
        private void RadioClient_SwitchEnabled(object sender, ItemDataEventArgs e)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new ObjectItemDataParameterDelegate(RadioClient_SwitchEnabled), new object[] { sender, e });
                    return;
                }
            }
        } // END FUNC

        /// <summary>
        /// Set by the Get Reserved Slot Count menu item just before it asks the server for the
        /// count. RadioClient_SlotCount shows the count only while this is true and clears it at
        /// once, so counts that arrive unrequested are ignored.
        /// </summary>
        private bool _displayReservedSlotCount = false;
        
        /// <summary>
        /// Reposts itself to the UI thread when raised from another thread; the count arrives as
        /// e.Data.
        /// </summary>
        private void RadioClient_SlotCount(object sender, ItemDataEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ObjectItemDataParameterDelegate(RadioClient_SlotCount), new object[] { sender, e });
                return;
            }
            if (_displayReservedSlotCount)
            {
                _displayReservedSlotCount = false;
                // SystemMessageDialog.ShowMessage returns a DialogResult. A Cancel result is
                // treated here as a wish to activate a reserved slot, which is then confirmed with
                // a Yes/No box.
                DialogResult result = SystemMessageDialog.ShowMessage(this, "Reserved Slots", "You have " + e.Data + " Reserved Slots available.");
                if (result == DialogResult.Cancel)
                {
                    if (MessageBox.Show(this, "Are you sure you want to activate a Reserved Slot?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        if ((_app != null) && (_app.RadioClient != null)) _app.RadioClient.ActivateReservedSlot();
                    }
                }
            }
        } // END FUNC

        /// <summary>
        /// Same pattern as the amp and switch handlers: it marshals and does nothing else.
        /// </summary>
        private void RadioClient_RotatorEnabled(object sender, ItemDataEventArgs e)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new ObjectItemDataParameterDelegate(RadioClient_RotatorEnabled), new object[] { sender, e });
                    return;
                }
            }
        } // END FUNC

        /// <summary>
        /// When the server identifies itself and a saved login file exists, this logs in with the
        /// stored username and password. It touches no controls, so it runs on the raising thread
        /// without marshaling.
        /// </summary>
        private void RadioClient_ServerID(object sender, ItemDataEventArgs e)
        {
            if (File.Exists(MainApp.LoginFile))
            {
                if ((_app != null) && (_app.RadioClient != null) && _app.RadioClient.IsConnected) _app.RadioClient.Login(MainApp.Username, MainApp.Password);
            }
        } // END FUNC

        /// <summary>
        /// Shows the server's info text. A Cancel result leads to the reserved-slot confirmation,
        /// as in RadioClient_SlotCount. A Retry result leads to a club membership request, sent
        /// only if the dialog's static ClubRequest flag is set.
        /// </summary>
        private void RadioClient_Info(object sender, ItemDataEventArgs e)
        {
            // display message dialog
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new ObjectItemDataParameterDelegate(RadioClient_Info), new object[] { sender, e });
                    return;
                }

                DialogResult result = SystemMessageDialog.ShowMessage(this, "Info", e.Data);

                if (result == DialogResult.Cancel)
                {
                    if (MessageBox.Show(this, "Are you sure you want to activate a Reserved Slot?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        if ((_app != null) && (_app.RadioClient != null)) _app.RadioClient.ActivateReservedSlot();
                    }
                }
                else if (result == DialogResult.Retry)
                {
                    // ClubRequest is a static flag on SystemMessageDialog, read after the dialog
                    // has closed.
                    if (SystemMessageDialog.ClubRequest)
                    {
                        // If the link dropped while the message was open, the request is not sent
                        // and the user is told to reconnect.
                        if ((_app.RadioClient != null) && _app.RadioClient.IsConnected)
                        {
                            _app.RadioClient.RequestClubMembership();
                        }
                        else
                        {
                            SystemMessageDialog.ShowMessage(this, "Info", "Remote connection lost. Please connect to request club membership.");
                        }
                    }
                }
            }
        } // END FUNC
        
        private void RadioClient_InvalidLogin(object sender, EventArgs e)
        {
            // display message dialog
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    // Reposts with the plain EventArgs delegate, because InvalidLogin carries no
                    // item data.
                    this.BeginInvoke(new ObjectEventParameterDelegate(RadioClient_InvalidLogin), new object[] { sender, e });
                    return;
                }

                SystemMessageDialog.ShowMessage(this, "Invalid Login", "Invalid Username and/or Password.");
                // The station ends a refused session; under Mono the radio window can't close while
                // the message is up, so the whole connection is closed once it has been read.
                disconnectToolStripMenuItem_Click(this, EventArgs.Empty);
            }
        } // END FUNC
        
        private void RadioClient_Warning(object sender, ItemDataEventArgs e)
        {
            // display message dialog
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    // Warning text comes from the server in e.Data and is shown modally on the UI
                    // thread.
                    this.BeginInvoke(new ObjectItemDataParameterDelegate(RadioClient_Warning), new object[] { sender, e });
                    return;
                }

                SystemMessageDialog.ShowMessage(this, "Warning", e.Data);
            }
        } // END FUNC
        
        private void RadioClient_Error(object sender, ItemDataEventArgs e)
        {
            // display message dialog
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    // Error text comes from the server in e.Data and is shown modally on the UI
                    // thread.
                    this.BeginInvoke(new ObjectItemDataParameterDelegate(RadioClient_Error), new object[] { sender, e });
                    return;
                }

                SystemMessageDialog.ShowMessage(this, "Error", e.Data);
            }
        } // END FUNC

        /// <summary>
        /// Handles refusals from the server. The dialog's return value chooses the follow-up: Yes
        /// does nothing; Retry sends a permission request; No asks for transmit permission; Ignore
        /// sends a chat line asking to tune.
        /// </summary>
        private void RadioClient_Auth(object sender, ItemDataEventArgs e)
        {
            // display message dialog
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new ObjectItemDataParameterDelegate(RadioClient_Auth), new object[] { sender, e });
                    return;
                }

                DialogResult result = SystemMessageDialog.ShowMessage(this, "Not Authorized", e.Data);

                switch (result)
                {
                    case DialogResult.Yes:
                        break;
                    case DialogResult.Retry:
                        if ((_app != null) && (_app.RadioClient != null))
                        {
                            if (_app.RadioClient.IsConnected)
                            {
                                // Only the first static flag found set, checked in the order club,
                                // amp, rotator, switch, tuner, produces a request. If none is set,
                                // Retry sends nothing.
                                if (SystemMessageDialog.ClubRequest) _app.RadioClient.RequestClubMembership();
                                else if (SystemMessageDialog.AmpRequest) _app.RadioClient.RequestAmpPermission();
                                else if (SystemMessageDialog.RotatorRequest) _app.RadioClient.RequestRotatorPermission();
                                else if (SystemMessageDialog.SwitchRequest) _app.RadioClient.RequestSwitchPermission();
                                else if (SystemMessageDialog.TunerRequest) _app.RadioClient.RequestTunerPermission();
                            }
                            else
                            {
                               // Shown instead of the request when the connection has dropped
                               // while the refusal dialog was open.
                               SystemMessageDialog.ShowMessage(this, "Info", "Remote connection lost. Please connect to request permission."); 
                            }
                        }
                        break;
                    case DialogResult.No:
                        if ((_app != null) && (_app.RadioClient != null)) _app.RadioClient.RequestTxPermission();
                        break;
                    case DialogResult.Ignore:
                        // The same chat text is sent by the Ask to Tune menu item.
                        if ((_app != null) && (_app.RadioClient != null)) _app.RadioClient.SendChat("May I tune the remote?");
                        break;
                }
            }
        } // End FUNC
        #endregion Internal Functions

        #region Event Functions
        /// <summary>
        /// Set once by DisplayFlashRequiredBox, after which the form is closing. While it is true,
        /// InitAllDocuments, LoadLayout and Form1_Shown skip the rest of their setup, and a second
        /// flash message cannot appear.
        /// </summary>
        private bool flashRequiredDisplayed = false;

        #region Generic Stuff
        /// <summary>
        /// Returns true if either of two registry keys under HKEY_LOCAL_MACHINE exists: first the
        /// 64-bit location, then the 32-bit one. The out message is filled only when both are
        /// missing.
        /// </summary>
        public bool IsFlashActiveXAvailable(int majorVer, out string message)
        {
            message = "";
            // check flash ActiveX for IE 64-bit
            Microsoft.Win32.RegistryKey flashKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Macromedia\FlashPlayerActiveX");
            if (flashKey != null)
                return true;
            else
            {
                // check flash ActiveX for IE 32-bit
                flashKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Macromedia\FlashPlayer");
                if (flashKey != null) return true;
                message = "Adobe Flash Player (ActiveX) is not installed.";
                return false;
            }
        }
        #endregion Generic Stuff

        #region Auto Update Requests
        /// <summary>
        /// Order matters here. LoadScreen places and sizes the window first. LoadSettings and
        /// LoadLayout then build the documents, and _lobbyWindow must exist before it is focused
        /// further down. If the flash check failed during layout, connecting, the update check and
        /// VoIP configuration are all skipped. Layout is suspended for the whole sequence.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            this.Shown -= Form1_Shown;
            this.SuspendLayout();
            LoadScreen();
            LoadSettings();
            LoadLayout();

            if (!flashRequiredDisplayed)
            {
                CheckLoginDialog();

                if (ConnectFromCommandLine)
                {
                    // On the command-line path, RemoteToLookup is used only as the display name
                    // for the window title and the history entry.
                    if (RemoteToLookup.Length > 0)_dlgRemoteName = RemoteToLookup; else _dlgRemoteName = "";
                    _dlgHost = _app._cmdHost;
                    _dlgPort = _app._cmdPort;
                    _dlgVoipPort = _app._cmdVoipPort;
                    _dlgUnicode = _app._cmdUnicode;
                    // The connection is queued to the thread pool so this handler can return. The
                    // worker waits until the form can accept BeginInvoke and then posts the
                    // connect back to the UI thread.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ConnectToRemoteWhenReady));
                }
                else if (ConnectByRemoteLookup)
                {
                    // The lookup waits for the form in the same way, then performs the API call on
                    // a background thread.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(LookupOrbDetailsWhenReady));
                }

                // The handler is attached before the check starts, so a result reported early
                // still reaches EnableNewVersionMenuItem.
                AutoUpdate.UpdateAvailable += new EventHandler(AutoUpdate_UpdateAvailable);
                AutoUpdate.BeginIsUpdateAvailable(_app, this, AutoUpdate.ApplicationType.RCForbClientv08, Utils.GetVersionNumber(), false, false, false, false);
                // The lobby gets focus so keyboard input goes to it after startup.
                this._lobbyWindow.Focus();
                // Lets pending paint and focus messages run before the VoIP device and latency
                // settings are loaded.
                Application.DoEvents();
                voipControl1.LoadVoipDeviceConfig();
                voipControl1.LoadVoipLatencyConfig();
            }
            this.ResumeLayout();
            // The panel is made visible only after layout resumes, so the finished arrangement
            // appears in one step.
            this.dockPanel1.Visible = true;
        } // END FUNC

        /// <summary>
        /// May be raised off the UI thread; EnableNewVersionMenuItem handles the marshaling.
        /// </summary>
        private void AutoUpdate_UpdateAvailable(object sender, EventArgs e)
        {
            EnableNewVersionMenuItem();
        }

        /// <summary>
        /// Marshals through menuStrip1 and shows the hidden New Version! item on the menu bar.
        /// </summary>
        private void EnableNewVersionMenuItem()
        {
            if (IsSafeToInvoke)
            {
                if (menuStrip1.InvokeRequired)
                {
                    menuStrip1.BeginInvoke(new FuncParameterDelegate(EnableNewVersionMenuItem));
                    return;
                }

                newVersionToolStripMenuItem.Visible = true;
            }
        }
        #endregion Auto Update Requests
        #region Lookup Request
        /// <summary>
        /// Waits on a pool thread until the form can take BeginInvoke, checking every 10 ms. The
        /// loop gives up after its 1002nd check, about 10 seconds at the least, and proceeds
        /// anyway. In that case the IsSafeToInvoke test in the next call turns it into a no-op.
        /// </summary>
        private void LookupOrbDetailsWhenReady(object state)
        {
            bool ready = false;
            int polls = 0;
            while (!ready)
            {
                Thread.Sleep(10);
                ready = IsSafeToInvoke;
                if (polls > 1000)
                {
                    ready = true;
                }
                polls++;
            }
            LookupOrbDetailsThreadSafe();
        } // END FUNC

        /// <summary>
        /// Runs on the UI thread. It shows a modeless progress dialog and starts a background
        /// thread for the lookup, so the web call does not block the window.
        /// </summary>
        private void LookupOrbDetailsThreadSafe()
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new FuncParameterDelegate(LookupOrbDetailsThreadSafe));
                    return;
                }

                ProgressDialog progressDlg = new ProgressDialog(this, FormStartPosition.CenterScreen);
                progressDlg.StartPosition = FormStartPosition.CenterScreen;
                progressDlg.Owner = this;
                progressDlg.Text = "Loading Remote Details";
                progressDlg.SetInfo("Looking up Remote Details for '" + RemoteToLookup + "'.");
                progressDlg.SetMax(100);
                progressDlg.Simulate(5);
                progressDlg.SimulateStart();
                progressDlg.Show(this);
                progressDlg.Update();
                // A background thread does not keep the process alive if the form closes during
                // the lookup.
                Thread t = new Thread(() =>
                {
                    LookupOrbDetailsThread(progressDlg);
                });
                t.IsBackground = true;
                t.Start();

            }
        }

        /// <summary>
        /// Runs on the background thread and fills the shared _dlg* fields from the returned XML
        /// (ServerName, Domain, Port, VoipPort, Unicode). It then queues ConnectToRemoteWhenReady,
        /// which marshals the connect to the UI thread. A null document closes the progress dialog
        /// and shows a message box from this thread, with no owner window.
        /// </summary>
        private void LookupOrbDetailsThread(ProgressDialog progressDlg)
        {
            XmlDocument doc = API.GetOrbDetails(RemoteToLookup);
            if (doc != null)
            {
                XmlDoc orb = new XmlDoc(doc);
                _dlgRemoteName = orb.GetValue("ServerName");
                _dlgHost = orb.GetValue("Domain");
                _dlgPort = orb.GetInt("Port");
                _dlgVoipPort = orb.GetInt("VoipPort");
                _dlgUnicode = orb.GetBool("Unicode");
                progressDlg.SimulateStop();
                progressDlg.CloseSafe();
                ThreadPool.QueueUserWorkItem(new WaitCallback(ConnectToRemoteWhenReady));
            }
            else
            {
                progressDlg.SimulateStop();
                progressDlg.CloseSafe();
                MessageBox.Show("Search for '" + RemoteToLookup + "' returned no results.");
            }
        }
        #endregion Lookup Request
        #region Command-line Connect Request
        /// <summary>
        /// Same waiting loop as LookupOrbDetailsWhenReady: 10 ms sleeps, giving up after about 10
        /// seconds, then a guarded hand-off to the UI thread.
        /// </summary>
        private void ConnectToRemoteWhenReady(object state)
        {
            bool ready = false;
            int polls = 0;
            while (!ready)
            {
                Thread.Sleep(10);
                ready = IsSafeToInvoke;
                if (polls > 1000)
                {
                    ready = true;
                }
                polls++;
            }
            ConnectToRemoteThreadSafe();
        } // END FUNC

        /// <summary>
        /// Marshals to the UI thread and connects once; the value returned by ConnectToRemote is
        /// ignored here.
        /// </summary>
        private void ConnectToRemoteThreadSafe()
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new FuncParameterDelegate(ConnectToRemoteThreadSafe));
                    return;
                }

                ConnectToRemote();
            }
        } // End FUNC
        #endregion Command-line Connect Request
        #region Check Login Dialog
        /// <summary>
        /// Shows the login form modally only when no saved login file exists. Its result is not
        /// read, so startup continues whether or not credentials were saved.
        /// </summary>
        private void CheckLoginDialog()
        {
            if (!File.Exists(MainApp.LoginFile))
            {
                using (var login = new LoginForm())
                {
                    login.ShowDialog(this);
                }
            }
        } // END FUNC
        #endregion Check Login Dialog
        #region Init All Documents
        
        /// <summary>
        /// Creates only the windows whose fields are null, so it can run after DestroyAllDocuments
        /// has cleared them. The debug window comes first, because ConnectToRemote and LoadLayout
        /// subscribe its OnDebugLog. The lobby is a fixed, non-closable document that raises
        /// ConnectRequest. InitRotatorWindow runs last and may set flashRequiredDisplayed, which
        /// the block below then checks.
        /// </summary>
        private void InitAllDocuments()
        {
            if (_debugWindow == null)
            {
                _debugWindow = new DebugWindow();
            }

            if (_lobbyWindow == null)
            {
                _lobbyWindow = new LobbyWindow();
                _lobbyWindow.CloseButtonVisible = false;
                _lobbyWindow.DockAreas = DockAreas.Document;
                _lobbyWindow.AllowEndUserDocking = false;
                _lobbyWindow.ConnectRequest += new EventHandler(_lobbyWindow_ConnectRequest);
                // The lobby gets the application and its database at creation, before any
                // connection exists.
                _lobbyWindow.Init(_app, _app.Database);
            }

            if (_yourAccountWindow == null)
            {
                _yourAccountWindow = new YourAccountWindow();
                _yourAccountWindow.CloseButtonVisible = false;
                _yourAccountWindow.DockAreas = DockAreas.DockBottom;
            }

            if (_tuningWindow == null) _tuningWindow = new TuningWindow();

            InitNumPadWindow();
            InitDxSpotsWindow();
            InitClockWindow();
            InitMemoriesWindow();
            InitLogbookWindow();
            InitChatWindow();
            InitCwWindow();
            InitAmpWindow();
            InitSwitchWindow();
            InitRotatorWindow();

            // HideOnClose makes a close button hide the window instead of disposing it. The same
            // instances then remain for the menu toggles and for layout deserialization through
            // GetContentFromPersistString.
            if (!flashRequiredDisplayed)
            {
                if (_activityLogWindow == null) _activityLogWindow = new ActivityLogWindow();
                _lobbyWindow.HideOnClose = true;
                _yourAccountWindow.HideOnClose = true;
                _tuningWindow.HideOnClose = true;
                _numpadWindow.HideOnClose = true;
                _dxspotsWindow.HideOnClose = true;
                _memoriesWindow.HideOnClose = true;
                _logbookWindow.HideOnClose = true;
                _chatWindow.HideOnClose = true;
                _cwWindow.HideOnClose = true;
                _lobbyWindow.HideOnClose = true;
                _lobbyWindow.HideOnClose = true;
                _activityLogWindow.HideOnClose = true;
                _ampWindow.HideOnClose = true;
                // Guarded because the rotator window may have failed to construct.
                if (_flRotatorWindow != null) _flRotatorWindow.HideOnClose = true;
                _switchWindow.HideOnClose = true;
            }
        } // END FUNC

        /// <summary>
        /// Creates the logbook window only if it does not exist yet.
        /// </summary>
        private void InitLogbookWindow()
        {
            if (_logbookWindow == null) _logbookWindow = new LogbookWindow();
        } // END FUNC

        private void InitNumPadWindow()
        {
            if (this._numpadWindow == null)
            {
                this._numpadWindow = new NumBandPadWindow();
            }
        } // END FUNC

        /// <summary>
        /// The clock window is the only one whose HideOnClose is set at creation, so it hides on
        /// close even when the flash check has failed.
        /// </summary>
        private void InitClockWindow()
        {
            if (this._clockWindow == null)
            {
                this._clockWindow = new ClockWindow();
                this._clockWindow.HideOnClose = true;
            }
        } // END FUNC

        /// <summary>
        /// Chat cannot be closed through its tab button.
        /// </summary>
        private void InitChatWindow()
        {
            if (this._chatWindow == null)
            {
                this._chatWindow = new ChatWindow();
                this._chatWindow.CloseButtonVisible = false;
            }
        } // END FUNC

        private void InitDxSpotsWindow()
        {
            if (this._dxspotsWindow == null) this._dxspotsWindow = new DxSpotsWindow();
        } // END FUNC

        private void InitMemoriesWindow()
        {
            if (this._memoriesWindow == null) this._memoriesWindow = new MemoriesWindow();
        } // END FUNC

        private void InitCwWindow()
        {
            if (this._cwWindow == null) this._cwWindow = new CWKeyingWindow();
        } // END FUNC

        private void InitAmpWindow()
        {
            if (this._ampWindow == null) this._ampWindow = new AmpControlWindow();
        } // END FUNC

        /// <summary>
        /// Constructing this window fails when the flash control is not installed. The exception
        /// message is passed to DisplayFlashRequiredBox, which offers the installer and closes the
        /// main form.
        /// </summary>
        private void InitRotatorWindow()
        {
            try
            {
                if (this._flRotatorWindow == null) this._flRotatorWindow = new FlashRotatorControlWindow();
            }
            catch (Exception ex)
            {
                DisplayFlashRequiredBox(ex.Message);
            }
        } // END FUNC

        private void InitSwitchWindow()
        {
            if (this._switchWindow == null) this._switchWindow = new AntennaSwitchWindow();
        }
        #endregion Init All Documents
        #region Close All Documents Request
        /// <summary>
        /// Hides every docked content without disposing it. Used before the form closes for a
        /// restart or after the flash failure.
        /// </summary>
        private void CloseAllDocuments()
        {
            for (int i = dockPanel1.Contents.Count - 1; i >= 0; i--)
            {
                if (dockPanel1.Contents[i] != null)
                {
                    IDockContent contents = dockPanel1.Contents[i];
                    contents.DockHandler.Hide();
                }
            }
        } // END FUNC
        #endregion Close All Documents Request
        #region Destroy All Documents Request
        /// <summary>
        /// Tears the documents down in a fixed order. The debug window's handlers come off the
        /// clients first, while _debugWindow still refers to the subscribed instance. Each window
        /// then removes its own event subscriptions. Every content is closed, and all fields are
        /// cleared so InitAllDocuments builds fresh instances.
        /// </summary>
        private void DestroyAllDocuments()
        {
            // detach debug window events

            if (debugWindowEventsAttached)
            {
                debugWindowEventsAttached = false;
                if (_app != null)
                {
                    if (_app.VoipClient != null) _app.VoipClient.Error -= _debugWindow.OnDebugLog;
                    if (_app.RadioClient != null)
                    {
                        _app.RadioClient.FatalError -= _debugWindow.OnDebugLog;
                        _app.RadioClient.Error -= _debugWindow.OnDebugLog;
                        _app.RadioClient.Info -= _debugWindow.OnDebugLog;
                        _app.RadioClient.Warning -= _debugWindow.OnDebugLog;
                    }
                }
            }

            if (_activityLogWindow != null)
            {
                _activityLogWindow.RemoveEvents();
            }
            if (_ampWindow != null)
            {
                _ampWindow.RemoveEvents();
            }
            if (_chatWindow != null)
            {
                _chatWindow.RemoveEvents();
            }
            if (_cwWindow != null)
            {
                _cwWindow.RemoveEvents();
            }
            if (_flRadioWindow != null)
            {
                _flRadioWindow.RemoveEvents();
            }
            if (_flRotatorWindow != null)
            {
                _flRotatorWindow.RemoveEvents();
            }
            if (_memoriesWindow != null)
            {
                _memoriesWindow.RemoveEvents();
            }
            if (_switchWindow != null)
            {
                _switchWindow.RemoveEvents();
            }

            // Counts down, because closing a content can remove it from Contents, which would
            // shift later indexes in an upward loop.
            for (int i = dockPanel1.Contents.Count - 1; i >= 0; i--)
            {
                if (dockPanel1.Contents[i] != null)
                {
                    IDockContent contents = dockPanel1.Contents[i];
                    contents.DockHandler.Close();
                }
            }

            // Clearing the radio window field also tells the connect paths that no connection
            // window is open.
            _flRadioWindow = null;
            _ampWindow = null;
            _flRotatorWindow = null;
            _switchWindow = null;
            _numpadWindow = null;
            _chatWindow = null;
            _lobbyWindow = null;
            _yourAccountWindow = null;
            _logbookWindow = null;
            _dxspotsWindow = null;
            _memoriesWindow = null;
            _tuningWindow = null;
            _cwWindow = null;
            _activityLogWindow = null;
            _clockWindow = null;
            _debugWindow = null;
        } // END FUNC
        #endregion Destroy All Documents Request

        /// <summary>
        /// Resolver for layout XML: maps each persisted full type name to the existing instance of
        /// that window, and unknown names to null. The radio window maps to _flRadioWindow, which
        /// is null during LoadLayout because DestroyAllDocuments cleared it just before.
        /// </summary>
        private IDockContent GetContentFromPersistString(string persistString)
        {
            if (persistString == typeof(ChatWindow).ToString()) return _chatWindow;
            else if (persistString == typeof(CWKeyingWindow).ToString()) return _cwWindow;
            else if (persistString == typeof(DxSpotsWindow).ToString()) return _dxspotsWindow;
            else if (persistString == typeof(FlashRadioControlWindow).ToString()) return _flRadioWindow;
            else if (persistString == typeof(AmpControlWindow).ToString()) return _ampWindow;
            else if (persistString == typeof(FlashRotatorControlWindow).ToString()) return _flRotatorWindow;
            else if (persistString == typeof(AntennaSwitchWindow).ToString()) return _switchWindow;
            else if (persistString == typeof(LobbyWindow).ToString()) return _lobbyWindow;
            else if (persistString == typeof(LogbookWindow).ToString()) return _logbookWindow;
            else if (persistString == typeof(MemoriesWindow).ToString()) return _memoriesWindow;
            else if (persistString == typeof(NumBandPadWindow).ToString()) return _numpadWindow;
            else if (persistString == typeof(TuningWindow).ToString()) return _tuningWindow;
            else if (persistString == typeof(YourAccountWindow).ToString()) return _yourAccountWindow;
            else if (persistString == typeof(ActivityLogWindow).ToString()) return _activityLogWindow;
            else if (persistString == typeof(DebugWindow).ToString()) return _debugWindow;
            else if (persistString == typeof(ClockWindow).ToString()) return _clockWindow;
            else return null;
        } // END FUNC

        /// <summary>
        /// Unsubscribes itself first so a second Close does not repeat the shutdown. The screen is
        /// saved while the window still has its size, the remote is disconnected next (its
        /// teardown still logs to the debug window), then documents are torn down, and the VoIP
        /// control is stopped last.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.FormClosing -= MainForm_FormClosing;
            // Saving the screen before teardown records the size and state the window had when the
            // user closed it.
            SaveScreen();
            if ((_app != null) && _app.IsConnected)
            {
                // The same lock guards the disconnects from the radio window's close handler and
                // from the Disconnect menu item.
                lock (connectingLock)
                {
                    _app.DisconnectFromRemote();
                }
            }
            // Other devices are disconnected even when the radio link was already down.
            if (_app != null) _app.DisconnectOtherDevices();
            DestroyAllDocuments();

            if (voipControl1 != null)
            {
                voipControl1.RemoveEvents();
                // Events are detached before the VoIP engine is stopped, so no VoIP event reaches
                // the control while it shuts down.
                voipControl1.KillVoIP();
            }
        } // END FUNC
        #region Layout Functions
        /// <summary>
        /// Rebuilds every document from scratch. If the layout file exists, positions come from it.
        /// Otherwise a default arrangement is built: lobby as the document, chat at the bottom, CW,
        /// spots, memories and activity log auto-hidden at the bottom, number pad on the left, and
        /// amp, rotator and switch auto-hidden on the right. The debug window is then hooked to the
        /// client events once.
        /// </summary>
        private void LoadLayout()
        {
            dockPanel1.SuspendLayout(true);
            // Destroying first means a reload never leaves old instances docked next to new ones.
            DestroyAllDocuments(); // make sure all docs are destroyed before recreating them
            if (File.Exists(MainApp.LayoutFile))
            {
                InitAllDocuments(); // make sure objects are created
                if (!flashRequiredDisplayed)
                {
                    DeserializeDockContent deserializeDockContent = new DeserializeDockContent(GetContentFromPersistString);
                    Stream stream = new FileStream(MainApp.LayoutFile, FileMode.Open);
                    // The true argument tells the docking library to close the stream after
                    // reading. Contents whose names the resolver maps to null get no window from
                    // this form.
                    dockPanel1.LoadFromXml(stream, deserializeDockContent, true);
                }
            }
            else
            {
                InitAllDocuments(); // make sure objects are created
                if (!flashRequiredDisplayed)
                {
                    // set defaults
                    _lobbyWindow.Show(dockPanel1, DockState.Document);
                    _chatWindow.Show(dockPanel1, DockState.DockBottom);
                    // load documents
                    _cwWindow.Show(dockPanel1, DockState.DockBottomAutoHide);
                    // DockBottomPortion is a panel-wide value, so each later assignment overwrites
                    // it. In this block the last one, chat's 202, is what the bottom area ends up
                    // with. The left area gets 146 and the right area 300.
                    _cwWindow.DockPanel.DockBottomPortion = 239;
                    // AutoHidePortion is per window. It sets how much the auto-hidden CW panel
                    // covers when it slides out.
                    _cwWindow.AutoHidePortion = 239;
                    _dxspotsWindow.Show(dockPanel1, DockState.DockBottomAutoHide);
                    _dxspotsWindow.DockPanel.DockBottomPortion = 239;
                    _dxspotsWindow.AutoHidePortion = 239;
                    _memoriesWindow.Show(dockPanel1, DockState.DockBottomAutoHide);
                    _memoriesWindow.DockPanel.DockBottomPortion = 239;
                    _memoriesWindow.AutoHidePortion = 239;
                    _activityLogWindow.Show(dockPanel1, DockState.DockBottomAutoHide);
                    _activityLogWindow.DockPanel.DockBottomPortion = 239;
                    _activityLogWindow.AutoHidePortion = 239;

                    // The number pad cannot be closed from its tab; the Windows menu toggles it
                    // instead.
                    _numpadWindow.CloseButtonVisible = false;
                    _numpadWindow.Show(dockPanel1, DockState.DockLeft);
                    _numpadWindow.DockPanel.DockLeftPortion = 146;
                    _numpadWindow.AutoHidePortion = 146;

                    _chatWindow.Show(dockPanel1, DockState.DockBottom);
                    _chatWindow.DockPanel.DockBottomPortion = 202;
                    // Chat's auto-hide size of 450 applies only if chat is later switched to
                    // auto-hide; it is docked here.
                    _chatWindow.AutoHidePortion = 450;

                    _ampWindow.Show(dockPanel1, DockState.DockRightAutoHide);
                    _ampWindow.DockPanel.DockRightPortion = 300;
                    _ampWindow.AutoHidePortion = 300;

                    _flRotatorWindow.Show(dockPanel1, DockState.DockRightAutoHide);
                    _flRotatorWindow.DockPanel.DockRightPortion = 300;
                    _flRotatorWindow.AutoHidePortion = 300;

                    _switchWindow.Show(dockPanel1, DockState.DockRightAutoHide);
                    _switchWindow.DockPanel.DockRightPortion = 300;
                    _switchWindow.AutoHidePortion = 300;
                }
            }
            // attach debug window events
            if (!flashRequiredDisplayed)
            {
                if (!debugWindowEventsAttached)
                {
                    if (_app != null)
                    {
                        // Routes VoIP errors and radio client fatal errors, errors, info and
                        // warnings into the debug window's log. The flag stops a second
                        // subscription on later calls.
                        if (_app.VoipClient != null) _app.VoipClient.Error += _debugWindow.OnDebugLog;
                        if (_app.RadioClient != null)
                        {
                            _app.RadioClient.FatalError += _debugWindow.OnDebugLog;
                            _app.RadioClient.Error += _debugWindow.OnDebugLog;
                            _app.RadioClient.Info += _debugWindow.OnDebugLog;
                            _app.RadioClient.Warning += _debugWindow.OnDebugLog;
                        }
                    }
                    debugWindowEventsAttached = true;
                }
            }
            dockPanel1.ResumeLayout(true, true);
        } // END FUNC

        /// <summary>
        /// Restores geometry from a comma-separated file laid out as left,top,width,height,state.
        /// Width and height default to 750 and 647 when their fields are absent. A top-left corner
        /// outside the virtual screen recenters the window instead of moving it. For example,
        /// "3000,100,800,600,Normal" on a virtual screen spanning 0 to 1920 gives left &gt;= Right,
        /// so the window is centered and then sized to 800x600.
        /// </summary>
        private void LoadScreen()
        {
            if (File.Exists(MainApp.ConfigScreenFile))
            {
                string[] args = File.ReadAllText(MainApp.ConfigScreenFile).Split(',');
                int left = 0, top = 0, width = 750, height = 647;
                // Split returns at least one element, so args[0] exists. An empty file yields "",
                // which fails TryParse and gives 0.
                left = Int32.TryParse(args[0], out left) ? Int32.Parse(args[0]) : 0;
                if (args.Length > 1) top = Int32.TryParse(args[1], out top) ? Int32.Parse(args[1]) : 0;

                if (args.Length > 2) width = Numeric.ToInt(args[2]);
                if (args.Length > 3) height = Numeric.ToInt(args[3]);

                FormWindowState wState = FormWindowState.Normal;
                if (args.Length > 4)
                {
                    // Only the text "Maximized" is restored. Any other state, Minimized included,
                    // comes back as Normal.
                    if (args[4] == FormWindowState.Maximized.ToString()) wState = FormWindowState.Maximized;
                }

                // Check size
                int screenLeft = SystemInformation.VirtualScreen.Left;
                int screenTop = SystemInformation.VirtualScreen.Top;

                // CenterToScreen runs before the saved width and height are applied, so it centers
                // the window at its size before that change.
                if (left < screenLeft || left >= SystemInformation.VirtualScreen.Right) CenterToScreen();
                else if (top < screenTop || top >= SystemInformation.VirtualScreen.Bottom) CenterToScreen();
                else Location = new Point(left, top);

                this.Width = width;
                this.Height = height;
                WindowState = wState;
            }
            else
            {
                CenterToScreen();
            }
        } // END FUNC

        /// <summary>
        /// Writes the same five fields that LoadScreen reads, for example "100,50,800,600,Normal".
        /// Write errors are swallowed, so closing and saving a layout go on even if the file cannot
        /// be written.
        /// </summary>
        private void SaveScreen()
        {
            try
            {
                File.WriteAllText(MainApp.ConfigScreenFile, this.Left + "," + this.Top + "," + this.Width + "," + this.Height + "," + WindowState.ToString());
            }
            catch (Exception)
            {
                /* Ignore any errors */
            }
        } // END FUNC
        #endregion Layout Functions
        #region Connect To Remote Request
        /// <summary>
        /// Opens the radio window for the current _dlg* fields if none is open. The window logs to
        /// the debug window, takes the title from the remote name or from host:port,voipPort (for
        /// example myhost:4525,4524), docks as the document, and the main title follows it. Every
        /// path that returns sets the result to false, so the retry loops in the callers run it
        /// once.
        /// </summary>
        private bool ConnectToRemote()
        {
            bool retry = false;
            dockPanel1.SuspendLayout();
            if (_flRadioWindow == null)
            {
                retry = true;
                try
                {
                    _flRadioWindow = new FlashRadioControlWindow();
                    // Requires _debugWindow to exist, which LoadLayout ensures at startup.
                    _flRadioWindow.DebugInfo += _debugWindow.OnDebugLog;
                    _flRadioWindow.AllowEndUserDocking = false;
                    _flRadioWindow.DockAreas = DockAreas.Document;
                    _flRadioWindow.Init(_app.RadioClient, _app.TextToSpeech);
                    // The closing handler disconnects and resets state; the closed handler clears
                    // the field.
                    _flRadioWindow.FormClosing += _flRadioWindow_FormClosing;
                    _flRadioWindow.FormClosed += _flRadioWindow_FormClosed;
                    if (_dlgRemoteName.Length > 0)
                    {
                        _flRadioWindow.Text = _dlgRemoteName;
                    }
                    else
                    {
                        _flRadioWindow.Text = _dlgHost + ":" + _dlgPort.ToString() + "," + _dlgVoipPort.ToString();
                    }
                    this.Text = _flRadioWindow.Text;
                    _flRadioWindow.AllowEndUserDocking = false;
                    _flRadioWindow.Show(dockPanel1, DockState.Document);
                    // If the flash content is already ready, the ready handler is called directly,
                    // because a FlashReady raised before this point would not reach a handler
                    // subscribed afterwards.
                    if (_flRadioWindow.IsFlashReady)
                    {
                        _flRadioWindow_FlashReady(this, EventArgs.Empty);
                    }
                    else
                    {
                        _flRadioWindow.FlashExternalReady += _flRadioWindow_FlashExternalReady;
                        _flRadioWindow.FlashReady += _flRadioWindow_FlashReady;
                    }
                    retry = false;
                }
                catch (Exception ex)
                {
                    retry = false;
                    DisplayFlashRequiredBox(ex.Message);
                }
            }
            dockPanel1.ResumeLayout();
            return retry;
        } // END FUNC

        /// <summary>
        /// Runs at most once, guarded by flashRequiredDisplayed. It explains the missing flash
        /// component and appends msg, offers to download the installer, falls back to opening the
        /// download page if that fails, hides all documents and closes the form.
        /// </summary>
        private void DisplayFlashRequiredBox(string msg = "")
        {
            if (!flashRequiredDisplayed)
            {
                flashRequiredDisplayed = true;
                if (MessageBox.Show(this, "Adobe Flash Player for Internet Explorer is required for " + Environment.NewLine +
                    "RCForb Client to function properly." + Environment.NewLine + Environment.NewLine +
                    msg + Environment.NewLine + Environment.NewLine +
                    "Do you want to download the Adobe Flash Player (ActiveX) installer?", "Requirement Missing", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                {
                    // Download the installer
                    if (!DownloadFileAs("https://download.macromedia.com/get/flashplayer/current/licensing/win/install_flash_player_15_active_x.exe"))
                        Utils.OpenUrlInIE("https://get.adobe.com/flashplayer/");
                }
                try
                {
                    CloseAllDocuments();
                }
                catch (Exception)
                {
                }
                Close();
            }
        }

        /// <summary>
        /// Lets the user choose where to save the file, then downloads it asynchronously while this
        /// method loops. The loop updates the progress dialog every 100 ms and calls DoEvents,
        /// because WebClient raises its progress and completion events through the UI thread's
        /// message loop. It returns true after launching the saved file, and false on cancel, on a
        /// failed or cancelled download, or on an exception.
        /// </summary>
        private bool DownloadFileAs(string address)
        {
            using (SaveFileDialog save = new SaveFileDialog())
            {
                // The suggested file name is the last segment of the address.
                save.FileName = Path.GetFileName(address);
                if (save.ShowDialog(this) == DialogResult.OK)
                {
                    // The flags are reset before each download, so a finished earlier download
                    // does not end this wait at once.
                    downloadComplete = false;
                    downloadFailed = false;
                    downloadProgress = 0;
                    using (ProgressDialog pd = new ProgressDialog(this, FormStartPosition.CenterScreen))
                    {
                        try
                        {
                            pd.Text = "Downloading: " + Path.GetFileName(address);
                            // The bar's maximum is set in bytes, matching the byte count fed to
                            // Value below.
                            pd.SetMax(18874368);
                            pd.SetInfo("Downloading Adobe Flash Player installer...");
                            using (WebClient wclient = new WebClient())
                            {
                                try
                                {
                                    pd.Show();
                                    // Force a refresh first
                                    Application.DoEvents();
                                    wclient.DownloadFileCompleted += wclient_DownloadFileCompleted;
                                    wclient.DownloadProgressChanged += wclient_DownloadProgressChanged;
                                    wclient.DownloadFileAsync(new Uri(address), save.FileName);
                                    // Wait until the download is complete ...
                                    bool waitingForDownload = true;
                                    while (waitingForDownload)
                                    {
                                        waitingForDownload = !downloadComplete;
                                        if (waitingForDownload)
                                        {
                                            // Shows kilobytes rounded to whole numbers; for
                                            // example 1,536,000 bytes shows as "Downloaded: 1500
                                            // kB".
                                            if (downloadedBytes < double.MaxValue) pd.SetInfo("Downloaded: " + Math.Round(downloadedBytes / 1024.0, 0).ToString("G") + " kB");
                                            // The bar is advanced only while the byte count still
                                            // fits into an int.
                                            if (downloadedBytes < Int32.MaxValue) pd.Value(Convert.ToInt32(downloadedBytes));
                                            Application.DoEvents();
                                            Thread.Sleep(100);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                                // The completion handler reports errors and cancellation through
                                // downloadFailed instead of throwing, so this is checked after the
                                // loop.
                                if (downloadFailed) return false;
                                // Launching save file
                                Process.Start(save.FileName);
                                return true;
                            }
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Written by the WebClient event handlers and read by the waiting loop in DownloadFileAs.
        /// </summary>
        int downloadProgress = 0;
        long downloadedBytes = 0;
        bool downloadComplete = false;
        bool downloadFailed = false;

        void wclient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // A download counts as failed when it ended with an error or was cancelled.
            downloadFailed = (e.Error != null) || e.Cancelled;
            // Setting this ends the waiting loop in DownloadFileAs on its next pass.
            downloadComplete = true;
        }

        void wclient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            downloadedBytes = e.BytesReceived;
            downloadProgress = e.ProgressPercentage;
        }

        /// <summary>
        /// Clearing the field lets the next connect request open a new radio window instead of
        /// asking about an existing one.
        /// </summary>
        private void _flRadioWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            _flRadioWindow = null;
        } // END FUNC

        /**
         * Connect to a remote 
         * */
        private bool _flConnecting = false;
        /// <summary>
        /// Recent-connections file in the user data folder. AppendLobbyConnectRequestToHistory
        /// writes it, and the Recent Connections menu reads it.
        /// </summary>
        private string _historyFile = Utils.GetUserDataPath() + "\\history.txt";

        /// <summary>
        /// Keeps a most-recent-first list of at most ten entries, comma-separated, each as "host |
        /// port | voipPort | unicode | escapedName". For example, with entries A,B,C on file,
        /// connecting to a new N builds [N,A,B,C,null,...]. The nulls concatenate as empty fields,
        /// and the final TrimEnd leaves "N,A,B,C". Reconnecting to B instead gives "B,A,C". Any
        /// error is swallowed, so history problems do not stop a connection.
        /// </summary>
        private void AppendLobbyConnectRequestToHistory()
        {
            try
            {
                // Creates an empty file on first use, so the read below has something to read.
                if (!File.Exists(_historyFile)) File.WriteAllText(_historyFile, "");
                if (File.Exists(_historyFile))
                {
                    // The match key leaves out the name, so the same host and ports under another
                    // name count as the same entry. The match is a substring test against the
                    // whole file text; the entry then moved is the one that starts with the key,
                    // so another host ending in the same text stays.
                    string entryKey = _dlgHost + " | " + _dlgPort.ToString() + " | " + _dlgVoipPort.ToString() + " | " + _dlgUnicode.ToString();
                    string text = File.ReadAllText(_historyFile);
                    // Names are stored with EscapeDataString, so a comma inside a name is written
                    // as %2C and does not split an entry.
                    string[] history = CommaSeparatedValues.Split(text);
                    string[] newHistory = new string[10];
                    if (!text.Contains(entryKey))
                    {
                        // add it ...
                        int kept = history.Length;
                        // Nine old entries plus the new one fill the ten slots.
                        if (history.Length > 9) kept = 9;
                        newHistory[0] = entryKey + " | " + Uri.EscapeDataString(_dlgRemoteName);
                        for (int i = 0; i < kept; i++)
                        {
                            // Empty old entries are left as null slots, and TrimEnd('|') strips
                            // trailing pipe characters from each entry.
                            if(history[i].Length > 0) newHistory[i+1] = history[i].TrimEnd('|');
                        }
                    }
                    else
                    {
                        // move it to top position ...
                        newHistory[0] = entryKey + " | " + Uri.EscapeDataString(_dlgRemoteName);
                        int kept = 0;
                        foreach (string entry in history)
                        {
                            // Drops every earlier copy of the same key while shifting the other
                            // entries down, up to nine of them.
                            if (!entry.StartsWith(entryKey) && (kept < 9)) // place at 0 and move down 0 - 9
                            {
                                newHistory[kept + 1] = entry.TrimEnd('|');
                                kept++;
                            }
                        }
                    }
                    // update history file
                    text = "";
                    foreach (string item in newHistory) {
                        text += item + ",";
                    }
                    // TrimEnd removes the commas produced by the trailing null slots.
                    File.WriteAllText(_historyFile, text.TrimEnd(','));
                }
            }
            catch (Exception)
            {
            }
        }
        
        private void _lobbyWindow_ConnectRequest(object sender, EventArgs e)
        {
            // _flConnecting is true while a worker is connecting, and requests that arrive in that
            // time are ignored.
            if (_flConnecting) return; // fixes double opening same connection...see below!
            if ((_app != null) && (_app.RadioClient != null) && (_flRadioWindow == null))
            {
                _dlgOrbId = _lobbyWindow.OrbId;
                _dlgRemoteName = _lobbyWindow.RemoteName;
                _dlgHost = _lobbyWindow.Host;
                _dlgPort = _lobbyWindow.Port;
                _dlgUnicode = _lobbyWindow.Unicode;
                _dlgVoipPort = _lobbyWindow.VoipPort;
                AppendLobbyConnectRequestToHistory();
                for (bool retry = true; retry; retry = ConnectToRemote()) { } // retry for flash issues!
            }
            else
            {
                switch (MessageBox.Show(this, "Do you want to open a new connection in a new window?" + Environment.NewLine + Environment.NewLine + 
                    "Default NO: Connect in Same Window.",
                    "Connection Exists", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
                {
                    case DialogResult.Yes:
                        _dlgOrbId = _lobbyWindow.OrbId;
                        _dlgRemoteName = _lobbyWindow.RemoteName;
                        _dlgHost = _lobbyWindow.Host;
                        _dlgPort = _lobbyWindow.Port;
                        _dlgUnicode = _lobbyWindow.Unicode;
                        _dlgVoipPort = _lobbyWindow.VoipPort;
                        AppendLobbyConnectRequestToHistory();
                        string command = "rcforb://" + _dlgHost + ":" + _dlgPort.ToString() + "," + _dlgVoipPort.ToString() + "/" + _dlgUnicode.ToString() + "/" + Uri.EscapeUriString(_dlgRemoteName);
                        Process.Start(command);
                        break;
                    case DialogResult.No:
                        // do not ask again since we might have already disconnected by user request
                        if (_flRadioWindow != null) _flRadioWindow.Close();
                        using (ProgressDialog pDlg = new ProgressDialog(this, FormStartPosition.CenterScreen))
                        {
                            pDlg.Text = "Please Wait";
                            pDlg.SetInfo("Please wait, connecting...");
                            // The wait loop below runs for ttl 0 through 11, which is twelve 100
                            // ms passes, about 1.2 seconds. During it, DoEvents lets the closing
                            // radio window finish its disconnect.
                            pDlg.SetMax(10);
                            pDlg.Show(this);
                            bool keepGoing = true;
                            int ttl = 0;
                            while (keepGoing)
                            {
                                pDlg.Increment(1);
                                pDlg.Update();
                                Application.DoEvents();
                                Thread.Sleep(100);
                                if (ttl > 10) keepGoing = false;
                                ttl++;
                            }
                        }
                        // The retry is queued so this handler returns first. It comes back through
                        // lobbyWindowsConnectRetry on the UI thread, where _flRadioWindow should
                        // by then be null.
                        ThreadPool.QueueUserWorkItem(delegate(object sender1)
                        {
                            lobbyWindowsConnectRetry();
                        });
                        break;
                    case DialogResult.Cancel:
                        // do nothing
                        break;
                }
            }
        } // END FUNC

        /// <summary>
        /// Marshals through the lobby window's handle and calls the connect handler again. That
        /// handler reads the lobby's current selection afresh.
        /// </summary>
        private void lobbyWindowsConnectRetry()
        {
            if (IsSafeToInvoke)
            {
                if (_lobbyWindow.InvokeRequired)
                {
                    _lobbyWindow.BeginInvoke(new FuncParameterDelegate(lobbyWindowsConnectRetry));
                    return;
                }
                _lobbyWindow_ConnectRequest(this, EventArgs.Empty);
            }
        } // END FUNC

        /// <summary>
        /// Prompts the user which connection string to enter, then builds a rcforb:document to call
        /// </summary>
        private void newConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_flConnecting) return; // fixes double opening same connection...see below!
            using (NewConnectionDialog dlg = new NewConnectionDialog())
            {
                // The dialog has no owner window. Only an OK result copies host, ports, unicode
                // flag and nickname into the shared fields.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    _dlgHost = dlg.Host;
                    _dlgPort = dlg.Port;
                    _dlgVoipPort = dlg.VoipPort;
                    _dlgUnicode = dlg.Unicode;
                    _dlgRemoteName = dlg.Nickname;

                    if ((_app != null) && (_app.RadioClient != null) && (_flRadioWindow == null))
                    {
                        AppendLobbyConnectRequestToHistory();
                        // Runs ConnectToRemote once, since it returns false on every path.
                        for (bool retry = true; retry; retry = ConnectToRemote()) { } // retry for flash issues!
                    }
                    else
                    {
                        switch (MessageBox.Show(this, "Do you want to open a new connection in a new window?" + Environment.NewLine + Environment.NewLine + 
                            "Default NO: Connect in Same Window.",
                            "Connection Exists", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
                        {
                            case DialogResult.Yes:
                                AppendLobbyConnectRequestToHistory();
                                string command = "rcforb://" + _dlgHost + ":" + _dlgPort.ToString() + "," + _dlgVoipPort.ToString() + "/" + _dlgUnicode.ToString() + "/" + Uri.EscapeUriString(_dlgRemoteName);
                                Process.Start(command);
                                break;
                            case DialogResult.No:
                                // do not ask again since we might have already disconnected by user request
                                if (_flRadioWindow != null) _flRadioWindow.Close();
                                using (ProgressDialog pDlg = new ProgressDialog(this, FormStartPosition.CenterScreen))
                                {
                                    pDlg.Text = "Please Wait";
                                    pDlg.SetInfo("Please wait, connecting...");
                                    pDlg.SetMax(10);
                                    pDlg.Show(this);
                                    bool keepGoing = true;
                                    int ttl = 0;
                                    while (keepGoing)
                                    {
                                        pDlg.Increment(1);
                                        pDlg.Update();
                                        Application.DoEvents();
                                        Thread.Sleep(100);
                                        if (ttl > 10) keepGoing = false;
                                        ttl++;
                                    }
                                }
                                // After the roughly 1.2 second wait, the handler calls itself,
                                // which shows the New Connection dialog again for fresh input.
                                newConnectionToolStripMenuItem_Click(sender, e);
                                break;
                            case DialogResult.Cancel:
                                // do nothing
                                break;
                        }
                    }
                }
            }
        } // END FUNC

        /// <summary>
        /// Runs when the radio window's flash content reports ready. It binds each existing tool
        /// window to the current radio client (chat also gets text-to-speech; memories also gets
        /// the database) and resets the VoIP control's last connection. The blocking network
        /// connect is then queued to the thread pool.
        /// </summary>
        private void _flRadioWindow_FlashReady(object sender, EventArgs e)
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new ObjectEventParameterDelegate(_flRadioWindow_FlashReady), new object[] { sender, e });
                    return;
                }

                if (_chatWindow != null) _chatWindow.Init(_app, _app.RadioClient, _app.TextToSpeech);
                if (_cwWindow != null) _cwWindow.Init(_app.RadioClient);
                if (_numpadWindow != null) _numpadWindow.Init(_app.RadioClient);
                if (_dxspotsWindow != null) _dxspotsWindow.Init(_app.RadioClient);
                if (_memoriesWindow != null) _memoriesWindow.Init(_app.Database, _app.RadioClient);
                if (_activityLogWindow != null) _activityLogWindow.Init(_app.RadioClient);
                if (_ampWindow != null) _ampWindow.Init(_app.RadioClient);
                if (_flRotatorWindow != null) _flRotatorWindow.Init(_app.RadioClient);
                if (_switchWindow != null) _switchWindow.Init(_app.RadioClient);
                if (voipControl1 != null) voipControl1.ResetLastConnected();
                ThreadPool.QueueUserWorkItem(new WaitCallback(PerformFlashReadyConnection));
            }
        } // END FUNC

        private delegate void BoolParameterDelegate(bool enable);
        /// <summary>
        /// Enables or disables the VoIP control, marshaling through the control itself, because the
        /// connect and disconnect paths call this from pool threads.
        /// </summary>
        private void VoipControlEnabled(bool enable)
        {
            if (voipControl1.InvokeRequired)
            {
                voipControl1.BeginInvoke(new BoolParameterDelegate(VoipControlEnabled), new object[] { enable });
                return;
            }
            voipControl1.Enabled = enable;
            voipControl1.Update();
        }

        /// <summary>
        /// Shared by every call to DisconnectFromRemote in this form, so disconnects do not
        /// overlap.
        /// </summary>
        private object connectingLock = new object();
        /// <summary>
        /// Runs on a pool thread. It shows a connecting message inside the flash content, pauses
        /// about 1.5 seconds, then makes the blocking connect with the current _dlg* fields. A
        /// failure is passed to the UI-thread dialog. The VoIP control is enabled again whether or
        /// not the connect worked, and _flConnecting is released at the end.
        /// </summary>
        private void PerformFlashReadyConnection(object o)
        {
            if (!_flConnecting)
            {
                _flConnecting = true;
                if ((_app != null) && (_flRadioWindow != null))
                {
                    try
                    {
                        // A failure to call into the flash content is only logged to the debug
                        // window; the connect still goes ahead.
                        _flRadioWindow.ExternalFlashCall("AppendLoadingText", new object[] { "Connecting to " + _dlgHost + ":" + _dlgPort + "," + _dlgVoipPort });
                    }
                    catch (Exception ex)
                    {
                        _debugWindow.AppendLog("PerformFlashReadyConnectionError: " + ex.Message);
                    }
                    
                    // 150 sleeps of 10 ms, about 1.5 seconds, before the connect starts.
                    for (int i = 0; i < 150; i++)
                    {
                        Thread.Sleep(10);
                    }
                    if (!_app.ConnectToRemote(_dlgHost, _dlgPort, _dlgVoipPort, _dlgUnicode))
                    {
                        ShowConnectionFailedDialog();
                    }
                    VoipControlEnabled(true);
                }
                _flConnecting = false;
            }
        }

        // Display connection failed dialog
        private void ShowConnectionFailedDialog()
        {
            if (IsSafeToInvoke)
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new FuncParameterDelegate(ShowConnectionFailedDialog));
                    return;
                }

                // The name is copied before the window is closed, because closing it runs
                // _flRadioWindow_FormClosing.
                string remoteName = _dlgRemoteName;
                // close the window
                if (_flRadioWindow != null)
                {
                    // The window's events are removed before it closes, so nothing from it fires
                    // during the close.
                    _flRadioWindow.RemoveEvents();
                    _flRadioWindow.Close();
                    _flRadioWindow = null;
                    _flConnecting = false;
                    // Closing the window clears the remote's name; the retry keeps it.
                    _dlgRemoteName = remoteName;
                }

                // Shortens long names for the caption; for example "Hilltop Station" becomes
                // "Hilltop...". The restored _dlgRemoteName keeps the full name.
                if (remoteName.Length > 7) remoteName = remoteName.Substring(0, 7) + "...";

                if (MessageBox.Show(this, "A connection could not be established to the remote host (" + _dlgHost + ":" + _dlgPort + "," + _dlgVoipPort + ").",
                    "Connection Failed to " + remoteName, 
                    MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry) ConnectToRemote();
            }
        } // END FUNC

        private void _flRadioWindow_FlashExternalReady(object sender, EventArgs e)
        {
        } // END FUNC

        /// <summary>
        /// Runs when the radio window starts closing. It unsubscribes itself, clears the activity
        /// log, disables VoIP while it disconnects under the lock, disconnects other devices, and
        /// clears the lookup and remote-name state. The main title shows the progress and is then
        /// reset. If the form is already going away, only the title changes.
        /// </summary>
        private void _flRadioWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.Text = "Radio Window Closing...";

            ((Form)sender).FormClosing -= _flRadioWindow_FormClosing;
            if (IsSafeToInvoke)
            {
                this.SuspendLayout();
                dockPanel1.SuspendLayout();
                // The activity log is cleared when the connection ends.
                if (_activityLogWindow != null) _activityLogWindow.Clear();

                this.Text = "Connection Closing...";
                VoipControlEnabled(false);
                if ((_app != null) && _app.IsConnected)
                {
                    lock (connectingLock)
                    {
                        _app.DisconnectFromRemote();
                    }
                }
                if (_app != null) _app.DisconnectOtherDevices();
                VoipControlEnabled(true);

                // Clearing the lookup state means a later connect does not reuse the startup
                // lookup's name.
                ConnectByRemoteLookup = false;
                RemoteToLookup = "";
                _dlgRemoteName = "";

                this.Text = "RCForb (Online Remote Base) by RadioLink.example";
                dockPanel1.ResumeLayout();
                this.ResumeLayout();
            }
        } // END FUNC
        #endregion Connect To Remote Request

        private void enabledToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Stores "True" or "False", the text LoadSettings reads back at startup.
            File.WriteAllText(MainApp.TTSEnabledFile, enabledToolStripMenuItem.Checked.ToString());
            // The checked state is saved even when speech has failed; the engine is switched only
            // when it has not flagged an exception.
            if ((_app != null) && (_app.TextToSpeech != null) && !_app.TextToSpeech.SpeechExceptioned)
            {
                if (enabledToolStripMenuItem.Checked) _app.TextToSpeech.EnableSpeech();
                else if ((_app.TextToSpeech != null) && !_app.TextToSpeech.SpeechExceptioned) _app.TextToSpeech.DisableSpeech();
            }
        } // END FUNC

        /**
         * Editing Login Information
         */
        private void savedLoginToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var loginDlg = new LoginForm())
            {
                // Saved credentials take effect at the next login; RadioClient_ServerID reads them
                // when the server identifies itself.
                DialogResult result = loginDlg.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    // let user know that they need to disconnect for the changes to take place
                    if (_app.IsConnected)
                    {
                        MessageBox.Show("You must first disconnect before your changes can be applied.");
                    }
                }
            }
        } // END FUNC

        /**
         * Exit the Application
         */
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Close runs MainForm_FormClosing synchronously, and that handler still uses _app, so
            // _app is disposed only afterwards.
            Close();
            if (_app != null) _app.Dispose();
        } // END FUNC

        #region Always On Top
        private void alwaysOnTopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // TopMost follows the menu check, which CheckOnClick has already flipped.
            this.BringToFront();
            TopMost = alwaysOnTopToolStripMenuItem.Checked;
        } // END FUNC
        #endregion Always On Top
        #region ToolStripMenuItem_Clicks
        /// <summary>
        /// Deleting the layout file makes LoadLayout build the default arrangement. File.Delete
        /// does not throw when the file is absent. The window returns to Normal at 750x620,
        /// centered.
        /// </summary>
        private void restoreDefaultSizeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SuspendLayout();
            WindowState = FormWindowState.Normal;
            this.Size = new System.Drawing.Size(750, 620);
            File.Delete(MainApp.LayoutFile);
            CenterToScreen();
            LoadLayout();
            this.BringToFront();
            Activate();
            this.ResumeLayout();
        } // END FUNC

        private void skinBrowserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SkinBrowserForm bDlg = new SkinBrowserForm();
            // SkinSelected is read after the dialog closes. The user is warned only if a skin was
            // picked while connected.
            bDlg.ShowDialog(this);
            // force a refresh if necessary (let user know that settings will not take affect until they disconnect)
            if (bDlg.SkinSelected && _app.IsConnected) MessageBox.Show("You must first disconnect before any skin changes take effect.");
        } // END FUNC
        
        private void skinEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SkinEditorForm skinForm = new SkinEditorForm();
            skinForm.ShowDialog(string.Empty);

            // Skin edits apply to new connections, hence the warning while one is open.
            if (skinForm.SkinModified && _app.IsConnected)
                MessageBox.Show("You must first disconnect before any skin modifications take effect.");
        } // END FUNC

        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (PreferencesDialog pdlg = new PreferencesDialog())
            {
                pdlg.ShowDialog(this);
            }
        }

        private void audioSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (VoipDeviceDialog vDlg = new VoipDeviceDialog())
            {
                // OK reloads the VoIP device configuration under a wait cursor. Ignore restarts
                // the application: documents are hidden, Close runs the full teardown, then a new
                // process starts.
                switch (vDlg.ShowDialog(this))
                {
                    case DialogResult.OK:
                        // display spinning cursor
                        this.UseWaitCursor = true;
                        this.Cursor = Cursors.WaitCursor;
                        voipControl1.LoadVoipDeviceConfig();
                        // display regular cursor
                        this.UseWaitCursor = false;
                        this.Cursor = Cursors.Arrow;
                        break;
                    case DialogResult.Ignore:
                        CloseAllDocuments();
                        Close();
                        Application.Restart();
                        break;
                }
            }
        }

        private void audioLatencyAdjustmentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (VoipLatencyDialog vDlg = new VoipLatencyDialog())
            {
                // On OK the control reloads its latency settings under a wait cursor.
                if (vDlg.ShowDialog(this) == DialogResult.OK)
                {
                    // display spinning cursor
                    this.UseWaitCursor = true;
                    this.Cursor = Cursors.WaitCursor;
                    voipControl1.LoadVoipLatencyConfig();
                    // display regular cursor
                    this.UseWaitCursor = false;
                    this.Cursor = Cursors.Arrow;
                }
            }
        }

        private void virtualComPortsToolStripMenuItem_Click(object sender, EventArgs e)
        {

        } // END FUNC

        private void hRDIPServerEmulationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (IpServerDialog iDlg = new IpServerDialog())
            {
                iDlg.ShowDialog(this);
            }
        } // END FUNC

        private void remoteControlHeadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (ControlDeviceDialog cdlg = new ControlDeviceDialog())
            {
                cdlg.ShowDialog(this);
            }
        } // END FUNC

        private void configureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (TextToSpeechDialog ttsDlg = new TextToSpeechDialog())
            {
                ttsDlg.ShowDialog(this);
            }
        } // END FUNC

        /// <summary>
        /// Writes the current layout to the default layout file first, so it is the one restored at
        /// the next start even if the Save As dialog is cancelled. On OK, a second copy goes to the
        /// chosen file, which starts in the layout folder.
        /// </summary>
        private void saveLayoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveScreen();
            dockPanel1.SaveAsXml(MainApp.LayoutFile);

            string filename = null;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.FileName = "mylayout.xml";
                dlg.Filter = "XML Files (*.xml)|*.xml";
                dlg.RestoreDirectory = false;
                dlg.InitialDirectory = MainApp.LayoutFolder;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    filename = dlg.FileName;
                    dockPanel1.SaveAsXml(filename);
                }
            }
        } // END FUNC

        /// <summary>
        /// Restoring a layout destroys every document, the radio window among them, so the submenu
        /// is disabled while connected. The window check marks are then refreshed.
        /// </summary>
        private void toolStripMenuItem1_DropDownOpening(object sender, EventArgs e)
        {
            // update radio-controlled situations
            if (_app != null) {
                restoreSavedLayoutToolStripMenuItem.Enabled = !_app.IsConnected;
            }
            DetectVisibleWindows();
        } // END FUNC

        /// <summary>
        /// Sets each Windows menu check from the real dock state, because windows can be hidden
        /// through their own tabs. The audio line goes the other way: the VoIP bar's visibility
        /// follows its check mark.
        /// </summary>
        private void DetectVisibleWindows()
        {
            cWKeyingToolStripMenuItem.Checked = DetectVisibleWindow("CWKeyingWindow");
            dXSpotsToolStripMenuItem.Checked = DetectVisibleWindow("DxSpotsWindow");
            memoriesToolStripMenuItem.Checked = DetectVisibleWindow("MemoriesWindow");
            numberPadToolStripMenuItem.Checked = DetectVisibleWindow("NumBandPadWindow");
            logbookToolStripMenuItem.Checked = DetectVisibleWindow("LogbookWindow");
            activityLogsToolStripMenuItem.Checked = DetectVisibleWindow("ActivityLogWindow");
            debugConsoleToolStripMenuItem.Checked = DetectVisibleWindow("DebugWindow");
            clockToolStripMenuItem.Checked = DetectVisibleWindow("ClockWindow");
            voipControl1.Visible = audioToolStripMenuItem.Checked;
            // rotator
            rotatorControlToolStripMenuItem.Checked = DetectVisibleWindow("FlashRotatorControlWindow");
            // switch
            switchControlToolStripMenuItem.Checked = DetectVisibleWindow("AntennaSwitchWindow");
            // amp
            ampControlToolStripMenuItem.Checked = DetectVisibleWindow("AmpControlWindow");
        }

        /// <summary>
        /// Returns true if a content whose full type name contains the given text is docked and not
        /// hidden. The match is a substring, so a short or shared fragment can match more than one
        /// window type.
        /// </summary>
        private bool DetectVisibleWindow(string name)
        {
            // detect visibility of windows, and toggle checks as necessary ; )
            for (int i = dockPanel1.Contents.Count - 1; i >= 0; i--)
            {
                if (dockPanel1.Contents[i] != null)
                {
                    IDockContent contents = dockPanel1.Contents[i];
                    // IsHidden is true for contents that were hidden through HideOnClose, so
                    // closed tool windows count as not visible.
                    if (contents.GetType().ToString().Contains(name) && !contents.DockHandler.IsHidden) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hides the CW window if it is visible. Otherwise it hides it, in case it is in a hidden
        /// dock state, and shows it docked at the bottom. The same toggle pattern repeats for the
        /// other windows below with different dock targets.
        /// </summary>
        private void cWKeyingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_cwWindow != null) && DetectVisibleWindow("CWKeyingWindow")) _cwWindow.Hide();
            else
            {
                if (_cwWindow != null) _cwWindow.Hide(); // couldn't find hide content, so hide within document area
                _cwWindow.Show(dockPanel1, DockState.DockBottom);
            }
        } // END FUNC

        /// <summary>
        /// DX spots toggle: hides the window if visible, otherwise shows it docked at the bottom.
        /// </summary>
        private void dXSpotsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_dxspotsWindow != null) &&
                DetectVisibleWindow("DxSpotsWindow")) _dxspotsWindow.Hide();
            else
            {
                if (_dxspotsWindow != null) _dxspotsWindow.Hide(); // couldn't find hide content, so hide within document area
                _dxspotsWindow.Show(dockPanel1, DockState.DockBottom);
            }
        } // END FUNC

        /// <summary>
        /// Memories toggle: hides the window if visible, otherwise shows it docked at the bottom.
        /// </summary>
        private void memoriesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_memoriesWindow != null) && DetectVisibleWindow("MemoriesWindow")) _memoriesWindow.Hide();
            else
            {
                if (_memoriesWindow != null) _memoriesWindow.Hide(); // couldn't find window so close active content
                _memoriesWindow.Show(dockPanel1, DockState.DockBottom);
            }
        }

        /// <summary>
        /// Number pad toggle: the pad returns to the left dock area when shown.
        /// </summary>
        private void numberPadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_numpadWindow != null) && DetectVisibleWindow("NumBandPadWindow")) _numpadWindow.Hide();
            else
            {
                if (_numpadWindow != null) _numpadWindow.Hide(); // couldn't find window so close active content
                _numpadWindow.Show(dockPanel1, DockState.DockLeft);
            }
        } // END FUNC

        /// <summary>
        /// Logbook toggle: shows the window auto-hidden on the right.
        /// </summary>
        private void logbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_logbookWindow != null) && DetectVisibleWindow("LogbookWindow")) _logbookWindow.Hide();
            else
            {
                if (_logbookWindow != null) _logbookWindow.Hide(); // couldn't find window so close active content 
                _logbookWindow.Show(dockPanel1, DockState.DockRightAutoHide);
            }
        } // END FUNC

        /// <summary>
        /// Activity log toggle: shows the window auto-hidden at the bottom, as in the default
        /// layout.
        /// </summary>
        private void activityLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_activityLogWindow != null) && DetectVisibleWindow("ActivityLogWindow")) _activityLogWindow.Hide();
            else
            {
                if (_activityLogWindow != null) _activityLogWindow.Hide(); // couldn't find window so close active content
                _activityLogWindow.Show(dockPanel1, DockState.DockBottomAutoHide);
            }
        } // END FUNC

        /// <summary>
        /// Amp window toggle: shows it auto-hidden on the right, where the default layout puts it.
        /// </summary>
        private void ampControlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_ampWindow != null) && DetectVisibleWindow("AmpControlWindow")) _ampWindow.Hide();
            else
            {
                if (_ampWindow != null) _ampWindow.Hide(); // couldn't find window so close active content 
                _ampWindow.Show(dockPanel1, DockState.DockRightAutoHide);
            }
        } // END FUNC

        /// <summary>
        /// Rotator window toggle: shows it auto-hidden on the right.
        /// </summary>
        private void rotatorControlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_flRotatorWindow != null) && DetectVisibleWindow("FlashRotatorControlWindow")) _flRotatorWindow.Hide();
            else
            {
                if (_flRotatorWindow != null) _flRotatorWindow.Hide(); // couldn't find window so close active content 
                _flRotatorWindow.Show(dockPanel1, DockState.DockRightAutoHide);
            }
        } // END FUNC

        /// <summary>
        /// Antenna switch toggle: shows the window auto-hidden on the right.
        /// </summary>
        private void switchControlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_switchWindow != null) && DetectVisibleWindow("AntennaSwitchWindow")) _switchWindow.Hide();
            else
            {
                if (_switchWindow != null) _switchWindow.Hide(); // couldn't find window so close active content 
                _switchWindow.Show(dockPanel1, DockState.DockRightAutoHide);
            }
        } // END FUNC

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutWindow aDlg = new AboutWindow();
            aDlg.ShowDialog(this);
        } // END FUNC

        private void openConfigDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the user data folder, which holds the history file and other per-user files.
            Utils.Open(Utils.GetUserDataPath());
        }

        /// <summary>
        /// Sets the display flag before the request, so the reply's RadioClient_SlotCount shows the
        /// count.
        /// </summary>
        private void getReservedSlotsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app != null) && (_app.RadioClient != null) && _app.RadioClient.IsConnected)
            {
                _displayReservedSlotCount = true;
                _app.RadioClient.RequestSlotCount();
            }
            else MessageBox.Show(this, "Please connect to a remote.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Activation needs an open connection and a Yes confirmation.
        /// </summary>
        private void activateReservedSlotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app != null) && (_app.RadioClient != null) && _app.RadioClient.IsConnected)
            {
                if (MessageBox.Show(this, "Are you sure you want to activate a Reserved Slot?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    _app.RadioClient.ActivateReservedSlot();
                }
            }
            else
            {
                MessageBox.Show(this, "Please connect to a remote.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void getMoreReservedSlotsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the donation page in the default browser through the shell.
            System.Diagnostics.Process.Start("http://www.radiolink.example/donate.html");
        } // END FUNC

        private void uploadAmateurRadioLicenseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.radiolink.example/verify.html");
        } // END FUNC
        
        private void forgotPasswordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.radiolink.example/forgot.html");
        }
        #endregion ToolStripMenuItem_Clicks

        private void audioToolStripMenuItem_Click(object sender, EventArgs e)
        {
            voipControl1.Visible = audioToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Closing the radio window runs its closing handler, which already disconnects under the
        /// lock. The check that follows disconnects only if no window was open or the link is still
        /// up.
        /// </summary>
        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_flRadioWindow != null) _flRadioWindow.Close();
            if ((_app != null) && _app.IsConnected)
            {
                lock (connectingLock)
                {
                    _app.DisconnectFromRemote();
                }
            }
            if (_app != null) _app.DisconnectOtherDevices();
        }

        /// <summary>
        /// Refreshed each time the File menu opens: New Connection is hidden while connected, and
        /// Disconnect is enabled only while connected.
        /// </summary>
        private void fileToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
        {
            if (_app != null)
            {
                disconnectToolStripMenuItem.Enabled = _app.IsConnected;
                newConnectionToolStripMenuItem.Visible = !_app.IsConnected;
            }
        }

        private void debugConsoleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_debugWindow != null) &&
                DetectVisibleWindow("DebugWindow")) _debugWindow.Hide();
            else
            {
                if (_debugWindow != null) _debugWindow.Hide(); // couldn't find hide content, so hide within document area
                // The debug console opens as a floating window, not docked.
                _debugWindow.Show(dockPanel1, DockState.Float);
            }
        }

        private void supportForumsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.radiolink.example/forums/");
        }

        private void bugReportsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.radiolink.example/forums/index.php/board,5.0.html");
        }

        #region Check For Updates
        /// <summary>
        /// Starts an update check only when disconnected, with a different flag pattern from the
        /// silent check at startup.
        /// </summary>
        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if((_app != null) && !_app.IsConnected)
                AutoUpdate.BeginIsUpdateAvailable(_app, this, AutoUpdate.ApplicationType.RCForbClientv08, Utils.GetVersionNumber(), true, true, false, false);
            else
                MessageBox.Show("Please disconnect before updating.");
        }

        /// <summary>
        /// Starts the update check with yet another flag pattern; it too is refused while
        /// connected.
        /// </summary>
        private void newVersionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app != null) && !_app.IsConnected)
                AutoUpdate.BeginIsUpdateAvailable(_app, this, AutoUpdate.ApplicationType.RCForbClientv08, Utils.GetVersionNumber(), false, false, true, false);
            else
                MessageBox.Show("Please disconnect before updating.");
        }
        #endregion Check For Updates

        /// <summary>
        /// Toggles the clock window. When showing it and the number pad is visible, it tries to
        /// stack the clock at the top of a pane found by GetWindowDockPanelPane, at proportion 1.0.
        /// Otherwise the clock goes to the left dock area.
        /// </summary>
        private void clockToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_clockWindow != null) && DetectVisibleWindow("ClockWindow")) _clockWindow.Hide();
            else
            {
                if (_clockWindow != null) _clockWindow.Hide();
                // try to attach to maximum ceiling
                if (DetectVisibleWindow("NumBandPadWindow"))
                {
                    DockPane pane = GetWindowDockPanelPane("NumBandPadWindow");
                    if (pane != null) _clockWindow.Show(pane, DockAlignment.Top, 1.0);
                    else _clockWindow.Show(dockPanel1, DockState.DockLeft);
                }
                else _clockWindow.Show(dockPanel1, DockState.DockLeft);
            }
        }

        /// <summary>
        /// Walks the dock panes looking for a visible content whose type name contains the given
        /// text. It returns null when nothing matches, which sends the clock to the left dock area.
        /// </summary>
        private DockPane GetWindowDockPanelPane(string name)
        {
            DockPane pane = null;

            // detect visibility of windows, and toggle checks as necessary ; )
            foreach (DockPane p in dockPanel1.Panes)
            {
                for (int i = p.Contents.Count - 1; i >= 0; i--)
                {
                    if (p.Contents[i] != null)
                    {
                        IDockContent contents = dockPanel1.Contents[i];
                        if (contents.GetType().ToString().Contains(name) && !contents.DockHandler.IsHidden) return pane;
                    }
                }
                pane = p;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the Recent Connections submenu from the history file each time it opens.
        /// Entries with fewer than three |-separated fields are skipped, and missing fields default
        /// to port 4525, voice port 4524, unicode true and no name. Each item's text uses the same
        /// five-field layout that onRecentClick parses. For example, "myhost | 4525 | 4524 | True |
        /// My%20Remote" gives "myhost | 4525 | 4524 | True | My Remote".
        /// </summary>
        private void recentConnectionsToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // load history
            if (File.Exists(_historyFile))
            {
                recentConnectionsToolStripMenuItem.DropDownItems.Clear();
                recentConnectionsToolStripMenuItem.DropDownItems.Add("-- History --");
                recentConnectionsToolStripMenuItem.DropDownItems.Add("-");
                string text = File.ReadAllText(_historyFile);
                if((text != null) && (text.Length > 0))
                {
                    foreach (string history_item in CommaSeparatedValues.Split(text))
                    {
                        string[] args = history_item.Split('|');
                        if (args.Length >= 3) {
                            string item_host = "";
                            int item_port = 4525;
                            int item_voip_port = 4524;
                            bool item_unicode = true;
                            string item_rname = "";
                            item_host = args[0].Trim();
                            if(args.Length > 1) item_port = Numeric.ToInt(args[1].Trim());
                            if(args.Length > 2) item_voip_port = Numeric.ToInt(args[2].Trim());
                            if (args.Length > 3) item_unicode = Numeric.ToBool(args[3].Trim()); else item_unicode = true;
                            if (args.Length > 4) item_rname = Uri.UnescapeDataString(args[4].Trim()); else item_rname = "";

                            // Commas and pipes in the name are replaced with spaces, so the item
                            // text still splits into exactly five fields when clicked.
                            string details = item_host + " | " + item_port.ToString() + " | " + item_voip_port.ToString() + " | " + item_unicode.ToString() + " | " + Uri.UnescapeDataString(item_rname).Replace(',', ' ').Replace('|', ' ');

                            HistoryDropdownItem item = new HistoryDropdownItem(item_rname, details);
                            // Each item gets its own click handler; the next Clear discards the
                            // items.
                            item.Click += new EventHandler(onRecentClick);
                            recentConnectionsToolStripMenuItem.DropDownItems.Add(item);
                        }
                    }
                }
            }
            else
            {
                recentConnectionsToolStripMenuItem.DropDownItems.Clear();
                recentConnectionsToolStripMenuItem.DropDownItems.Add("-- History --");
                recentConnectionsToolStripMenuItem.DropDownItems.Add("-");
                // Without a history file, a placeholder "Empty" entry is shown.
                recentConnectionsToolStripMenuItem.DropDownItems.Add("Empty");
            }
        }

        /// <summary>
        /// Resets the submenu to placeholder items when it closes; the next opening rebuilds the
        /// list from the file.
        /// </summary>
        private void recentConnectionsToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            // clear after closing to boost responsiveness
            recentConnectionsToolStripMenuItem.DropDownItems.Clear();
            recentConnectionsToolStripMenuItem.DropDownItems.Add("-- History --");
            recentConnectionsToolStripMenuItem.DropDownItems.Add("-");
            recentConnectionsToolStripMenuItem.DropDownItems.Add("Empty");
        }

        /// <summary>
        /// Parses the clicked item's text as host | port | voipPort | unicode | name. A missing
        /// unicode field means true, and a missing name means empty. It then connects as the lobby
        /// handler does: directly if no radio window is open, otherwise through the Yes/No/Cancel
        /// prompt.
        /// </summary>
        private void onRecentClick(object sender, EventArgs e)
        {
            if (_flConnecting) return; // fixes double opening same connection...see below!
            string[] args = sender.ToString().Split('|');
            if (args.Length >= 3)
            {   // ip|port|voipport|[unicode]
                _dlgHost = args[0].Trim();
                if (args.Length > 1) _dlgPort = Numeric.ToInt(args[1].Trim());
                if (args.Length > 2) _dlgVoipPort = Numeric.ToInt(args[2].Trim());
                if (args.Length > 3) _dlgUnicode = Numeric.ToBool(args[3].Trim());
                else _dlgUnicode = true;
                if (args.Length > 4) _dlgRemoteName = Uri.UnescapeDataString(args[4].Trim());
                else _dlgRemoteName = "";

                if ((_app != null) && (_app.RadioClient != null) && (_flRadioWindow == null))
                {
                    AppendLobbyConnectRequestToHistory();
                    for (bool retry = true; retry; retry = ConnectToRemote()) { } // retry for flash issues!
                }
                else
                {
                    switch (MessageBox.Show(this, "Do you want to open a new connection in a new window?" + Environment.NewLine + Environment.NewLine + 
                        "Default NO: Connect in Same Window.",
                        "Connection Exists", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
                    {
                        case DialogResult.Yes:
                            AppendLobbyConnectRequestToHistory();
                            string command = "rcforb://" + _dlgHost + ":" + _dlgPort.ToString() + "," + _dlgVoipPort.ToString() + "/" + _dlgUnicode.ToString() + "/" + Uri.EscapeUriString(_dlgRemoteName);
                            Process.Start(command);
                            break;
                        case DialogResult.No:
                            // do not ask again since we might have already disconnected by user request
                            if (_flRadioWindow != null) _flRadioWindow.Close();
                            using (ProgressDialog pDlg = new ProgressDialog(this, FormStartPosition.CenterScreen))
                            {
                                pDlg.Text = "Please Wait";
                                pDlg.SetInfo("Please wait, connecting...");
                                pDlg.SetMax(10);
                                pDlg.Show(this);
                                bool keepGoing = true;
                                int ttl = 0;
                                while (keepGoing)
                                {
                                    pDlg.Increment(1);
                                    pDlg.Update();
                                    Application.DoEvents();
                                    Thread.Sleep(100);
                                    if (ttl > 10) keepGoing = false;
                                    ttl++;
                                }
                            }
                            // After the roughly 1.2 second wait, the same menu item is processed
                            // again. With the radio window now closed, it should connect directly.
                            onRecentClick(sender, e);
                            break;
                        case DialogResult.Cancel:
                            // do nothing
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Keyboard shortcut for speech users: focuses the number pad and speaks a prompt in the
        /// unit the pad expects. With format "MHz", for example, it says "input frequency inn mega
        /// hertz then press enter". Unknown formats fall back to hertz.
        /// </summary>
        private void setFrequencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) &&
                _app.RadioClient.IsConnected)
            {
                _numpadWindow.FocusNumPad();
                string prompt = "input frequency inn ";
                switch (_numpadWindow.NumberPadFreqFormat())
                {
                    case "kHz":
                        prompt += "kilo hertz";
                        break;
                    case "MHz":
                        prompt += "mega hertz";
                        break;
                    default:
                        prompt += "hertz";
                        break;
                }
                prompt += " then press enter";
                _app.TextToSpeech?.Say(prompt);
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// Steps the Mode dropdown to the next entry of the radio's mode list and wraps at the end.
        /// With the list "LSB,USB,CW", the current value USB (index 1) becomes CW (index 2), and CW
        /// becomes 3, which equals the count and wraps to 0, LSB. Nothing happens if the radio has
        /// no Mode list.
        /// </summary>
        private void setModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) && _app.RadioClient.IsConnected)
            {
                int current = 0;
                int next = 0;
                if (_app.RadioClient.RadioState.list.ContainsKey("Mode"))
                {
                    current = _app.RadioClient.RadioState.GetKeyByDropdownList("Mode", _app.RadioClient.GetDropdown("Mode"));
                    next = current + 1;
                    if (next >= CommaSeparatedValues.Count(_app.RadioClient.RadioState.list["Mode"])) next = 0;
                    _app.RadioClient.SetDropdown("Mode", CommaSeparatedValues.ElementAt(_app.RadioClient.RadioState.list["Mode"], next));
                    _app.TextToSpeech?.Say("set mode");
                    // The new mode name goes to the char-array overload of Say.
                    _app.TextToSpeech?.Say(CommaSeparatedValues.ElementAt(_app.RadioClient.RadioState.list["Mode"], next).ToCharArray());
                }
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// Flips the TX button if the radio has one, otherwise a TXd button; with neither, nothing
        /// is sent. The current value is read with ToBool, inverted, and written back with
        /// FromBool.
        /// </summary>
        private void toggleTXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) && _app.RadioClient.IsConnected)
            {
                if (CommaSeparatedValues.Contains(_app.RadioClient.GetButtons(), "TX")) _app.RadioClient.SetButton("TX", Numeric.FromBool(!Numeric.ToBool(_app.RadioClient.GetButton("TX"))));
                else if (CommaSeparatedValues.Contains(_app.RadioClient.GetButtons(), "TXd")) _app.RadioClient.SetButton("TXd", Numeric.FromBool(!Numeric.ToBool(_app.RadioClient.GetButton("TXd"))));
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// Speaks the frequency in megahertz above 10,000,000 Hz, otherwise in kilohertz. For
        /// example, 14074000 is read in megahertz, and 7074000 in kilohertz.
        /// </summary>
        private void readFrequencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) &&
                _app.RadioClient.IsConnected)
            {
                if (Numeric.ToDouble(_app.RadioClient.RadioState.frequency) > 10000000) _app.TextToSpeech?.Say("frequency, " + Radio.ConvertFreq(Radio.FreqFormat.Hertz, Radio.FreqFormat.MegaHertz, _app.RadioClient.RadioState.frequency) + " mega hertz");
                else _app.TextToSpeech?.Say("frequency, " + Radio.ConvertFreq(Radio.FreqFormat.Hertz, Radio.FreqFormat.KiloHertz, _app.RadioClient.RadioState.frequency) + " kilo hertz");
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        private void readModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) && _app.RadioClient.IsConnected)
            {
                _app.TextToSpeech?.Say("mode, ");
                // The mode name goes to the char-array overload of Say.
                _app.TextToSpeech?.Say(_app.RadioClient.GetDropdown("Mode").ToCharArray());
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// Speaks every button name with its current value, one Say call each.
        /// </summary>
        private void readButtonsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) && _app.RadioClient.IsConnected)
            {
                foreach (string k in CommaSeparatedValues.Split(_app.RadioClient.GetButtons())) _app.TextToSpeech?.Say("button, " + k + ", " + _app.RadioClient.GetButton(k) + ",");
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// Speaks every dropdown name with its current value, one Say call each.
        /// </summary>
        private void readDropdownsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) && _app.RadioClient.IsConnected)
            {
                foreach (string k in CommaSeparatedValues.Split(_app.RadioClient.GetDropdowns())) _app.TextToSpeech?.Say("dropdown, " + k + ", " + _app.RadioClient.GetDropdown(k) + ",");
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// Speaks every slider name with its current value, one Say call each.
        /// </summary>
        private void readSlidersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) && _app.RadioClient.IsConnected)
            {
                foreach (string k in CommaSeparatedValues.Split(_app.RadioClient.GetSliders())) _app.TextToSpeech?.Say("slider, " + k + ", " + _app.RadioClient.GetSlider(k) + ",");
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// The last frequency text sent by the ±10 kHz steps; the ±1 kHz and ±100 Hz steps share
        /// _lastKeyboardLRFreqSet. A step that computes the same text again is not sent. For
        /// example, if the radio still reports 14074000 after a +1000 step, a second press computes
        /// 14075000 again and sends nothing.
        /// </summary>
        private string _lastKeyboardUDFreqSet = "";
        private string _lastKeyboardLRFreqSet = "";

        /// <summary>
        /// Raises the frequency by 10,000 Hz.
        /// </summary>
        private void upToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) &&
                _app.RadioClient.IsConnected)
            {
                double f = Numeric.ToDouble(_app.RadioClient.GetFrequency()) + 10000;
                if (f.ToString() != _lastKeyboardUDFreqSet)
                {
                    _lastKeyboardUDFreqSet = f.ToString();
                    // Only the part before any decimal point is sent, so "14084000.5" becomes
                    // "14084000".
                    _app.RadioClient.SetFrequency(_lastKeyboardUDFreqSet.Split('.')[0]);
                }
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// Lowers the frequency by 10,000 Hz; the result is sent only if it differs from the last
        /// up/down value.
        /// </summary>
        private void downToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) &&
                _app.RadioClient.IsConnected)
            {
                double f = Numeric.ToDouble(_app.RadioClient.GetFrequency()) - 10000;
                if (f.ToString() != _lastKeyboardUDFreqSet)
                {
                    _lastKeyboardUDFreqSet = f.ToString();
                    _app.RadioClient.SetFrequency(_lastKeyboardUDFreqSet.Split('.')[0]);
                }
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// Lowers the frequency by 1,000 Hz, using the shared left/right memory.
        /// </summary>
        private void leftToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) &&
                _app.RadioClient.IsConnected)
            {
                double f = Numeric.ToDouble(_app.RadioClient.GetFrequency()) - 1000;
                if (f.ToString() != _lastKeyboardLRFreqSet)
                {
                    _lastKeyboardLRFreqSet = f.ToString();
                    _app.RadioClient.SetFrequency(_lastKeyboardLRFreqSet.Split('.')[0]);
                }
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// Raises the frequency by 1,000 Hz.
        /// </summary>
        private void rightToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) &&
                _app.RadioClient.IsConnected)
            {
                double f = Numeric.ToDouble(_app.RadioClient.GetFrequency()) + 1000;
                if (f.ToString() != _lastKeyboardLRFreqSet)
                {
                    _lastKeyboardLRFreqSet = f.ToString();
                    _app.RadioClient.SetFrequency(_lastKeyboardLRFreqSet.Split('.')[0]);
                }
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// Raises the frequency by 100 Hz. It shares the left/right memory, so it also compares
        /// against values sent by the 1 kHz steps.
        /// </summary>
        private void freq100HzStepUpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) &&
                _app.RadioClient.IsConnected)
            {
                double f = Numeric.ToDouble(_app.RadioClient.GetFrequency()) + 100;
                if (f.ToString() != _lastKeyboardLRFreqSet)
                {
                    _lastKeyboardLRFreqSet = f.ToString();
                    _app.RadioClient.SetFrequency(_lastKeyboardLRFreqSet.Split('.')[0]);
                }
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// Lowers the frequency by 100 Hz.
        /// </summary>
        private void freqTinyStepDownToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((_app.RadioClient != null) &&
                _app.RadioClient.IsConnected)
            {
                double f = Numeric.ToDouble(_app.RadioClient.GetFrequency()) - 100;
                if (f.ToString() != _lastKeyboardLRFreqSet)
                {
                    _lastKeyboardLRFreqSet = f.ToString();
                    _app.RadioClient.SetFrequency(_lastKeyboardLRFreqSet.Split('.')[0]);
                }
            }
            else
            {
                _app.TextToSpeech?.Say("Not Connected");
            }
        }

        /// <summary>
        /// On OK, writes the CAT emulation settings as a small XML document to
        /// MainApp.ExternalCATFile. Emulation is recorded as enabled only if it was ticked and at
        /// least one port is not "Disabled". A virtual port adds a VSPort element, and a real
        /// serial port adds SerialPort and SerialRate. For example, virtual port COM10 with the
        /// serial port disabled gives CATEmulationEnabled True plus VSPort COM10.
        /// </summary>
        private void cATEmulationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CATEmulationDialog catDlg = new CATEmulationDialog())
            {
                if (catDlg.ShowDialog(this) == DialogResult.OK)
                {
                    // save externalcat.xml
                    string xml = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><Radio>";
                    bool emulationEnabled = (catDlg.VirtualSerialPort != "Disabled" || catDlg.SerialPort != "Disabled") && catDlg.CATEmulationEnabled;
                    xml += "<CATEmulationEnabled>" + emulationEnabled.ToString() + "</CATEmulationEnabled>";
                    if (catDlg.VirtualSerialPort != "Disabled")
                    {
                        xml += "<VSPort>" + catDlg.VirtualSerialPort + "</VSPort>";
                    }
                    if (catDlg.SerialPort != "Disabled")
                    {
                        xml += "<SerialPort>" + catDlg.SerialPort + "</SerialPort>";
                        xml += "<SerialRate>" + catDlg.SerialRate.ToString() + "</SerialRate>";
                    }
                    xml += "</Radio>";
                    XmlDoc.FromXML(xml).Save(MainApp.ExternalCATFile);
                }
            }
        }

        /// <summary>
        /// Runs the font enlargement twice, for +4 points, and swaps which of the two mode items is
        /// enabled so the same mode is not applied twice in a row. It also makes the VoIP bar
        /// taller.
        /// </summary>
        private void increaseFontsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            increaseFontsToolStripMenuItem.Enabled = false;
            decreaseFontsToolStripMenuItem.Enabled = true;
            for (int i = 0; i < 2; i++) IncreaseFonts(this);
            voipControl1.Height = 48;
        }

        /// <summary>
        /// Recurses into containers and resizes only leaf controls, and only while the result stays
        /// below 24 points. For example, 9 pt becomes 11 and then 13, while 22 pt stays as it is,
        /// since 22+2 is not below 24.
        /// </summary>
        private void IncreaseFonts(Control cntl)
        {
            foreach (Control curCntl in cntl.Controls)
            {
                if (curCntl.Controls.Count > 0)
                    IncreaseFonts(curCntl);
                else if (curCntl.Font.SizeInPoints + 2.0f < 24.0f)
                    curCntl.Font = ChangeFontSize(curCntl.Font, curCntl.Font.SizeInPoints + 2.0f, GraphicsUnit.Point);
            }
        }

        /// <summary>
        /// Mirror of IncreaseFonts: leaf controls shrink by 2 points only while the result stays
        /// above 6. For example, 13 pt becomes 11 and then 9, while 8 pt stays as it is.
        /// </summary>
        private void DecreaseFonts(Control cntl)
        {
            foreach (Control curCntl in cntl.Controls)
            {
                if (curCntl.Controls.Count > 0)
                    DecreaseFonts(curCntl);
                else if (curCntl.Font.SizeInPoints - 2.0f > 6.0f)
                    curCntl.Font = ChangeFontSize(curCntl.Font, curCntl.Font.SizeInPoints - 2.0f, GraphicsUnit.Point);
            }
        }

        /// <summary>
        /// Builds a new Font with the same name, style and character set at the new size. It
        /// returns the given font itself when it is null or already that size.
        /// </summary>
        public static Font ChangeFontSize(Font font, float fontSize, GraphicsUnit unit)
        {
            if (font != null)
            {
                if (font.Size != fontSize)
                {
                    font = new Font(
                        font.Name, fontSize, font.Style, unit, font.GdiCharSet, font.GdiVerticalFont);
                }
            }
            return font;
        }

        /// <summary>
        /// Runs the font reduction twice, for −4 points, swaps the two mode items back and returns
        /// the VoIP bar to its original height.
        /// </summary>
        private void decreaseFontsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            increaseFontsToolStripMenuItem.Enabled = true;
            decreaseFontsToolStripMenuItem.Enabled = false;
            for (int i = 0; i < 2; i++) DecreaseFonts(this);
            voipControl1.Height = 34;
        }

        #region Saved Layout Requests
        /// <summary>
        /// Rebuilt on each opening. The first item restores the default arrangement, the second
        /// reloads the current layout file, and then there is one item per XML file in the layout
        /// folder, labelled with the text after the last directory separator.
        /// </summary>
        private void restoreSavedLayoutToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            restoreSavedLayoutToolStripMenuItem.DropDownItems.Clear();
            LayoutDropdownItem ldi = new LayoutDropdownItem("Restore Default Layout", MainApp.LayoutFile);
            ldi.Click += new EventHandler(restoreDefaultSizeToolStripMenuItem_Click);
            restoreSavedLayoutToolStripMenuItem.DropDownItems.Add(ldi);
            restoreSavedLayoutToolStripMenuItem.DropDownItems.Add("-");

            ldi = new LayoutDropdownItem("Restore Saved Layout", MainApp.LayoutFile);
            ldi.Click += new EventHandler(savedLayout_Click);
            restoreSavedLayoutToolStripMenuItem.DropDownItems.Add(ldi);
            restoreSavedLayoutToolStripMenuItem.DropDownItems.Add("-");

            string[] layoutList = GetLayoutList();
            foreach (string layout in layoutList)
            {
                ldi = new LayoutDropdownItem(layout.Substring(layout.LastIndexOf(Path.DirectorySeparatorChar) + 1), layout);
                ldi.Click += new EventHandler(layoutItem_Click);
                restoreSavedLayoutToolStripMenuItem.DropDownItems.Add(ldi);
            }
        }

        /// <summary>
        /// Reloads the documents from the current layout file.
        /// </summary>
        private void savedLayout_Click(object sender, EventArgs e)
        {
            LoadLayout();
        }

        /// <summary>
        /// Treats the item's text as the path of the chosen layout. It copies that file over the
        /// default layout file, overwriting it, then recenters the window and rebuilds the
        /// documents from the copy.
        /// </summary>
        private void layoutItem_Click(object sender, EventArgs e)
        {
            Console.WriteLine("Clicked:" + sender.ToString());
            this.SuspendLayout();
            string lFile = sender.ToString();
            File.Copy(lFile, MainApp.LayoutFile, true);
            CenterToScreen();
            LoadLayout();
            this.BringToFront();
            Activate();
            this.ResumeLayout();
        }

        /// <summary>
        /// Lists the XML files in the layout folder. RemoveEmptyEntries makes an empty folder
        /// return an empty array instead of one blank entry.
        /// </summary>
        private string[] GetLayoutList()
        {
            string text = "";
            foreach (string file in Directory.EnumerateFiles(MainApp.LayoutFolder, "*.xml"))
            {
                text += file + ",";
            }
            return text.TrimEnd(',').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
        #endregion Saved Layout Requests

        /// <summary>
        /// Writes fixed font sizes for CW keying, chat zoom and the lobby into the settings
        /// database. They take effect after a restart, which is offered here.
        /// </summary>
        private void resetFontsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SettingsDatabase.DB.SaveSetting("cwKeyingFontSize", "12");
            SettingsDatabase.DB.SaveSetting("chatWindowZoom", "12");
            SettingsDatabase.DB.SaveSetting("lobbyFontEmSize", "9");
            if (MessageBox.Show(this, "The application must restart to clear all of the saved font sizes." +
                Environment.NewLine + Environment.NewLine + "Do you want to restart now?",
                "Restart Required", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                CloseAllDocuments();
                Close();
                Application.Restart();
            }
        }

        /// <summary>
        /// Compares the database file size before and after the vacuum and reports in megabytes,
        /// rounded to two places. For example, 10,485,760 bytes shrinking to 7,864,320 shows
        /// "Database shrunk from 10MB to 7.5MB". If the vacuum reports failure, nothing is shown.
        /// </summary>
        private void compactDatabaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FileInfo info = new FileInfo(MainApp.DatabaseFile);
            long oSize = info.Length;
            if (_app.Database.VacuumDatabase())
            {
                FileInfo info_after = new FileInfo(MainApp.DatabaseFile);
                long nSize = info_after.Length;
                if (oSize > nSize)
                    MessageBox.Show("Database shrunk from " + Math.Round(oSize / 1024.0 / 1024.0, 2).ToString() + "MB to " + Math.Round(nSize / 1024.0 / 1024.0, 2).ToString() + "MB");
                else MessageBox.Show("Database Vacuum Complete.");
            }
        }

        private void askToTunetoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Sends the same chat request as the Ignore choice in the not-authorized dialog.
            if ((_app != null) && (_app.RadioClient != null)) _app.RadioClient.SendChat("May I tune the remote?");
        }

        private void checkForFlashPlayerUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the flash player download page through Utils.OpenUrlInIE.
            Utils.OpenUrlInIE("https://get.adobe.com/flashplayer/");
        }
        #endregion Event Functions
    } // END CLASS
} // END NAMESPACE
