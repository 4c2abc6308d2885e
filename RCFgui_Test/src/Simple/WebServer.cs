/*
 * Serves files over HTTP: a background thread accepts TCP connections and hands each one to the
 * thread pool. There, Serve reads the request line, maps a GET path through the virtual directory
 * table to a file, and writes either a 200 with the file or a 404. Setting
 * VirtualDirectoriesFilePath builds the table in a new dictionary and swaps it in once it is
 * filled. Close clears the running flag and stops the listener, which ends the accept loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Simple
{
    /// <summary>
    /// A small HTTP server for GET requests. It listens from construction until Close and serves
    /// files from the virtual directories listed in VirtualDirectoriesFilePath.
    /// </summary>
    public class WebServer
    {
        private TcpListener _listener;
        private Thread _listenThread;
        /// <summary>
        /// Volatile so the accept thread sees the false that Close writes on another thread.
        /// </summary>
        private volatile bool _isRunning = true;
        private string _virtualDirectoriesFilePath = null;
        /// <summary>
        /// Keys compare ignoring case, so "/Img" and "/img" are one entry, and the later line in
        /// the file wins.
        /// </summary>
        private Dictionary<string, string> _virtualDirectories = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WebServer(int port, IPAddress address)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            _listenThread = new Thread(Listen);
            _listenThread.IsBackground = true;
            _listenThread.Start();
        }

        /// <summary>
        /// A file of "virtualpath;physicalpath" lines. Setting it loads the mappings.
        /// </summary>
        public string VirtualDirectoriesFilePath
        {
            get { return _virtualDirectoriesFilePath; }
            set
            {
                Dictionary<string, string> dirs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // A missing file throws here, before the swap, so the old mappings stay in place;
                // lines without a ';' are skipped and fields after the second are ignored.
                foreach (string line in File.ReadAllLines(value))
                {
                    string[] flds = line.Split(';');
                    if (flds.Length > 1)
                        dirs[flds[0]] = flds[1];
                }
                _virtualDirectories = dirs;
                _virtualDirectoriesFilePath = value;
            }
        }

        public void Close()
        {
            _isRunning = false;
            // Stopping the listener makes the blocked AcceptTcpClient throw; Listen swallows that,
            // then sees _isRunning false and leaves its loop.
            _listener.Stop();
        }

        private void Listen()
        {
            while (_isRunning)
            {
                try
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    // Each connection runs on the pool, so a slow client doesn't hold up the next
                    // accept.
                    ThreadPool.QueueUserWorkItem(o => Serve(client));
                }
                catch (Exception)
                {
                }
            }
        }

        private void Serve(TcpClient client)
        {
            // Disposing the client closes the connection after its one response, as the
            // Connection: close header announces.
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    // "GET /img/a.png?x=1 HTTP/1.1" splits into method, target and version; a
                    // connection closed before any line gives "" and ends in the 404.
                    string[] request = (reader.ReadLine() ?? "").Split(' ');
                    // The headers are read up to the empty line and not used.
                    while (!String.IsNullOrEmpty(reader.ReadLine())) { }

                    // The query is cut off and escapes decoded, so "/img/a%20b.png?x=1" looks up
                    // "/img/a b.png"; any method but GET gets the 404.
                    string file = request.Length > 1 && request[0] == "GET" ? GetPhysicalPath(Uri.UnescapeDataString(request[1].Split('?')[0])) : null;
                    if (file != null && File.Exists(file))
                        Respond(stream, "200 OK", GetContentType(file), File.ReadAllBytes(file));
                    else
                        Respond(stream, "404 Not Found", "text/html", Encoding.ASCII.GetBytes("<html><body>404 Not Found</body></html>"));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The longest virtual directory the path starts with (any case) gives the folder; the rest
        /// of the path is the file in it. Null when no virtual directory matches.
        /// </summary>
        private string GetPhysicalPath(string path)
        {
            // With keys "/img" and "/img/big", the path "/img/big/a.png" matches both and
            // "/img/big" wins, leaving "/a.png" to append to its folder.
            string vdir = _virtualDirectories.Keys.Where(k => path.StartsWith(k, StringComparison.OrdinalIgnoreCase)).OrderByDescending(k => k.Length).FirstOrDefault();
            if (vdir == null)
                return null;
            // The file names its folders with Windows separators.
            return (_virtualDirectories[vdir] + path.Substring(vdir.Length)).Replace('\\', Path.DirectorySeparatorChar);
        }

        private static string GetContentType(string file)
        {
            // Lowercasing lets ".PNG" match; any other extension is sent as
            // application/octet-stream.
            switch (Path.GetExtension(file).ToLower())
            {
                case ".png": return "image/png";
                case ".jpg": return "image/jpeg";
                case ".xml": return "text/xml";
                case ".htm":
                case ".html": return "text/html";
                default: return "application/octet-stream";
            }
        }

        private static void Respond(Stream stream, string status, string contentType, byte[] body)
        {
            // Content-Length counts the body's bytes, which is all the client reads before the
            // connection closes.
            byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(header, 0, header.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
