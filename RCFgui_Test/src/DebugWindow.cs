using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Timers;

using IXVALIN;

namespace RCFgui_Test
{
	public partial class DebugWindow : WeifenLuo.WinFormsUI.Docking.DockContent
	{
		/// <summary>
		/// Fires every 100 ms on a thread-pool thread and flushes the buffered messages into the
		/// text box.
		/// </summary>
		private System.Timers.Timer _timer;
		private bool _closed = false;
		private bool _timerAttached = false;

		private object _pendingLogsLock = new object();
		private StringBuilder _pendingLogs = new StringBuilder();

		private DateTime _lastMouseHover = DateTime.Now;
		
		public DebugWindow()
		{
			InitializeComponent();

			_timer = new System.Timers.Timer(100);
			_timer.Elapsed += new ElapsedEventHandler(_timer_Elapsed);
			_timerAttached = true;
			_timer.Start();

			this.FormClosing += new FormClosingEventHandler(DebugWindow_FormClosing);
		}

		private void _timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (!_closed && IsSafeToInvoke)
			{
				// prevent mouse hovering from clearing debug text
				if (_pendingLogs.Length > 0)
				{
					// Flushing waits until the mouse has been still over the text box for 3
					// seconds, and messages keep piling up meanwhile.
					if (Math.Abs((DateTime.Now - _lastMouseHover).TotalSeconds) > 3)
					{
						lock (_pendingLogsLock)
						{
							// Reading and clearing happen under the same lock, so a message
							// appended in between is not lost.
							AppendToTextBox(_pendingLogs.ToString());
							_pendingLogs.Clear();
						}
					}
					
				}
			}
		}

		private void DebugWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The flag makes this cleanup run once, even if FormClosing fires again.
			if (_timerAttached)
			{
				_timer.Elapsed -= _timer_Elapsed;
				_timerAttached = false; 
				_timer.Close();
				_timer.Dispose();
			}
			_closed = true;
		}

		~DebugWindow()
		{
			_closed = true; // force timer thread to exit safely
		}

		public void OnDebugLog(object sender, EventArgs e)
		{
			if (IsSafeToInvoke)
			{
				AppendLog(sender.ToString());
			}
		}

		public void OnDebugLog(object sender, ItemDataEventArgs e)
		{
			if (IsSafeToInvoke)
			{
				// When item and data are identical, the text is printed once.
				if (e.Item == e.Data) AppendLog(e.Item);
				else AppendLog(e.Item + ": " + e.Data);
			}
		}

		public bool IsSafeToInvoke
		{
			get
			{
				try
				{
					// If the check itself throws, that counts as not safe.
					return !IsDisposed && !Disposing && IsHandleCreated;
				}
				catch (Exception)
				{
					
				}
				return false;
			}
		}

		public void AppendLog(string data)
		{
			// Instead of forcing an immediate Invoke we accumulate the
			// pending requests which are then passed on at each timer
			// tick.
			//
			// As an added benefit we also get to do the string cat.
			lock (_pendingLogsLock)
			{
				_pendingLogs.AppendLine(data);
			}
		}

		/// <summary>
		/// Unlike AppendLog, this adds no line break.
		/// </summary>
		public void AppendText(string data)
		{
			lock (_pendingLogsLock)
			{
				_pendingLogs.Append(data);
			}
		}

		// Safely proxies binding events to the textBox on the
		// main thread via Invoke request.
		delegate void StringParameterDelegate(string data);
		private void AppendToTextBox(string data)
		{
			if (IsSafeToInvoke)
			{
				if (textBox.InvokeRequired)
				{
					textBox.BeginInvoke(new StringParameterDelegate(AppendToTextBox), new object[] { data });
				}
				else
				{
					textBox.AppendText(data);
				}
			}
		}

		private void textBox_MouseMove(object sender, MouseEventArgs e)
		{
			_lastMouseHover = DateTime.Now;
		}
	}
}
