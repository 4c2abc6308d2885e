using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NAudio.Wave;
using ObviTix;
using ObviTix.Codecs;
using Xunit;

namespace RCFgui_Test.Tests
{
    [Collection("Sound stand-in")]
    public class ObviTixTests
    {
        /// <summary>
        /// Amplitude 8000 leaves headroom in 16 bits. At the default 8000 Hz rate, a 1000 Hz tone
        /// has 8 samples a cycle.
        /// </summary>
        internal static short[] Tone(double hz, int samples, int rate = 8000)
        {
            return Enumerable.Range(0, samples).Select(i => (short)(8000 * Math.Sin(2 * Math.PI * hz * i / rate))).ToArray();
        }

        /// <summary>Power of one frequency in the samples (Goertzel).</summary>
        internal static double Power(float[] samples, double hz, int rate = 8000)
        {
            // k = 2·cos(2π·f/rate) drives the Goertzel recurrence. The result is the squared
            // magnitude at f divided by the sample count, so a longer recording does not score
            // higher. An empty array gives 0/0 = NaN, which fails every "greater than" test, so
            // polling simply continues until playback appears.
            double k = 2 * Math.Cos(2 * Math.PI * hz / rate), s1 = 0, s2 = 0;
            foreach (var x in samples)
            {
                double s0 = x + k * s1 - s2;
                s2 = s1;
                s1 = s0;
            }
            return (s1 * s1 + s2 * s2 - k * s1 * s2) / samples.Length;
        }

        internal static void WriteWav(string path, short[] samples)
        {
            // 8 kHz, 16-bit mono, the same as Tone's default rate.
            using (var writer = new WaveFileWriter(path, new WaveFormat(8000, 16, 1)))
                writer.WriteSamples(samples, 0, samples.Length);
        }

        /// <summary>First channel of what the sound stand-in played into a WAV file.</summary>
        internal static float[] ReadPlayback(string path)
        {
            if (!File.Exists(path) || new FileInfo(path).Length < 44)
                return new float[0];
            using (var copy = new MemoryStream(File.ReadAllBytes(path)))
            using (var reader = new WaveFileReader(copy))
            {
                // Reads one frame of every channel at a time and keeps channel 0. If the provider
                // runs short, the remaining entries stay 0.
                var frames = new float[reader.SampleCount];
                var provider = reader.ToSampleProvider();
                var frame = new float[reader.WaveFormat.Channels];
                for (int i = 0; i < frames.Length && provider.Read(frame, 0, frame.Length) == frame.Length; i++)
                    frames[i] = frame[0];
                return frames;
            }
        }

        [Theory]
        [InlineData(typeof(NarrowBandSpeexCodec))]
        [InlineData(typeof(WideBandSpeexCodec))]
        [InlineData(typeof(UltraWideBandSpeexCodec))]
        public void SpeexCodecsEncodeAChunkToAFixedSizeAndDecodeItBack(Type codecType)
        {
            // Each codec is built with its parameterless constructor. rate / 10 samples is a 100
            // ms chunk, for example 800 samples at 8 kHz.
            var codec = (SpeexCodec)Activator.CreateInstance(codecType);
            int rate = codec.RecordFormat.SampleRate;
            var tone = Tone(1000, rate / 10, rate);
            var pcm = new byte[tone.Length * 2];
            // Two bytes per sample, copied in machine byte order.
            Buffer.BlockCopy(tone, 0, pcm, 0, pcm.Length);

            var encoded = codec.Encode(pcm, 0, pcm.Length);
            // Silence encodes to the same length as the tone, so the encoded size does not depend
            // on content.
            Assert.Equal(encoded.Length, codec.Encode(new byte[pcm.Length], 0, pcm.Length).Length);

            var decoded = codec.Decode(encoded, 0, encoded.Length);
            Assert.Equal(pcm.Length, decoded.Length);
            var back = new short[tone.Length];
            Buffer.BlockCopy(decoded, 0, back, 0, decoded.Length);
            // Every decoded sample must lie within ±400 of the input, about 5% of the tone's 8000
            // amplitude. Comparing index by index also requires the decoder to add no delay.
            Assert.All(Enumerable.Range(0, tone.Length), i => Assert.InRange(back[i] - tone[i], -400, 400));
        }

