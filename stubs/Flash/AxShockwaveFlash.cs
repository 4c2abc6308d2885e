// Stand-in for the Shockwave Flash ActiveX control (AxShockwaveFlashObjects), which can't be had
// here. Like a loaded panel movie, it reports OnAdded and then OnSkinLoaded after Play; it shows
// the calls it receives as plain text (the last arguments of each function), and its user raises
// the panel's calls back by typing them, e.g. "OnFrequency 7074000" or "OnButton TX,1" (function
// name, a space, then the arguments separated by commas).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Flash.External;

namespace AxShockwaveFlashObjects
{
    public delegate void _IShockwaveFlashEvents_FlashCallEventHandler(object sender, _IShockwaveFlashEvents_FlashCallEvent e);

    public class _IShockwaveFlashEvents_FlashCallEvent
    {
        public string request;

        public _IShockwaveFlashEvents_FlashCallEvent(string request)
        {
            this.request = request;
        }
    }

    public class AxShockwaveFlash : Control, ISupportInitialize
    {
        private readonly SortedDictionary<string, string> _calls = new SortedDictionary<string, string>();
        private readonly ListBox _callsBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly TextBox _commandBox = new TextBox { Dock = DockStyle.Bottom };
        private bool _playing;

        public event _IShockwaveFlashEvents_FlashCallEventHandler FlashCall;

        public AxShockwaveFlash()
        {
            Controls.Add(_callsBox);
            Controls.Add(_commandBox);
            _commandBox.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter && _commandBox.Text.Trim() != "")
                {
                    string[] parts = _commandBox.Text.Trim().Split(new[] { ' ' }, 2);
                    RaiseFlashCall(parts[0], new ArrayList(parts.Length > 1 ? parts[1].Split(',') : new string[0]));
                    _commandBox.Clear();
                    e.SuppressKeyPress = true;
                }
            };
        }

        public bool Menu { get; set; }
        public string AllowNetworking { get; set; }
        public string AllowFullScreen { get; set; }
        public string AllowScriptAccess { get; set; }
        public string BGColor { get; set; }
        public int ScaleMode { get; set; }
        public bool EmbedMovie { get; set; }
        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// The stand-in reads no movie.
        /// </summary>
        public void LoadMovie(int layer, string url)
        {
        }

        /// <summary>
        /// The panel comes up: OnAdded, then OnSkinLoaded, from the UI thread once the control has
        /// a handle.
        /// </summary>
        public void Play()
        {
            _playing = true;
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(Start));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (_playing)
                BeginInvoke(new MethodInvoker(Start));
        }

        private void Start()
        {
            if (!_playing)
                return;
            _playing = false;
            RaiseFlashCall("OnAdded", null);
            RaiseFlashCall("OnSkinLoaded", null);
        }

        /// <summary>
        /// Shows the call and answers it as the panel's functions do, with no value. Like an
        /// ActiveX control it may be called from any thread: the list is shown on its own.
        /// </summary>
        public string CallFunction(string request)
        {
            ExternalInterfaceCall call = ExternalInterfaceSerializer.DecodeInvoke(request);
            lock (_calls)
                _calls[call.FunctionName] = string.Join(", ", call.Arguments.Select(a => Convert.ToString(a)));
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(ShowCalls));
            else
                ShowCalls();
            return "<undefined/>";
        }

        private void ShowCalls()
        {
            lock (_calls)
                _callsBox.DataSource = _calls.Select(c => c.Key + ": " + c.Value).ToList();
        }

        /// <summary>
        /// The value a FlashCall handler answers the panel with; the stand-in's user has no use for it.
        /// </summary>
        public void SetReturnValue(string returnValue)
        {
        }

        /// <summary>
        /// Raises FlashCall as the panel does: the arguments travel as one array.
        /// </summary>
        public void RaiseFlashCall(string functionName, ArrayList arguments)
        {
            if (FlashCall != null)
                FlashCall(this, new _IShockwaveFlashEvents_FlashCallEvent(ExternalInterfaceSerializer.EncodeInvoke(functionName, arguments == null ? new object[0] : new object[] { arguments })));
        }
    }
}
