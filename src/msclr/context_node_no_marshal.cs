/*
 * Declares context_node_no_marshal, whose static _Needs_Context of false hides the base class's
 * true.
 */
namespace msclr
{
    namespace interop
    {
        class context_node_no_marshal : context_node_base
        {
            public context_node_no_marshal() {}


            // no marshal required
            public static bool _Needs_Context = false;
        }
    }
}
