/*
 * Static helpers for a Windows Forms client: platform and version queries, locating and migrating
 * the per-user settings folder, launching files, URLs and folders, and probing the registry and
 * file virtualization. GetUserDataPath resolves the settings folder and CleanUserDataPath goes
 * through it, so both may move or create that folder as a side effect. The only shared state is
 * one WebBrowser control, which OpenUrlInIE creates on first use and reuses.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

namespace RCFgui_Test
{
    static class Utils
    {
        private static WebBrowser _browser = null;

        public static bool IsWin32()
        {
            // Any other platform value, such as Win32NT or WinCE, counts as Windows.
            return !(Environment.OSVersion.Platform == PlatformID.MacOSX ||
                     Environment.OSVersion.Platform == PlatformID.Xbox ||
                     Environment.OSVersion.Platform == PlatformID.Unix);
        }
        public static string GetVersionNumber()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        public static string GetApplicationPath()
        {
            string fullName = Assembly.GetExecutingAssembly().GetName().CodeBase;
            // CodeBase is a URI rather than a plain path, so it is turned into a local path first.
            return Path.GetDirectoryName(new Uri(fullName).LocalPath);
        }
        public static string GetUserDataPath()
        {
            string userDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string oldUserDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            userDataPath = Path.Combine(userDataPath, "RCForb_Client_v08");
            oldUserDataPath = Path.Combine(oldUserDataPath, "RCForb_Client_v08");

            // Migration happens only when the roaming folder exists and the local one does not. If
            // both exist, the local one is used and the old one is left untouched.
            if (Directory.Exists(oldUserDataPath) && !Directory.Exists(userDataPath))
            {
                //we need to migrate the old path to new path now!
                try
                {
                    Directory.Move(oldUserDataPath, userDataPath);
                }
                catch (Exception e)
                {
                    // A failure is reported to the user, and the old folder, which still holds the
                    // settings, is used instead.
                    MessageBox.Show("Unable to move the config directory!" + Environment.NewLine
                        + Environment.NewLine + e.Message);
                    return oldUserDataPath;
                }
            }
            else if (!Directory.Exists(userDataPath))
            {
                try
                {
                    Directory.CreateDirectory(userDataPath);
                }
                catch (Exception e)
                {
                    // After a creation failure the path is still returned, so callers may get a
                    // folder that does not exist.
                    MessageBox.Show("Unable to create the config directory!" + Environment.NewLine
                        + Environment.NewLine + e.Message);
                }
            }

            return userDataPath;
        }
        public static string CleanUserDataPath()
        {
            string path = GetUserDataPath();

            // Only files directly in the folder are deleted; subfolders and their contents stay.
            string[] files = Directory.GetFiles(path, "*.*");
            foreach (string s in files)
            {
                if (s.Contains(path))
                    File.Delete(s);
                else
                    File.Delete(path + "\\" + s);
            }

            return path;
        }
        public static bool OpenUrlInIE(string url)
        {
            if (_browser == null) _browser = new WebBrowser();
            try
            {
                // The true argument asks for a new window. Any exception from navigating is turned
                // into false.
                _browser.Navigate(url, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static bool IsAdobeAcrobatInstalled
        {
            get
            {
                RegistryKey software, adobe;
                software = Registry.LocalMachine.OpenSubKey("Software");
                adobe = software.OpenSubKey("Adobe");
                software.Close();
                if (adobe != null)
                {
                    RegistryKey acrobatreader;
                    string[] ver;

                    acrobatreader = adobe.OpenSubKey("Acrobat Reader");
                    adobe.Close();

                    if (acrobatreader != null)
                    {
                        // Subkey names are read before the key is closed; the loop below returns
                        // true on the first one, so an existing key with no subkeys gives false.
                        ver = acrobatreader.GetSubKeyNames();
                        acrobatreader.Close();
                        foreach (string s in ver)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else
                    return false;
            }
        }
        public static void Open(string file, string args = "")
        {
            // Disposing the Process object releases only its handle; the started program keeps
            // running.
            using (Process process = new Process())
            {
                process.StartInfo.FileName = file;
                process.StartInfo.Arguments = args;
                process.Start();
            }
        }
        /// <summary>
        /// A call with a single argument binds to this overload rather than the one above, since C#
        /// prefers the candidate that needs no default parameter value.
        /// </summary>
        public static void Open(string folder)
        {
            using (Process process = new Process())
            {
                process.StartInfo.FileName = folder;
                process.StartInfo.Arguments = "";
                process.Start();
            }
        }
        public static string VirtualStorePath
        {
            get
            {
                return Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData) + @"\VirtualStore\";
            }
        }
        public static bool IsUsingVirtualStore
        {
            get
            {
                // The probe file goes in the root of C:, so its redirected copy is looked for
                // directly under VirtualStorePath.
                string windowsDriveLetter = @"C:\";
                string tempFileName = "RCFORBVIRTUALSTORETEST.TXT";

                //write a test file to the windows directory...
                try
                {
                    File.WriteAllText(windowsDriveLetter + tempFileName, "TESTING VIRTUAL STORE");
                }
                catch (Exception)
                {
                    // Refused (or no such drive): the write was not redirected, so no
                    // virtualization.
                    return false;
                }

                string virtualStoreTestFile = VirtualStorePath + tempFileName;

                bool bUsingVST = false;

                // Finding the copy there is taken as proof that the write was redirected. It is
                // deleted so the probe leaves nothing behind.
                if (File.Exists(virtualStoreTestFile))
                {
                    File.Delete(virtualStoreTestFile);
                    bUsingVST = true;
                }

                //remove test file from windows directory...
                if (File.Exists(windowsDriveLetter + tempFileName))
                    File.Delete(windowsDriveLetter + tempFileName);

                return bUsingVST;
            }
        }

        /// <summary>
        /// Gives the control its own font and disposes the one it held before, unless that one is
        /// still the control's or is inherited from its parent.
        /// </summary>
        public static void SetFont(Control control, System.Drawing.Font font)
        {
            System.Drawing.Font old = control.Font;
            control.Font = font;
            // control.Parent is read without a null check, so a control with no parent throws
            // here.
            if (control.Font != old && old != control.Parent.Font)
                old.Dispose();
        }
    }
}
