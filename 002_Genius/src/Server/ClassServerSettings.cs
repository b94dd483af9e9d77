/*
 * Holds the server's config values in one process-wide instance reached through Instance. The
 * properties have public setters and start at their type defaults, so anything read before the
 * SERVER section is loaded comes back as null, zero or false. When a load stops at a bad key, the
 * properties before it are already set.
 */
namespace Server
{
    /// <summary>
    /// The SERVER section of the config file, filled by ClassServerXML.
    /// </summary>
    public sealed class ClassServerSettings
    {
        public string IP { get; set; }
        public int ConfVersion { get; set; }
        public int Port { get; set; }
        public bool ExtractStraight { get; set; }
        public bool ScriptEnable { get; set; }
        public int ServerLoopSleep { get; set; }
        public int InstanceServerSocektJoin { get; set; }
        public int InstanceFileCheckJoin { get; set; }
        public int InstanceLicenceJoin { get; set; }
        public int StreamTimeoutException_millisec { get; set; }
        public bool WCDeviceInfos { get; set; }

        private static readonly object _padlock = new object();
        private static ClassServerSettings _instance = null;

        private ClassServerSettings()
        {
        }

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists, and the
        /// inner check stops two threads that both saw null from each creating one.
        /// </summary>
        public static ClassServerSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_padlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ClassServerSettings();
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
