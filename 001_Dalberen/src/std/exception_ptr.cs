/*
 * Sixteen-byte struct laid out to match a native exception pointer; its two static helpers forward
 * to Module1 copy and destroy routines.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct exception_ptr
    {
        private long _ptr;
        [System.Runtime.CompilerServices.SpecialName]
        public unsafe static void CopyFrom(exception_ptr* A_0, exception_ptr* A_1)
        {
            // The copy is skipped when the destination A_0 is null; A_1 is not checked here.
            if (A_0 != null)
            {
                Module1.__ExceptionPtrCopy(A_0, A_1);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public unsafe static void Destroy(exception_ptr* A_0)
        {
            Module1.__ExceptionPtrDestroy(A_0);
        }
    }
}
