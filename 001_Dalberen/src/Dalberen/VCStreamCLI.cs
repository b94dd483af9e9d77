/*
 * Owns one native WVCStream object. The constructor allocates 8 bytes and initializes them with
 * Module1.bdx. The instance methods forward to one Module1 call each and return false when the
 * pointer is null. Dispose runs Module1.bdy and frees the block. The four static device queries do
 * no work of their own and return what the matching VCScreenAnalyseCLI statics return.
 */
using System;
using System.Runtime.InteropServices;
namespace Dalberen
{
    public class VCStreamCLI : IDisposable
    {
        /// <summary>
        /// Null after a failed allocation or after Dispose; destroy() leaves it set.
        /// </summary>
        private unsafe WVCStream* _pWrapper;
        public unsafe VCStreamCLI()
        {
            _pWrapper = null;
            WVCStream* ptr = (WVCStream*)Module1.@new(8uL);
            // flag is set on both branches, so the finally block frees the 8 bytes only if
            // Module1.bdx throws.
            bool flag = false;
            try
            {
                if (ptr != null)
                {
                    _pWrapper = Module1.bdx(ptr);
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
        /// Unlike destroy(), this calls Module1.bdy, gives the memory back, and clears the pointer,
        /// so a repeated Dispose does nothing.
        /// </summary>
        private unsafe void DestroyWrapper()
        {
            WVCStream* ptr = _pWrapper;
            if (ptr != null)
            {
                Module1.bdy(ptr);
                Module1.delete(ptr, 8uL);
            }
            _pWrapper = null;
            GC.KeepAlive(this);
        }
        public static string[] deviceGetAvailableTypes()
        {
            return VCScreenAnalyseCLI.deviceGetAvailableTypes();
        }
        public static string[] deviceGetConnected(string ConnectedDevice)
        {
            return VCScreenAnalyseCLI.deviceGetConnected(ConnectedDevice);
        }
        public static VCDeviceParameterCLI[] deviceGetAvailableStartParameters(string DeviceType, string ConnectedDevice)
        {
            return VCScreenAnalyseCLI.deviceGetAvailableStartParameters(DeviceType, ConnectedDevice);
        }
        public static VCDeviceParameterCLI[] deviceGetAvailableParameters(string DeviceType, string ConnectedDevice)
        {
            return VCScreenAnalyseCLI.deviceGetAvailableParameters(DeviceType, ConnectedDevice);
        }
        /// <summary>
        /// Takes the same three arguments as VCScreenAnalyseCLI.deviceInit but sends them to
        /// Module1.bdz; returns false when there is no native object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool init(string DeviceType, string ConnectedDevice, VCDeviceParameterCLI[] StartParameters)
        {
            WVCStream* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bdz(ptr, DeviceType, ConnectedDevice, StartParameters);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Returns Module1.bea's result but neither frees the 8-byte block nor clears _pWrapper.
        /// Later calls therefore still reach the native object, and Dispose still runs Module1.bdy
        /// afterwards.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool destroy()
        {
            WVCStream* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bea(ptr);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// MulticastAddress and Port go to Module1.beb unchanged; no address format is checked
        /// here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool start(string MulticastAddress, int Port)
        {
            WVCStream* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.beb(ptr, MulticastAddress, Port);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool stop()
        {
            WVCStream* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bec(ptr);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// The device type and connected device go to Module1.bed along with the pointer; this
        /// class holds no other state to answer from.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isStarted(string DeviceType, string ConnectedDevice)
        {
            WVCStream* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bed(ptr, DeviceType, ConnectedDevice);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Accepts entries of the type returned by deviceGetAvailableParameters; the array goes to
        /// Module1.bee as it is.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool setParameters(VCDeviceParameterCLI[] Parameters)
        {
            WVCStream* ptr = _pWrapper;
            if (ptr != null)
            {
                bool result = Module1.bee(ptr, Parameters);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Dispose(false) frees nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
            {
                DestroyWrapper();
            }
        }
        public void Dispose()
        {
            Dispose(A_0: true);
            GC.SuppressFinalize(this);
        }
    }
}
