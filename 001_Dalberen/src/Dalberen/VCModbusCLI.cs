/*
 * Wraps one native WVCModbus object reached through an address and a port. The constructor
 * allocates and initializes it, each public method forwards its arguments to one Module1 call on
 * the stored pointer, and Dispose tears it down. The read methods hand their DefaultValue to the
 * native call and return whatever that call returns. The write methods return nothing, so their
 * outcome is not visible here. GC.KeepAlive after each call keeps this object reachable until the
 * native call has returned.
 */
using System;
using System.Runtime.InteropServices;
namespace Dalberen
{
    /// <summary>
    /// The constructor creates the native connection object for the address and port; after
    /// Dispose every call passes null.
    /// </summary>
    public class VCModbusCLI : IDisposable
    {
        /// <summary>
        /// Pointer returned by Module1.bbo; it is null when Module1.@new returned null and after
        /// DestroyWrapper has run.
        /// </summary>
        private unsafe WVCModbus* _pWrapper;
        public unsafe VCModbusCLI(string IPAddress, int Port)
        {
            _pWrapper = null;
            WVCModbus* ptr = (WVCModbus*)Module1.@new(8uL);
            // Both branches set flag, so the finally block deletes the 8-byte block only when
            // Module1.bbo throws; that exception still leaves the constructor.
            bool flag = false;
            try
            {
                if (ptr != null)
                {
                    _pWrapper = Module1.bbo(ptr, IPAddress, Port);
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
        /// Module1.bbp runs before the 8 bytes are returned, and the pointer is then cleared so a
        /// second Dispose does nothing.
        /// </summary>
        private unsafe void DestroyWrapper()
        {
            WVCModbus* ptr = _pWrapper;
            if (ptr != null)
            {
                Module1.bbp(ptr);
                Module1.delete(ptr, 8ul);
            }
            _pWrapper = null;
            GC.KeepAlive(this);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool connect()
        {
            bool result = Module1.bbq(_pWrapper);
            GC.KeepAlive(this);
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool disconnect()
        {
            bool result = Module1.bbr(_pWrapper);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// The U1 attributes make DefaultValue and the result cross the native boundary as one-byte
        /// bools.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool readBool(int Address, [MarshalAs(UnmanagedType.U1)] bool DefaultValue)
        {
            bool result = Module1.bbs(_pWrapper, Address, DefaultValue);
            GC.KeepAlive(this);
            return result;
        }
        public unsafe short readShort(int Address, short DefaultValue)
        {
            short result = Module1.bbt(_pWrapper, Address, DefaultValue);
            GC.KeepAlive(this);
            return result;
        }
        public unsafe float readFloat(int Address, float DefaultValue)
        {
            float result = Module1.bbu(_pWrapper, Address, DefaultValue);
            GC.KeepAlive(this);
            return result;
        }
        public unsafe void writeBool(int Address, [MarshalAs(UnmanagedType.U1)] bool Value)
        {
            Module1.bbv(_pWrapper, Address, Value);
            GC.KeepAlive(this);
        }
        public unsafe void writeShort(int Address, short Value)
        {
            Module1.bbw(_pWrapper, Address, Value);
            GC.KeepAlive(this);
        }
        public unsafe void writeFloat(int Address, float Value)
        {
            Module1.bbx(_pWrapper, Address, Value);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Only the true path frees the native object; Dispose(false) leaves it allocated.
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
