/*
 * Manual scenarios that run the server and client against each other with fixed timings, all on
 * port 1234. Each test creates its objects, starts them, sends data, and sleeps so the background
 * threads can exchange it. Then it stops and destroys everything. Results show only on the
 * console, since most return values are ignored.
 */
using System;
using System.Linq;
using System.Threading;

namespace Server
{
    class ClassTCPTests
    {
        /// <summary>
        /// Either address may be null to skip that side, so this runs server only, client only, or
        /// both in one process. The client sends two strings, then three more from a separate
        /// thread one second apart; after five seconds the server is stopped before the client.
        /// </summary>
        public static void testSimple(String ClientAddress, String ServerAddress)
        {

            bool execClient = ClientAddress != null;
            bool execServer = ServerAddress != null;
            ClassTCPDalberenServer tcpServer = null;
            ClassTCPGeniusClient tcpClient = null;

            // server test
            if (execServer)
            {
                ClassTCPIPAddress ipAdr = ClassTCPIPAddress.getIPAddress(ServerAddress);
                tcpServer = new ClassTCPDalberenServer();
                tcpServer.init(ipAdr, 1234);
                tcpServer.start();
                // Only sleeps for 100 seconds; as a foreground thread it keeps the process alive
                // that long after the test returns.
                Thread timr = new Thread(() => {
                    for(int i = 0; i < 100; i++)
                    {
                        Thread.Sleep(1000);
                    }
                });
                timr.Start();
            }

            // client test
            if (execClient)
            {
                ClassTCPIPAddress ipAdrClient = ClassTCPIPAddress.getIPAddress(ClientAddress);
                tcpClient = new ClassTCPGeniusClient();
                tcpClient.init(ipAdrClient, 1234, true);
                tcpClient.start();
                
                tcpClient.sendString("Hallo Server1!");
               
                tcpClient.sendString("Hallo Server22!");
               
                // Not joined; its three sends start at about 0, 1 and 2 seconds, inside the
                // five-second wait below.
                Thread usrr = new Thread(() => {
                    for(int i = 0; i < 3; i++)
                    {
                        tcpClient.sendString("Hi server... " + i.ToString());
                        Thread.Sleep(1000);
                    }
                });
                usrr.Start();
            }

            // wait
            Thread.Sleep(5000);

            // destroy
            if (execServer)
            {
                tcpServer.stop();
                tcpServer.destroy();
                tcpServer = null;
            }

            if (execClient)
            {
                tcpClient.stop();
                tcpClient.destroy();
                tcpClient = null;
            }
        }

        /// <summary>
        /// Runs a server alone for 200 seconds so that outside clients can connect.
        /// </summary>
        public static void testServer(String ServerAddress)
        {
            ClassTCPIPAddress ipAdr = ClassTCPIPAddress.getIPAddress(ServerAddress);
            ClassTCPDalberenServer tcpServer;
            tcpServer = new ClassTCPDalberenServer();
            tcpServer.init(ipAdr, 1234);
            tcpServer.start();
            Thread.Sleep(200000);
            tcpServer.stop();
            tcpServer.destroy();
        }

        /// <summary>
        /// One client per file, each sending its file to a server at ServerAddress; the relative
        /// path makes the test depend on the working directory. It then waits 2,000,000 ms, about
        /// 33 minutes, before shutting the clients down.
        /// </summary>
        public static void testMultipleClients(String ServerAddress)
        {
            String path = "../../../../../../../../data/dnn/";
            String[] files = {
                    "dnn_ocr_text.weights",
                     "dnn_monitor_corners.weights",
                     "dnn_monitor_edges.weights",
                     "dnn_ocr_double.weights"
            };
            int clientCnt = files.Length;

            ClassTCPIPAddress ipAdrClient = ClassTCPIPAddress.getIPAddress(ServerAddress);
            ClassTCPGeniusClient[] clients = new ClassTCPGeniusClient[clientCnt];

            for (int i = 0; i < clientCnt; i++)
            {
                clients[i] = new ClassTCPGeniusClient();
                clients[i].init(ipAdrClient, 1234, true);
                clients[i].start();
                clients[i].waitForConnect(10000);
            }
            for (int i = 0; i < files.Length; i++)
            {
                clients[i].sendFile(path + files[i]);
            }

            Thread.Sleep(2000000);
            for (int i = 0; i < clientCnt; i++)
            {
                clients[i].stop();
                clients[i].destroy();
                clients[i] = null;
            }
        }

        /// <summary>
        /// Server and client in one process. The client sends "Wurst", which makes the server reply
        /// with four strings. The condition matches the reply containing "Brot" and stores it in
        /// theMsg on the receive thread before it is removed from the list, so theMsg is set
        /// whenever sendString returns true within its 10 seconds.
        /// </summary>
        public static void testSendAndWaitForResponse(String ServerAddress)
        {

            ClassTCPIPAddress ipAdr = ClassTCPIPAddress.getIPAddress(ServerAddress);
            ClassTCPDalberenServer tcpServer = new ClassTCPDalberenServer();
            tcpServer.init(ipAdr, 1234);
            tcpServer.start();

            ClassTCPGeniusClient tcpClient = new ClassTCPGeniusClient();
            tcpClient.init(ipAdr, 1234, true);
            
            tcpClient.start();
            tcpClient.waitForConnect(10000);

            String theMsg = null;
            Func<char, byte[], bool> Cond = new Func<char, byte[], bool>((char Type, byte[] Msg) => {
            if (Type == (char)ClassTCPConnection.MSG_TYPE.STRING)
                    {
                        if (ClassTCPPackets.parseMsg(Msg).Contains("Brot"))
                        {
                            theMsg = ClassTCPPackets.parseMsg(Msg);
                            return true;
                        }
                        return false;
                    }
            return false;
        });

            if (tcpClient.sendString("Wurst", Cond))
            {
                Console.WriteLine("Yeah! Wurst" + theMsg);
            }

            tcpServer.stop();
            tcpServer.destroy();
            tcpClient.stop();
            tcpClient.destroy();
        }
    }
}
