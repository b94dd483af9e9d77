using System;
using System.Xml;

namespace Server
{
    /// <summary>
    /// Reads the config file: a root element holding one element per section, each holding one
    /// element per key.
    /// </summary>
    public sealed class ClassServerXML
    {
        private static readonly object _padlock = new object();
        private static ClassServerXML _instance = null;

        private ClassServerXML()
        {
        }

        public static ClassServerXML Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_padlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ClassServerXML();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns the key's text, or null when the file, the section or the key is missing.
        /// </summary>
        public string ReadXmlNode(string FilePath, string Section, string Key)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FilePath);
                return doc.DocumentElement?[Section]?[Key]?.InnerText;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerXML.ReadXmlNode", 891, ConsoleColor.Red, ex);
                return null;
            }
        }

        /// <summary>
        /// Fills ClassServerSettings from the SERVER section. False when a key is missing or its
        /// value does not convert; the keys before it are then already set.
        /// </summary>
        public bool LoadAllFileSettingsReadNode(string FilePath)
        {
            try
            {
                Func<string, string> read = (Key) => ReadXmlNode(FilePath, "SERVER", Key) ?? throw new XmlException("Key '" + Key + "' is missing in " + FilePath);
                ClassServerSettings settings = ClassServerSettings.Instance;
                settings.IP = read("IP");
                settings.ConfVersion = Convert.ToInt32(read("ConfVersion"));
                settings.Port = Convert.ToInt32(read("Port"));
                settings.ExtractStraight = Convert.ToBoolean(read("ExtractStraight"));
                settings.ScriptEnable = Convert.ToBoolean(read("ScriptEnable"));
                settings.ServerLoopSleep = Convert.ToInt32(read("ServerLoopSleep"));
                settings.InstanceServerSocektJoin = Convert.ToInt32(read("InstanceServerSocektJoin"));
                settings.InstanceFileCheckJoin = Convert.ToInt32(read("InstanceFileCheckJoin"));
                settings.InstanceLicenceJoin = Convert.ToInt32(read("InstanceLicenceJoin"));
                settings.StreamTimeoutException_millisec = Convert.ToInt32(read("StreamTimeoutException_millisec"));
                settings.WCDeviceInfos = Convert.ToBoolean(read("WCDeviceInfos"));
                return true;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerXML.LoadAllFileSettingsReadNode", 891, ConsoleColor.Red, ex);
                return false;
            }
        }
    }
}
