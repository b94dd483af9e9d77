// Stand-in for Module1, the native C++ half of the Dalberen C++/CLI assembly (see Module1.cs).
// This file: the vision engine, the video streamer and the monitor behind VCScreenAnalyseCLI,
// VCStreamCLI and VCMonitorCLI. No camera, image analysis or video stream is rebuilt: there is one
// stand-in device type with one connected device, the objects keep the state that their calls
// build up, ROI reads answer empty, and a stream sends nothing. The text comparisons are real.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Dalberen;

internal static unsafe partial class Module1
{
    private const string _deviceType = "Virtual Camera";
    private static readonly string[] _devicesConnected = { "Virtual Camera 0" };

    /// <summary>
    /// Start and runtime parameters of each connected device, shared by every object of the
    /// module as a device is.
    /// </summary>
    private static readonly Dictionary<string, List<VCDeviceParameterCLI>[]> _deviceParameters = new Dictionary<string, List<VCDeviceParameterCLI>[]>();

    private class ScreenAnalyseState
    {
        public string Device;
        public bool Opened;
        public bool Started;
        public int Frames;
        public Dictionary<string, ScreenState> Screens = new Dictionary<string, ScreenState>();
        public ScreenState Active;
        public HashSet<string> BlinkProcesses = new HashSet<string>();
    }

    private class ScreenState
    {
        public Dictionary<int, string> Viewports = new Dictionary<int, string>();
        public Dictionary<int, string> ROIs = new Dictionary<int, string>();
    }

    private class StreamState
    {
        public string DeviceType;
        public string Device;
        public bool Started;
    }

    private static VCDeviceParameterCLI _parameter(string Name, string Value)
    {
        return new VCDeviceParameterCLI { name = Name, value = Value, type = "Int32" };
    }

    /// <summary>
    /// The parameter lists of a connected device (0 start, 1 runtime), null for an unknown one.
    /// </summary>
    private static List<VCDeviceParameterCLI>[] _device(string DeviceType, string ConnectedDevice)
    {
        if (DeviceType != _deviceType || Array.IndexOf(_devicesConnected, ConnectedDevice) < 0)
        {
            return null;
        }
        lock (_deviceParameters)
        {
            if (!_deviceParameters.ContainsKey(ConnectedDevice))
            {
                _deviceParameters[ConnectedDevice] = new List<VCDeviceParameterCLI>[]
                {
                    new List<VCDeviceParameterCLI> { _parameter("Width", "640"), _parameter("Height", "480"), _parameter("FPS", "30") },
                    new List<VCDeviceParameterCLI> { _parameter("Brightness", "50"), _parameter("Contrast", "50"), _parameter("Exposure", "10") },
                };
            }
            return _deviceParameters[ConnectedDevice];
        }
    }

    private static VCDeviceParameterCLI[] _copyParameters(List<VCDeviceParameterCLI>[] Device, int Kind)
    {
        if (Device == null)
        {
            return null;
        }
        lock (_deviceParameters)
        {
            return Device[Kind].ConvertAll(p => new VCDeviceParameterCLI { name = p.name, value = p.value, type = p.type }).ToArray();
        }
    }

    /// <summary>
    /// Sets the values of the named parameters; null entries are skipped. False when a name is
    /// not a parameter of the device, whose value is then left out.
    /// </summary>
    private static bool _setParameters(List<VCDeviceParameterCLI>[] Device, int Kind, VCDeviceParameterCLI[] Values)
    {
        bool allKnown = true;
        lock (_deviceParameters)
        {
            foreach (VCDeviceParameterCLI value in Values ?? new VCDeviceParameterCLI[0])
            {
                VCDeviceParameterCLI target = value == null ? null : Device[Kind].Find(p => p.name == value.name);
                if (target != null)
                {
                    target.value = value.value;
                }
                else if (value != null)
                {
                    allKnown = false;
                }
            }
        }
        return allKnown;
    }

    // Monitor: nothing creates one; it has no window to size.
    public static void bbz(WVCMonitor* Ptr)
    {
        _release(Ptr);
    }

    public static void bcb(WVCMonitor* Ptr, int Width, int Height)
    {
    }

