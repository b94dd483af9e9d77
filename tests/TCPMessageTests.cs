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
            string arrived = Path.Combine(Directory.GetCurrentDirectory(), Path.GetFileName(source));
            byte[] data = new byte[300000];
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
            Assert.False(client.sendString("Wurst"));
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
