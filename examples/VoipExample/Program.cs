/*
 * Wires the server's events before starting it, so a user who comes in at once is still logged; if
 * the port can't be listened on, Main ends before any window exists. Otherwise the control
 * connects once the form is shown and closes as the form closes. The server is stopped only after
 * Application.Run returns, then disposed by the using block.
 */
using System;
using System.Windows.Forms;
using ObviTix;

namespace VoipExample
{
    /// <summary>
    /// Example of the ObviTix library: starts a VoipServer on loopback (port from the first
    /// argument, 4526 by default) and shows a VoipClientControl connected to it.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // A non-numeric argument makes int.Parse throw before anything starts.
            int port = args.Length > 0 ? int.Parse(args[0]) : 4526;
            Application.EnableVisualStyles();
            using (var server = new VoipServer(VoipAudioDevice.WaveDeviceType.WaveFunc))
            {
                server.UserIn += (sender, e) => Console.WriteLine("Server: user in from " + sender);
                server.UserOut += (sender, e) => Console.WriteLine("Server: user out from " + sender);
                if (!server.Start(port))
                {
                    Console.WriteLine("Server: could not listen on port " + port);
                    return;
                }

                var form = new Form { Text = "ObviTix VoIP example", ClientSize = new System.Drawing.Size(200, 330) };
                var control = new VoipClientControl { Dock = DockStyle.Fill };
                form.Controls.Add(control);
                form.Shown += (sender, e) => control.ConnectClose("127.0.0.1", port, "user", "pass");
                form.FormClosing += (sender, e) => control.Close();
                Application.Run(form);
                server.Stop(false);
            }
        }
    }
}
