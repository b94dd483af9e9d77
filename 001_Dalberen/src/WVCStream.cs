/*
 * Eight-byte value holding one native 64-bit field; DestroyNative passes a pointer to it on to
 * Module1.bdy.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct WVCStream
{
    private long _native;
    [SpecialName]
    public static unsafe void DestroyNative(WVCStream* A_0)
    {
        Module1.bdy(A_0);
    }
}
