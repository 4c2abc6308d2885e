/*
 * Integration tests that run local services for real on loopback. They cover the WebServer mapping
 * virtual directories to folders, the SpeechEngine writing to the WAV file named by
 * RCF_SPEECH_OUT, the CwSideTone paddle keyer and straight-key decoder, and HrdIpServer answering
 * HRD clients through a RadioClient logged into a StationServer. Ports come from FreePort and
 * files from a fresh temp folder per test. CwSideTone is static, so its events and settings are
 * shared by every test, and some tests put settings back at the end. The Power and ReadPlayback
 * helpers come from ObviTixTests through the static import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IXVALIN;
using Simple;
using Station;
using Xunit;
using static RCFgui_Test.Tests.ObviTixTests;

namespace RCFgui_Test.Tests
{
    // The sidetone opens the sound stand-in's device 0, named by the environment.
    [Collection("Sound stand-in")]
    public class LocalServicesTests
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens. CreateDirectory returns the new
        /// folder, whose full path is handed back.
        /// </summary>
        private static string TempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rcf" + Guid.NewGuid().ToString("N"))).FullName;
        }

        internal static int FreePort()
        {
            // Binding port 0 lets the operating system choose a free port. It is read from
            // LocalEndpoint after Start, and Stop releases it for the service under test to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Theory]
        [InlineData("/skins/skin.png", HttpStatusCode.OK)]
        [InlineData("/skins/none.png", HttpStatusCode.NotFound)]
        public void WebServerServesTheUsersSkinsFolder(string path, HttpStatusCode status)
        {
            // The user data folder and vdirs.dat as MainApp.Init writes them.
            string dir = TempDir() + Path.DirectorySeparatorChar, vdirs = dir + "vdirs.dat";
            // A small file in a Skins folder; the OK case compares the served body with these
            // exact bytes.
            Directory.CreateDirectory(dir + "Skins");
            File.WriteAllBytes(dir + "Skins" + Path.DirectorySeparatorChar + "skin.png", new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            // Each line maps a virtual path to a folder as "virtual;physical". "/" maps to the
            // user folder and "/Skins/" to its Skins folder. The OK case requests lower-case
            // "/skins/" and still expects the file.
            File.WriteAllText(vdirs, "/;" + dir + Environment.NewLine + "/Skins/;" + dir + "Skins\\" + Environment.NewLine);
            int port = FreePort();
            var server = new WebServer(port, IPAddress.Loopback);
            // The map file's path is set after construction; the server resolves requests through
            // the virtual directories in that file.
            server.VirtualDirectoriesFilePath = vdirs;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create("http://localhost:" + port + path);
                request.Timeout = 5000;
                HttpWebResponse response;
                // GetResponse throws a WebException on a 404. The exception's Response still
                // carries the status, so both cases reach the same assertions.
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException e) { response = (HttpWebResponse)e.Response; }
                using (response)
                using (var body = new MemoryStream())
                {
                    Assert.Equal(status, response.StatusCode);
                    // The body is always drained but compared only in the OK case.
                    response.GetResponseStream().CopyTo(body);
                    if (status == HttpStatusCode.OK)
                        Assert.Equal(File.ReadAllBytes(dir + "Skins/skin.png"), body.ToArray());
                }
            }
            finally
            {
                // Closing in finally frees the port even when the request or an assertion fails.
                server.Close();
            }
        }

        /// <summary>The length of the speech file once it has grown past `from` and settled.</summary>
        private static long SpeechLength(string wav, long from)
        {
            // Starts at `from` so that the value returned on timeout is still defined.
            long length = from;
            // Each poll samples the length, waits half a second and samples again. It stops once
            // the file has grown past `from` and did not change over that wait, meaning writing
            // has settled. A missing file counts as 0 bytes. After 10 s the last length is
            // returned anyway, and the caller's assertion reports the failure.
            SpinWait.SpinUntil(() =>
            {
                long before = File.Exists(wav) ? new FileInfo(wav).Length : 0;
                Thread.Sleep(500);
                length = File.Exists(wav) ? new FileInfo(wav).Length : 0;
                return length > from && length == before;
            }, 10000);
            return length;
        }

        [Fact]
        public void SpeechEngineSaysAndSpellsOnlyWhileEnabled()
        {
            string wav = Path.Combine(TempDir(), "speech.wav");
            // The engine writes to the file named by this variable. It is set before construction
            // and cleared at the end.
            Environment.SetEnvironmentVariable("RCF_SPEECH_OUT", wav);
            using (var tts = new SpeechEngine())
            {
                // Spoken before EnableSpeech, so it should add nothing; the first length measured
                // then holds only the second "mode".
                tts.Say("mode");
                tts.EnableSpeech();
                tts.Say("mode");
                long said = SpeechLength(wav, 0);
                // More than 8000 bytes shows that speech was written, not just a file header.
                Assert.True(said > 8000, "nothing said");
                // The char[] overload spells the word letter by letter. Four spelled letters must
                // add over 1.2 times the byte length of the word spoken once.
                tts.Say("mode".ToCharArray());
                long spelled = SpeechLength(wav, said) - said;
                Assert.True(spelled > said * 1.2, "not spelled: " + said + " then " + spelled);

                // Once speech is disabled, Say adds nothing: after 1.5 s the file is still exactly
                // the sum of the two earlier lengths.
                tts.DisableSpeech();
                tts.Say("mode");
                Thread.Sleep(1500);
                Assert.Equal(said + spelled, new FileInfo(wav).Length);
            }
            Environment.SetEnvironmentVariable("RCF_SPEECH_OUT", null);
        }

        /// <summary>
        /// Records the static CwSideTone events for one test. The constructor subscribes and starts
        /// sidetone generation, and Dispose stops it and unsubscribes. Because the events are
        /// static, an instance must be disposed before the next one is created, or both would
        /// record the same keying. Marks pairs each sent element with how long the key stayed down,
        /// in milliseconds.
        /// </summary>
        private class Keying : IDisposable
        {
            public readonly List<Tuple<string, double>> Marks = new List<Tuple<string, double>>();
            public string Text = "";
            public int KeyOns, Begins, Ends;
            private readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
            private double _on;
            private string _element;

            public Keying()
            {
                CwSideTone.ElementSent += OnElement;
                CwSideTone.KeyOn += OnKeyOn;
                CwSideTone.KeyOff += OnKeyOff;
                CwSideTone.StringDecoded += OnDecoded;
                CwSideTone.BeginPaddle += OnBegin;
                CwSideTone.EndPaddle += OnEnd;
                CwSideTone.BeginSideToneGeneration();
            }

            /// <summary>
            /// ElementSent's sender is the element ("." or "-"). OnKeyOff pairs it with the time
            /// since the last KeyOn, so each element must be announced before its key-off.
            /// </summary>
            private void OnElement(object sender, EventArgs e) { _element = (string)sender; }
            private void OnKeyOn(object sender, EventArgs e) { KeyOns++; _on = _clock.Elapsed.TotalMilliseconds; }
            /// <summary>
            /// Marks is locked because the key-off event can arrive on the sidetone's own thread.
            /// </summary>
            private void OnKeyOff(object sender, EventArgs e) { lock (Marks) Marks.Add(Tuple.Create(_element, _clock.Elapsed.TotalMilliseconds - _on)); }
            /// <summary>
            /// StringDecoded's sender is the decoded text; the tests expect a letter or word
            /// followed by a space.
            /// </summary>
            private void OnDecoded(object sender, EventArgs e) { Text += sender; }
            private void OnBegin(object sender, EventArgs e) { Begins++; }
            private void OnEnd(object sender, EventArgs e) { Ends++; }

            public void Dispose()
            {
                CwSideTone.StopSideToneGeneration();
                CwSideTone.ElementSent -= OnElement;
                CwSideTone.KeyOn -= OnKeyOn;
                CwSideTone.KeyOff -= OnKeyOff;
                CwSideTone.StringDecoded -= OnDecoded;
                CwSideTone.BeginPaddle -= OnBegin;
                CwSideTone.EndPaddle -= OnEnd;
            }
        }

        [Theory]
        [InlineData("L", "...", "S")]
        [InlineData("R", "---", "O")]
        [InlineData("RL", "-.-.", "C")]
        public void PaddlesKeyTimedElementsWhileKeyEnabled(string pads, string elements, string decoded)
        {
            // With KeyEnabled the paddles key the transmitter and KeyOn is raised; the
            // straight-key test turns it off and expects no KeyOn. A weight of 1.05 keys each
            // element 5% longer.
            CwSideTone.KeyEnabled = true;
            CwSideTone.CwWeight = 1.05;
            using (var keying = new Keying())
            {
                // Right, then both from the first element on: they alternate, and the paddle held
                // during the third element is sent fourth.
                foreach (char pad in pads)
                {
                    // Each press waits for the first KeyOn. For "RL" that wait is already met when
                    // L comes, so the left paddle goes down right after the first element has
                    // started.
                    if (pad == 'L') CwSideTone.LeftPad = true; else CwSideTone.RightPad = true;
                    Assert.True(SpinWait.SpinUntil(() => keying.KeyOns > 0, 3000));
                }
                // The paddles are released after the third key-on; the existing comment explains
                // why "C" still gets its fourth element.
                Assert.True(SpinWait.SpinUntil(() => keying.KeyOns == 3, 3000));
                CwSideTone.LeftPad = CwSideTone.RightPad = false;
                Assert.True(SpinWait.SpinUntil(() => keying.Text == decoded + " ", 3000), "decoded " + keying.Text);

                // 20 WPM: a dit is 60 ms, a dah 180 ms, each keyed for its length times the weight.
                Assert.Equal(elements, string.Concat(keying.Marks.Select(m => m.Item1)));
                // A dit is keyed 60 × 1.05 = 63 ms and accepted from 53 to 103 ms; a dah is 189 ms
                // and accepted from 179 to 229 ms.
                Assert.All(keying.Marks, m => Assert.InRange(m.Item2, (m.Item1 == "." ? 60 : 180) * 1.05 - 10, (m.Item1 == "." ? 60 : 180) * 1.05 + 40));
                // Using both paddles in one sequence still makes a single paddle session, with one
                // BeginPaddle and one EndPaddle.
                Assert.Equal(new[] { 1, 1 }, new[] { keying.Begins, keying.Ends });
            }
            CwSideTone.KeyEnabled = false;
        }

        [Fact]
        public void StraightKeyIsDecodedAndSoundsTheSidetoneAtItsFrequency()
        {
            string played = Path.Combine(TempDir(), "sidetone.wav");
            Environment.SetEnvironmentVariable("RCF_SOUND_OUT", played);
            SineWaveOscillator.DeviceNumber = 0;
            CwSideTone.Frequency = 700;
            CwSideTone.KeyEnabled = false;
            using (var keying = new Keying())
            {
                // "CQ" keyed by hand: dits 60 ms and dahs 180 ms, with 60 ms after every element.
                // The space adds 120 ms, making a 180 ms letter gap.
                foreach (char c in "-.-. --.-")
                {
                    if (c != ' ')
                    {
                        CwSideTone.Key = true;
                        Thread.Sleep(c == '.' ? 60 : 180);
                        CwSideTone.Key = false;
                    }
                    Thread.Sleep(c == ' ' ? 120 : 60);
                }
                // The decoder appends a space after the word, so the expected text is "CQ ".
                Assert.True(SpinWait.SpinUntil(() => keying.Text == "CQ ", 3000), "decoded " + keying.Text);
                // With KeyEnabled off, the straight key sounds the sidetone and is decoded but
                // never raises KeyOn.
                Assert.Equal(0, keying.KeyOns);
            }
            var heard = ReadPlayback(played);
            // Goertzel power at 700 Hz must pass a floor and be a hundred times the power at 1000
            // Hz.
            Assert.True(Power(heard, 700) > 1e-3 && Power(heard, 700) > 100 * Power(heard, 1000), "no sidetone at 700 Hz");
            // Frequency is set to 620 afterwards, because the setting is static and shared by
            // later tests.
            CwSideTone.Frequency = 620;
        }
    
        /// <summary>A request as an HRD client sends it, and the answer.</summary>
        private static string Ask(NetworkStream stream, HrdIpServer.EmulateVersion version, string request)
        {
            // The reader is used only in the framed protocol below.
            var reader = new BinaryReader(stream, Encoding.Unicode);
            // Older clients send an ASCII line ending in "\r". The reply is read byte by byte up
            // to "\n" and trimmed.
            if (version == HrdIpServer.EmulateVersion.v44Below)
            {
                var line = Encoding.ASCII.GetBytes(request + "\r");
                stream.Write(line, 0, line.Length);
                var answer = new StringBuilder();
                for (char c; (c = (char)stream.ReadByte()) != '\n';)
                    answer.Append(c);
                return answer.ToString().Trim();
            }
            // Newer clients send a frame: four 32-bit integers in machine byte order (the total
            // size including the 16-byte header, two fixed marker values and 0), then the UTF-16
            // request with a terminating NUL. For example, "get radios" is 11 UTF-16 characters,
            // or 22 bytes, so the size is 38.
            var text = Encoding.Unicode.GetBytes(request + "\0");
            var frame = new[] { 16 + text.Length, 0x1234ABCD, unchecked((int)0xABCD1234), 0 }.SelectMany(BitConverter.GetBytes).Concat(text).ToArray();
            stream.Write(frame, 0, frame.Length);
            // The reply must repeat the same three header values. (size − 16) / 2 characters
            // follow, and trailing NULs are trimmed.
            int size = reader.ReadInt32();
            Assert.Equal(new[] { 0x1234ABCD, unchecked((int)0xABCD1234), 0 }, new[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() });
            return new string(reader.ReadChars((size - 16) / 2)).TrimEnd('\0');
        }

        [Theory]
        [InlineData(HrdIpServer.EmulateVersion.v44Below)]
        [InlineData(HrdIpServer.EmulateVersion.v45Above)]
        public void HrdClientReadsAndSetsTheStationThroughTheRadioClient(HrdIpServer.EmulateVersion version)
        {
            // One free port for the station's data link and one for the HRD server; Start takes a
            // third.
            int dataPort = FreePort(), port = FreePort();
            using (var station = new StationServer("user", "pass"))
            {
                Assert.True(station.Start(dataPort, FreePort()));
                var client = new RadioClient();
                var open = new ManualResetEventSlim();
                // The login is sent once the station identifies itself, with the password hashed
                // by md5.
                client.ServerID += (s, e) => client.Login("user", RalsaRex.API.md5("pass"));
                client.RadioOpen += (s, e) => open.Set();
                Assert.True(client.Connect("127.0.0.1", dataPort));
                // RadioOpen means the radio is ready; every HRD request below goes through this
                // client.
                Assert.True(open.Wait(5000));

                var errors = new System.Collections.Concurrent.BlockingCollection<string>();
                var server = new HrdIpServer(client, version);
                // The Error event's sender is the message text, queued so the test can wait for
                // it.
                server.Error += (s, e) => errors.Add((string)s);
                server.Start(port);
                using (var tcp = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 5000 })
                {
                    Func<string, string> ask = request => Ask(tcp.GetStream(), version, request);
                    // "[1]" addresses radio 1, listed as "1:K3". The answers are the station's
                    // starting state: 14074000 Hz, USB, a speed of 20 and the Test button off.
                    Assert.Equal(new[] { "1:K3", "14074000", "Mode: USB", "LSB,USB,CW,FM,AM,DATA,CW-R,DATA-R", "20", "0" },
                        new[] { "get radios", "[1] get frequency", "[1] get dropdown-text {Mode}", "[1] get dropdown-list {Mode}", "[1] get slider-pos K3 CW~Speed", "[1] get button-select Test" }.Select(ask));

                    // Each set command answers "OK" at once. The change reaches the station later,
                    // so the next assertion polls until all four values read back.
                    Assert.All(new[] { "[1] set frequency-hz 7030000", "[1] set dropdown Mode CW 2", "[1] set slider-pos K3 CW~Speed 25", "[1] set button-select Test 1" }, r => Assert.Equal("OK", ask(r)));
                    Assert.True(SpinWait.SpinUntil(() => ask("[1] get frequency") == "7030000" && ask("[1] get dropdown-text {Mode}") == "Mode: CW"
                        && ask("[1] get slider-pos K3 CW~Speed") == "25" && ask("[1] get button-select Test") == "1", 5000));

                    // An unknown request answers "ERROR" and also raises Error with a message that
                    // contains the request.
                    Assert.Equal("ERROR", ask("[1] get nothing"));
                    string error;
                    Assert.True(errors.TryTake(out error, 5000));
                    Assert.Contains("get nothing", error);
                }
                // The HRD server is disposed before the radio client disconnects.
                server.Dispose();
                client.Disconnect();
            }
            // Disposed, the server has freed its port.
            var listener = new TcpListener(IPAddress.Any, port);
            // Start throws if the port is still bound, so this proves Dispose released it.
            listener.Start();
            listener.Stop();
        }
    }
}
