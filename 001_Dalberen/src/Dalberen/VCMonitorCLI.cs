/*
 * Holds a pointer to a native WVCMonitor object, forwards a target size to it through Module1.bcb,
 * and on Dispose runs Module1.bbz and frees the 8-byte block. The constructor only sets the
 * pointer to null, and both methods that use it check for null first.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
namespace Dalberen
{
    public class VCMonitorCLI : IDisposable
    {
        private unsafe WVCMonitor* _pWrapper;
        public unsafe VCMonitorCLI()
        {
            _pWrapper = null;
        }
        private unsafe void DestroyWrapper()
        {
            WVCMonitor* A = _pWrapper;
            if (A != null)
            {
                Module1.bbz(A);
                Module1.delete(A, 8ul);
            }
            _pWrapper = null;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The Size is split into its Width and Height, which reach the native call as two separate
        /// ints.
        /// </summary>
        public unsafe void setSizeTarget(Size TargetSize)
        {
            WVCMonitor* ptr = _pWrapper;
            if (ptr != null)
            {
                WVCMonitor* A = ptr;
                int width = TargetSize.Width;
                int height = TargetSize.Height;
                Module1.bcb(A, width, height);
            }
        }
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
