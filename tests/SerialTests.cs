/*
 * Tests the serial side over Linux pseudo-terminals made through libc. Pty is the far end of a
 * port, acting as either the device or the CAT program. The K3 emulation tests place a
 * VirtualElecraftK3 between a port and a RadioClient that is logged in to a StationServer. The
 * remote-head tests build a Radio from a temporary XML config that names a Pty's slave. PTTDetect
 * is driven through pin changes pushed into a ComPort subclass. The theories check ConvertFreq and
 * GetBandFromFreq.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using IXVALIN;
using RalsaRex;
using Station;
using Xunit;

namespace RCFgui_Test.Tests
{
    /// <summary>One end of a pseudo-terminal: the device (or the CAT program) at the far end of a port.</summary>
    internal sealed class Pty : IDisposable
    {
        /// <summary>
        /// Sequential layout gives the int, short, short order that libc's poll expects for each
        /// entry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd { public int fd; public short events, revents; }

        [DllImport("libc")] private static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termios, IntPtr winsize);
        [DllImport("libc")] private static extern IntPtr ttyname(int fd);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern int poll(ref PollFd fd, uint count, int timeout);
        [DllImport("libc")] private static extern int read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int write(int fd, byte[] buffer, IntPtr count);

        /// <summary>
        /// _slave starts at -1, so Dispose closes only the single descriptor when the path
        /// constructor was used.
        /// </summary>
        private readonly int _fd, _slave = -1;
        /// <summary>
        /// Device path of the slave end. It is null when the path constructor was used.
        /// </summary>
        public readonly string Slave;

        /// <summary>A new raw pair; this is the master end, Slave the device path.</summary>
        public Pty()
        {
            openpty(out _fd, out _slave, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            // ttyname turns the slave descriptor into the device path that ports and configs open.
            Slave = Marshal.PtrToStringAnsi(ttyname(_slave));
            // Raw mode without echo passes bytes unchanged and keeps the slave from echoing writes
            // back to the master, where Receive would read them.
            Process.Start(new ProcessStartInfo("stty", "-F " + Slave + " raw -echo") { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>Opens a port's device, as a CAT program does.</summary>
        public Pty(string path)
        {
            // Opens a path made by someone else, such as the link a virtual port creates.
            _fd = open(path, 2 | 0x100);
        }

        public void Send(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            write(_fd, bytes, (IntPtr)bytes.Length);
        }

        /// <summary>What arrives until it holds end (or 5 s pass).</summary>
        public string Receive(string end)
        {
            // Polls with a 50 ms timeout and reads whatever is ready until the text holds end or 5
            // s pass. The whole text is returned, including bytes after end from the same read,
            // and possibly without end on timeout.
            var text = new StringBuilder();
            var buffer = new byte[4096];
            var clock = Stopwatch.StartNew();
            while (!text.ToString().Contains(end) && clock.ElapsedMilliseconds < 5000)
            {
                var pfd = new PollFd { fd = _fd, events = 1 };
                if (poll(ref pfd, 1, 50) > 0 && (pfd.revents & 1) != 0)
                {
                    int n = read(_fd, buffer, (IntPtr)buffer.Length);
                    if (n > 0) text.Append(Encoding.ASCII.GetString(buffer, 0, n));
                }
            }
            return text.ToString();
        }

        public void Dispose()
        {
            close(_fd);
            if (_slave >= 0) close(_slave);
        }
    }

    /// <summary>The station stand-in's VoipServer opens the sound stand-in's device 0.</summary>
    [Collection("Sound stand-in")]
    public class SerialTests
    {
        /// <summary>
        /// Makes the protected UpdatePins callable, so the test can change pin states without
        /// hardware.
        /// </summary>
        private class PinPort : ComPort
        {
            public PinPort(string name) : base(name, 38400) { }
            public void Pins(bool cts, bool dsr, bool cd) { UpdatePins(cts, dsr, cd); }
        }

        /// <summary>The station on free loopback ports, client logged in as MainForm does it.</summary>
        private static StationServer StartStation(RadioClient client)
        {
            // Same free-port trick as in RadioClientTests: port 0 is bound, the chosen port is
            // read, and the listener is stopped.
            Func<int> freePort = () => { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int p = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); return p; };
            int dataPort = freePort();
            var station = new StationServer("user", "pass");
            Assert.True(station.Start(dataPort, freePort()));
            var open = new ManualResetEvent(false);
            // Subscribed before Connect, so a RadioOpen raised during connecting cannot be missed.
            // The wait below allows 5 s.
            client.RadioOpen += (s, e) => open.Set();
            client.ServerID += (s, e) => client.Login("user", API.md5("pass"));
            Assert.True(client.Connect("127.0.0.1", dataPort));
            Assert.True(open.WaitOne(5000));
            return station;
        }

        [Fact]
        public void K3EmulationOnASerialPortAnswersFromTheStationAndSetsIt()
        {
            var client = new RadioClient();
            using (StartStation(client))
            using (var cat = new Pty())
            {
                // The emulator sits on the slave end, and cat holds the master end as the CAT
                // program.
                var k3 = new VirtualElecraftK3(new ComPort(cat.Slave, 38400), client);
                k3.SetAllowedButtons(client.GetButtons());
                k3.Connect();
                try
                {
                    cat.Send("ID;");
                    // The replies come from the station's state. 14074000 is zero-padded to eleven
                    // digits after FA, and MD2 answers for the station's USB mode.
                    Assert.Equal("ID017;", cat.Receive(";"));
                    cat.Send("FA;");
                    Assert.Equal("FA00014074000;", cat.Receive(";"));
                    cat.Send("IF;");
                    Assert.Equal("IF00014074000     +000000 0002000001 ;", cat.Receive(";"));
                    cat.Send("MD;");
                    Assert.Equal("MD2;", cat.Receive(";"));
                    // Three commands sent in one write must each be applied: the frequency, CW
                    // (MD3) and transmit.
                    cat.Send("FA00007074000;MD3;TX;");
                    Assert.True(SpinWait.SpinUntil(() => client.GetFrequency() == "7074000" && client.GetDropdown("Mode") == "CW" && client.GetButton("TXd") == "1", 5000));
                    cat.Send("RX;");
                    // RX turns TXd back off.
                    Assert.True(SpinWait.SpinUntil(() => client.GetButton("TXd") == "0", 5000));
                }
                finally
                {
                    k3.Disconnect();
                    client.Disconnect();
                }
            }
        }

        [Fact]
        public void K3EmulationOnTheVirtualPortAppearsAtThePortsName()
        {
            var client = new RadioClient();
            // A random COM name. The port's device link appears under RCF_COM_DIR, or /tmp when
            // that is unset.
            string name = "COM" + Guid.NewGuid().ToString("N").Substring(0, 8), link = Path.Combine(Environment.GetEnvironmentVariable("RCF_COM_DIR") ?? "/tmp", name);
            using (StartStation(client))
            using (var vport = new VirtualComPort { PortName = name })
            {
                // The main form's window: the hidden port control gets its window with it.
                Assert.NotEqual(IntPtr.Zero, vport.Handle);
                var k3 = new VirtualElecraftK3(vport, client);
                var sets = new ConcurrentQueue<string>();
                // Info passes its text as the sender. The only entries expected are the two SET
                // lines.
                k3.Info += (s, e) => sets.Enqueue((string)s);
                k3.Connect();
                try
                {
                    // Opens the port's link as a CAT program would.
                    using (var cat = new Pty(link))
                    {
                        cat.Send("ID;");
                        Assert.Equal("ID017;", cat.Receive(";"));
                        cat.Send("FA00007074000;");
                        Assert.True(SpinWait.SpinUntil(() => client.GetFrequency() == "7074000", 5000));
                        // A command whose ';' comes in a later read is taken once, whole.
                        cat.Send("ID;FA0001");
                        Assert.Equal("ID017;", cat.Receive(";"));
                        // Completes the frequency started in the earlier write into FA00014250000.
                        cat.Send("4250000;");
                        Assert.True(SpinWait.SpinUntil(() => client.GetFrequency() == "14250000", 5000));
                        // Exactly two SET lines: the ID queries report nothing, and the split FA
                        // is reported once, whole.
                        Assert.Equal("SET: FA00007074000,SET: FA00014250000", string.Join(",", sets));
                    }
                }
                finally
                {
                    k3.Disconnect();
                    client.Disconnect();
                }
                // After Disconnect, the port is closed and its link is gone.
                Assert.False(vport.IsOpen || File.Exists(link));
            }
        }

        private static Radio RemoteHead(Pty head)
        {
            // The config enables the remote head on the Pty's slave at 38400 baud.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<RemoteHead><EnableRemoteHead>1</EnableRemoteHead><SerialPort>" + head.Slave + "</SerialPort><SerialRate>38400</SerialRate></RemoteHead>");
            return new Radio(new RadioConfig(path));
        }

        private static string Next(BlockingCollection<string> events)
        {
            string e;
            // Returns "(nothing)" after 5 s instead of throwing, so the assertion shows a readable
            // mismatch.
            return events.TryTake(out e, 5000) ? e : "(nothing)";
        }

        [Fact]
        public void RemoteHeadReportsChangedAnswersAsTheStationNamesThem()
        {
            using (var head = new Pty())
            {
                Radio radio = RemoteHead(head);
                var events = new BlockingCollection<string>();
                radio.Frequency += (s, e) => events.Add("Frequency " + e.Data);
                radio.Dropdown += (s, e) => events.Add(e.Item + " " + e.Data);
                Assert.True(radio.Connect());
                try
                {
                    // On Connect, the radio queries the head with FA;FB;MD;KS; before anything
                    // else.
                    Assert.Contains("FA;FB;MD;KS;", head.Receive("KS;"));
                    // The repeated FA and MD carry unchanged values and raise nothing. Only the
                    // three changes produce events.
                    head.Send("FA00007074000;MD3;FA00007074000;MD3;FA00007075000;");
                    Assert.Equal("Frequency 7074000", Next(events));
                    Assert.Equal("Mode CW", Next(events));
                    Assert.Equal("Frequency 7075000", Next(events));
                    // The setters become K3 commands to the head: USB as MD2, and the frequency as
                    // an eleven-digit FA.
                    radio.SetDropdown("Mode", "USB");
                    radio.SetFrequency("14074000");
                    string sent = head.Receive("FA00014074000;");
                    Assert.Contains("MD2;", sent);
                    Assert.Contains("FA00014074000;", sent);
                }
                finally
                {
                    radio.Close();
                }
            }
        }

        [Fact]
        public void K3ZeroHeadPassesEachCommandThroughAndGetsStationText()
        {
            using (var head = new Pty())
            {
                Radio radio = RemoteHead(head);
                var k3 = (K3)radio.GetRadioDriver;
                // Set before Connect, so every command from the head is passed through as
                // K3_TERM_CMD.
                k3.K3ZeroMode = true;
                var commands = new BlockingCollection<string>();
                k3.K3_TERM_CMD += (s, e) => commands.Add(e.Data);
                Assert.True(radio.Connect());
                try
                {
                    // The second command is split over two writes but is raised once, whole, with
                    // its ';'.
                    head.Send("ZK;JH0");
                    head.Send("9;");
                    Assert.Equal("ZK;", Next(commands));
                    Assert.Equal("JH09;", Next(commands));
                    // Text sent to the port reaches the head unchanged.
                    radio.SendStringToComPort("FA00014074000;");
                    Assert.Equal("FA00014074000;", head.Receive(";"));
                }
                finally
                {
                    radio.Close();
                }
            }
        }

        [Fact]
        public void PttDetectRaisesOnTheEdgesOfItsPinWhileEnabled()
        {
            using (var device = new Pty())
            {
                var port = new PinPort(device.Slave);
                var ptt = new PTTDetect(port, PTTDetect.PTTPin.DSR, true);
                var seen = new List<string>();
                ptt.PTTOn += (s, e) => seen.Add("on");
                ptt.PTTOff += (s, e) => seen.Add("off");
                // Start opens the port and turns RTS on.
                Assert.True(ptt.Start());
                Assert.True(port.IsOpen && port.RtsEnable);
                // Only DSR edges count. CTS changing alone raises nothing, DSR rising gives "on",
                // a CD change with DSR still high gives nothing, and DSR falling gives "off".
                port.Pins(true, false, false);
                port.Pins(true, true, false);
                port.Pins(false, true, true);
                port.Pins(false, false, true);
                // While disabled, the DSR rise is not reported. Once re-enabled, the fall still
                // gives the third "off".
                ptt.Enabled = false;
                port.Pins(false, true, true);
                ptt.Enabled = true;
                port.Pins(false, false, true);
                // Stop closes the port.
                ptt.Stop();
                Assert.Equal(new[] { "on", "off", "off" }, seen);
                Assert.False(port.IsOpen);
            }
            // Start on a device that does not exist returns false and keeps the error in
            // LastException.
            var missing = new PTTDetect(new ComPort("/nonexistent/ttyS9", 38400), PTTDetect.PTTPin.CTS, false);
            Assert.False(missing.Start());
            Assert.NotNull(missing.LastException);
        }

        [Theory]
        [InlineData(Radio.FreqFormat.Hertz, Radio.FreqFormat.MegaHertz, "14074000", "14.074")]
        [InlineData(Radio.FreqFormat.Hertz, Radio.FreqFormat.KiloHertz, "7074500", "7074.5")]
        [InlineData(Radio.FreqFormat.MHz, Radio.FreqFormat.Hz, "14.074", "14074000")]
        [InlineData(Radio.FreqFormat.KHzString, Radio.FreqFormat.HzString, "14025.0", "14025000")]
        public void ConvertFreqConvertsFromTheFirstUnitToTheSecond(Radio.FreqFormat from, Radio.FreqFormat to, string value, string expected)
        {
            // For example, 14074000 Hz becomes "14.074" MHz, and 7074500 Hz becomes "7074.5" kHz.
            Assert.Equal(expected, Radio.ConvertFreq(from, to, value));
        }

        [Theory]
        [InlineData("14074000", "20")]
        [InlineData("12000000", "")]
        public void GetBandFromFreqNamesTheBandInMetres(string hz, string band)
        {
            // A frequency outside every band, such as 12000000 Hz, gives an empty string.
            Assert.Equal(band, Radio.GetBandFromFreq(hz));
        }
    }
}
