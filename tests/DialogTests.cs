/*
 * Drives the application's dialogs on real WinForms threads and checks that what each one saves is
 * what MainApp, the settings database or a device object later reads. OnUiThread runs a body on
 * its own STA thread and rethrows its failure on the test thread. Drive builds on it: it shows a
 * form non-modally and lets the test set controls by name through Ctl and press the accept button
 * through Ok. Dialogs that block, such as modal ones, ones pumped by Application.Run or ones shown
 * from a worker, are instead driven from a WinForms timer or a second thread while the message
 * loop runs. Every test shares the collection's DatabaseFixture.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using IXVALIN;
using ObviTix;
using RCFgui_Test.Dialogs;
using Xunit;

namespace RCFgui_Test.Tests
{
    /// <summary>
    /// MainApp fixes its file paths when first touched, so every test that touches it shares one
    /// user data folder: the DatabaseFixture's.
    /// </summary>
    [CollectionDefinition("UserData")]
    public class UserDataCollection : ICollectionFixture<DatabaseFixture>
    {
    }

    /// <summary>
    /// Joining the collection gives the constructor the shared DatabaseFixture, and xUnit does not
    /// run these tests at the same time as DatabaseTests.
    /// </summary>
    [Collection("UserData")]
    public class DialogTests
    {
        private readonly DatabaseFixture _f;

        public DialogTests(DatabaseFixture fixture)
        {
            _f = fixture;
            // The skin tests write into this folder, so it has to exist before any of them run.
            Directory.CreateDirectory(MainApp.SkinFolder);
        }

        /// <summary>Runs body on a thread of its own, as a UI thread, and waits for it.</summary>
        internal static void OnUiThread(Action body)
        {
            // An unhandled exception on this thread would end the process instead of failing the
            // test. It is caught here and rethrown on the test thread as the inner exception.
            Exception error = null;
            Thread t = new Thread(() => { try { body(); } catch (Exception e) { error = e; } });
            // WinForms expects its UI threads to be single-threaded apartments.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // A dialog that never closes fails the test after 30 s instead of hanging the run.
            Assert.True(t.Join(30000), "UI thread hung");
            if (error != null) throw new Exception("On the UI thread", error);
        }

        /// <summary>Shows a dialog non-modally, lets act drive it, and closes it.</summary>
        internal static void Drive<T>(Func<T> make, Action<T> act) where T : Form
        {
            OnUiThread(() =>
            {
                using (T dlg = make())
                {
                    // Show, not ShowDialog, returns at once, so act runs on this same thread.
                    // Property sets and clicks fire their handlers synchronously without a message
                    // loop.
                    dlg.Show();
                    act(dlg);
                    dlg.Close();
                }
            });
        }

        internal static T Ctl<T>(Control parent, string name) where T : Control
        {
            // The search covers nested containers. Single throws unless exactly one control has
            // that name.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// PerformClick runs the accept button's handler synchronously, and the DialogResult it
        /// leaves on the form is returned. Callers use this to tell OK apart from other outcomes
        /// such as Ignore.
        /// </summary>
        internal static DialogResult Ok(Form dlg)
        {
            ((Button)dlg.AcceptButton).PerformClick();
            return dlg.DialogResult;
        }

        /// <summary>
        /// The second row feeds an empty delay and a non-numeric gain. The expected reads of 1000
        /// and 0.5 are the values used in place of input that can't be parsed.
        /// </summary>
        [Theory]
        [InlineData("750", "0.4", 750, 0.4f)]
        [InlineData("", "loud", 1000, 0.5f)]
        public void VoxDialogSavesWhatMainAppReadsAndSetsTheDevice(string delay, string gain, int readDelay, float readGain)
        {
            VoipAudioDevice device = new VoipAudioDevice();
            Drive(() => new VOXDialog(device), dlg =>
            {
                // The dialog opens showing the device's current delay.
                Assert.Equal(device.VoiceDelay.ToString(), Ctl<TextBox>(dlg, "delay").Text);
                Ctl<CheckBox>(dlg, "enabled").Checked = true;
                Ctl<TextBox>(dlg, "delay").Text = delay;
                Ctl<TextBox>(dlg, "gain").Text = gain;
                Assert.Equal(DialogResult.OK, Ok(dlg));
            });
            // MainApp's static properties must return what the dialog saved. The checks below also
            // show the dialog applied the same values to the device itself.
            Assert.True(MainApp.VoxEnabled);
            Assert.Equal(readDelay, MainApp.VoxDelay);
            Assert.Equal(readGain, MainApp.VoxGain);
            Assert.True(device.VoiceDetection);
            Assert.Equal(readDelay, device.VoiceDelay);
            Assert.Equal(readGain, device.VoiceGain);
        }

        /// <summary>
        /// With "port" as the port and index 0, MainApp reads 7809 and v44Below. With 8000 and
        /// index 1, it reads 8000 and v45Above.
        /// </summary>
        [Theory]
        [InlineData("8000", 1, 8000, "v45Above")]
        [InlineData("port", 0, 7809, "v44Below")]
        public void IpServerDialogSavesWhatMainAppReads(string port, int version, int readPort, string readVersion)
        {
            Drive(() => new IpServerDialog(), dlg =>
            {
                Ctl<CheckBox>(dlg, "enabled").Checked = true;
                Ctl<TextBox>(dlg, "port").Text = port;
                Ctl<ComboBox>(dlg, "version").SelectedIndex = version;
                Ok(dlg);
            });
            Assert.True(MainApp.IpServerEnabled);
            Assert.Equal(readPort, MainApp.IpServerPort);
            // IpServerVersion is an instance property, so a fresh MainApp is made, and the enum is
            // compared by its name.
            Assert.Equal(readVersion, new MainApp().IpServerVersion.ToString());
            // Reopening shows the value as read, not as typed: in the second row the port box
            // shows "7809".
            Drive(() => new IpServerDialog(), dlg =>
            {
                Assert.Equal(readPort.ToString(), Ctl<TextBox>(dlg, "port").Text);
                Assert.Equal(version, Ctl<ComboBox>(dlg, "version").SelectedIndex);
            });
        }

        /// <summary>The keys MainApp.cs:273-443 read, through the XmlDoc and RadioConfig it reads them with.</summary>
        [Fact]
        public void ControlDeviceDialogSavesTheHeadPttAndPaddleFilesMainAppReads()
        {
            // The PTT file is seeded with only a pin, and the dialog must show that pin. padLeft
            // is expected at DCD before the test changes anything.
            File.WriteAllText(MainApp.ExternalPTTFile, "<Radio><SerialPin>DSR</SerialPin></Radio>");
            Drive(() => new ControlDeviceDialog(), dlg =>
            {
                Assert.Equal("DSR", Ctl<ComboBox>(dlg, "pttPin").SelectedItem);
                Assert.Equal("DCD", Ctl<ComboBox>(dlg, "padLeft").SelectedItem);
                Ctl<CheckBox>(dlg, "headEnabled").Checked = true;
                // Port names are set through Text, since they need not be items in the list.
                Ctl<ComboBox>(dlg, "headPort").Text = "/dev/pts/7";
                Ctl<ComboBox>(dlg, "headRate").SelectedItem = "9600";
                Ctl<CheckBox>(dlg, "pttEnabled").Checked = true;
                Ctl<ComboBox>(dlg, "pttPort").Text = "/dev/ttyS0";
                Ctl<ComboBox>(dlg, "pttPin").SelectedItem = "DCD";
                Ctl<CheckBox>(dlg, "padRts").Checked = true;
                Ctl<ComboBox>(dlg, "padPort").Text = "/dev/ttyUSB0";
                Ctl<ComboBox>(dlg, "padRight").SelectedItem = "CTS";
                Ok(dlg);
            });
            // The remote head file is read back through RadioConfig, and the other two files
            // through XmlDoc.
            RadioConfig head = new RadioConfig(MainApp.RemoteHeadFile);
            Assert.True(head.GetBool("EnableRemoteHead"));
            Assert.Equal("/dev/pts/7", head.SerialPort);
            Assert.Equal(9600, head.SerialBaudRate);
            XmlDoc ptt = new XmlDoc(MainApp.ExternalPTTFile);
            Assert.True(ptt.GetBool("EnableExternalPTT"));
            Assert.Equal("/dev/ttyS0", ptt.GetValue("SerialPort"));
            Assert.Equal("DCD", ptt.GetValue("PttPin"));
            // padRts was the box checked, so only the paddle file's UseRTS is true.
            Assert.False(ptt.GetBool("UseRTS"));
            XmlDoc pad = new XmlDoc(MainApp.ExternalPADFile);
            // The paddle box was never checked, yet its port and pins are still written. LeftPad
            // keeps the DCD it opened with.
            Assert.False(pad.GetBool("EnableExternalPAD"));
            Assert.True(pad.GetBool("UseRTS"));
            Assert.Equal("/dev/ttyUSB0", pad.GetValue("SerialPort"));
            Assert.Equal("DCD", pad.GetValue("LeftPad"));
            Assert.Equal("CTS", pad.GetValue("RightPad"));
        }

        /// <summary>MainForm.cs:2655-2670 writes externalcat.xml from the dialog; it reopens with those ports.</summary>
        [Fact]
        public void CatEmulationDialogGivesMainFormItsPortsAndReopensWithThem()
        {
            // The file has emulation enabled, a serial port and a rate, but no virtual port. The
            // dialog reports the virtual port as "Disabled".
            File.WriteAllText(MainApp.ExternalCATFile, "<?xml version=\"1.0\" encoding=\"utf-8\" ?><Radio><CATEmulationEnabled>True</CATEmulationEnabled><SerialPort>/dev/pts/3</SerialPort><SerialRate>9600</SerialRate></Radio>");
            Drive(() => new CATEmulationDialog(), dlg =>
            {
                Assert.True(dlg.CATEmulationEnabled);
                Assert.Equal("Disabled", dlg.VirtualSerialPort);
                Assert.Equal("/dev/pts/3", dlg.SerialPort);
                Assert.Equal(9600, dlg.SerialRate);
                Ctl<ComboBox>(dlg, "virtualPort").Text = "COM5";
                // A blank serial port is expected back as "Disabled" once OK is pressed.
                Ctl<ComboBox>(dlg, "serialPort").Text = " ";
                Assert.Equal(DialogResult.OK, Ok(dlg));
                Assert.Equal("COM5", dlg.VirtualSerialPort);
                Assert.Equal("Disabled", dlg.SerialPort);
            });
        }

        [Fact]
        public void LoginFormEditsTheSavedLoginMainAppLogsInWith()
        {
            // The login file holds "user,password" in plain text, and the dialog shows the stored
            // password.
            File.WriteAllText(MainApp.LoginFile, "old,secret");
            Drive(() => new LoginForm(), dlg =>
            {
                Assert.Equal("secret", Ctl<TextBox>(dlg, "password").Text);
                Ctl<TextBox>(dlg, "user").Text = "K1ABC";
                Assert.Equal(DialogResult.OK, Ok(dlg));
            });
            // After OK, MainApp reads the new user name, and its Password is the md5 of the stored
            // password, not the plain text.
            Assert.Equal("K1ABC", MainApp.Username);
            Assert.Equal(RalsaRex.API.md5("secret"), MainApp.Password);
        }

        /// <summary>As MainApp.cs:1346-1359 reads them: an empty setting means the default.</summary>
        [Fact]
        public void PreferencesDialogSavesTheSidetoneSettings()
        {
            // The dialog loads and saves through SettingsDatabase.DB, so it is pointed at the
            // fixture's database. With no pitch saved, the box shows 620.
            SettingsDatabase.DB = _f.Db;
            Drive(() => new PreferencesDialog(), dlg =>
            {
                Assert.Equal("620", Ctl<TextBox>(dlg, "pitch").Text);
                Ctl<CheckBox>(dlg, "sidetone").Checked = false;
                Ctl<TextBox>(dlg, "weight").Text = "heavy";
                Ctl<TextBox>(dlg, "pitch").Text = "700";
                Ok(dlg);
            });
            Assert.False(Numeric.ToBool(_f.Db.GetSetting("sidetoneEnabled")));
            // The non-numeric weight is stored as an empty string, which reads back as the
            // default.
            Assert.Equal("", _f.Db.GetSetting("sidetoneWeight"));
            Assert.Equal(700, Numeric.ToInt(_f.Db.GetSetting("sidetonePitch")));
        }

        /// <summary>
        /// voip.txt as VoipControl.LoadVoipDeviceConfig and MainApp.IsUsingDirectSound read it; the
        /// names go to VoipAudioDevice's device lookup.
        /// </summary>
        [Fact]
        public void VoipDeviceDialogSavesDevicesTheAudioDeviceFinds()
        {
            // Environment variables are process-wide, so their old values are kept here and put
            // back in finally. The device indexes this test expects depend on the values set
            // below.
            string outs = Environment.GetEnvironmentVariable("RCF_SOUND_OUT"), ins = Environment.GetEnvironmentVariable("RCF_SOUND_IN");
            string dir = Path.GetTempPath();
            Environment.SetEnvironmentVariable("RCF_SOUND_OUT", Path.Combine(dir, "rcf-a.wav") + ";" + Path.Combine(dir, "rcf-b.wav"));
            Environment.SetEnvironmentVariable("RCF_SOUND_IN", "");
            try
            {
                // Fields are output name, input name, volume, mic level and the direct-sound flag.
                // The output name matches no item exactly, yet it must select index 1. The stored
                // volume 300 is expected to show as 10, and the mic as 150.
                File.WriteAllText(MainApp.VoipDevicesFile, "Sound stand-in 1 (renamed),Sound stand-in 0,300,150,False");
                Drive(() => new VoipDeviceDialog(), dlg =>
                {
                    Assert.Equal(1, Ctl<ComboBox>(dlg, "outputs").SelectedIndex);
                    Assert.Equal(10, Ctl<NumericUpDown>(dlg, "volume").Value);
                    Assert.Equal(150, Ctl<NumericUpDown>(dlg, "mic").Value);
                    Ctl<NumericUpDown>(dlg, "volume").Value = 75;
                    // The same open form is accepted twice. OK with direct sound off returns OK,
                    // and once direct sound is checked, the accept button returns Ignore.
                    Assert.Equal(DialogResult.OK, Ok(dlg));
                    Ctl<CheckBox>(dlg, "directSound").Checked = true;
                    Assert.Equal(DialogResult.Ignore, Ok(dlg));
                });
                string[] data = File.ReadAllText(MainApp.VoipDevicesFile).Split(',');
                Assert.Equal(1, VoipAudioDevice.GetWaveOutDevice(data[0]));
                Assert.Equal(0, VoipAudioDevice.GetWaveInDevice(data[1]));
                // After the two device names come volume 75, mic 150 and direct sound True, as the
                // second press saved them.
                Assert.Equal(new[] { "75", "150", "True" }, data.Skip(2));
            }
            finally
            {
                Environment.SetEnvironmentVariable("RCF_SOUND_OUT", outs);
                Environment.SetEnvironmentVariable("RCF_SOUND_IN", ins);
            }
        }

        /// <summary>
        /// The rows go from an exact item name, through the name with a suffix added and a bare
        /// tail of it, to a name whose punctuation and spacing differ from the double-spaced third
        /// item. A name that matches nothing gives index 0.
        /// </summary>
        [Theory]
        [InlineData("Sound stand-in 1", 1)]
        [InlineData("Sound stand-in 1 (USB Audio)", 1)]
        [InlineData("stand-in 1", 1)]
        [InlineData("Sound, stand-in 2", 2)]
        [InlineData("Speakers", 0)]
        public void FindComboBoxIndexBySimilarStringMatchesFromStrictToLoose(string name, int index)
        {
            using (ComboBox box = new ComboBox())
            {
                box.Items.AddRange(new object[] { "Sound stand-in 0", "Sound stand-in 1", "Sound  stand-in 2" });
                Assert.Equal(index, VoipDeviceDialog.FindComboBoxIndexBySimilarString(box, name));
            }
        }

        /// <summary>As VoipControl.LoadVoipLatencyConfig (VoipControl.cs:232-282) reads the file.</summary>
        [Fact]
        public void VoipLatencyDialogSavesSevenFieldsTheLoaderReads()
        {
            // The file starts with only two fields. The dialog shows the second as field1 and
            // fills field3 with 1000 where the file has nothing.
            File.WriteAllText(MainApp.VoipLatencyFile, "4,120");
            Drive(() => new VoipLatencyDialog(), dlg =>
            {
                Assert.Equal("120", Ctl<TextBox>(dlg, "field1").Text);
                Assert.Equal("1000", Ctl<TextBox>(dlg, "field3").Text);
                Ctl<TextBox>(dlg, "field2").Text = "";
                Ctl<TextBox>(dlg, "field4").Text = "2.5";
                Ctl<TextBox>(dlg, "field5").Text = "250";
                Ctl<CheckBox>(dlg, "autoAdjust").Checked = false;
                Ok(dlg);
            });
            string[] data = File.ReadAllText(MainApp.VoipLatencyFile).Split(',');
            // Read back by index: data[0] keeps 4, the cleared field2 becomes 100, and field4's
            // "2.5" is saved in data[4] as the whole number 2. field5's 250 is in data[5], and the
            // unchecked box gives False in data[6].
            Assert.Equal(new[] { 4, 2 }, new[] { Numeric.ToInt(data[0]), Numeric.ToInt(data[4]) });
            Assert.Equal(new[] { 120.0, 100, 1000, 250 }, new[] { Numeric.ToDouble(data[1]), Numeric.ToDouble(data[2]), Numeric.ToDouble(data[3]), Numeric.ToDouble(data[5]) });
            Assert.False(Numeric.ToBool(data[6]));
        }

        /// <summary>A skin's bgimage becomes skin.png (as MainApp.DownloadSkinImageFromSkinFile fetches it) and the skin MainApp.SkinFile.</summary>
        [Fact]
        public void SkinBrowserAppliesASkinAndTheEditorChangesIt()
        {
            // A 4x3 bitmap in the skin folder, given to the skin by file URI, lets the test tell
            // the fetched image by its size.
            string image = Path.Combine(MainApp.SkinFolder, "blue-bg.bmp");
            using (Bitmap bmp = new Bitmap(4, 3)) bmp.Save(image);
            string blue = "<skin><bgimage>" + new Uri(image).AbsoluteUri + "</bgimage><stage bgcolor=\"0x0000FF\" scalemode=\"1\"/></skin>";
            File.WriteAllText(MainApp.SkinFolder + "Blue.xml", blue);
            // skin.png is deleted first, so finding it at 4x3 afterwards proves that applying the
            // skin fetched the image.
            File.Delete(MainApp.SkinFolder + "skin.png");
            Drive(() => new SkinBrowserForm(), dlg =>
            {
                Ctl<ListBox>(dlg, "skins").SelectedItem = "Blue";
                Assert.Equal(DialogResult.OK, Ok(dlg));
                Assert.True(dlg.SkinSelected);
            });
            // The chosen skin's XML is copied unchanged into skin.xml, which becomes
            // MainApp.SkinFile.
            Assert.Equal(MainApp.SkinFolder + "skin.xml", MainApp.SkinFile);
            Assert.Equal(blue, File.ReadAllText(MainApp.SkinFile));
            using (Image png = Image.FromFile(MainApp.SkinFolder + "skin.png")) Assert.Equal(new Size(4, 3), png.Size);

            // ShowDialog blocks this thread in its own message loop. The timer on the same thread
            // therefore ticks inside that loop, and stopping it first keeps it from acting twice.
            OnUiThread(() =>
            {
                using (SkinEditorForm editor = new SkinEditorForm())
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    // The editor is modal: the timer drives it from inside its loop.
                    timer.Tick += delegate
                    {
                        timer.Stop();
                        TextBox xml = Ctl<TextBox>(editor, "xml");
                        Assert.Equal(blue, xml.Text);
                        xml.Text = blue.Replace("0x0000FF", "0x00FF00");
                        Ok(editor);
                    };
                    timer.Start();
                    Assert.Equal(DialogResult.OK, editor.ShowDialog(""));
                    Assert.True(editor.SkinModified);
                }
            });
            // The colour changed in the editor has been written back to the skin file.
            Assert.Contains("0x00FF00", File.ReadAllText(MainApp.SkinFile));
        }

        /// <summary>
        /// A memory added from the radio's state (the station stand-in's) and then edited, read back
        /// as MemoriesWindow.GetMemories reads and joins the rows (MemoriesWindow.cs:311-327).
        /// </summary>
        [Fact]
        public void MemoryEditorAddsAndEditsARowTheMemoriesWindowLists()
        {
            // A local station server on two free ports supplies the radio state the editor starts
            // from.
            int dataPort = FreePort(), voipPort = FreePort();
            using (Station.StationServer station = new Station.StationServer("user", "pass"))
            {
                Assert.True(station.Start(dataPort, voipPort));
                RadioClient client = new RadioClient();
                ManualResetEvent open = new ManualResetEvent(false);
                // The client logs in with the md5 of the password once the server identifies
                // itself. RadioOpen then releases the wait, which fails after 5 s.
                client.ServerID += (s, e) => client.Login("user", RalsaRex.API.md5("pass"));
                client.RadioOpen += (s, e) => open.Set();
                Assert.True(client.Connect("127.0.0.1", dataPort));
                Assert.True(open.WaitOne(5000));
                int before = _f.Db.Count("memories", null);
                Drive(() => new MemoryEditorDialog(_f.Db, client), dlg =>
                {
                    // A new memory is filled from the radio: 14074000 Hz is shown as "14.074" MHz,
                    // with mode USB.
                    Assert.Equal("14.074", Ctl<TextBox>(dlg, "freq").Text);
                    Assert.Equal("USB", Ctl<ComboBox>(dlg, "Mode").Text);
                    Assert.Contains("CW-R", Ctl<ComboBox>(dlg, "Mode").Items.Cast<string>());
                    Ctl<TextBox>(dlg, "name").Text = "FT8";
                    Assert.Equal(DialogResult.OK, Ok(dlg));
                });
                // LoadMem takes the frequency in Hz as text and opens the row saved by the first
                // dialog.
                Drive(() => { MemoryEditorDialog med = new MemoryEditorDialog(_f.Db, client); med.LoadMem("14074000"); return med; }, dlg =>
                {
                    Assert.Equal("FT8", Ctl<TextBox>(dlg, "name").Text);
                    // Changing the frequency to 14.0745 stores 14074500. The count of before + 1
                    // shows this edit updated the row and did not add one.
                    Ctl<TextBox>(dlg, "freq").Text = "14.0745";
                    Ctl<TextBox>(dlg, "info").Text = "";
                    Ctl<ComboBox>(dlg, "Mode").Text = "DATA";
                    Assert.Equal(DialogResult.OK, Ok(dlg));
                });
                client.Disconnect();
                Assert.Equal(before + 1, _f.Db.Count("memories", null));
                string[] m = _f.Db.Select("*", "memories", "frequency='14074500'", "frequency ASC", "50", "0")[0];
                // Fields after id are name, description, frequency, mode, then five empty columns.
                // With info cleared, the description is the frequency in MHz followed by a space.
                Assert.Equal("FT8::14.0745 MHz ::14074500::DATA::::::::::", string.Join("::", m.Skip(1)));
                // The row is removed so the memory count that other tests check is unchanged.
                _f.Db.Delete("memories", "frequency='14074500'");
            }
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the OS pick an unused port. Stopping the listener releases it
            // for the caller.
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>As MainForm.cs:553-590 drives it: shown on the UI thread, fed and closed from a worker.</summary>
        [Fact]
        public void ProgressDialogIsDrivenFromAWorkerThread()
        {
            // stopped starts at -1, so a worker that never reaches that read fails the equality
            // check.
            int simulated = 0, stopped = -1, full = 0;
            string info = null;
            OnUiThread(() =>
            {
                // Built on the UI thread. The worker waits up to 5 s for the handle and
                // visibility, because Invoke needs a created handle.
                ProgressDialog pd = new ProgressDialog(null, FormStartPosition.CenterScreen);
                ProgressBar bar = Ctl<ProgressBar>(pd, "bar");
                // The bar belongs to the UI thread, so the worker reads its value through Invoke.
                Func<int> value = () => (int)pd.Invoke(new Func<int>(() => bar.Value));
                new Thread(() =>
                {
                    SpinWait.SpinUntil(() => pd.IsHandleCreated && pd.Visible, 5000);
                    pd.SetMax(100);
                    pd.Simulate(10);
                    pd.SimulateStart();
                    Thread.Sleep(450);
                    // With a maximum of 100 and a step of 10, about 450 ms of simulation must
                    // leave the bar between 20 and 90. The same value 300 ms later shows
                    // SimulateStop halted it.
                    pd.SimulateStop();
                    simulated = value();
                    Thread.Sleep(300);
                    stopped = value();
                    pd.SetInfo("Downloaded 5 MB");
                    // 500 is above the maximum of 100, and the bar is expected to stop at 100.
                    pd.Value(500);
                    full = value();
                    info = (string)pd.Invoke(new Func<string>(() => Ctl<Label>(pd, "info").Text));
                    // Closing the form from the worker ends Application.Run and lets OnUiThread
                    // return.
                    pd.CloseSafe();
                }).Start();
                Application.Run(pd);
            });
            Assert.InRange(simulated, 20, 90);
            Assert.Equal(simulated, stopped);
            Assert.Equal(100, full);
            Assert.Equal("Downloaded 5 MB", info);
        }

        /// <summary>
        /// The answers MainForm.RadioClient_Info, _SlotCount and _Auth act on (MainForm.cs:222-401),
        /// asked from a worker thread: which are offered, which is returned, and which request flag
        /// is set.
        /// </summary>
        [Theory]
        [InlineData("Not Authorized", "You are not authorized to use the amplifier.", "OK,Retry,No,Ignore", DialogResult.Retry, "Amp")]
        [InlineData("Not Authorized", "Transmit is not allowed.", "OK,No,Ignore", DialogResult.Ignore, "")]
        [InlineData("Info", "This remote is for club members only.", "OK,Retry", DialogResult.Retry, "Club")]
        [InlineData("Reserved Slots", "You have 3 Reserved Slots available.", "OK,Cancel", DialogResult.Cancel, "")]
        [InlineData("Info", "Welcome!", "OK", DialogResult.None, "")]
        public void SystemMessageDialogOffersAndReturnsWhatMainFormActsOn(string title, string text, string offered, DialogResult click, string flag)
        {
            // result starts at Abort, so a ShowMessage that never returns fails the check.
            DialogResult result = DialogResult.Abort;
            string shown = null;
            OnUiThread(() =>
            {
                Form owner = new Form();
                // The timer polls every 50 ms until the dialog is open and visible, then stops, so
                // it acts only once.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += delegate
                {
                    Form dlg = Application.OpenForms.OfType<SystemMessageDialog>().FirstOrDefault();
                    if (dlg == null || !dlg.Visible) return;
                    timer.Stop();
                    Button[] buttons = AllButtons(dlg);
                    // Each button's Tag holds its DialogResult. The names are listed in the order
                    // AllButtons finds the buttons.
                    shown = string.Join(",", buttons.Select(b => ((DialogResult)b.Tag).ToString()));
                    // None means closing the window without a button. ShowMessage is then expected
                    // to return OK.
                    if (click == DialogResult.None) dlg.Close();
                    else buttons.First(b => (DialogResult)b.Tag == click).PerformClick();
                };
                // ShowMessage is called from a worker thread and blocks it until the dialog is
                // answered. The worker then closes the owner through BeginInvoke, which ends
                // Application.Run.
                owner.Shown += delegate
                {
                    timer.Start();
                    new Thread(() =>
                    {
                        result = SystemMessageDialog.ShowMessage(owner, title, text);
                        owner.BeginInvoke(new MethodInvoker(owner.Close));
                    }).Start();
                };
                Application.Run(owner);
            });
            Assert.Equal(offered, shown);
            Assert.Equal(click == DialogResult.None ? DialogResult.OK : click, result);
            // The request flags are static. In each row, at most the one its flag names is
            // expected to be true.
            Assert.Equal(flag == "Club", SystemMessageDialog.ClubRequest);
            Assert.Equal(flag == "Amp", SystemMessageDialog.AmpRequest);
            Assert.Equal(flag == "Rotator", SystemMessageDialog.RotatorRequest);
            Assert.False(SystemMessageDialog.SwitchRequest || SystemMessageDialog.TunerRequest);
        }

        private static Button[] AllButtons(Control parent)
        {
            // Depth first: each control gives itself if it is a Button, followed by the buttons
            // among its descendants.
            return parent.Controls.Cast<Control>().SelectMany(c => (c is Button ? new[] { (Button)c } : new Button[0]).Concat(AllButtons(c))).ToArray();
        }
    }
}
