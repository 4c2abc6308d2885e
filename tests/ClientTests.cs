/*
 * Runs the client end to end against a StationServer on loopback. Each test calls Prepare for free
 * ports, a test tone and a wiped user data folder with a login, then starts the station. On the UI
 * thread it builds a MainApp, runs its form from an rcforb link and pumps it with Application.Run.
 * A 200 ms WinForms timer polls the client, drives the next step and closes the form once the goal
 * or a deadline is reached, which ends Application.Run. Results go into locals inside the loop and
 * are asserted after it returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AxShockwaveFlashObjects;
using IXVALIN;
using NAudio.Gui;
using Station;
using Xunit;

namespace RCFgui_Test.Tests
{
    /// <summary>
    /// The client as Program.Main starts it: MainApp.Run builds the main form from the command
    /// line, here a link to the station stand-in, with a saved login.
    /// </summary>
    [Collection("UserData")]
    public class ClientTests
    {
        public ClientTests(DatabaseFixture fixture)
        {
        }

        /// <summary>
        /// Depth-first walk that yields every descendant of type T but not parent itself; a match
        /// comes before its own children, and matches are searched as well.
        /// </summary>
        private static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T)
                    yield return (T)c;
                foreach (T inner in All<T>(c))
                    yield return inner;
            }
        }

        /// <summary>
        /// Free ports for the station, a 440 Hz tone for its audio, and an empty user data folder
        /// (other tests leave settings there) but for the saved login and the VoIP devices. Returns
        /// the ports and the file of what the client plays.
        /// </summary>
        private static int[] Prepare(string login, out string heard)
        {
            // Listening on port 0 makes the system pick a free port; the listener is stopped at
            // once so the station can bind it. ports[0] is the data port and ports[1] the VoIP
            // port, as the links show.
            int[] ports = new int[2];
            for (int i = 0; i < 2; i++)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                ports[i] = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }
            // A fresh folder per call, named with a 32-digit GUID, keeps the sound files of
            // different tests apart.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "client" + Guid.NewGuid().ToString("N"))).FullName;
            string tone = Path.Combine(dir, "station-in.wav");
            heard = Path.Combine(dir, "client-out.wav");
            ObviTixTests.WriteWav(tone, ObviTixTests.Tone(440, 8000));
            Environment.SetEnvironmentVariable("RCF_SOUND_IN", tone);
            // Two paths separated by ';'; the second is the one read back later as the client's
            // playback.
            Environment.SetEnvironmentVariable("RCF_SOUND_OUT", Path.Combine(dir, "station-out.wav") + ";" + heard);
            // Directory.Delete throws if the folder is missing, so this needs it to exist already;
            // recreating it leaves it empty apart from the two files written next.
            Directory.Delete(Path.GetDirectoryName(MainApp.LoginFile), true);
            Directory.CreateDirectory(Path.GetDirectoryName(MainApp.LoginFile));
            // Login text is "user,password", matched against the credentials given to
            // StationServer; "user,wrong" makes the station refuse it.
            File.WriteAllText(MainApp.LoginFile, login);
            File.WriteAllText(MainApp.VoipDevicesFile, "Sound stand-in 1,Sound stand-in 0,100,100,false");
            // The layouts and the database script are read from the current directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            return ports;
        }

        [Fact]
        public void StartsFromALinkConnectsLogsInAndRunsTheRadioPanelAndVoip()
        {
            string heard;
            int[] ports = Prepare("user,pass", out heard);
            List<string> calls = null;
            bool connected = false;
            string titles = "";
            Exception error = null;
            // Invalidated may fire on any thread, hence a concurrent bag; each entry records
            // whether that repaint ran on the UI thread.
            var meterThreads = new System.Collections.Concurrent.ConcurrentBag<bool>();
            using (StationServer station = new StationServer("user", "pass"))
            {
                // The station must be listening before app.Run, which connects straight from the
                // link.
                Assert.True(station.Start(ports[0], ports[1]));
                DialogTests.OnUiThread(() =>
                {
                    using (MainApp app = new MainApp())
                    {
                        Form form = app.Run(new[] { "rcforb://localhost:" + ports[0] + "," + ports[1] });
                        // The deadline makes a stuck step end the test by closing the form instead
                        // of leaving Application.Run waiting.
                        DateTime end = DateTime.Now.AddSeconds(25);
                        bool edited = false;
                        // The level meter moves with the audio, on the UI thread only.
                        Thread uiThread = Thread.CurrentThread;
                        // Meters are hooked once, at start; a meter created later is not watched.
                        foreach (VolumeMeter meter in All<VolumeMeter>(form))
                            meter.Invalidated += (sender, e) => meterThreads.Add(Thread.CurrentThread == uiThread);
                        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                        timer.Tick += (sender, e) =>
                        {
                            // Null until a FlashRadioControlWindow holds a Flash panel; calls then
                            // stays empty.
                            AxShockwaveFlash panel = All<AxShockwaveFlash>(form).FirstOrDefault(p => p.FindForm() is FlashRadioControlWindow);
                            // The panel's one ListBox is read as its record of calls; Single
                            // throws if there is not exactly one.
                            calls = panel == null ? new List<string>() : All<ListBox>(panel).Single().Items.Cast<string>().ToList();
                            // A panel edit goes to the station, and its echo comes back to the panel.
                            if (!edited && calls.Contains("SetFrequency: 14074000"))
                            {
                                edited = true;
                                panel.RaiseFlashCall("OnFrequency", new ArrayList { "7074000" });
                            }
                            // Success needs both the station's echo of 7074000 and the 440 Hz tone
                            // in the client's playback with power above 1e-3; otherwise the
                            // deadline ends the loop.
                            if ((calls.Contains("SetFrequency: 7074000") && ObviTixTests.Power(ObviTixTests.ReadPlayback(heard), 440) > 1e-3) || DateTime.Now > end)
                            {
                                timer.Stop();
                                // Read before Close, since the form and app are torn down once
                                // Application.Run returns and the using block ends.
                                connected = app.RadioClient.IsConnected;
                                titles = All<AmpControlWindow>(form).Single().Text + "|" + All<AntennaSwitchWindow>(form).Single().Text;
                                form.Close();
                            }
                        };
                        timer.Start();
                        // Disconnect and exit end cleanly.
                        Application.ThreadException += (sender, e) => error = e.Exception;
                        Application.Run(form);
                    }
                });
            }
            Assert.True(connected);
            // The amp and the antenna switch windows show the station's, though auto-hidden.
            Assert.Equal("Amp (Amp)|Switch (Antennas)", titles);
            Assert.Null(error);
            // The station's radio name reached the panel, showing the data link carried its state.
            Assert.Contains("SetRadioName: K3", calls);
            Assert.Contains("SetFrequency: 7074000", calls);
            Assert.True(ObviTixTests.Power(ObviTixTests.ReadPlayback(heard), 440) > 1e-3, "no station audio");
            // NotEmpty proves the meters moved at all; DoesNotContain(false) that every repaint
            // was on the UI thread.
            Assert.NotEmpty(meterThreads);
            Assert.DoesNotContain(false, meterThreads);
            // These files are written by the client itself, as the data folder was emptied in
            // Prepare.
            Assert.True(File.Exists(MainApp.SkinFolder + "skin.xml"), "skin");
            Assert.True(File.Exists(MainApp.LayoutFolder + "Default.xml"), "layout");
            Assert.True(File.Exists(MainApp.DatabaseFile), "db");
        }

        [Fact]
        public void RemoteHeadIsWrittenTheStationsChangesDuringItsSync()
        {
            string played, heard = "";
            int[] ports = Prepare("user,pass", out played);
            using (Pty head = new Pty())
            using (StationServer station = new StationServer("user", "pass"))
            {
                // Written before app.Run so the client opens the head when it starts; head.Slave
                // is the port it opens.
                File.WriteAllText(MainApp.RemoteHeadFile, "<RemoteHead><EnableRemoteHead>True</EnableRemoteHead><SerialPort>" + head.Slave + "</SerialPort><SerialRate>38400</SerialRate></RemoteHead>");
                Assert.True(station.Start(ports[0], ports[1]));
                DialogTests.OnUiThread(() =>
                {
                    using (MainApp app = new MainApp())
                    {
                        // A VoIP port of 13 skips VoIP.
                        Form form = app.Run(new[] { "rcforb://localhost:" + ports[0] + ",13" });
                        DateTime end = DateTime.Now.AddSeconds(25);
                        Task<string> reading = null;
                        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                        timer.Tick += (sender, e) =>
                        {
                            // The head is open and the station's state is in, inside the five
                            // seconds of the head's sync: the station changes.
                            if (reading == null && app.RemoteHead != null && app.RemoteHead.IsConnected && app.RadioClient.GetFrequency() == "14074000")
                            {
                                // Started before the changes so nothing the client writes to the
                                // head is missed, and run on a task so the UI timer keeps ticking.
                                reading = Task.Run(() => head.Receive("MD3;"));
                                // The head should receive the frequency as FA with eleven digits
                                // of Hz, 7074000 becoming FA00007074000;, and the CW mode as MD3;.
                                app.RadioClient.SetFrequency("7074000");
                                app.RadioClient.SetDropdown("Mode", "CW");
                            }
                            if ((reading != null && reading.IsCompleted) || DateTime.Now > end)
                            {
                                timer.Stop();
                                heard = reading == null ? "" : reading.Result;
                                form.Close();
                            }
                        };
                        timer.Start();
                        Application.Run(form);
                    }
                });
            }
            File.Delete(MainApp.RemoteHeadFile);
            Assert.Contains("FA00007074000;", heard);
            Assert.Contains("MD3;", heard);
        }

        /// <summary>
        /// A paddle without external PTT: the station's mode and Test button changes switch the
        /// keyer, and the connection stays.
        /// </summary>
        [Fact]
        public void PaddleWithoutExternalPttFollowsTheModeAndTestButton()
        {
            string played;
            int[] ports = Prepare("user,pass", out played);
            string keyer = "";
            bool connected = false;
            using (Pty pad = new Pty())
            using (StationServer station = new StationServer("user", "pass"))
            {
                File.WriteAllText(MainApp.ExternalPADFile, "<Radio><EnableExternalPAD>True</EnableExternalPAD><SerialPort>" + pad.Slave + "</SerialPort></Radio>");
                Assert.True(station.Start(ports[0], ports[1]));
                DialogTests.OnUiThread(() =>
                {
                    using (MainApp app = new MainApp())
                    {
                        Form form = app.Run(new[] { "rcforb://localhost:" + ports[0] + ",13" });
                        // DateTime.MaxValue marks a port not yet open; it is never below Now minus
                        // one second, so the mode change waits.
                        DateTime end = DateTime.Now.AddSeconds(25), opened = DateTime.MaxValue;
                        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                        timer.Tick += (sender, e) =>
                        {
                            // The paddle's handlers follow its port's opening on the same thread.
                            if (opened == DateTime.MaxValue && app.ExternalPAD != null && app.ExternalPAD.IsOpen)
                                opened = DateTime.Now;
                            // The mode switches to CW only a second after the port opened.
                            if (keyer == "" && opened < DateTime.Now.AddSeconds(-1))
                            {
                                // keyer records each step as it happens, so the steps run in order
                                // and a timeout shows how far the test got in the Equal below.
                                keyer = "CW:";
                                app.RadioClient.SetDropdown("Mode", "CW");
                            }
                            if (keyer == "CW:" && CwSideTone.KeyEnabled)
                            {
                                keyer += "on,Test:";
                                // After Test is pressed the keyer is expected to turn off, adding
                                // "off".
                                app.RadioClient.SetButton("Test", "1");
                            }
                            if (keyer.EndsWith("Test:") && !CwSideTone.KeyEnabled)
                                keyer += "off";
                            // Reaching "off" gives "CW:on,Test:off"; the deadline stops the loop
                            // otherwise.
                            if (keyer.EndsWith("off") || DateTime.Now > end)
                            {
                                timer.Stop();
                                // Checked at the end so the mode and Test changes are shown not to
                                // have dropped the connection.
                                connected = app.RadioClient.IsConnected;
                                form.Close();
                            }
                        };
                        timer.Start();
                        Application.Run(form);
                    }
                });
            }
            File.Delete(MainApp.ExternalPADFile);
            Assert.Equal("CW:on,Test:off", keyer);
            Assert.True(connected);
        }

        /// <summary>
        /// The station refuses the saved login and ends the data link at once, before the radio
        /// window has subscribed to its end: the message, then the whole connection closes.
        /// </summary>
        [Fact]
        public void ARefusedLoginShowsTheMessageThenClosesTheWholeConnection()
        {
            string heard;
            // "wrong" differs from the station's "pass", so the login is refused.
            int[] ports = Prepare("user,wrong", out heard);
            string message = null, title = null;
            bool voipWasConnected = false, closed = false;
            using (StationServer station = new StationServer("user", "pass"))
            {
                Assert.True(station.Start(ports[0], ports[1]));
                DialogTests.OnUiThread(() =>
                {
                    using (MainApp app = new MainApp())
                    {
                        Form form = app.Run(new[] { "rcforb://localhost:" + ports[0] + "," + ports[1] });
                        DateTime end = DateTime.Now.AddSeconds(20);
                        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                        timer.Tick += (sender, e) =>
                        {
                            // The message dialog is looked up among all open forms, not among the
                            // main form's children.
                            SystemMessageDialog dlg = Application.OpenForms.OfType<SystemMessageDialog>().FirstOrDefault();
                            // The user reads the message while VoIP connects.
                            if (dlg != null && dlg.Visible && app.VoipClient.IsConnected)
                            {
                                message = All<Label>(dlg).Single().Text;
                                voipWasConnected = true;
                                dlg.Close();
                            }
                            // Recomputed on each tick; true only after the message was read, with
                            // both links down and no radio window left in the form.
                            closed = message != null && !app.RadioClient.IsConnected && !app.VoipClient.IsConnected && !All<FlashRadioControlWindow>(form).Any();
                            if (closed || DateTime.Now > end)
                            {
                                timer.Stop();
                                // The main form's title once the connection has closed, compared
                                // below with the client's title.
                                title = form.Text;
                                form.Close();
                            }
                        };
                        timer.Start();
                        Application.Run(form);
                    }
                });
            }
            Assert.Equal("Invalid Username and/or Password.", message);
            Assert.True(voipWasConnected);
            Assert.True(closed, "still connected");
            Assert.Equal("RCForb (Online Remote Base) by RadioLink.example", title);
        }
    }
}
