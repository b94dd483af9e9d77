using System.Net;
using System.Net.Sockets;

namespace Tests
{
    /// <summary>
    /// An SMTP server for the tests on 127.0.0.1 that keeps the text of each mail it receives.
    /// </summary>
    class SmtpReceiver : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system choose a free port; Port is read only after Start, once
        /// it is bound.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Thread _thread;

        public List<string> Mails { get; } = new List<string>();
        public int Port { get; }

        public SmtpReceiver()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _thread = new Thread(_serve);
            _thread.Start();
        }

        private void _serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = _listener.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream()))
                    using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        writer.WriteLine("220 localhost");
                        string line;
                        // Every command except DATA and QUIT simply gets 250 OK; QUIT or a closed
                        // stream ends the session with 221.
                        while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                        {
                            if (line.StartsWith("DATA"))
                            {
                                writer.WriteLine("354 go on");
                                string mail = "";
                                // Body lines are joined with \n, and the lone "." terminator is
                                // left out; if the client disconnects mid-body, the partial text
                                // is still stored.
                                while ((line = reader.ReadLine()) != null && line != ".")
                                {
                                    mail += line + "\n";
                                }
                                // Readers on other threads must lock Mails too to see a consistent
                                // list.
                                lock (Mails)
                                {
                                    Mails.Add(mail);
                                }
                            }
                            writer.WriteLine("250 OK");
                        }
                        writer.WriteLine("221 bye");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            // If a client is still connected, Join waits until that session ends.
            _thread.Join();
        }
    }
}
