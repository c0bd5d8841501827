// Stand-in for the mail host (SMTP server) the email jobs send through: a small loopback SMTP receiver that takes
// each message (HELO/EHLO, MAIL FROM, RCPT TO, DATA, RSET, NOOP, QUIT) and stores it as a .eml file in its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Smtp
{
    /// <summary>
    /// Listens on loopback and serves each connection on its own background thread. A message is
    /// written only after MAIL, at least one RCPT and DATA, as a six-digit numbered .eml file: two
    /// X-Envelope-From/To lines, then the unstuffed data with CRLF line ends. Only the first four
    /// characters of a line choose the command, and the EHLO reply offers nothing but 8BITMIME.
    /// Messages returns the files sorted by that counter, which is taken before each file is
    /// written.
    /// </summary>
    public class SmtpReceiver : IDisposable
    {
        private readonly TcpListener m_Listener;
        private readonly string m_Folder;
        private int m_Count;

        /// <summary>Starts receiving on 127.0.0.1 at the given port (0 picks a free one), storing messages in folder.</summary>
        public SmtpReceiver(string folder, int port = 0)
        {
            m_Folder = folder;
            Directory.CreateDirectory(folder);
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        /// <summary>"127.0.0.1:port", the form the mail host setting takes.</summary>
        public string Address
        {
            get { return "127.0.0.1:" + Port; }
        }

        /// <summary>The files of the messages received so far, in the order they came.</summary>
        public string[] Messages
        {
            get
            {
                var files = Directory.GetFiles(m_Folder, "*.eml");
                Array.Sort(files, StringComparer.Ordinal);
                return files;
            }
        }

        public void Dispose()
        {
            m_Listener.Stop();
        }

        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_Listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                string from = null;
                var to = new List<string>();
                writer.WriteLine("220 127.0.0.1 SMTP stand-in ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string command = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    switch (command)
                    {
                    case "HELO":
                        writer.WriteLine("250 127.0.0.1");
                        break;
                    case "EHLO":
                        writer.WriteLine("250-127.0.0.1");
                        writer.WriteLine("250 8BITMIME");
                        break;
                    case "MAIL":
                        from = PathOf(line);
                        to.Clear();
                        writer.WriteLine("250 OK");
                        break;
                    case "RCPT":
                        if (from == null)
                        {
                            writer.WriteLine("503 MAIL first");
                            break;
                        }
                        to.Add(PathOf(line));
                        writer.WriteLine("250 OK");
                        break;
                    case "DATA":
                        if (to.Count == 0)
                        {
                            writer.WriteLine("503 RCPT first");
                            break;
                        }
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        var data = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                            data.Append(line.StartsWith("..", StringComparison.Ordinal) ? line.Substring(1) : line).Append("\r\n");
                        Store(from, to, data.ToString());
                        from = null;
                        to.Clear();
                        writer.WriteLine("250 OK stored");
                        break;
                    case "RSET":
                        from = null;
                        to.Clear();
                        writer.WriteLine("250 OK");
                        break;
                    case "NOOP":
                        writer.WriteLine("250 OK");
                        break;
                    case "QUIT":
                        writer.WriteLine("221 Bye");
                        return;
                    default:
                        writer.WriteLine("502 Command not implemented");
                        break;
                    }
                }
            }
        }

        private static string PathOf(string line)
        {
            int start = line.IndexOf('<'), end = line.IndexOf('>');
            return start >= 0 && end > start ? line.Substring(start + 1, end - start - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
        }

        private void Store(string from, List<string> to, string data)
        {
            int n = Interlocked.Increment(ref m_Count);
            var envelope = string.Format("X-Envelope-From: {0}\r\nX-Envelope-To: {1}\r\n", from, string.Join(", ", to));
            File.WriteAllText(Path.Combine(m_Folder, string.Format("{0:D6}.eml", n)), envelope + data, Encoding.ASCII);
        }
    }
}
