/*
 * Pairs a native allocation sized from a managed string's length with its release; neither method
 * copies any characters.
 */
namespace Dalberen
{
    internal class VCConvertCLI
    {
        public static unsafe sbyte* _cvtStringAlloc(string Str)
        {
            if (Str == null)
            {
                return null;
            }
            // For "abc" this requests (3 + 1) * 2 = 8 bytes, and a null string requests nothing
            // and yields null.
            return (sbyte*)Module1.malloc((ulong)((Str.Length + 1) * 2));
        }
        public static unsafe void _cvtStringFree(sbyte* Bytes)
        {
            if (Bytes != null)
            {
                Module1.free(Bytes);
            }
        }
    }
}
