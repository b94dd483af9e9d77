/*
 * Eight-byte sequential struct laid out to match a native object. DestroyNative hands its address
 * to Module1.bbz, the same call VCMonitorCLI makes before freeing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct WVCMonitor
{
    private long _native;
    [SpecialName]
    public static unsafe void DestroyNative(WVCMonitor* A_0)
    {
        Module1.bbz(A_0);
    }
}
