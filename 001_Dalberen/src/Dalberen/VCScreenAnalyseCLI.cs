/*
 * Owns one native WVCScreenAnalyse object and exposes its operations as instance methods. Each
 * method reads the stored pointer, forwards to a single Module1 call and returns that call's
 * result. When the constructor's allocation failed, or destroy or Dispose has cleared the pointer,
 * each instance method skips the native call and returns a fixed default: false, null, 0, 0.0, or
 * -1 for roiNameToId. The static device queries need no instance and go straight to Module1.
 * Viewports and regions are referred to by the integer IDs the caller chose when adding them.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
namespace Dalberen
{
    public class VCScreenAnalyseCLI : IDisposable
    {
        /// <summary>
        /// Pointer returned by Module1.bce, or null after a failed allocation or after destroy;
        /// every instance method tests it before calling into native code.
        /// </summary>
        private unsafe WVCScreenAnalyse* _pWrapper;
        public unsafe VCScreenAnalyseCLI()
        {
            _pWrapper = null;
            WVCScreenAnalyse* ptr = (WVCScreenAnalyse*)Module1.@new(8uL);
            // flag is set on both branches, so the finally block deletes the 8-byte block only if
            // Module1.bce throws.
            bool flag = false;
            try
            {
                if (ptr != null)
                {
                    _pWrapper = Module1.bce(ptr);
                    flag = true;
                }
                else
                {
                    _pWrapper = null;
                    flag = true;
                }
            }
            finally
            {
                if (!flag)
                {
                    Module1.delete(ptr, 8uL);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Stops and closes the device before destroying it, so the native side is shut down in
        /// order. Nothing is called once the pointer is null.
        /// </summary>
        public unsafe void destroy()
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                // Module1.bct and Module1.bcu are the same calls that deviceStop and deviceClose
                // make, and their results are ignored here.
                Module1.bct(ptr);
                Module1.bcu(ptr);
                Module1.bci(ptr);
                Module1.bcf(ptr);
                // The constructor allocated 8 bytes, so the same size is passed back when freeing.
                Module1.delete(ptr, 8uL);
            }
            // Clearing the pointer makes a second destroy, or a Dispose after destroy, do nothing.
            _pWrapper = null;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// DNNPath goes to Module1.bcg unchanged; false is returned both when the native call
        /// reports failure and when there is no native object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool init(string DNNPath)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bcg(ptr, DNNPath);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Without a native object this does nothing. triggerBegin and triggerEnd return no result,
        /// so callers cannot tell whether Module1.bcj or Module1.bck ran.
        /// </summary>
        public unsafe void triggerBegin()
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                Module1.bcj(ptr);
            }
        }
        public unsafe void triggerEnd()
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                Module1.bck(ptr);
            }
        }
        /// <summary>
        /// Static, so it can be called before any instance exists. VCStreamCLI's device queries
        /// forward to these statics, so both classes report the same lists.
        /// </summary>
        public static string[] deviceGetAvailableTypes()
        {
            return Module1.bcl();
        }
        public static string[] deviceGetConnected(string DeviceType)
        {
            return Module1.bcm(DeviceType);
        }
        /// <summary>
        /// Start parameters and regular parameters come from separate Module1 calls (bcn and bco)
        /// for the same device type and connected device. The returned VCDeviceParameterCLI entries
        /// have the type that deviceInit and deviceSetParameters accept.
        /// </summary>
        public static VCDeviceParameterCLI[] deviceGetAvailableStartParameters(string DeviceType, string ConnectedDevice)
        {
            return Module1.bcn(DeviceType, ConnectedDevice);
        }
        public static VCDeviceParameterCLI[] deviceGetAvailableParameters(string DeviceType, string ConnectedDevice)
        {
            return Module1.bco(DeviceType, ConnectedDevice);
        }
        /// <summary>
        /// The device type, connected device and start parameters go to Module1.bcp together. A
        /// false result also covers the case where no native object exists.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool deviceInit(string DeviceType, string ConnectedDevice, VCDeviceParameterCLI[] StartParameters)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bcp(ptr, DeviceType, ConnectedDevice, StartParameters);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool deviceSetParameters(VCDeviceParameterCLI[] Parameters)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bcq(ptr, Parameters);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// deviceOpen, deviceStart, deviceStop and deviceClose each forward to one parameterless
        /// Module1 call. destroy reuses the stop and close calls, so a manual stop and close before
        /// destroy makes those calls twice.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool deviceOpen()
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bcr(ptr);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool deviceStart()
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bcs(ptr);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool deviceStop()
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bct(ptr);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool deviceClose()
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bcu(ptr);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Returns Module1.bcv's result. The ROI read methods take no image argument, so they
        /// depend on the native object rather than on anything passed from here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool deviceCapture()
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bcv(ptr);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// The name and image path go to Module1.bcw. screenRemove and screenSetActive take only
        /// ScreenName, so that string is the key callers reuse.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool screenAdd(string ScreenName, string ImagePath)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bcw(ptr, ScreenName, ImagePath);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool screenRemove(string ScreenName)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bcx(ptr, ScreenName);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool screenSetActive(string ScreenName)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bcy(ptr, ScreenName);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// RelCorners is passed as the same array, and ViewportSize is split into two ints; for a
        /// 640x480 size the native call receives 640 and 480.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool viewportAdd(int ViewportId, string ViewportName, PointF[] RelCorners, Size ViewportSize)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bcz(ptr, ViewportId, ViewportName, RelCorners, ViewportSize.Width, ViewportSize.Height);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool viewportRemove(int ViewportId)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bda(ptr, ViewportId);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Threshold is a double passed straight to Module1.bdb; this method adds no check of its
        /// own.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool viewportVisible(int ViewportId, double Threshold)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bdb(ptr, ViewportId, Threshold);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// The region is tied to a viewport only through the ViewportId integer. This class keeps
        /// no table of its own, so nothing here checks that the viewport exists.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool roiAdd(int ROIId, string ROIName, PointF[] RelCorners, int ViewportId)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bdc(ptr, ROIId, ROIName, RelCorners, ViewportId);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool roiRemove(int ROIId)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bdd(ptr, ROIId);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Returns -1, not 0, when there is no native object, whereas the numeric ROI readers fall
        /// back to 0.
        /// </summary>
        public unsafe int roiNameToId(string ROIName)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                int result = Module1.bde(ptr, ROIName);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return -1;
        }
        /// <summary>
        /// The text, double, int and 2D-code reads share one shape: a per-type Module1 call (bdf,
        /// bdg, bdh, bdi) and a per-type fallback of null, 0.0, 0 or null.
        /// </summary>
        public unsafe string roiReadText(int ROIId)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                string result = Module1.bdf(ptr, ROIId);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// A 0.0 result cannot be told apart from the fallback returned when there is no native
        /// object.
        /// </summary>
        public unsafe double roiReadDouble(int ROIId)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                double result = Module1.bdg(ptr, ROIId);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0.0;
        }
        public unsafe int roiReadInt(int ROIId)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                int result = Module1.bdh(ptr, ROIId);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0;
        }
        public unsafe string roiRead2DCode(int ROIId)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                string result = Module1.bdi(ptr, ROIId);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// ColorSpace and Methode are plain ints forwarded to Module1.bdj. The native call decides
        /// the length of the returned array, and null comes back when there is no native object.
        /// </summary>
        public unsafe int[] roiReadColor(int ROIId, int ColorSpace, int Methode)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                int[] result = Module1.bdj(ptr, ROIId, ColorSpace, Methode);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Colors is a jagged array passed through untouched; the int result is 0 when no native
        /// object exists.
        /// </summary>
        public unsafe int roiIsColorSet(int ROIId, int[][] Colors, int ColorSpace, int Methode, double Threshold)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                int result = Module1.bdk(ptr, ROIId, Colors, ColorSpace, Methode, Threshold);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0;
        }
        /// <summary>
        /// Takes the most arguments of any method here. They reach Module1.bdl in the declared
        /// order, with ProcName first after the pointer.
        /// </summary>
        public unsafe int roiIsBlinking(string ProcName, int ROIId, int TimeSpan, double BlinkRatio, double BlinkRatioThresh, int[][] Colors, int ColorSpace, int Methode)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                int result = Module1.bdl(ptr, ProcName, ROIId, TimeSpan, BlinkRatio, BlinkRatioThresh, Colors, ColorSpace, Methode);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0;
        }
        /// <summary>
        /// Returns nothing, so callers get no signal back, even when no native object exists;
        /// roiModifyRatio behaves the same way.
        /// </summary>
        public unsafe void roiModifyRotate(int ROIId, int Rotation)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                Module1.bdm(ptr, ROIId, Rotation);
            }
            GC.KeepAlive(this);
        }
        public unsafe void roiModifyRatio(int ROIId, int Ratio)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                Module1.bdn(ptr, ROIId, Ratio);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Str1, StringList and Threshold go to Module1.bdo, and its string result is returned;
        /// null comes back when there is no native object.
        /// </summary>
        public unsafe string textCompare(string Str1, string[] StringList, int Threshold)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                string result = Module1.bdo(ptr, Str1, StringList, Threshold);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// textIs and textContains take the same arguments, two strings and an int threshold, and
        /// differ only in the Module1 call, bdp versus bdq.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool textIs(string Str1, string Str2, int Threshold)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bdp(ptr, Str1, Str2, Threshold);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool textContains(string Str1, string Str2, int Threshold)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bdq(ptr, Str1, Str2, Threshold);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// MaxSize and DrawInfo go to Module1.bdr unchanged; DrawInfo crosses as a one-byte bool
        /// because of the U1 attribute.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool debugShowCaptured(int MaxSize, [MarshalAs(UnmanagedType.U1)] bool DrawInfo)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bdr(ptr, MaxSize, DrawInfo);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool debugShowROI(int ROIId)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bds(ptr, ROIId);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Takes a ProcName string like roiIsBlinking and passes it to Module1.bdt together with
        /// Size.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool debugShowBlinkingInfo(string ProcName, int Size)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bdt(ptr, ProcName, Size);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Uses the same Width and Height split as viewportAdd, sends it to Module1.bdu, and
        /// returns no result.
        /// </summary>
        public unsafe void monitorSetSizeTarget(Size TargetSize)
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                WVCScreenAnalyse* A = ptr;
                int width = TargetSize.Width;
                int height = TargetSize.Height;
                Module1.bdu(A, width, height);
            }
        }
        /// <summary>
        /// Parameterless; returns Module1.bdw's result, or false when there is no native object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool monitorDewarpManual()
        {
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bdw(ptr);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Frees the native object and its device through destroy().
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
            {
                destroy();
            }
        }
        public void Dispose()
        {
            Dispose(A_0: true);
            GC.SuppressFinalize(this);
        }
    }
}
