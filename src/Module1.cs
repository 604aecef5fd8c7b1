/*
 * The module's own global functions: native 8-bit strings turned into managed strings, and the
 * native memory that the bridge allocates for its callback objects.
 */
using System;
using System.Runtime.InteropServices;

internal static unsafe partial class Module1
{
    /// <summary>
    /// A null pointer gives null.
    /// </summary>
    public static String AnsiToCLRString(sbyte* str)
    {
        return Marshal.PtrToStringAnsi((IntPtr)str);
    }

    public static String SbyteToString(sbyte* str)
    {
        return AnsiToCLRString(str);
    }

    /// <summary>
    /// Zeroed native memory for one T, freed with NativeDelete.
    /// </summary>
    public static T* NativeNew<T>() where T : unmanaged
    {
        return (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));
    }

    public static void NativeDelete(void* ptr)
    {
        NativeMemory.Free(ptr);
    }
}
