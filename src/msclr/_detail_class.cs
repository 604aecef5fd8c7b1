/*
 * Static string markers: _safe_true is dummy_struct.dummy_string and _safe_false is null.
 */
using System.Runtime.CompilerServices;

namespace msclr
{
    struct _detail_class
    {
        public static string _safe_true = dummy_struct.dummy_string;
        public static string _safe_false = null;

        public unsafe struct dummy_struct {
            public static readonly string dummy_string = "";
        }
    }
}
