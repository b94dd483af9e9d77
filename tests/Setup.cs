using System.Runtime.CompilerServices;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The server's singletons fix their paths from the working folder when first used, so every
    /// test of this process shares one new, empty working folder.
    /// </summary>
    static class Setup
    {
        public static readonly string WorkingDir = Path.Combine(Path.GetTempPath(), "dalberen-tests-" + Guid.NewGuid().ToString("N"));
        private static bool _started = false;

        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(WorkingDir);
            Settings.Default.working_dir = WorkingDir;
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(WorkingDir, true);
        }

        /// <summary>
        /// The program's own start-up, step 1.
        /// </summary>
        public static void StartServer()
        {
            lock (WorkingDir)
            {
                if (!_started)
                {
                    ClassFileManager.Instance.Init();
                    if (!ClassFileManager.Instance.FileSettingsExist())
                    {
                        ClassFileManager.Instance.CopyConfig();
                    }
                    ClassServerWorkflowManager.Instance.Init();
                    _started = true;
                }
            }
        }

        public static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A file that the server is still writing counts as not there yet.
        /// </summary>
        public static bool WaitFor(Func<bool> Condition, int TimeoutMS = 5000)
        {
            for (int waited = 0; waited <= TimeoutMS; waited += 25)
            {
                try
                {
                    if (Condition())
                    {
                        return true;
                    }
                }
                catch (IOException)
                {
                }
                Thread.Sleep(25);
            }
            return false;
        }
    }

    /// <summary>
    /// The protocol server that the program starts, on a free port, with a JSON client on it.
    /// </summary>
    public abstract class ServerConnection : IDisposable
    {
        protected readonly Server.TCP.ClassTCPDalberenServer _server = new Server.TCP.ClassTCPDalberenServer();
        internal readonly JsonClient _client;

        protected ServerConnection()
        {
            Setup.StartServer();
            int port = Setup.FreePort();
            _server.init(ClassTCPIPAddress.getIPAddress("127.0.0.1"), port);
            _server.start();
            _client = new JsonClient(port);
        }

        public virtual void Dispose()
        {
            _client.Dispose();
            _server.stop();
            _server.destroy();
        }
    }
}
