/*
 * Eight-byte value wrapping a single native 64-bit field; DestroyNative hands a pointer to it to
 * Module1.bcf.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct WVCScreenAnalyse
{
    private long _native;
    [SpecialName]
    public static unsafe void DestroyNative(WVCScreenAnalyse* A_0)
    {
        Module1.bcf(A_0);
    }
}
