/*
 * Checks DXSpotsClient and DxSpotsWindow against a Python cluster script, and against small
 * in-process nodes that announce themselves with other banners. xUnit builds the class for each
 * test, so every test gets its own script process on a fresh loopback port, and Dispose kills it.
 * Until polls a condition every 50 ms for up to 10 s and is how the tests wait for results that
 * arrive asynchronously. Node serves one login and records each line the client sends, so a test
 * can check exactly which commands went out.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IXVALIN;
using Station;
using Xunit;

namespace RCFgui_Test.Tests
{
    /// <summary>
    /// DXSpotsClient against the DX cluster stand-in (stubs/DxCluster), on a free loopback port
    /// rather than its default 7300 (the port of the window's "CW Skimmer (Local)" item).
    /// </summary>
    public class DxClusterTests : IDisposable
    {
        private readonly Process _server;
        private readonly int _port;

        public DxClusterTests()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the build folder to the one holding the script. TrimEnd is needed
            // because GetDirectoryName of a path ending in '/' returns the same folder. If no
            // ancestor has the script, dir becomes null and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "stubs", "DxCluster", "dxcluster.py")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            TcpListener free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            _port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The script path is relative, so it is resolved against the folder found above.
            _server = Process.Start(new ProcessStartInfo("python3", "stubs/DxCluster/dxcluster.py " + _port) { WorkingDirectory = dir, UseShellExecute = false });
            // Waits until the script accepts a TCP connection before any test uses the port.
            Until(() =>
            {
                try
                {
                    using (new TcpClient("127.0.0.1", _port))
                        return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
        }

        public void Dispose()
        {
            // Kill, then wait up to 5 s for the process to exit before releasing it.
            _server.Kill();
            _server.WaitForExit(5000);
            _server.Dispose();
        }

        private static bool Until(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(50);
            // The condition is checked once more, so one that becomes true right at the deadline
            // still counts.
            return condition();
        }

        /// <summary>
        /// A cluster node of another kind than the stand-in, for one user: logs the user in, shows
        /// its banner, and answers every line (kept in lines) with a prompt. Returns its port.
        /// </summary>
        private static int Node(string banner, ConcurrentQueue<string> lines)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                // Accepts only one client. The loop ends when that client closes, because ReadLine
                // then returns null, and the listener is stopped.
                using (TcpClient user = listener.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(user.GetStream()))
                {
                    StreamWriter writer = new StreamWriter(user.GetStream()) { AutoFlush = true };
                    // The login prompt has no line end. The first line read back is taken as the
                    // caller's call, and it is echoed in the banner and every prompt.
                    writer.Write("login: ");
                    string call = reader.ReadLine();
                    writer.Write(banner + "\r\n" + call + " de NODE-1 >\r\n");
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    {
                        lines.Enqueue(line);
                        writer.Write(call + " de NODE-1 >\r\n");
                    }
                }
                listener.Stop();
            }) { IsBackground = true }.Start();
            // The listener is already started, so the port can be returned before the client is
            // accepted.
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Fact]
        public void ClientFindsTheServerAndItsSpotReachesASecondUser()
        {
            DXSpotsClient spotter = new DXSpotsClient(), other = new DXSpotsClient();
            var spots = new ConcurrentQueue<DXSpottedEventArgs>();
            // Only the second client's spots are recorded, so every spot counted comes from the
            // server.
            other.Spotted += (sender, e) => spots.Enqueue(e);
            try
            {
                Assert.True(spotter.Connect("127.0.0.1", _port, "K1ABC"));
                // The server type is known only once the banner has been read, and commands are
                // sent only after the client reports it is ready.
                Assert.True(Until(() => spotter.DXServerType == DXServerTypes.DX_Spider && spotter.ReadyForCommand));
                spotter.SendString("DX 14025 JA1XYZ first spot");

                // A user who logs in later gets the spot through SH/DX...
                Assert.True(other.Connect("127.0.0.1", _port, "W1AW"));
                Assert.True(Until(() => spots.Count == 1));
                DXSpottedEventArgs listed = spots.Single();
                // The "14025" sent comes back as "14025.0". Zulu must be a four-digit UTC time
                // followed by Z.
                Assert.Equal(new[] { "K1ABC", "JA1XYZ", "14025.0", "first spot" }, new[] { listed.Spotter, listed.DXCall, listed.Frequency, listed.Notes });
                Assert.Matches("^[0-2][0-9][0-5][0-9]Z$", listed.Zulu);
                Assert.True(Math.Abs((DateTime.Now - listed.Sent).TotalMinutes) < 2);

                // ...and the next one as a "DX de" line as soon as it is made.
                spotter.SendString("DX 7005.5 ZL2ABC second");
                Assert.True(Until(() => spots.Count == 2));
                DXSpottedEventArgs live = spots.Last();
                // The live spot comes as a raw "DX de" line naming the spotter.
                Assert.StartsWith("DX de K1ABC:", live.RawData);
                Assert.Equal(new[] { "K1ABC", "ZL2ABC", "7005.5", "second" }, new[] { live.Spotter, live.DXCall, live.Frequency, live.Notes });
                Assert.Matches("^[0-2][0-9][0-5][0-9]Z$", live.Zulu);
            }
            finally
            {
                spotter.Close();
                other.Close();
            }
        }

        [Fact]
        public void ServerEndingTheConnectionEndsTheSession()
        {
            DXSpotsClient client = new DXSpotsClient();
            int disconnected = 0;
            // The event is raised on the client's own thread, so the count is incremented
            // atomically.
            client.Disconnected += (sender, e) => Interlocked.Increment(ref disconnected);
            TcpListener node = new TcpListener(IPAddress.Loopback, 0);
            node.Start();
            try
            {
                Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)node.LocalEndpoint).Port, "K1ABC"));
                // The listener accepts the client and closes the socket at once, which ends the
                // session from the server side.
                node.AcceptTcpClient().Close();
                // Exactly one Disconnected event, and the client no longer reports being
                // connected.
                Assert.True(Until(() => disconnected == 1 && !client.IsConnected));
                // The next session starts as after a Close.
                Assert.True(client.Connect("127.0.0.1", _port, "K1ABC"));
                Assert.True(Until(() => client.DXServerType == DXServerTypes.DX_Spider));
            }
            finally
            {
                node.Stop();
                client.Close();
            }
        }

        /// <summary>
        /// The band filter as the DX window sets it for the radio's band (20 m) before connecting,
        /// replayed once each server has made itself known by its banner.
        /// </summary>
        [Fact]
        public void BannersIdentifyCcAndArClustersAndTheBandFilterCarriesOver()
        {
            DXSpotsClient client = new DXSpotsClient();
            ConcurrentQueue<string> cc = new ConcurrentQueue<string>(), ar = new ConcurrentQueue<string>();
            // Rejects every band except 20, and SetFilter(40, false) still leaves 40 rejected. The
            // reject list sent to the first node therefore holds every band but 20.
            client.RejectAllBands(20);
            client.SetFilter(40, false);
            try
            {
                Assert.True(client.Connect("127.0.0.1", Node("Running CC Cluster software version 3.101b", cc), "K1ABC"));
                // The recorded lines are shown when the wait fails.
                Assert.True(Until(() => cc.Contains("SHOW/MYDX/25")), string.Join("|", cc));
                Assert.Equal(DXServerTypes.CC_Cluster, client.DXServerType);
                Assert.Contains("SET/FILTER DXBM/REJECT 160,80,40,30,17,15,12,10,6,4,2,1", cc);
                // The same client is closed and reused for the second node, so the filter set
                // before connecting must carry over.
                client.Close();

                Assert.True(client.Connect("127.0.0.1", Node("Welcome to the K1TTT AR-Cluster node version 6.1.5123", ar), "K1ABC"));
                // The second node gets exactly two lines: a count and a listing for the one band
                // still accepted.
                Assert.True(Until(() => ar.Count == 2), string.Join("|", ar));
                Assert.Equal(DXServerTypes.AR_Cluster, client.DXServerType);
                Assert.Equal(new[] { "SET DX COUNT 25", "SH/DX WHERE BAND=20" }, ar);
            }
            finally
            {
                client.Close();
            }
        }

        [Fact]
        public void WindowSendsASpotAtTheRadiosFrequency()
        {
            int[] ports = { LocalServicesTests.FreePort(), LocalServicesTests.FreePort() };
            ConcurrentQueue<string> cc = new ConcurrentQueue<string>();
            using (StationServer station = new StationServer("user", "pass"))
            using (DxSpotsWindow window = new DxSpotsWindow())
            {
                Assert.True(station.Start(ports[0], ports[1]));
                RadioClient radio = new RadioClient();
                radio.ServerID += (s, e) => radio.Login("user", RalsaRex.API.md5("pass"));
                window.Init(radio);
                window.Show();
                Assert.True(radio.Connect("127.0.0.1", ports[0]));
                Assert.True(Until(() => radio.GetFrequency() == "14074000"));
                // The window's private connect method is called by reflection, in place of the
                // choice its own menu would make.
                typeof(DxSpotsWindow).GetMethod("ConnectToDXSpotServer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { "127.0.0.1", Node("Running CC Cluster software version 3.101b", cc), "K1ABC" });
                Assert.True(Until(() => cc.Contains("SHOW/MYDX/25")));
                // The spot fields are toolstrip items found by name.
                ToolStripItemCollection items = ((ToolStrip)window.Controls.Find("toolStrip1", true)[0]).Items;
                items["_mycall"].Text = "K1ABC";
                items["_dxcall"].Text = "JA1XYZ";
                items["_notes"].Text = "CQ";
                ((ToolStripButton)items["buttonSendSpot"]).PerformClick();
                // The radio's 14074000 Hz goes out as 14074 kHz in a "DX <call> <kHz> <notes>"
                // command.
                Assert.True(Until(() => cc.Contains("DX JA1XYZ 14074 CQ")), string.Join("|", cc));
                window.Close();
                radio.Disconnect();
            }
        }
    }
}
