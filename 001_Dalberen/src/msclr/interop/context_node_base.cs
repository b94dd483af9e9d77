/*
 * Base class for the marshaling helpers, holding one mutable static flag that starts true and is
 * shared by every subclass.
 */
namespace msclr.interop
{
    internal class context_node_base
    {
        public static bool _Needs_Context = true;
    }
}
