// Stands in for MainApp.cs until it compiles (it needs MainForm, RadioClient and more): only the
// path Database.cs reads, copied from MainApp.cs:38; and for the dialogs (issue 7) the files they
// edit and the skin members, copied from MainApp.cs:26-51, 131-142, 562-621; and for the tool
// windows the CW files, the rotator movie and Username, copied from MainApp.cs:27-29, 54, 534-546.
// Drop this file when MainApp.cs joins the build.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;

namespace RCFgui_Test
{
    public class MainApp
    {
        public static readonly string DatabaseFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "Client.db";
        public static readonly string CWUserDetailsFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "CWdetails.txt";
        public static readonly string CWMacroFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "CWmacros.txt";
        public static readonly string CWSettingsFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "CWsettings.txt";
        public static readonly string LoginFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "login.txt";
        public static readonly string TTSConfigFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "ttsconfig.txt";
        public static readonly string VoipDevicesFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "voip.txt";
        public static readonly string VoipLatencyFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "voip_latency.txt";
        public static readonly string VoxSettingsFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "voxsettings.txt";
        public static readonly string IpServerFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "ipserver.txt";
        public static readonly string RemoteHeadFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "remotehead.xml";
        public static readonly string ExternalPTTFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "externalptt.xml";
        public static readonly string ExternalPADFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "externalpad.xml";
        public static readonly string ExternalCATFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "externalcat.xml";
        public static readonly string DefaultSkinFile = Utils.GetApplicationPath() + Path.DirectorySeparatorChar + "skin.xml";
        public static readonly string SkinFolder = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "Skins" + Path.DirectorySeparatorChar;
        public static readonly string FlashRotatorControlFile = Utils.GetApplicationPath() + Path.DirectorySeparatorChar + "FlashRotatorControl.swf";

        public static string Username
        {
            get
            {
                if (File.Exists(LoginFile))
                {
                    // login.txt holds "username,password". Without a comma, the whole content is
                    // the username.
                    return File.ReadAllText(LoginFile).Split(',')[0];
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Checks if the file skin.xml exists in the user skin folder.  If it does, use it, otherwise use our default skin.
        /// </summary>
        public static string SkinFile
        {
            // Existence is checked on every access, so a skin dropped into the folder takes effect
            // on the next read.
            get
            {
                if (File.Exists(SkinFolder + "skin.xml"))
                    return SkinFolder + "skin.xml";
                else
                    return DefaultSkinFile;
            }
        }

        /// <summary>
        /// Downloads the bgimage URL from a skin XML and saves it as PNG at saveAs. Only download
        /// and image errors return false; errors reading the XML propagate to the caller.
        /// </summary>
        public static bool DownloadSkinImageFromSkinFile(string skinToCopy, string saveAs)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(skinToCopy);
            // CDATA markers are stripped so only the URL text remains.
            string url = doc["skin"]["bgimage"].InnerText.Replace("<![CDATA[", "").Replace("]]>", "");

            int slashpos = skinToCopy.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            string imageName = skinToCopy.Substring(slashpos + 1).ToString();
            int dotpos = imageName.LastIndexOf('.');
            // "Blue.xml" becomes "Blue.image" in the skin folder.
            imageName = imageName.Substring(0, dotpos) + ".image";

            string[] content = null;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, SkinFolder + imageName);
                    if (client.ResponseHeaders.AllKeys.Contains("Content-Type"))
                        content = client.ResponseHeaders.GetValues("Content-Type");
                }
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(SkinFolder + imageName))
                {
                    image.Save(saveAs, System.Drawing.Imaging.ImageFormat.Png);
                }
                // With a known Content-Type, a copy with a matching extension is kept, for example
                // "Blue.image.jpg", and the extensionless file is deleted. Without a Content-Type
                // the ".image" file stays.
                if (content != null)
                {
                    if (content[0].Contains("jpeg") || content[0].Contains("jpg"))
                    {
                        File.Copy(SkinFolder + imageName, SkinFolder + imageName + ".jpg");
                    }
                    if (content[0].Contains("png"))
                    {
                        File.Copy(SkinFolder + imageName, SkinFolder + imageName + ".png");
                    }
                    if (content[0].Contains("gif"))
                    {
                        File.Copy(SkinFolder + imageName, SkinFolder + imageName + ".gif");
                    }
                    if (content[0].Contains("bmp"))
                    {
                        File.Copy(SkinFolder + imageName, SkinFolder + imageName + ".bmp");
                    }
                    File.Delete(SkinFolder + imageName);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