    // Screen analysis
    public static WVCScreenAnalyse* bce(WVCScreenAnalyse* Ptr)
    {
        return _construct(Ptr, new ScreenAnalyseState());
    }

    public static void bcf(WVCScreenAnalyse* Ptr)
    {
        _release(Ptr);
    }

    public static bool bcg(WVCScreenAnalyse* Ptr, string DNNPath)
    {
        return _state<ScreenAnalyseState>(Ptr) != null && DNNPath != null;
    }

    public static bool bci(WVCScreenAnalyse* Ptr)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || s.Device == null)
        {
            return false;
        }
        s.Device = null;
        s.Opened = s.Started = false;
        return true;
    }

    public static void bcj(WVCScreenAnalyse* Ptr)
    {
    }

    public static void bck(WVCScreenAnalyse* Ptr)
    {
    }

    public static string[] bcl()
    {
        return new string[] { _deviceType };
    }

    public static string[] bcm(string DeviceType)
    {
        return DeviceType == _deviceType ? (string[])_devicesConnected.Clone() : new string[0];
    }

    public static VCDeviceParameterCLI[] bcn(string DeviceType, string ConnectedDevice)
    {
        return _copyParameters(_device(DeviceType, ConnectedDevice), 0);
    }

    public static VCDeviceParameterCLI[] bco(string DeviceType, string ConnectedDevice)
    {
        return _copyParameters(_device(DeviceType, ConnectedDevice), 1);
    }

    public static bool bcp(WVCScreenAnalyse* Ptr, string DeviceType, string ConnectedDevice, VCDeviceParameterCLI[] StartParameters)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        List<VCDeviceParameterCLI>[] device = _device(DeviceType, ConnectedDevice);
        if (s == null || device == null || s.Opened)
        {
            return false;
        }
        s.Device = ConnectedDevice;
        return _setParameters(device, 0, StartParameters);
    }

    public static bool bcq(WVCScreenAnalyse* Ptr, VCDeviceParameterCLI[] Parameters)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || !s.Opened)
        {
            return false;
        }
        return _setParameters(_device(_deviceType, s.Device), 1, Parameters);
    }

    public static bool bcr(WVCScreenAnalyse* Ptr)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || s.Device == null || s.Opened)
        {
            return false;
        }
        s.Opened = true;
        return true;
    }

    public static bool bcs(WVCScreenAnalyse* Ptr)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || !s.Opened || s.Started)
        {
            return false;
        }
        s.Started = true;
        return true;
    }

    public static bool bct(WVCScreenAnalyse* Ptr)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || !s.Started)
        {
            return false;
        }
        s.Started = false;
        return true;
    }

    public static bool bcu(WVCScreenAnalyse* Ptr)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || !s.Opened)
        {
            return false;
        }
        s.Opened = s.Started = false;
        return true;
    }

    public static bool bcv(WVCScreenAnalyse* Ptr)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || !s.Started)
        {
            return false;
        }
        s.Frames++;
        return true;
    }

    public static bool bcw(WVCScreenAnalyse* Ptr, string ScreenName, string ImagePath)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || ScreenName == null || s.Screens.ContainsKey(ScreenName) || !File.Exists(ImagePath))
        {
            return false;
        }
        s.Screens[ScreenName] = new ScreenState();
        return true;
    }

    public static bool bcx(WVCScreenAnalyse* Ptr, string ScreenName)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || ScreenName == null || !s.Screens.ContainsKey(ScreenName))
        {
            return false;
        }
        if (s.Active == s.Screens[ScreenName])
        {
            s.Active = null;
        }
        return s.Screens.Remove(ScreenName);
    }

    public static bool bcy(WVCScreenAnalyse* Ptr, string ScreenName)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || ScreenName == null || !s.Screens.ContainsKey(ScreenName))
        {
            return false;
        }
        s.Active = s.Screens[ScreenName];
        return true;
    }

    public static bool bcz(WVCScreenAnalyse* Ptr, int ViewportId, string ViewportName, PointF[] RelCorners, int Width, int Height)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || s.Active == null || ViewportName == null || RelCorners == null || RelCorners.Length != 4 || s.Active.Viewports.ContainsKey(ViewportId))
        {
            return false;
        }
        s.Active.Viewports[ViewportId] = ViewportName;
        return true;
    }

    public static bool bda(WVCScreenAnalyse* Ptr, int ViewportId)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        return s != null && s.Active != null && s.Active.Viewports.Remove(ViewportId);
    }

    public static bool bdb(WVCScreenAnalyse* Ptr, int ViewportId, double Threshold)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        return s != null && s.Active != null && s.Active.Viewports.ContainsKey(ViewportId) && s.Frames > 0;
    }

    public static bool bdc(WVCScreenAnalyse* Ptr, int ROIId, string ROIName, PointF[] RelCorners, int ViewportId)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null || s.Active == null || ROIName == null || RelCorners == null || s.Active.ROIs.ContainsKey(ROIId)
            || (ViewportId != -1 && !s.Active.Viewports.ContainsKey(ViewportId)))
        {
            return false;
        }
        s.Active.ROIs[ROIId] = ROIName;
        return true;
    }

    public static bool bdd(WVCScreenAnalyse* Ptr, int ROIId)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        return s != null && s.Active != null && s.Active.ROIs.Remove(ROIId);
    }

    public static int bde(WVCScreenAnalyse* Ptr, string ROIName)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s != null && s.Active != null)
        {
            foreach (KeyValuePair<int, string> roi in s.Active.ROIs)
            {
                if (roi.Value == ROIName)
                {
                    return roi.Key;
                }
            }
        }
        return -1;
    }

    public static string bdf(WVCScreenAnalyse* Ptr, int ROIId)
    {
        return Ptr == null ? null : "";
    }

    public static double bdg(WVCScreenAnalyse* Ptr, int ROIId)
    {
        return 0.0;
    }

    public static int bdh(WVCScreenAnalyse* Ptr, int ROIId)
    {
        return 0;
    }

    public static string bdi(WVCScreenAnalyse* Ptr, int ROIId)
    {
        return Ptr == null ? null : "";
    }

    public static int[] bdj(WVCScreenAnalyse* Ptr, int ROIId, int ColorSpace, int Methode)
    {
        return Ptr == null ? null : new int[3];
    }

    public static int bdk(WVCScreenAnalyse* Ptr, int ROIId, int[][] Colors, int ColorSpace, int Methode, double Threshold)
    {
        return 0;
    }

    public static int bdl(WVCScreenAnalyse* Ptr, string ProcName, int ROIId, int TimeSpan, double BlinkRatio, double BlinkRatioThresh, int[][] Colors, int ColorSpace, int Methode)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s != null && ProcName != null)
        {
            s.BlinkProcesses.Add(ProcName);
        }
        return 0;
    }

    public static void bdm(WVCScreenAnalyse* Ptr, int ROIId, int Rotation)
    {
    }

    public static void bdn(WVCScreenAnalyse* Ptr, int ROIId, int Ratio)
    {
    }

    /// <summary>
    /// Edit distance (insert, delete, replace) from Word to Text; with PartOfText the distance to
    /// the closest part of Text, so "Helo" is 1 away from a part of "Hello World".
    /// </summary>
    private static int _distance(string Word, string Text, bool PartOfText)
    {
        int[] row = new int[Text.Length + 1];
        for (int j = 0; j <= Text.Length; j++)
        {
            row[j] = PartOfText ? 0 : j;
        }
        for (int i = 1; i <= Word.Length; i++)
        {
            int diagonal = row[0];
            row[0] = i;
            for (int j = 1; j <= Text.Length; j++)
            {
                int above = row[j];
                row[j] = Math.Min(Math.Min(row[j - 1], above) + 1, diagonal + (Word[i - 1] == Text[j - 1] ? 0 : 1));
                diagonal = above;
            }
        }
        int best = row[Text.Length];
        if (PartOfText)
        {
            foreach (int d in row)
            {
                best = Math.Min(best, d);
            }
        }
        return best;
    }

    public static string bdo(WVCScreenAnalyse* Ptr, string Str1, string[] StringList, int Threshold)
    {
        if (Ptr == null)
        {
            return null;
        }
        string best = "";
        int bestDistance = Threshold + 1;
        foreach (string s in StringList ?? new string[0])
        {
            int d = Str1 == null || s == null ? int.MaxValue : _distance(Str1, s, false);
            if (d < bestDistance)
            {
                best = s;
                bestDistance = d;
            }
        }
        return best;
    }

    public static bool bdp(WVCScreenAnalyse* Ptr, string Str1, string Str2, int Threshold)
    {
        return Ptr != null && Str1 != null && Str2 != null && _distance(Str1, Str2, false) <= Threshold;
    }

    public static bool bdq(WVCScreenAnalyse* Ptr, string Str1, string Str2, int Threshold)
    {
        return Ptr != null && Str1 != null && Str2 != null && _distance(Str1, Str2, true) <= Threshold;
    }

    public static bool bdr(WVCScreenAnalyse* Ptr, int MaxSize, bool DrawInfo)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null)
        {
            return false;
        }
        Console.WriteLine("VCScreenAnalyse debug: captured frames " + s.Frames + ", max size " + MaxSize + ", info " + DrawInfo);
        return s.Frames > 0;
    }

    public static bool bds(WVCScreenAnalyse* Ptr, int ROIId)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null)
        {
            return false;
        }
        bool known = s.Active != null && s.Active.ROIs.ContainsKey(ROIId);
        Console.WriteLine("VCScreenAnalyse debug: ROI " + ROIId + (known ? " '" + s.Active.ROIs[ROIId] + "'" : " unknown"));
        return known;
    }

    public static bool bdt(WVCScreenAnalyse* Ptr, string ProcName, int Size)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        if (s == null)
        {
            return false;
        }
        bool known = ProcName != null && s.BlinkProcesses.Contains(ProcName);
        Console.WriteLine("VCScreenAnalyse debug: blinking process " + ProcName + (known ? " not blinking" : " unknown") + ", size " + Size);
        return known;
    }

    public static void bdu(WVCScreenAnalyse* Ptr, int Width, int Height)
    {
    }

    public static bool bdw(WVCScreenAnalyse* Ptr)
    {
        ScreenAnalyseState s = _state<ScreenAnalyseState>(Ptr);
        return s != null && s.Frames > 0;
    }

    // Stream
    public static WVCStream* bdx(WVCStream* Ptr)
    {
        return _construct(Ptr, new StreamState());
    }

    public static void bdy(WVCStream* Ptr)
    {
        _release(Ptr);
    }

    public static bool bdz(WVCStream* Ptr, string DeviceType, string ConnectedDevice, VCDeviceParameterCLI[] StartParameters)
    {
        StreamState s = _state<StreamState>(Ptr);
        List<VCDeviceParameterCLI>[] device = _device(DeviceType, ConnectedDevice);
        if (s == null || device == null || s.Started)
        {
            return false;
        }
        s.DeviceType = DeviceType;
        s.Device = ConnectedDevice;
        return _setParameters(device, 0, StartParameters);
    }

    public static bool bea(WVCStream* Ptr)
    {
        StreamState s = _state<StreamState>(Ptr);
        if (s == null || s.Device == null)
        {
            return false;
        }
        s.Started = false;
        s.DeviceType = s.Device = null;
        return true;
    }

    public static bool beb(WVCStream* Ptr, string MulticastAddress, int Port)
    {
        StreamState s = _state<StreamState>(Ptr);
        if (s == null || s.Device == null || s.Started || MulticastAddress == null)
        {
            return false;
        }
        s.Started = true;
        return true;
    }

    public static bool bec(WVCStream* Ptr)
    {
        StreamState s = _state<StreamState>(Ptr);
        if (s == null || !s.Started)
        {
            return false;
        }
        s.Started = false;
        return true;
    }

    public static bool bed(WVCStream* Ptr, string DeviceType, string ConnectedDevice)
    {
        StreamState s = _state<StreamState>(Ptr);
        return s != null && s.Started && (DeviceType == null || DeviceType == s.DeviceType) && (ConnectedDevice == null || ConnectedDevice == s.Device);
    }

    public static bool bee(WVCStream* Ptr, VCDeviceParameterCLI[] Parameters)
    {
        StreamState s = _state<StreamState>(Ptr);
        if (s == null || s.Device == null)
        {
            return false;
        }
        return _setParameters(_device(s.DeviceType, s.Device), 1, Parameters);
    }
}
