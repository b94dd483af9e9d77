using System;
using System.Drawing;
using System.Runtime.InteropServices;
namespace Dalberen
{
    public class VCScreenAnalyseCLI : IDisposable
    {
        private unsafe WVCScreenAnalyse* _pWrapper;
        /// <summary>
        /// Allocates 8 bytes then runs the native constructor in place; the flag makes the finally
        /// block free the memory only if that constructor throws.
        /// </summary>
        public unsafe VCScreenAnalyseCLI()
        {
            _pWrapper = null;
            WVCScreenAnalyse* ptr = (WVCScreenAnalyse*)Module1.@new(8uL);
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
        /// order. The first three calls receive the pointer even when it is null.
        /// </summary>
        public unsafe void destroy()
        {
            Module1.bct(_pWrapper);
            Module1.bcu(_pWrapper);
            Module1.bci(_pWrapper);
            WVCScreenAnalyse* ptr = _pWrapper;
            if (ptr != null)
            {
                Module1.bcf(ptr);
                Module1.delete(ptr, 8uL);
            }
            _pWrapper = null;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Trigger calls are skipped without any signal when the native object is gone.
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
        /// Returns 0.0 after destroy, which is indistinguishable from a genuine zero reading.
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
        /// <summary>
        /// Returns 0 after destroy, which is indistinguishable from a genuine zero reading.
        /// </summary>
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
        /// <summary>
        /// No-op without a native object; no result is reported either way.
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
        /// Empty, so Dispose frees nothing; native resources go only through destroy().
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
        }
        public void Dispose()
        {
            Dispose(A_0: true);
            GC.SuppressFinalize(this);
        }
    }
}
