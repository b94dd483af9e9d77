/*
 * Two disposable helpers that release unmanaged memory. NativeBuffer hands its pointer to
 * Module1.bbn on disposal. UnicodeStringMarshaler copies a managed string into unmanaged memory
 * and frees it with Marshal.FreeHGlobal.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace msclr.interop
{
    internal class NativeBuffer : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;
        private unsafe void FreeBuffer()
        {
            Module1.bbn(_ptr);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Both branches pass _ptr to Module1.bbn, so disposal acts the same whether or not it
        /// comes from Dispose().
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
            {
                Module1.bbn(_ptr);
                GC.KeepAlive(this);
            }
            else
            {
                FreeBuffer();
            }
        }
        public void Dispose()
        {
            Dispose(A_0: true);
            GC.SuppressFinalize(this);
        }
    }
    internal class UnicodeStringMarshaler : context_node_base, IDisposable
    {
        private IntPtr _ip;
        /// <summary>
        /// Marshal.StringToHGlobalUni writes a null-terminated UTF-16 copy, which for "ab" is 6
        /// bytes. The pointer is then written into *_to_object as a 64-bit value.
        /// </summary>
        public unsafe UnicodeStringMarshaler(char** _to_object, string _from_object)
        {
            char* value = (char*)Marshal.StringToHGlobalUni(_from_object).ToPointer();
            _ip = new IntPtr(value);
            *(long*)_to_object = (long)_ip.ToPointer();
        }
        /// <summary>
        /// A null source string leaves _ip as IntPtr.Zero, which this check skips.
        /// </summary>
        private void FreeString()
        {
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
        }
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
            {
                FreeString();
            }
            else
            {
                FreeString();
            }
        }
        public void Dispose()
        {
            Dispose(A_0: true);
            GC.SuppressFinalize(this);
        }
    }
}
