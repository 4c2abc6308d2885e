using System;
using System.Data.SQLite;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using IXVALIN;

namespace RalsaRex
{
    public static class API
    {
        /// <summary>
        /// The MD5 of the text's UTF-8 bytes as lowercase hex.
        /// </summary>
        public static string md5(string text)
        {
            using (MD5 hash = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        public static string GetUrl(string url)
        {
            using (WebClient client = new WebClient())
                return client.DownloadString(url);
        }

        public static string GetVersionNumber()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// The key is issued by the sign-in service, which this client does not reach, so it is empty.
        /// </summary>
        public static string GetApiKey()
        {
            return "";
        }

        /// <summary>
        /// The sign-in service's presence report: the client knows no address for that service,
        /// so there is no server to tell and nothing is sent.
        /// </summary>
        public static void LogUserOnline(string username, string md5Password, out string error, string orbId)
        {
            error = "";
        }

        /// <summary>
        /// Looks a remote station up by name or id in the client's own station directory, the
        /// remotes table, in place of the sign-in service's directory. Returns ServerName, Domain,
        /// Port, VoipPort and Unicode, or null when no station matches.
        /// </summary>
        public static XmlDocument GetOrbDetails(string name)
        {
            RCFgui_Test.Database db = SettingsDatabase.DB;
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT name, domain, port, voipport, unicode FROM remotes WHERE name = @name OR id = @name LIMIT 1;", db.dbConn))
            {
                // The Database stores its values escaped.
                cmd.Parameters.AddWithValue("@name", db.Escape(name));
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;

                    XmlDocument doc = new XmlDocument();
                    XmlElement root = doc.CreateElement("Remote");
                    doc.AppendChild(root);
                    string[] keys = { "ServerName", "Domain", "Port", "VoipPort", "Unicode" };
                    for (int i = 0; i < keys.Length; i++)
                    {
                        XmlElement e = doc.CreateElement(keys[i]);
                        e.InnerText = db.UnEscape(reader.GetValue(i).ToString());
                        root.AppendChild(e);
                    }
                    return doc;
                }
            }
        }
    }
}
