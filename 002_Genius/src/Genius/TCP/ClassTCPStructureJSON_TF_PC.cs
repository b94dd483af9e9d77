/*
 * Host description returned for PcInfo replies and GetServerPCInfos commands: identifiers, machine
 * name, OS and process bitness, OS version, platform, processor count and product text.
 */
namespace Genius.TCP
{
    public class ClassTCPStructureJSON_TF_PC
    {
        public int Id { get; set; }
        public string IdStr { get; set; }
        public string ServerPath { get; set; }
        public string MachineName { get; set; }
        public bool Is64BitOperatingSystem { get; set; }
        public bool Is64BitProcess { get; set; }
        public string VersionString { get; set; }
        public string Platform { get; set; }
        public int ProcessorCount { get; set; }
        public string ProductInfo { get; set; }
    }
}
