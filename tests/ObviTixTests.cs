using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NAudio.Wave;
using ObviTix;
using ObviTix.Codecs;
using Xunit;

namespace RCFgui_Test.Tests
{
    [Collection("Sound stand-in")]
    public class ObviTixTests
    {
        internal static short[] Tone(double hz, int samples, int rate = 8000)
        {
            return Enumerable.Range(0, samples).Select(i => (short)(8000 * Math.Sin(2 * Math.PI * hz * i / rate))).ToArray();
        }

        /// <summary>Power of one frequency in the samples (Goertzel).</summary>
        internal static double Power(float[] samples, double hz, int rate = 8000)
        {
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
            var codec = (SpeexCodec)Activator.CreateInstance(codecType);
            int rate = codec.RecordFormat.SampleRate;
            var tone = Tone(1000, rate / 10, rate);
            var pcm = new byte[tone.Length * 2];
            Buffer.BlockCopy(tone, 0, pcm, 0, pcm.Length);

            var encoded = codec.Encode(pcm, 0, pcm.Length);
            Assert.Equal(encoded.Length, codec.Encode(new byte[pcm.Length], 0, pcm.Length).Length);

            var decoded = codec.Decode(encoded, 0, encoded.Length);
            Assert.Equal(pcm.Length, decoded.Length);
            var back = new short[tone.Length];
            Buffer.BlockCopy(decoded, 0, back, 0, decoded.Length);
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
            Environment.SetEnvironmentVariable("RCF_SOUND_IN", serverIn + ";" + clientIn);
            Environment.SetEnvironmentVariable("RCF_SOUND_OUT", serverOut + ";" + clientOut);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var ptt = new BlockingCollectionOfBool();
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
                Assert.True(SpinWait.SpinUntil(() => server.IsSessionIdConnected("user,pass"), 5000));

                // The server talks: its 440 Hz reaches the client's playback.
                Assert.True(SpinWait.SpinUntil(() => Power(ReadPlayback(clientOut), 440) > 1e-3, 10000), "client heard nothing");

                // The talk is handed to the client: its 1000 Hz reaches the server's playback.
                Assert.True(server.RecvAudio("user,pass"));
                Assert.True(ptt.Take());
                Assert.True(SpinWait.SpinUntil(() => Power(ReadPlayback(serverOut), 1000) > 1e-3, 10000), "server heard nothing");
                var heard = ReadPlayback(serverOut);
                Assert.True(Power(heard, 1000) > 10 * Power(heard, 440));

                server.SendAudio();
                Assert.False(ptt.Take());
                client.Disconnect();
                server.Stop(false);
            }
            // Every device is closed again: none is left to hold the process at exit.
            Assert.True(SpinWait.SpinUntil(() => SoundThreads() == soundThreads, 5000), "a sound device is still open");
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Threads named after the audio device's, whose thread opens the devices: the sound
        /// stand-in's device threads among them.
        /// </summary>
        private static int SoundThreads()
        {
            return Directory.GetDirectories("/proc/self/task").Count(t => { try { return File.ReadAllText(t + "/comm").Trim() == "VoipAudioDevice"; } catch (IOException) { return false; } });
        }

        private class BlockingCollectionOfBool : System.Collections.Concurrent.BlockingCollection<bool>
        {
            public new bool Take()
            {
                bool value;
                Assert.True(TryTake(out value, 5000), "no PTT event");
                return value;
            }
        }
    }
}
