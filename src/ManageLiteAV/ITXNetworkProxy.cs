/*
 * Keeps one process-wide ITXNetworkProxy wrapper over a native proxy created through
 * Module1.createTXNetworkProxy. Creation is lazy and guarded by a lock. Destruction, under the
 * same slocker lock, disposes and clears the instance, after which the next create call builds a
 * new wrapper and a new native proxy. Both dispose paths leave the native release to
 * DoUnmanagedCleanupFunc.
 */
using System;
using msclr;
using msclr.interop;
using std;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace ManageLiteAV
{
    //NetworkProxy
    public partial class ITXNetworkProxy : IDisposable
    {
        unsafe public static ITXNetworkProxy createTXNetworkProxy()
        {
            // The unlocked first check lets calls made after creation skip the lock.
            if (sInstance == null)
            {
                lock(slocker)
                {
                    // Rechecked inside the lock so that two threads racing past the first check
                    // build only one instance.
                    if (sInstance != null) return sInstance;
                    sInstance = new ITXNetworkProxy();
                }
            }
            return sInstance;
        }

        unsafe public static void destroyTXNetworkProxy(ITXNetworkProxy network_proxy)
        {
            lock (slocker)
            {
                if (network_proxy != null)
                {
                    if (sInstance != null)
                    {
                        // Only the current singleton is disposed; null or any other wrapper is
                        // ignored.
                        if (network_proxy == sInstance)
                        {
                            sInstance.Dispose();
                            sInstance = null;
                        }
                    }
                }
            }
        }

        private static ITXNetworkProxy sInstance = null;
        private static Object slocker = new Object();
     
        unsafe private ITXNetworkProxy()
        {
            m_network_proxy = null;
            if (m_network_proxy == null)
            {
                m_network_proxy = Module1.createTXNetworkProxy();
            }
        }

        private unsafe void DoCleanupFunc()
        {
            this.DoUnmanagedCleanupFunc();
        }

        private unsafe void DoUnmanagedCleanupFunc()
        {
            if (m_network_proxy != null)
            {
                Module1.destroyTXNetworkProxy(m_network_proxy);
                m_network_proxy = null;
            }
        }
       
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DoUnmanagedCleanupFunc();
            }
            else
            {
                this.DoUnmanagedCleanupFunc();
            }
            
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe global::ITXNetworkProxy* m_network_proxy;
    }
}
