using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using IXVALIN;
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
            while (!File.Exists(Path.Combine(dir, "stubs", "DxCluster", "dxcluster.py")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            TcpListener free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            _port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            _server = Process.Start(new ProcessStartInfo("python3", "stubs/DxCluster/dxcluster.py " + _port) { WorkingDirectory = dir, UseShellExecute = false });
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
            _server.Kill();
            _server.WaitForExit(5000);
            _server.Dispose();
        }

        private static bool Until(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(50);
            return condition();
        }

        [Fact]
        public void ClientFindsTheServerAndItsSpotReachesASecondUser()
        {
            DXSpotsClient spotter = new DXSpotsClient(), other = new DXSpotsClient();
            var spots = new ConcurrentQueue<DXSpottedEventArgs>();
            other.Spotted += (sender, e) => spots.Enqueue(e);
            try
            {
                Assert.True(spotter.Connect("127.0.0.1", _port, "K1ABC"));
                Assert.True(Until(() => spotter.DXServerType == DXServerTypes.DX_Spider && spotter.ReadyForCommand));
                spotter.SendString("DX 14025 JA1XYZ first spot");

                // A user who logs in later gets the spot through SH/DX...
                Assert.True(other.Connect("127.0.0.1", _port, "W1AW"));
                Assert.True(Until(() => spots.Count == 1));
                DXSpottedEventArgs listed = spots.Single();
                Assert.Equal(new[] { "K1ABC", "JA1XYZ", "14025.0", "first spot" }, new[] { listed.Spotter, listed.DXCall, listed.Frequency, listed.Notes });
                Assert.Matches("^[0-2][0-9][0-5][0-9]Z$", listed.Zulu);
                Assert.True(Math.Abs((DateTime.Now - listed.Sent).TotalMinutes) < 2);

                // ...and the next one as a "DX de" line as soon as it is made.
                spotter.SendString("DX 7005.5 ZL2ABC second");
                Assert.True(Until(() => spots.Count == 2));
                DXSpottedEventArgs live = spots.Last();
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
    }
}
