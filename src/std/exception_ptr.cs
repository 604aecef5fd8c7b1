/*
 * Gives the native exception_ptr value its copy-assignment and destruction, each handing raw
 * pointers straight to the matching Module1 helper.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace std
{
    /// <summary>
    /// Size = 8 reserves eight bytes, so the address handed to the helpers covers the whole value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass()]
    unsafe struct exception_ptr
    {
        [System.Runtime.CompilerServices.SpecialName()]
        public unsafe static void op_Assign(exception_ptr* dest, exception_ptr* src)
        {
            Module1.__ExceptionPtrCopy(dest, src);
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public unsafe static void op_Destructor(exception_ptr* ptr)
        {
            Module1.__ExceptionPtrDestroy(ptr);
        }
    }
}
