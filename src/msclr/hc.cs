/*
 * Declares hc, whose static _Needs_Context of false hides the base class's true.
 */
namespace msclr
{
    namespace interop
    {
        class hc : context_node_base
        {
            public hc() {}


            // no marshal required
            public static bool _Needs_Context = false;
        }
    }
}
