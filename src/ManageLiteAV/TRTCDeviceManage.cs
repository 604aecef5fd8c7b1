/*
 * Two wrappers, one for a native device collection and one for a single device info, each store a
 * native pointer passed in through a setter. Their Dispose overloads release nothing and leave the
 * pointer set; the public Dispose only adds finalization suppression.
 */
using System;
using msclr;
using msclr.interop;
using std;
using liteav;
using System.Runtime.InteropServices;

namespace ManageLiteAV
{
    partial class TRTCDeviceCollectionImpl : ITRTCDeviceCollection, IDisposable
    {
        private void DoCleanupFunc() {
        }

        /// <summary>
        /// Overwrites any earlier pointer without releasing it.
        /// </summary>
        unsafe public void setDeviceCollection(liteav.ITXDeviceCollection* pointer) {
            device_collection_ = pointer;
        }

        private unsafe liteav.ITXDeviceCollection *device_collection_;
        
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    partial class TRTCDeviceInfoImpl : ITRTCDeviceInfo, IDisposable
    {
        private void DoCleanupFunc()
        {
        }

        /// <summary>
        /// Like setDeviceCollection, stores the pointer as given without releasing any earlier one.
        /// </summary>
        unsafe public void setDeviceInfo(liteav.ITXDeviceInfo* pointer)
        {
            device_info_ = pointer;
        }

        private unsafe liteav.ITXDeviceInfo* device_info_;

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
