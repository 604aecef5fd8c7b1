/*
 * Manages the lifetime of memory handed to native code. marshal_context keeps a list of cleanup
 * objects and disposes each in turn. context_node_ansi_string releases a native buffer through
 * Module1.NativeDelete. context_node_unicode_string copies a managed string into unmanaged UTF-16
 * memory, gives the caller its address and frees it on disposal. The static _Needs_Context flag on
 * context_node_base is true, and context_node_no_marshal hides it with its own false copy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using std;

namespace msclr
{
    namespace interop
    {
        class context_node_base
        {
            public context_node_base() {}
            /// <summary>
            /// A static field, so derived classes that redeclare it hide it rather than override
            /// it; which value is read depends on the type named in the access.
            /// </summary>
            public static bool _Needs_Context = true;
        }

        class marshal_context : IDisposable
        {

            /// <summary>
            /// Disposal walks this list in insertion order and disposes only the entries that
            /// implement IDisposable; other entries are skipped.
            /// </summary>
            internal readonly LinkedList<Object> _clean_up_list = new LinkedList<Object>();
            public marshal_context() {}

            private void DoCleanupFuncClean()
            {
                LinkedList<Object>.Enumerator enumerator = this._clean_up_list.GetEnumerator();
                // The first MoveNext guards the do-while, so an empty list does nothing.
                if (enumerator.MoveNext())
                {
                    do
                    {
                        IDisposable current = enumerator.Current as IDisposable;
                        if (current != null)
                        {
                            current.Dispose();
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                // Cleanup runs only for true, which the public Dispose always passes.
                if (disposing)
                {
                    this.DoCleanupFuncClean();
                }
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }




            public class hd
            {
                public hd() {}
            }

        }


        class context_node_ansi_string : context_node_base, IDisposable
        {
            private unsafe sbyte *_ptr;


            private unsafe void DoCleanupFuncClean()
            {
                Module1.NativeDelete(this._ptr);
            }

            private unsafe void DoCleanupFunc()
            {
                Module1.NativeDelete(this._ptr);
            }
        
            [HandleProcessCorruptedStateExceptions]
            protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    // Both branches free the same native pointer through Module1.NativeDelete.
                    Module1.NativeDelete(this._ptr);
                }
                else
                {
                    this.DoCleanupFunc();
                }
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        class context_node_unicode_string : context_node_base, IDisposable
        {
            private nint _ip;

            /// <summary>
            /// StringToHGlobalUni allocates a UTF-16 copy in unmanaged memory, and its address is
            /// written into *_to_object; the copy stays valid until this object is disposed. A null
            /// string gives IntPtr.Zero, so the caller receives a null pointer.
            /// </summary>
            public unsafe context_node_unicode_string(char **_to_object, string _from_object)
            {
                _ip = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
                *_to_object = (char*)_ip;
            }

            private void DoCleanupFuncClean()
            {
                this.FreeString();
            }

            private void FreeString()
            {
                // The zero check skips FreeHGlobal for the null-string case from the constructor
                // and for every dispose after the first.
                if (this._ip != IntPtr.Zero)
                {
                   System.Runtime.InteropServices.Marshal.FreeHGlobal(this._ip);
                   this._ip = IntPtr.Zero;
                }
            }

            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    this.FreeString();
                }
                else
                {
                    this.FreeString();
                }
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