        [Fact]
        public void ServerAndClientRelayAudioBothWaysAndHandOverTheTalk()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "voip" + Guid.NewGuid().ToString("N"))).FullName;
            string serverIn = Path.Combine(dir, "server-in.wav"), clientIn = Path.Combine(dir, "client-in.wav");
            string serverOut = Path.Combine(dir, "server-out.wav"), clientOut = Path.Combine(dir, "client-out.wav");
            WriteWav(serverIn, Tone(440, 8000));
            WriteWav(clientIn, Tone(1000, 8000));
            // Each variable is a ";"-separated list. Device 0 (the server's) takes the first entry
            // and device 1 (the client's) the second, so the server records 440 Hz and the client
            // records 1000 Hz.
            Environment.SetEnvironmentVariable("RCF_SOUND_IN", serverIn + ";" + clientIn);
            Environment.SetEnvironmentVariable("RCF_SOUND_OUT", serverOut + ";" + clientOut);
            // The same way of picking a free port as FreePort.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var ptt = new BlockingCollectionOfBool();
            // The device threads are counted first so the end of the test can check that all
            // opened devices have closed.
            int soundThreads = SoundThreads();
            using (var server = new VoipServer(VoipAudioDevice.WaveDeviceType.WaveFunc))
            using (var client = new VoipClient(VoipAudioDevice.WaveDeviceType.WaveFunc))
            {
                server.SetDevices("Sound stand-in 0", "Sound stand-in 0");
                client.SetDevices("Sound stand-in 1", "Sound stand-in 1");
                client.Username = "user";
                client.Password = "pass";
                client.PTT += (sender, e) => ptt.Add(e.PTT);
                Assert.True(server.Start(port));
                Assert.True(client.Connect("127.0.0.1", port));
                // The session id is the username and password joined by a comma.
                Assert.True(SpinWait.SpinUntil(() => server.IsSessionIdConnected("user,pass"), 5000));

                // The server talks: its 440 Hz reaches the client's playback.
                Assert.True(SpinWait.SpinUntil(() => Power(ReadPlayback(clientOut), 440) > 1e-3, 10000), "client heard nothing");

                // The talk is handed to the client: its 1000 Hz reaches the server's playback.
                Assert.True(server.RecvAudio("user,pass"));
                // RecvAudio hands the talk to the client, which raises PTT with true.
                Assert.True(ptt.Take());
                Assert.True(SpinWait.SpinUntil(() => Power(ReadPlayback(serverOut), 1000) > 1e-3, 10000), "server heard nothing");
                var heard = ReadPlayback(serverOut);
                // 1000 Hz must be ten times stronger than 440 Hz, so the server is playing the
                // client's microphone and not its own.
                Assert.True(Power(heard, 1000) > 10 * Power(heard, 440));

                // SendAudio takes the talk back, and the client reports PTT false.
                server.SendAudio();
                Assert.False(ptt.Take());
                client.Disconnect();
                server.Stop(false);
            }
            // Every device is closed again: none is left to hold the process at exit.
            Assert.True(SpinWait.SpinUntil(() => SoundThreads() == soundThreads, 5000), "a sound device is still open");
            // Runs finalizers now rather than during a later test.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>The talk packet: length 3, flag 2 (the talk goes to the client), "123".</summary>
        private static readonly byte[] Talk = { 3, 0, 0, 0, 2, 0, 0, 0, 0, 0, (byte)'1', (byte)'2', (byte)'3' };

        /// <summary>Writes the talk packet in five pieces: the length and one byte, then 2 bytes at a time.</summary>
        private static void WriteTalkInPieces(NetworkStream stream)
        {
            // Writes bytes 0–4, then 5–6, 7–8, 9–10 and 11–12. The 100 ms pauses, together with
            // NoDelay on the socket, make each piece likely to arrive as its own segment.
            for (int at = 0, size = 5; at < Talk.Length; at += size, size = 2)
            {
                stream.Write(Talk, at, size);
                Thread.Sleep(100);
            }
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            var data = new byte[count];
            // A read may return fewer bytes than asked for, so it loops; a read of 0 means the
            // peer closed.
            for (int read = 0, n; read < count; read += n)
                Assert.True((n = stream.Read(data, read, count - read)) > 0, "the link closed");
            return data;
        }

        /// <summary>
        /// One frame: a length (one of those allowed; 0 is the server's 4-byte heartbeat), then
        /// a flag byte, 5 zero bytes and the payload (54 is the session packet, of its own
        /// shape). Returns the whole frame.
        /// </summary>
        private static byte[] ReadFrame(NetworkStream stream, params int[] allowed)
        {
            var head = ReadExactly(stream, 4);
            int length = BitConverter.ToInt32(head, 0);
            Assert.Contains(length, allowed);
            if (length == 0)
                return head;
            // After the 4-byte length come the flag byte, five zero bytes and the payload. A
            // payload of 3 gives 4 + 6 + 3 = 13 bytes, which is the talk packet's size; 800 gives
            // 810.
            var frame = head.Concat(ReadExactly(stream, length + 6)).ToArray();
            // The session packet has its own layout, so only its length is checked.
            if (length == 54)
                return frame;
            Assert.Contains(frame[4], new byte[] { 1, 2 });
            Assert.All(frame.Skip(5).Take(5), b => Assert.Equal(0, b));
            return frame;
        }

        [Fact]
        public void ClientReadsAPacketInManySegmentsAndSeesTheServerCloseInsideALength()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var ptt = new BlockingCollectionOfBool();
            var disconnected = new ManualResetEventSlim();
            using (var client = new VoipClient(VoipAudioDevice.WaveDeviceType.WaveFunc))
            {
                client.PTT += (sender, e) => ptt.Add(e.PTT);
                client.Disconnected += (sender, e) => disconnected.Set();
                // The test plays the server by accepting the connection itself.
                Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
                using (var server = listener.AcceptTcpClient())
                {
                    listener.Stop();
                    server.NoDelay = true;
                    // The first thing the client sends is its 54-byte session packet.
                    ReadFrame(server.GetStream(), 54);
                    WriteTalkInPieces(server.GetStream());
                    // Only after all five pieces arrive does the talk flag raise PTT true.
                    Assert.True(ptt.Take());
                    // The server goes away inside the next length.
                    server.GetStream().Write(Talk, 0, 2);
                }
                // At once, not when a keep-alive (every 2 s) finds the link gone.
                Assert.True(disconnected.Wait(1000), "the client still holds the closed link");
                // Besides raising Disconnected, the client no longer reports a connection.
                Assert.False(client.IsConnected);
            }
        }

        [Fact]
        public void ClientSendsWholeFramesWhenItsKeepAliveAndMicrophoneAudioGoOutAtOnce()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var client = new VoipClient(VoipAudioDevice.WaveDeviceType.WaveFunc))
            {
                Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
                using (var server = listener.AcceptTcpClient())
                {
                    listener.Stop();
                    var stream = server.GetStream();
                    stream.ReadTimeout = 5000;
                    // What the keep-alive timer and the capture thread call, from two threads.
                    var chunk = Enumerable.Repeat((byte)0x55, 800).ToArray();
                    // The private send methods are invoked by reflection, 500 times each from two
                    // threads at once. If bytes from two frames were interleaved, ReadFrame would
                    // meet a length outside 54, 3 and 800, or a bad flag byte or non-zero padding,
                    // and fail.
                    MethodInfo keepAlive = typeof(VoipClient).GetMethod("SendDataPacket", BindingFlags.NonPublic | BindingFlags.Instance);
                    MethodInfo audio = typeof(VoipClient).GetMethod("SendAudioPacket", BindingFlags.NonPublic | BindingFlags.Instance);
                    new Thread(() => { for (int i = 0; i < 500; i++) keepAlive.Invoke(client, new object[] { "123", true }); }).Start();
                    new Thread(() => { for (int i = 0; i < 500; i++) audio.Invoke(client, new object[] { chunk, 800, false }); }).Start();

                    // The loop ends after 500 audio frames. Keep-alives may come in any number,
                    // each checked for its "123" payload.
                    for (int chunks = 0; chunks < 500;)
                    {
                        // 54: the session packet; 3: keep-alive; 800: audio.
                        var frame = ReadFrame(stream, 54, 3, 800);
                        // A 13-byte frame is a keep-alive, with its payload at offset 10.
                        if (frame.Length == 13)
                            Assert.Equal("123", System.Text.Encoding.ASCII.GetString(frame, 10, 3));
                        if (frame.Length == 810)
                        {
                            Assert.All(frame.Skip(10), b => Assert.Equal(0x55, b));
                            chunks++;
                        }
                    }
                }
            }
        }

        [Fact]
        public void TcpServerReadsAPacketInManySegmentsAndDropsAPeerThatClosesInsideALength()
        {
            int port = LocalServicesTests.FreePort();
            var lengths = new System.Collections.Concurrent.BlockingCollection<int>();
            var userOut = new ManualResetEventSlim();
            using (var server = new VoipTcpServer())
            {
                // The event's Length is the whole frame including the header, 13 for the talk
                // packet.
                server.DataRecvd += (sender, e) => lengths.Add(e.Length);
                server.UserOut += (sender, e) => userOut.Set();
                Assert.True(server.Start(port));
                using (var peer = new TcpClient("127.0.0.1", port))
                {
                    peer.NoDelay = true;
                    WriteTalkInPieces(peer.GetStream());
                    // A whole one after it is still read in frame.
                    peer.GetStream().Write(Talk, 0, Talk.Length);
                    // Both the piecewise packet and the whole packet after it must come out as
                    // separate 13-byte frames.
                    int length;
                    for (int i = 0; i < 2; i++)
                    {
                        Assert.True(lengths.TryTake(out length, 5000));
                        Assert.Equal(13, length);
                    }
                    // Two bytes of a length, then the connection closes when it is disposed.
                    peer.GetStream().Write(Talk, 0, 2);
                }
                // The server must raise UserOut for a peer that closed halfway through a length.
                Assert.True(userOut.Wait(3000), "the server still reads the closed link");
            }
        }

        [Fact]
        public void ServerSendsWholeFramesAfterItsCaptureChunksShrink()
        {
            int port = LocalServicesTests.FreePort();
            using (var server = new VoipServer(VoipAudioDevice.WaveDeviceType.WaveFunc))
            {
                Assert.True(server.Start(port));
                using (var peer = new TcpClient("127.0.0.1", port))
                {
                    var stream = peer.GetStream();
                    stream.ReadTimeout = 5000;
                    // 100 ms of capture a packet: 800 bytes of audio; then 50 ms: 400 bytes.
                    while (ReadFrame(stream, 0, 800).Length != 810) { }
                    // Frames already in flight may still be 800 bytes, so the loop skips them
                    // until the first 400-byte frame. The five frames after that must all be 400
                    // bytes or heartbeats, with no split or mixed frame.
                    server.SetLatency(4, TimeSpan.FromMilliseconds(100), TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(1), 2, TimeSpan.FromMilliseconds(50));
                    while (ReadFrame(stream, 0, 800, 400).Length != 410) { }
                    for (int i = 0; i < 5; i++)
                        ReadFrame(stream, 0, 400);
                }
                // Stops the server before disposal.
                server.Stop(false);
            }
        }

        [Fact]
        public void ClientControlReportsAPortItCannotUseAndConnectsOnTheNextClick()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var form = new Form())
            {
                var control = new VoipClientControl { Dock = DockStyle.Fill };
                form.Controls.Add(control);
                form.Show();
                // The connect button is found by its control name, searching nested controls.
                var button = (Button)control.Controls.Find("buttonConnect", true)[0];
                // Pumps window messages while polling for up to 10 s, because the control updates
                // on this same UI thread.
                Func<Func<bool>, bool> until = condition =>
                {
                    for (DateTime end = DateTime.Now.AddSeconds(10); !condition() && DateTime.Now < end; Thread.Sleep(20))
                        Application.DoEvents();
                    return condition();
                };

                // Nothing is expected to listen on loopback port 5, so the connection fails and
                // the button must come back enabled and labelled "Play".
                control.ConnectClose("127.0.0.1", 5, "user", "pass");
                Assert.True(until(() => button.Enabled && button.Text == "Play"), "the connect button stays " + button.Text);
                // The listener never accepts, but its backlog completes the TCP connection, which
                // is enough for IsConnected.
                control.ConnectClose("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "user", "pass");
                Assert.True(until(() => control.IsConnected));
                control.Close();
            }
            listener.Stop();
        }

        [Fact]
        public void UdpClientConnectsOverIPv4AndUdpServerTakesEveryQueuedDatagram()
        {
            int port;
            // Opening a socket on port 0 borrows a free UDP port; disposing it frees the port for
            // the server.
            using (var free = new UdpClient(0))
                port = ((IPEndPoint)free.Client.LocalEndPoint).Port;
            using (var server = new VoipUdpServer())
            using (var client = new VoipUdpClient())
            {
                Assert.True(server.Start(port));
                // An address of IPv6 alone can't be reached from the IPv4 socket.
                Assert.False(client.Connect("::1", port));
                // A failed Connect leaves the client unconnected.
                Assert.False(client.IsConnected);
                Assert.True(client.Connect("127.0.0.1", port));
                for (int i = 0; i < 30; i++)
                    client.SendBytes(new byte[100], 100);
                Thread.Sleep(500);
                // Nothing is left in the server socket's receive queue (/proc/net/udp, in hex).
                string line = File.ReadAllLines("/proc/net/udp").First(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1].EndsWith(":" + port.ToString("X4")));
                // Columns in /proc/net/udp: local_address is "IP:PORT" with the port in four
                // upper-case hex digits (port 50000 is "C350"). Column 4 is "tx_queue:rx_queue",
                // and the receive part must be zero.
                Assert.Equal("00000000", line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[4].Split(':')[1]);
            }
        }

        /// <summary>
        /// Threads named after the audio device's, whose thread opens the devices: the sound
        /// stand-in's device threads among them.
        /// </summary>
        private static int SoundThreads()
        {
            // Each thread's name is in /proc/self/task/<id>/comm, which holds at most 15
            // characters, and "VoipAudioDevice" is exactly 15. A thread that exits between the
            // listing and the read throws an IOException and is not counted.
            return Directory.GetDirectories("/proc/self/task").Count(t => { try { return File.ReadAllText(t + "/comm").Trim() == "VoipAudioDevice"; } catch (IOException) { return false; } });
        }

        private class BlockingCollectionOfBool : System.Collections.Concurrent.BlockingCollection<bool>
        {
            /// <summary>
            /// Hides the base Take so that a missing PTT event fails after 5 s instead of blocking
            /// forever; this applies only to calls made through this type.
            /// </summary>
            public new bool Take()
            {
                bool value;
                Assert.True(TryTake(out value, 5000), "no PTT event");
                return value;
            }
        }
    }
}
