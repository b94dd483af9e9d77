/*
 * Exercises the server's TCP classes over loopback. One test checks that a file sent by the client
 * appears byte for byte under the test's current folder, under the same name. Another checks that
 * a ClassTCPConnection on a socket whose peer has already closed reports failure without hanging,
 * and throws NullReferenceException after destroy. The third checks that a reconnecting client
 * finds a server started later, notices when it stops and reconnects to a second one. It also
 * checks that the server closes a raw connection that sends a negative length header.
 */
using System.Net;
using System.Net.Sockets;
using Server;
using Xunit;

namespace Tests
{
    public class TCPMessageTests
    {
        [Fact]
        public void FileSentByTheClientArrivesWhole()
        {
            int port = Setup.FreePort();
            string source = Path.Combine(Setup.WorkingDir, "sent-" + Guid.NewGuid().ToString("N") + ".bin");
            // The test expects the received file to be stored under the current folder, keeping
            // the sender's file name.
            string arrived = Path.Combine(Directory.GetCurrentDirectory(), Path.GetFileName(source));
            byte[] data = new byte[300000];
            // Seed 7 gives the same 300000 bytes on every run.
            new Random(7).NextBytes(data);
            File.WriteAllBytes(source, data);

            ClassTCPDalberenServer server = new ClassTCPDalberenServer();
            ClassTCPGeniusClient client = new ClassTCPGeniusClient();
            Assert.True(server.init(ClassTCPIPAddress.getIPAddress("127.0.0.1"), port));
            server.start();
            try
            {
                Assert.True(client.init(ClassTCPIPAddress.getIPAddress("localhost"), port, false));
                Assert.True(client.start());
                Assert.True(client.sendString("Wurst", (type, msg) => ClassTCPPackets.parseMsg(msg) == "Brotsalat!"));
                Assert.True(client.sendFile(source));
                // The comparison is retried until the whole file is present, because a partly
                // written file fails SequenceEqual or throws IOException.
                Assert.True(Setup.WaitFor(() => File.Exists(arrived) && File.ReadAllBytes(arrived).SequenceEqual(data)));
            }
            finally
            {
                client.stop();
                client.destroy();
                server.stop();
                server.destroy();
                File.Delete(arrived);
            }
            // After stop and destroy, sendString is expected to return false rather than throw.
            Assert.False(client.sendString("Wurst"));
        }

        [Fact]
        public void FailedSendsAreReportedAndDoNotBlockTheNextSend()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Socket sck = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sck.Connect((IPEndPoint)listener.LocalEndpoint);
            // The accepted side is closed and the listener is stopped at once, so sck is connected
            // to a peer that has already closed.
            listener.AcceptSocket().Close();
            listener.Stop();
            ClassTCPConnection con = new ClassTCPConnection();
            con.init("Server", sck);
            byte[] data = new byte[100];
            // The 20 sends are spaced 20 ms apart on a pool thread, and All stops at the first
            // false; the 5 s wait proves no send hangs.
            Task<bool> sends = Task.Run(() => Enumerable.Range(0, 20).All(i => { Thread.Sleep(20); return con.send(data, (char)ClassTCPConnection.MSG_TYPE.STRING, false); }));
            Assert.True(sends.Wait(5000));
            Assert.False(sends.Result);

            con.destroy();
            Assert.Throws<NullReferenceException>(() => con.send(data, (char)ClassTCPConnection.MSG_TYPE.STRING, false));
            // Repeating the call on another thread within 5 s shows that the failing send does not
            // block.
            Assert.True(Task.Run(() => Assert.Throws<NullReferenceException>(() => con.send(data, (char)ClassTCPConnection.MSG_TYPE.STRING, false))).Wait(5000));
        }

        [Fact]
        public void ClientReconnectsWhileThereIsNoConnectionAndClosesAreSeen()
        {
            int port = Setup.FreePort();
            ClassTCPGeniusClient client = new ClassTCPGeniusClient();
            ClassTCPDalberenServer first = new ClassTCPDalberenServer();
            ClassTCPDalberenServer second = new ClassTCPDalberenServer();
            client.init(ClassTCPIPAddress.getIPAddress("127.0.0.1"), port, true);
            try
            {
                // With the third init argument set to true, start fails while nothing listens, yet
                // the client keeps trying and connects once first starts on the same port.
                Assert.False(client.start());
                Assert.False(client.waitForConnect(100));
                first.init(ClassTCPIPAddress.getIPAddress("127.0.0.1"), port);
                first.start();
                Assert.True(client.waitForConnect(5000));
                Assert.True(client.sendString("Wurst", (type, msg) => ClassTCPPackets.parseMsg(msg) == "Hui!"));
                first.stop();
                first.destroy();
                Assert.True(Setup.WaitFor(() => client.getConnection() == null));

                second.init(ClassTCPIPAddress.getIPAddress("127.0.0.1"), port);
                second.start();
                Assert.True(client.waitForConnect(5000));
                Assert.True(client.sendString("Wurst", (type, msg) => ClassTCPPackets.parseMsg(msg) == "Hui!"));
                Assert.Single(second.getConnections());
                using (Socket raw = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 5000 })
                {
                    raw.Connect(IPAddress.Loopback, port);
                    // The header is a 4-byte int of -5 followed by the 2-byte char of the STRING
                    // type. A receive of 0 bytes means the server closed the socket, and
                    // ReceiveTimeout makes a hang throw instead.
                    raw.Send(BitConverter.GetBytes(-5).Concat(BitConverter.GetBytes((char)ClassTCPConnection.MSG_TYPE.STRING)).ToArray());
                    Assert.Equal(0, raw.Receive(new byte[16]));
                }
                // The client is closed here so that second drops its connection; the finally block
                // calls stop and destroy again.
                client.stop();
                client.destroy();
                Assert.True(Setup.WaitFor(() => second.getConnections().Length == 0));
            }
            finally
            {
                client.stop();
                client.destroy();
                second.stop();
                second.destroy();
            }
        }
    }
}
