/*
 * Runs RadioClient and VoipClient against an in-process StationServer listening on two free
 * loopback ports, one for data and one for voice. Each test calls StartStation, which stores both
 * ports in instance fields that the test then connects to, and disposes the station with using.
 * Log hooks a client's events into a queue, and Expect waits on that queue in order. Login is
 * started from the ServerID event, so nothing more happens until the station identifies itself.
 * After RadioOpen, the client's state holds the radio that the assertions read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IXVALIN;
using ObviTix;
using Station;
using Xunit;

namespace RCFgui_Test.Tests
{
    /// <summary>
    /// RadioClient against the station stand-in (stubs/Station) run in-process on free ports. The
    /// station's VoipServer opens the sound stand-in's device 0, hence the shared collection.
    /// </summary>
    [Collection("Sound stand-in")]
    public class RadioClientTests
    {
        /// <summary>
        /// Password hash sent by every login. It comes from the same password the station is built
        /// with, so those logins succeed.
        /// </summary>
        private static readonly string Md5 = RalsaRex.API.md5("pass");
        /// <summary>
        /// Written by StartStation. xUnit builds a new instance for each test, so each test reads
        /// only its own station's ports.
        /// </summary>
        private int _dataPort, _voipPort;

        private StationServer StartStation()
        {
            // Both ports are chosen before Start, and a false return from Start fails the test
            // here rather than at the first Connect.
            _dataPort = FreePort();
            _voipPort = FreePort();
            StationServer station = new StationServer("user", "pass");
            Assert.True(station.Start(_dataPort, _voipPort));
            return station;
        }

        private static int FreePort()
        {
            // Port 0 makes the OS choose an unused port. The listener is stopped so the station
            // can bind that port afterwards.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The client's events in arrival order; value events also carry what the client's state
        /// held while the handler ran.
        /// </summary>
        private static BlockingCollection<string> Log(RadioClient c)
        {
            // Value events log both the event's data and what the matching getter returns inside
            // the handler. "Frequency 7030000 7030000" therefore shows that the client's state
            // already held the new value when the event was raised.
            var log = new BlockingCollection<string>();
            c.Connected += (s, e) => log.Add("Connected");
            c.Disconnected += (s, e) => log.Add("Disconnected");
            c.ValidLogin += (s, e) => log.Add("ValidLogin");
            c.InvalidLogin += (s, e) => log.Add("InvalidLogin");
            c.RadioOpen += (s, e) => log.Add("RadioOpen");
            c.Frequency += (s, e) => log.Add("Frequency " + e.Data + " " + c.GetFrequency());
            c.Band += (s, e) => log.Add("Band " + e.Data + " " + c.GetBand());
            c.Button += (s, e) => log.Add("Button " + e.Item + " " + e.Data + " " + c.GetButton(e.Item));
            c.Dropdown += (s, e) => log.Add("Dropdown " + e.Item + " " + e.Data + " " + c.GetDropdown(e.Item));
            c.Slider += (s, e) => log.Add("Slider " + e.Item + " " + e.Data + " " + c.GetSlider(e.Item));
            // Message reads the RadioState.message entry directly, since the logged value comes
            // from the state rather than a getter.
            c.Message += (s, e) => log.Add("Message " + e.Item + " " + e.Data + " " + c.RadioState.message[e.Item]);
            c.AmpButton += (s, e) => log.Add("AmpButton " + e.Item + " " + e.Data);
            c.SwitchButton += (s, e) => log.Add("SwitchButton " + e.Item + " " + e.Data);
            c.Chat += (s, e) => log.Add("Chat " + e.Item + " " + e.Data);
            c.MemTotal += (s, e) => log.Add("MemTotal " + e.Data);
            // Only element 2 of e.Item, as split by Protocol.ElementAt, is logged. The memory test
            // matches that element against frequencies in Hz.
            c.Mem += (s, e) => log.Add("Mem " + Protocol.ElementAt(e.Item, 2));
            c.K3_REMOTE_CMD += (s, e) => log.Add("K3 " + e.Data);
            return log;
        }

        /// <summary>
        /// Waits for the entry and returns the entries before it.
        /// </summary>
        private static List<string> Expect(BlockingCollection<string> log, string entry)
        {
            // Each TryTake waits up to 5 s for the next entry. Entries before the match are
            // consumed and returned, so a later Expect starts after the match. For example, with
            // A, B, C queued, Expect "B" returns [A] and leaves C.
            var skipped = new List<string>();
            string next;
            while (log.TryTake(out next, 5000))
            {
                if (next == entry)
                    return skipped;
                skipped.Add(next);
            }
            // The failure message lists every entry skipped, so a timeout shows what arrived
            // instead.
            throw new Xunit.Sdk.XunitException("no \"" + entry + "\" after " + string.Join(" | ", skipped));
        }

        [Fact]
        public void ClientLogsInGetsTheRadioAndItsSettersComeBackFromTheStationToEveryClient()
        {
            using (StartStation())
            {
                RadioClient client = new RadioClient(), other = new RadioClient();
                var log = Log(client);
                var otherLog = Log(other);
                // As MainForm does: log in when the station shows its ID.
                client.ServerID += (s, e) => client.Login("user", Md5);
                other.ServerID += (s, e) => other.Login("user", Md5);
                Assert.True(client.Connect("127.0.0.1", _dataPort));
                Assert.True(other.Connect("127.0.0.1", _dataPort));
                // Both clients must reach RadioOpen before any state is read or any setter is
                // used.
                Expect(log, "RadioOpen");
                Expect(otherLog, "RadioOpen");

                RadioState state = client.RadioState;
                // The station's starting radio: K3 on 14074000 Hz in band 20, with buttons TX, TXd
                // and Test, TXd off, mode USB and CW speed 20.
                Assert.Equal(new[] { "K3", "14074000", "20", "TX,TXd,Test", "0", "USB", "20" }, new[] { state.radio, client.GetFrequency(), client.GetBand(), client.GetButtons(), state.button["TXd"], client.GetDropdown("Mode"), client.GetSlider("CW Speed") });
                // Items are matched whole: "CW-R" is in the Mode list, but the prefix "CW-" is
                // not.
                Assert.True(state.HasDropdownItem("Mode", "CW-R") && !state.HasDropdownItem("Mode", "CW-"));
                Assert.Equal(2, state.GetKeyByDropdownList("Mode", "CW"));
                Assert.True(state.HasSliderValue("CW Speed", "50") && !state.HasSliderValue("CW Speed", "51"));

                // The station refuses 99; the client's state only follows what comes back.
                client.SetSlider("CW Speed", "99");
                // Read right after the setter, the value is still 20, which shows that SetSlider
                // does not write the local state itself.
                Assert.Equal("20", client.GetSlider("CW Speed"));
                client.SetSlider("CW Speed", "25");
                // The entries skipped before the reply to 25 must hold no reply to 99, because the
                // station sent none.
                Assert.DoesNotContain("Slider CW Speed 99 99", Expect(log, "Slider CW Speed 25 25"));
                client.SetFrequency("7030000");
                Expect(log, "Frequency 7030000 7030000");
                // The frequency move to 7030000 is followed by a band change to 40.
                Expect(log, "Band 40 40");
                client.SetButton("Test", "1");
                Expect(log, "Button Test 1 1");
                client.SetDropdown("Mode", "CW");
                Expect(log, "Dropdown Mode CW CW");
                client.SetMessage("CW", "CQ TEST");
                Expect(log, "Message CW CQ TEST CQ TEST");
                client.SetAmpButton("OPER", "1");
                Expect(log, "AmpButton OPER 1");
                client.SetSwitchButton("Dipole", "1");
                // Turning Dipole on first reports Beam off, so the station switches the other
                // switch off before the new one.
                Expect(log, "SwitchButton Beam 0");
                Expect(log, "SwitchButton Dipole 1");

                // The other client saw every change, and gets the chat.
                Expect(otherLog, "Frequency 7030000 7030000");
                Expect(otherLog, "SwitchButton Dipole 1");
                client.SendChat("hello :: all");
                // The chat arrives with the sender's user name, and the " :: " inside the text
                // survives intact.
                Expect(otherLog, "Chat user hello :: all");
                Assert.Equal("CW", other.GetDropdown("Mode"));

                client.Disconnect();
                other.Disconnect();
            }
        }

        [Fact]
        public void MemoriesComeInPagesAndK3TextIsAnswered()
        {
            using (StartStation())
            {
                RadioClient client = new RadioClient();
                var log = Log(client);
                client.ServerID += (s, e) => client.Login("user", Md5);
                Assert.True(client.Connect("127.0.0.1", _dataPort));
                Expect(log, "RadioOpen");

                client.RequestMemories(50, 50);
                Expect(log, "MemTotal 60");
                Expect(log, "Mem 14250000");
                for (int i = 1; i < 10; i++)
                    Expect(log, "Mem " + (14250000 + i * 5000));

                client.SendK3TermCmd("FA;");
                Expect(log, "K3 FA00014074000;");
                client.Disconnect();
            }
        }

        [Fact]
        public void WrongPasswordGivesInvalidLoginAndTheStationClosesTheLinkOnce()
        {
            using (StartStation())
            {
                RadioClient client = new RadioClient();
                var log = Log(client);
                // No ServerID handler is attached here, so the wrong hash is sent directly after
                // Connect.
                Assert.True(client.Connect("127.0.0.1", _dataPort));
                client.Login("user", RalsaRex.API.md5("wrong"));
                // Only Connected comes before InvalidLogin: there is no ValidLogin and no
                // RadioOpen.
                Assert.Equal(new[] { "Connected" }, Expect(log, "InvalidLogin"));
                // The station drops the link after refusing the login. The client raises
                // Disconnected and reports itself not connected.
                Expect(log, "Disconnected");
                Assert.False(client.IsConnected);
                client.Disconnect();

                // Reused for a new session, as MainApp does.
                Assert.True(client.Connect("127.0.0.1", _dataPort));
                // The reconnect's Connected has nothing before it, so the Disconnect call after
                // the station's close raised no second Disconnected.
                Assert.Empty(Expect(log, "Connected"));
                client.Disconnect();
                // The second Disconnect must add nothing. The 300 ms wait and the empty log check
                // that no late event arrives either.
                client.Disconnect();
                Assert.Empty(Expect(log, "Disconnected"));
                Thread.Sleep(300);
                Assert.Empty(log);

                // With no listener on the new port, Connect returns false and the client stays
                // disconnected.
                Assert.False(client.Connect("127.0.0.1", FreePort()));
                Assert.False(client.IsConnected);
            }
        }

        [Fact]
        public void VoipClientHearsTheStationAndGetsTheTalkWithTX()
        {
            // A fresh temporary directory holds this test's WAV files, so runs do not share them.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "station" + Guid.NewGuid().ToString("N"))).FullName;
            string stationIn = Path.Combine(dir, "station-in.wav"), clientIn = Path.Combine(dir, "client-in.wav"), clientOut = Path.Combine(dir, "client-out.wav");
            ObviTixTests.WriteWav(stationIn, ObviTixTests.Tone(440, 8000));
            ObviTixTests.WriteWav(clientIn, ObviTixTests.Tone(1000, 8000));
            // Set before StartStation, so the station's VoipServer finds these files when it opens
            // device 0. The ';' separates the station's entry (a 440 Hz tone) from the client's (a
            // 1000 Hz tone).
            Environment.SetEnvironmentVariable("RCF_SOUND_IN", stationIn + ";" + clientIn);
            // clientOut records what the VoIP client plays, which the check below reads back.
            Environment.SetEnvironmentVariable("RCF_SOUND_OUT", Path.Combine(dir, "station-out.wav") + ";" + clientOut);

            var ptt = new BlockingCollection<bool>();
            using (StartStation())
            using (VoipClient voip = new VoipClient(VoipAudioDevice.WaveDeviceType.WaveFunc))
            {
                // The VoIP client takes device 1 for both input and output, leaving device 0 to
                // the station.
                voip.SetDevices("Sound stand-in 1", "Sound stand-in 1");
                voip.Username = "user";
                voip.Password = Md5;
                voip.PTT += (s, e) => ptt.Add(e.PTT);
                Assert.True(voip.Connect("127.0.0.1", _voipPort));
                // Polls the client's playback for up to 10 s until its power at 440 Hz passes
                // 1e-3, meaning the station's tone reached the client.
                Assert.True(SpinWait.SpinUntil(() => ObviTixTests.Power(ObviTixTests.ReadPlayback(clientOut), 440) > 1e-3, 10000), "client heard nothing");

                RadioClient client = new RadioClient();
                var log = Log(client);
                client.ServerID += (s, e) => client.Login("user", Md5);
                Assert.True(client.Connect("127.0.0.1", _dataPort));
                Expect(log, "RadioOpen");
                // TX set on the data link must come back to the VoIP client as a PTT event whose
                // first value is true.
                client.SetButton("TX", "1");
                bool talk;
                Assert.True(ptt.TryTake(out talk, 5000) && talk, "no talk");
                client.Disconnect();
                voip.Disconnect();
            }
            // Runs finalizers of objects this test left behind before it returns.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
