/*
 * Disposable holder of a saved exception filter that the constructor clears to zero; the public
 * Dispose calls the overridable Dispose(true) and then suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;

namespace ManageLiteAV
{
    public partial class CrashDump : IDisposable
    {
        public unsafe CrashDump()
        {
            this.m_oldExceptionFilter = 0;
        }

        private void ConstructCrashDump()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private nint m_oldExceptionFilter;
    }
}
