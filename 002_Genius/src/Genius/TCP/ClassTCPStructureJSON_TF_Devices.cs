/*
 * One payload class shared by every device and stream reply in ProcessJSON and by
 * GetAvailableDeviceTypes; Json.NET leaves fields absent from the JSON at their defaults.
 */
using System.Collections.Generic;

namespace Genius.TCP
{
    public class ClassTCPStructureJSON_TF_Devices
    {
        public string DeviceType;
        public string DeviceConnected;
        public string DeviceParameter;
        public bool DeviceParameterSetOK;
        public bool StreamInitOK;
        public bool StreamStartOK;
        public bool StreamStopOK;
        public bool StreamInitAndStartOK;
        public bool StreamStopAndDestroyOK;
        public bool StreamDestroyOK;
        public bool StreamParameterSetOK;
        public bool StreamIsStarted;
        public string MulticastAddress;
        public int Port;
        public int Delay;

        public string[] DeviceTypes;
        public string[] DevicesConnected;

        /// <summary>
        /// Starts as an empty list, so a newly constructed instance never holds null here.
        /// </summary>
        public List<ClassTCPStructureJSON_TF_DevicesParameter> ListDevicePara = new List<ClassTCPStructureJSON_TF_DevicesParameter>();
    }
}
