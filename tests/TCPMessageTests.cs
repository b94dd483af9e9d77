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
                Assert.True(Setup.WaitFor(() => File.Exists(arrived) && new FileInfo(arrived).Length == data.Length));
                Assert.Equal(data, File.ReadAllBytes(arrived));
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
        public void ClientReconnectsOnceTheServerComesUp()
        {
            int port = Setup.FreePort();
            ClassTCPGeniusClient client = new ClassTCPGeniusClient();
            ClassTCPDalberenServer server = new ClassTCPDalberenServer();
            client.init(ClassTCPIPAddress.getIPAddress("127.0.0.1"), port, true);
            try
            {
                Assert.False(client.start());
                Assert.False(client.waitForConnect(100));
                server.init(ClassTCPIPAddress.getIPAddress("127.0.0.1"), port);
                server.start();
                Assert.True(client.waitForConnect(5000));
                Assert.True(Setup.WaitFor(() => server.getConnections().Length == 1));
            }
            finally
            {
                client.stop();
                client.destroy();
                server.stop();
                server.destroy();
            }
        }
    }
}
