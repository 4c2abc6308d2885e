// Stand-in for AxVSPortLib, the ActiveX control of a virtual serial port driver, which can't be
// had here. A port is a pseudo-terminal: its slave end is linked at the port's name (as
// IXVALIN.ComPort names devices: "COM5" is $RCF_COM_DIR/COM5, default /tmp/COM5), so CAT
// software opens that; this control reads and writes the master end. A pseudo-terminal carries
// no modem lines, so OnRTS is never raised.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AxVSPortLib
{
    public class AxVSPortAx : Control, ISupportInitialize
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100;
        private const short POLLIN = 1, POLLHUP = 0x10;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] private static extern int poll(ref PollFd fd, uint count, int timeout);
        [DllImport("libc")] private static extern int read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int symlink(string target, string link);
        [DllImport("libc")] private static extern int unlink(string path);
        [DllImport("libc")] private static extern int access(string path, int mode);

        private int _master = -1;
        private string _link;
        private Thread _thread;
        private List<byte> _rx = new List<byte>();

        public event _IVSPortAxEvents_OnRxCharEventHandler OnRxChar;
        public event _IVSPortAxEvents_OnRTSEventHandler OnRTS;
        public event _IVSPortAxEvents_OnOpenCloseEventHandler OnOpenClose;

        public AxHost.State OcxState { get; set; }

        public bool IsCreated { get; private set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Like an ActiveX control, it gets its window with its parent's, even while hidden.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
                Parent.HandleCreated += delegate { if (!IsHandleCreated) CreateHandle(); };
        }

        /// <summary>
        /// False when something already has the name.
        /// </summary>
        public bool CreatePort(string name)
        {
            if (IsCreated)
                return false;
            int master = posix_openpt(O_RDWR | O_NOCTTY);
            string slave = master >= 0 && grantpt(master) == 0 && unlockpt(master) == 0 ? Marshal.PtrToStringAnsi(ptsname(master)) : null;
            string link = IXVALIN.ComPort.DevicePath(name);
            if (slave == null || symlink(slave, link) != 0)
            {
                close(master);
                return false;
            }
            // Raw bytes both ways. The slave is opened once so that the master sees it closed
            // (POLLHUP) until the CAT software opens it.
            int fd = open(slave, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256];
            tcgetattr(fd, termios);
            cfmakeraw(termios);
            tcsetattr(fd, 0, termios);
            close(fd);
            _master = master;
            _link = link;
            IsCreated = true;
            _thread = new Thread(WatchThread) { IsBackground = true, Name = "VSPort " + name };
            _thread.Start();
            return true;
        }

        /// <summary>
        /// Takes over a name whose port has gone (a link left by an ended run); false while the
        /// name's port is alive.
        /// </summary>
        public bool Attach(string name)
        {
            string link = IXVALIN.ComPort.DevicePath(name);
            // Mono's File.Exists is true for a link whose target is gone; access follows the link.
            if (IsCreated || access(link, 0) == 0)
                return false;
            unlink(link);
            return CreatePort(name);
        }

        public bool Delete()
        {
            if (!IsCreated)
                return false;
            IsCreated = false;
            _thread.Join();
            unlink(_link);
            close(_master);
            _master = -1;
            return true;
        }

        public string ReadStr()
        {
            lock (_rx)
            {
                string text = Encoding.ASCII.GetString(_rx.ToArray());
                _rx.Clear();
                return text;
            }
        }

        public void WriteStr(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            if (IsCreated)
                write(_master, bytes, (IntPtr)bytes.Length);
        }

        /// <summary>
        /// Reads what the CAT software writes and tells when it opens and closes the port.
        /// </summary>
        private void WatchThread()
        {
            bool opened = false;
            byte[] buffer = new byte[4096];
            while (IsCreated)
            {
                PollFd pfd = new PollFd { fd = _master, events = POLLIN };
                int r = poll(ref pfd, 1, 100);
                bool hup = r > 0 && (pfd.revents & POLLHUP) != 0;
                if (opened == hup)
                {
                    opened = !hup;
                    if (OnOpenClose != null)
                        OnOpenClose(this, new _IVSPortAxEvents_OnOpenCloseEvent(opened));
                }
                if (hup)
                    Thread.Sleep(100);
                else if (r > 0 && (pfd.revents & POLLIN) != 0)
                {
                    int n = read(_master, buffer, (IntPtr)buffer.Length);
                    if (n <= 0)
                        continue;
                    lock (_rx)
                        for (int i = 0; i < n; i++)
                            _rx.Add(buffer[i]);
                    if (OnRxChar != null)
                        OnRxChar(this, new _IVSPortAxEvents_OnRxCharEvent());
                }
            }
        }
    }

    public class _IVSPortAxEvents_OnRxCharEvent
    {
    }

    public class _IVSPortAxEvents_OnRTSEvent
    {
        public bool rts;

        public _IVSPortAxEvents_OnRTSEvent(bool rts)
        {
            this.rts = rts;
        }
    }

    public class _IVSPortAxEvents_OnOpenCloseEvent
    {
        public bool opened;

        public _IVSPortAxEvents_OnOpenCloseEvent(bool opened)
        {
            this.opened = opened;
        }
    }

    public delegate void _IVSPortAxEvents_OnRxCharEventHandler(object sender, _IVSPortAxEvents_OnRxCharEvent e);
    public delegate void _IVSPortAxEvents_OnRTSEventHandler(object sender, _IVSPortAxEvents_OnRTSEvent e);
    public delegate void _IVSPortAxEvents_OnOpenCloseEventHandler(object sender, _IVSPortAxEvents_OnOpenCloseEvent e);
}
