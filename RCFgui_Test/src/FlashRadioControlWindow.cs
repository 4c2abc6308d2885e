/*
 * Hosts a Flash radio panel in a dockable window and relays data both ways between it and a
 * RadioClient. The constructor configures the player, applies stage settings from the skin file
 * and loads the panel movie. The panel then reports OnAdded through FlashCall, which opens the
 * gate for outgoing calls and pushes the skin setup. Init subscribes to the client's events; each
 * handler moves to the UI thread and forwards the event data to a panel function through
 * ExternalFlashCall. Panel callbacks such as OnButton go the other way, into client setters, but
 * only while the client is connected. Closing unsubscribes from the client, clears the ready flag
 * and disposes the player.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using AxShockwaveFlashObjects;
using Flash.External;
using WeifenLuo.WinFormsUI.Docking;
using IXVALIN;

namespace RCFgui_Test
{
	/// <summary>
	/// Dockable window whose whole client area is the Flash player, with a loading label docked
	/// under it.
	/// </summary>
	public class FlashRadioControlWindow : DockContent
	{

        #region Variables

        /// <summary>
        /// Set by Init only when it receives a non-null client, so RemoveEvents does nothing when
        /// Init was never called or was given null.
        /// </summary>
        private bool _eventsAttached = false;
        /// <summary>
        /// Disconnected is subscribed separately, in the Connected handler. This flag lets either
        /// _client_Disconnected or RemoveEvents remove that subscription, whichever runs first,
        /// without the other removing it again.
        /// </summary>
        private bool disconnectEventAttached = false;

        private RadioClient _client = null;
        private SpeechEngine _tts = null;
        /// <summary>
        /// Gate for ExternalFlashCall. It is false from construction until the panel's OnAdded
        /// callback, and it is set back to false on closing.
        /// </summary>
        private bool _flashExternalInterfaceReady = false;

		#endregion


        #region Events

        /// <summary>
        /// Listeners receive the text itself as the sender argument, with EventArgs.Empty, so they
        /// must cast sender to string to read it.
        /// </summary>
        public event EventHandler DebugInfo = null;
        private void OnDebugInfo(string info)
        {
            if (DebugInfo != null)
                DebugInfo(info, EventArgs.Empty);
        }

        #endregion


		/// <summary>
		/// Set to null when the window closes, so code that runs later must test it before use.
		/// </summary>
		private AxShockwaveFlashObjects.AxShockwaveFlash axShockwaveFlash1;
		private System.Windows.Forms.Label labelLoading;
		/// <summary>
		/// Required designer variable.
		/// </summary>
        private IContainer components = null;


		public FlashRadioControlWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// flash
			_flashExternalInterfaceReady = false;
			// The player is configured inside one layout suspension, before any movie is loaded.
			// The FlashCall handler is attached before LoadMovie, so every callback the movie
			// makes from its start reaches axShockwaveFlash_FlashCall.
			this.SuspendLayout();
			axShockwaveFlash1.Menu = false;
			axShockwaveFlash1.AllowNetworking = "all";
			axShockwaveFlash1.AllowFullScreen = "true";
			// Script access must be allowed for the movie to raise FlashCall and to accept
			// CallFunction requests.
			axShockwaveFlash1.AllowScriptAccess = "always";
			this.FormClosing += new FormClosingEventHandler(FlashRadioControlWindow_FormClosing);
			axShockwaveFlash1.FlashCall += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEventHandler(axShockwaveFlash_FlashCall);
			axShockwaveFlash1.EmbedMovie = true;
			this.ResumeLayout(true);

			// Skin reading is best effort. A missing file, bad XML or a missing root "skin"
			// element ends in the outer catch, and the player keeps its defaults.
			try
			{
				System.Xml.XmlDocument skinXml = new System.Xml.XmlDocument();
				skinXml.Load(MainApp.SkinFile);
				// Only "stage" children of the root are read; any other element is ignored.
				// Several stage elements are applied in order, so the last one wins.
				foreach (System.Xml.XmlNode node in skinXml["skin"].ChildNodes)
				{
					if (node.Name == "stage")
					{
						// Each attribute has its own try, so a bad scalemode value does not undo a
						// bgcolor that was already applied.
						try
						{
							if (node.Attributes["bgcolor"] != null)
							{
								// A prefix is stripped from the value, so "0xFFFFFF" becomes
								// "FFFFFF". A value without the prefix passes through unchanged.
								axShockwaveFlash1.BGColor = node.Attributes["bgcolor"].InnerText.Replace("0x","");
							}
						}
						catch (Exception) { }
						try
						{
							if (node.Attributes["scalemode"] != null)
							{
								axShockwaveFlash1.ScaleMode = Numeric.ToInt(node.Attributes["scalemode"].InnerText);
							}
						}
						catch (Exception) { }
					}
				}
			}
			catch (Exception)
			{
			}
			// If loading fails, the error is only written to the console. The window stays open
			// and the panel never reports OnAdded, so every outgoing call is refused.
			try
			{
				axShockwaveFlash1.LoadMovie(0,MainApp.FlashRadioControlFile);
				axShockwaveFlash1.Play();
			}
			catch (Exception err)
			{
				Console.WriteLine(err);
			}
		}


        /// <summary>
        /// Raised when the panel reports OnAdded, before the skin setup calls are sent. FlashReady
        /// comes later, once the panel reports OnSkinLoaded.
        /// </summary>
        public event EventHandler FlashExternalReady = null;
		public event EventHandler FlashReady = null;
		/// <summary>
		/// Client events are removed before the player is disposed, so no new handler runs against
		/// a control that is gone. Clearing the ready flag makes any later ExternalFlashCall return
		/// an empty string.
		/// </summary>
		private void FlashRadioControlWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
            // A new delegate instance works for removal, because delegates compare equal when
            // their target and method match.
            this.FormClosing -= new FormClosingEventHandler(FlashRadioControlWindow_FormClosing);

			RemoveEvents();
			_flashExternalInterfaceReady = false;
			try
			{
				if (axShockwaveFlash1 != null)
				{
					axShockwaveFlash1.Dispose();
					axShockwaveFlash1 = null;
				}
			}
			catch (Exception) 
			{
                // The field is cleared even when Dispose throws, so IsFlashReady still turns
                // false.
                axShockwaveFlash1 = null;
			}
		}


		/// <summary>
		/// True only between the panel's OnAdded callback and the window closing.
		/// </summary>
		public bool IsFlashReady
		{
			get
			{
				return (axShockwaveFlash1 != null) && _flashExternalInterfaceReady;
			}
		}
		/// <summary>
		/// Sends a named function call with arguments to the panel through the ExternalInterface
		/// encoding and decodes its reply. Before the panel has reported OnAdded, it writes a
		/// debug note and returns an empty string. A missing control or a failed call also yields
		/// an empty string.
		/// </summary>
		public object ExternalFlashCall(string name, object[] args)
		{
			// The ready flag is tested before the control. If the flag is set but the control is
			// null, nothing is sent, and the method falls through to the empty-string return
			// without a debug note.
			if (_flashExternalInterfaceReady)
			{
				try
				{
					if (axShockwaveFlash1 != null)
						return ExternalInterfaceSerializer.DecodeResult(axShockwaveFlash1.CallFunction(ExternalInterfaceSerializer.EncodeInvoke(name, args)));
				}
				catch (Exception)
				{
					return "";
				}
			}
			else
			{
				OnDebugInfo("ExternalCalledWhenNotReady: " + name);
			}

			return "";
		}


        /// <summary>
        /// BeginInvoke needs a live handle that is not being disposed. This property is checked
        /// both before a handler re-posts itself and again once it runs on the UI thread. Any
        /// exception while reading the state counts as not safe.
        /// </summary>
        public bool IsSafeToInvoke
        {
            get
            {
                try
                {
                    return (!this.IsDisposed && !this.Disposing && this.IsHandleCreated);
                }
                catch (Exception) { }
                return false;
            }
        }
        /// <summary>
        /// Delegate types whose shape matches the handlers, so each handler can pass itself to
        /// BeginInvoke along with its original arguments.
        /// </summary>
        private delegate void ObjectEventParameterDelegate(object sender, EventArgs e);
        private delegate void ObjectItemDataParameterDelegate(object sender, ItemDataEventArgs e);


		#region Radio Events

		/// <summary>
		/// Disconnected is left out here on purpose; it is subscribed only once Connected has been
		/// handled. Each call adds a further subscription for every handler listed below.
		/// </summary>
		public void Init(RadioClient client, SpeechEngine speechEngine)
		{
			_client = client;
			_tts = speechEngine;

			if (_client != null)
			{
				_client.Connected += new EventHandler(_client_Connected);
				_client.FatalError += new EventHandler(_client_FatalError);
				_client.ServerID += new ItemDataEventHandler(_client_ServerID);
				_client.Version += new ItemDataEventHandler(_client_Version);
				_client.Driver += new ItemDataEventHandler(_client_Driver);
				_client.Radio += new ItemDataEventHandler(_client_Radio);
				_client.TOT += new ItemDataEventHandler(_client_TOT);
				_client.LastTuner += new ItemDataEventHandler(_client_LastTuner);
				_client.Alpha += new ItemDataEventHandler(_client_Alpha);
				_client.RadioOpen += new ItemDataEventHandler(_client_RadioOpen);
				_client.RadioInUse += new ItemDataEventHandler(_client_RadioInUse);
				_client.RadioClosed += new ItemDataEventHandler(_client_RadioClosed);
				_client.Time += new ItemDataEventHandler(_client_Time);
				_client.Heartbeat += new ItemDataEventHandler(_client_Heartbeat);
				_client.Frequency += new ItemDataEventHandler(_client_Frequency);
				_client.FrequencyB += new ItemDataEventHandler(_client_FrequencyB);
				_client.Smeter += new ItemDataEventHandler(_client_Smeter);
				_client.SmeterB += new ItemDataEventHandler(_client_SmeterB);

				_client.Buttons += new ItemDataEventHandler(_client_Buttons);
				_client.Dropdowns += new ItemDataEventHandler(_client_Dropdowns);
				_client.Sliders += new ItemDataEventHandler(_client_Sliders);
				_client.Messages += new ItemDataEventHandler(_client_Messages);
				_client.Statuses += new ItemDataEventHandler(_client_Statuses);

				_client.Button += new ItemDataEventHandler(_client_Button);
				_client.Dropdown += new ItemDataEventHandler(_client_Dropdown);
                _client.List += new ItemDataEventHandler(_client_List);
				_client.Slider += new ItemDataEventHandler(_client_Slider);
				_client.Range += new ItemDataEventHandler(_client_Range);
				_client.Message += new ItemDataEventHandler(_client_Message);
				_client.Status += new ItemDataEventHandler(_client_Status);

				_eventsAttached = true;
			}
		}

		/// <summary>
		/// The flag is cleared first, so a second call does nothing. The unsubscriptions use the
		/// client stored by Init.
		/// </summary>
		public void RemoveEvents()
		{
			if (_eventsAttached)
			{
				_eventsAttached = false;

				_client.Connected -= new EventHandler(_client_Connected);
				_client.FatalError -= new EventHandler(_client_FatalError);
				if (disconnectEventAttached)
				{
				    disconnectEventAttached = false;
				    _client.Disconnected -= new EventHandler(_client_Disconnected);
				}

				_client.ServerID -= new ItemDataEventHandler(_client_ServerID);
				_client.Version -= new ItemDataEventHandler(_client_Version);
				_client.Driver -= new ItemDataEventHandler(_client_Driver);
				_client.Radio -= new ItemDataEventHandler(_client_Radio);
				_client.TOT -= new ItemDataEventHandler(_client_TOT);
				_client.LastTuner -= new ItemDataEventHandler(_client_LastTuner);
				_client.Alpha -= new ItemDataEventHandler(_client_Alpha);
				_client.RadioOpen -= new ItemDataEventHandler(_client_RadioOpen);
				_client.RadioInUse -= new ItemDataEventHandler(_client_RadioInUse);
				_client.RadioClosed -= new ItemDataEventHandler(_client_RadioClosed);
				_client.Time -= new ItemDataEventHandler(_client_Time);
				_client.Heartbeat -= new ItemDataEventHandler(_client_Heartbeat);
				_client.Frequency -= new ItemDataEventHandler(_client_Frequency);
				_client.FrequencyB -= new ItemDataEventHandler(_client_FrequencyB);
				_client.Smeter -= new ItemDataEventHandler(_client_Smeter);
				_client.SmeterB -= new ItemDataEventHandler(_client_SmeterB);

				_client.Buttons -= new ItemDataEventHandler(_client_Buttons);
				_client.Dropdowns -= new ItemDataEventHandler(_client_Dropdowns);
				_client.Sliders -= new ItemDataEventHandler(_client_Sliders);
				_client.Messages -= new ItemDataEventHandler(_client_Messages);
				_client.Statuses -= new ItemDataEventHandler(_client_Statuses);

				_client.Button -= new ItemDataEventHandler(_client_Button);
				_client.Dropdown -= new ItemDataEventHandler(_client_Dropdown);
                _client.List -= new ItemDataEventHandler(_client_List);
				_client.Slider -= new ItemDataEventHandler(_client_Slider);
				_client.Range -= new ItemDataEventHandler(_client_Range);
				_client.Message -= new ItemDataEventHandler(_client_Message);
				_client.Status -= new ItemDataEventHandler(_client_Status);
			}
		}

		/// <summary>
		/// Speaks the text only when the speech engine reports that speech is enabled.
		/// </summary>
		private void Say(string data)
		{
			if (_tts.IsSpeechEnabled)
				_tts.Say(data);
		}

		/// <summary>
		/// The handler removes its own subscription on whatever thread raised it, and only then
		/// moves to the UI thread to close. A second Disconnected therefore has no handler to
		/// reach.
		/// </summary>
		private void _client_Disconnected(object sender, EventArgs e)
		{
            if (disconnectEventAttached)
            {
                disconnectEventAttached = false;
                _client.Disconnected -= new EventHandler(_client_Disconnected);
            }
            DO_client_Disconnected(sender, e);
		}
        private void DO_client_Disconnected(object sender, EventArgs e)
        {
            if (this.IsSafeToInvoke)
            {
                if (this.InvokeRequired)
                {
                    BeginInvoke(new ObjectEventParameterDelegate(DO_client_Disconnected), new object[] { sender, e });
                }
                else
                {
                    // Close raises FormClosing, which removes the remaining client events and
                    // disposes the player.
                    this.Close();
                }
            }
        }
		private void _client_Connected(object sender, EventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				// Client events arrive off the UI thread. The handler re-posts itself to the
				// window's thread and re-checks IsSafeToInvoke there, because the window may have
				// closed in between. The handlers ask the window, not the Flash control: closing
				// sets the control field to null on the UI thread while a handler may be here.
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectEventParameterDelegate(_client_Connected), new object[] { sender, e });
				}
				else
				{
                    // Subscribing before the IsConnected test leaves no gap. A drop after this
                    // line raises the handler, and a drop before it is caught by the test below.
                    _client.Disconnected += new EventHandler(_client_Disconnected);
                    disconnectEventAttached = true;
					ExternalFlashCall("Connected", new object[] { "we are connected" });
                    // A link the station has already closed raised Disconnected before this.
                    if (!_client.IsConnected) _client_Disconnected(sender, e);
				}
			}
		}

		/// <summary>
		/// The per-item handlers pass both Item and Data to the panel. The plural handlers further
		/// down pass only Data, which carries the whole set at once.
		/// </summary>
		private void _client_Status(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Status), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetStatus", new object[] { e.Item, e.Data });
				}
			}
		}
		private void _client_Message(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Message), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetMessage", new object[] { e.Item, e.Data });
				}
			}
		}
		private void _client_Slider(object sender, ItemDataEventArgs e)
		{
            // HACK: Exclude xcvr cw-weight for now until cw-weight is supported on more xcvrs.
            if (e.Item == "CW Weight") return;

			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Slider), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetSlider", new object[] { e.Item, e.Data });
				}
			}
		}
		private void _client_Dropdown(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Dropdown), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetDropdown", new object[] { e.Item, e.Data });
				}
			}
		}
		private void _client_Button(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Button), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetButton", new object[] { e.Item, e.Data });
					// Contains is case-sensitive and matches anywhere in the name. Any button
					// whose name includes "TX" and whose data Numeric.ToBool reads as false also
					// gets SetTotOff with that same data.
					if (e.Item.Contains("TX"))
					{
						if (!Numeric.ToBool(e.Data))
						{
							ExternalFlashCall("SetTotOff", new object[] { e.Data });
						}
					}
				}
			}
		}
		private void _client_Range(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Range), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetRange", new object[] { e.Item, e.Data });
				}
			}
		}
		private void _client_List(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_List), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetList", new object[] { e.Item, e.Data });
				}
			}
		}
		private void _client_SmeterB(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_SmeterB), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetSmeterB", new object[] { e.Data });
				}
			}
		}
		private void _client_Smeter(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Smeter), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetSmeter", new object[] { e.Data });
				}
			}
		}
		private void _client_FrequencyB(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_FrequencyB), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetFrequencyB", new object[] { e.Data });
				}
			}
		}
		private void _client_Frequency(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Frequency), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetFrequency", new object[] { e.Data });
				}
			}
		}

		private void _client_Statuses(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Statuses), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetStatuses", new object[] { e.Data });
				}
			}
		}
		private void _client_Messages(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Messages), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetMessages", new object[] { e.Data });
				}
			}
		}
		/// <summary>
		/// The Replace removes only the text ",CW Weight", comma included. "A,CW Weight,B" becomes
		/// "A,B", but a list that starts with "CW Weight" is passed on unchanged.
		/// </summary>
		private void _client_Sliders(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Sliders), new object[] { sender, e });
				}
				else
				{
                    // HACK: exclude cw weight fow now until cw-weight is supported on more xcvrs.
					ExternalFlashCall("SetSliders", new object[] { e.Data.Replace(",CW Weight","") });
				}
			}
		}
		private void _client_Dropdowns(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Dropdowns), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetDropdowns", new object[] { e.Data });
				}
			}
		}
		private void _client_Buttons(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Buttons), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetButtons", new object[] { e.Data });
				}
			}
		}

		private void _client_LastTuner(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_LastTuner), new object[] { sender, e });
				}
				else
				{
					// The client's LastTuner event maps to the panel function SetCurrTuner.
					ExternalFlashCall("SetCurrTuner", new object[] { e.Data });
				}
			}
		}
		private void _client_TOT(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_TOT), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetTot", new object[] { e.Data });
				}
			}
		}
		private void _client_Radio(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Radio), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetRadioName", new object[] { e.Data });
				}
			}
		}
		private void _client_Driver(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Driver), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetDriver", new object[] { e.Data });
				}
			}
		}
		private void _client_Version(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Version), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetVersion", new object[] { e.Data });
				}
			}
		}
		private void _client_ServerID(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_ServerID), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetID", new object[] { e.Data });
				}
			}
		}
		private void _client_Heartbeat(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Heartbeat), new object[] { sender, e });
				}
				else
				{
					// Every heartbeat also forces the player to repaint before the uptime is sent.
					axShockwaveFlash1.Invalidate();
					axShockwaveFlash1.Refresh();
					ExternalFlashCall("SetUptime", new object[] { e.Data });
				}
			}
		}
		private void _client_Time(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Time), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetTime", new object[] { e.Data });
				}
			}
		}
		private void _client_Alpha(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_Alpha), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetAlpha", new object[] { e.Data });
				}
			}
		}
		private void _client_RadioClosed(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_RadioClosed), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetClosed", new object[] { e.Data });
				}
			}
		}
		private void _client_RadioInUse(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_RadioInUse), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetInUse", new object[] { e.Item, e.Data });
				}
			}
		}
		private void _client_RadioOpen(object sender, ItemDataEventArgs e)
		{
			if (this.IsSafeToInvoke)
			{
				if (this.InvokeRequired)
				{
					BeginInvoke(new ObjectItemDataParameterDelegate(_client_RadioOpen), new object[] { sender, e });
				}
				else
				{
					ExternalFlashCall("SetOpen", new object[] { e.Data });
				}
			}
		}
		private void _client_FatalError(object sender, EventArgs e)
		{

		}
		#endregion


		#region Flash

		/// <summary>
		/// Decodes the panel's request and dispatches it by function name. Outgoing calls go
		/// through ExternalFlashCall, and the panel's incoming edits go to the client.
		/// </summary>
		private void axShockwaveFlash_FlashCall(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEvent e)
		{
			try
			{
				ExternalInterfaceCall call = ExternalInterfaceSerializer.DecodeInvoke(e.request);
				switch (call.FunctionName)
				{
					case "OnAdded":
						// The ready flag must be set before the setup calls below.
						// ExternalFlashCall refuses every call until it is true, so these calls
						// would only write debug notes otherwise.
						_flashExternalInterfaceReady = true;
                        if (FlashExternalReady != null)
                            FlashExternalReady(this, EventArgs.Empty);
						// Setup order matters: the unique-URL mode and the background path are
						// sent before the skin XML.
						ExternalFlashCall("UseUniqueUrl", new object[] { "1" });
						// The background image is fetched from the local web server on the port
						// MainApp chose, under the skins path.
						string skinBgUrl = "http://localhost:" + MainApp.WebServerRandomPort + "/skins/skin.png";
						ExternalFlashCall("SetSkinBgPath", new object[] { skinBgUrl });
						// The whole skin file is read again here and passed as text. A read
						// failure lands in the outer catch, which logs it, and the remaining setup
						// is skipped.
						ExternalFlashCall("SetSkinXML", new object[] { System.IO.File.ReadAllText(MainApp.SkinFile) });
						OnDebugInfo("FlashTrace -> Ready");
						break;
					case "OnSkinLoadError":
						OnDebugInfo("FlashTrace -> Error Loading Skin");
						break;
					case "OnSkinLoaded":
						if (FlashReady != null)
							FlashReady(this, EventArgs.Empty);
						break;
					case "OnFlashVersion":
					case "OnTrace":
						// The first argument can be a list or a single value. A list of two items
						// gives two debug lines, while any other value gives one line. A call with
						// no arguments, or a null first argument, throws here and ends in the
						// outer catch.
						if (call.Arguments[0].GetType() == typeof(ArrayList))
						{
							ArrayList args = call.Arguments[0] as ArrayList;
							if (args != null)
							{
								foreach (object o in args)
								{
									OnDebugInfo("FlashTrace -> " + o);
								}
							}
						}
						else
						{
							OnDebugInfo("FlashTrace -> " + call.Arguments[0]);
						}
						break;
					// The new frequency is the first list element. It is dropped when the argument
					// is not a list, when no client was given, or when the client is not
					// connected, so panel edits made while offline are not queued.
					case "OnFrequency":
						if (call.Arguments[0].GetType() == typeof(ArrayList))
						{
							ArrayList args = call.Arguments[0] as ArrayList;
							if (args != null)
							{
								if (_client != null && _client.IsConnected)
									_client.SetFrequency(args[0].ToString());
							}
						}
						break;
					case "OnFrequencyB":
						if (call.Arguments[0].GetType() == typeof(ArrayList))
						{
							ArrayList args = call.Arguments[0] as ArrayList;
							if (args != null)
							{
								if (_client != null && _client.IsConnected)
									_client.SetFrequencyB(args[0].ToString());
							}
						}
						break;
					// The list must hold a name and a value. A list with a single element throws
					// when index 1 is read; the error is logged and no return value is set.
					case "OnButton":
						if (call.Arguments[0].GetType() == typeof(ArrayList))
						{
							ArrayList args = call.Arguments[0] as ArrayList;
							if (args != null)
							{
								if (_client != null && _client.IsConnected)
									_client.SetButton(args[0].ToString(), args[1].ToString());
							}
						}
						break;
					case "OnDropdown":
						if (call.Arguments[0].GetType() == typeof(ArrayList))
						{
							ArrayList args = call.Arguments[0] as ArrayList;
							if (args != null)
							{
								if (_client != null && _client.IsConnected)
									_client.SetDropdown(args[0].ToString(), args[1].ToString());
							}
						}
						break;
					case "OnSlider":
						if (call.Arguments[0].GetType() == typeof(ArrayList))
						{
							ArrayList args = call.Arguments[0] as ArrayList;
							if (args != null)
							{
								if (_client != null && _client.IsConnected)
									_client.SetSlider(args[0].ToString(), args[1].ToString());
							}
						}
						break;
					case "OnMessage":
						if (call.Arguments[0].GetType() == typeof(ArrayList))
						{
							ArrayList args = call.Arguments[0] as ArrayList;
							if (args != null)
							{
								if (_client != null && _client.IsConnected)
									_client.SetMessage(args[0].ToString(), args[1].ToString());
							}
						}
						break;
					default:
						OnDebugInfo("Unknown FlashCallback: " + call.FunctionName);
						break;
				}
				// Every decoded call, including unknown names, answers the panel with true. If
				// anything above throws, the catch writes it to the debug log and no return value
				// is set.
				axShockwaveFlash1.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(true));
			}
			catch (Exception ex)
			{
				OnDebugInfo("FlashCallError: " + ex.Message);
			}
		}
		#endregion


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only designer components are released here; the Flash control is disposed when the
			// window closes.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlashRadioControlWindow));
            this.axShockwaveFlash1 = new AxShockwaveFlashObjects.AxShockwaveFlash();
            this.labelLoading = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.axShockwaveFlash1)).BeginInit();
            this.SuspendLayout();
            // 
            // axShockwaveFlash1
            // 
            this.axShockwaveFlash1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axShockwaveFlash1.Enabled = true;
            this.axShockwaveFlash1.Location = new System.Drawing.Point(0, 0);
            this.axShockwaveFlash1.Name = "axShockwaveFlash1";
            this.axShockwaveFlash1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axShockwaveFlash1.OcxState")));
            this.axShockwaveFlash1.Size = new System.Drawing.Size(362, 61);
            this.axShockwaveFlash1.TabIndex = 0;
            // 
            // labelLoading
            // 
            this.labelLoading.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelLoading.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelLoading.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLoading.Location = new System.Drawing.Point(0, 0);
            this.labelLoading.Name = "labelLoading";
            this.labelLoading.Size = new System.Drawing.Size(362, 61);
            this.labelLoading.TabIndex = 1;
            this.labelLoading.Text = "Loading Radio Control...";
            this.labelLoading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FlashRadioControlWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(362, 61);
            this.Controls.Add(this.axShockwaveFlash1);
            this.Controls.Add(this.labelLoading);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FlashRadioControlWindow";
            this.Text = "Radio Control";
            ((System.ComponentModel.ISupportInitialize)(this.axShockwaveFlash1)).EndInit();
            this.ResumeLayout(false);

		}
        #endregion
	}
}
