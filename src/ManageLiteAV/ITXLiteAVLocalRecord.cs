/*
 * Wraps the native local recorder as one lazily created instance guarded by slocker, and relays
 * its error, completion and progress events to the managed ITXLiteAVLocalRecordCallback. The error
 * and completion handlers first turn native sbyte strings into managed strings through
 * Module1.SbyteToString, while progress figures pass through unchanged. Each handler returns
 * silently when no callback is registered. Destroying disposes the instance and clears it, so a
 * later Get call builds a fresh one.
 */
using System;
using msclr;
using msclr.interop;
using std;
using liteav;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace ManageLiteAV {
    public partial class ITXLiteAVLocalRecord : IDisposable {

        private unsafe ITXLiteAVLocalRecord() {
            m_cb_locker = new Object();
            m_LiteAVLocalRecord = Module1.getLiteAVLocalRecordInstance();
            m_LiteAVLocalRecordCallbackImpl = Module1.NativeNew<ITXLiteAVLocalRecordCallbackImpl>();
            m_LiteAVLocalRecordCallbackImpl->OnRecordError = (delegate* unmanaged<TXLiteAVLocalRecordError, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_recordErrorDelegate = OnRecordError);
            m_LiteAVLocalRecordCallbackImpl->OnRecordComplete = (delegate* unmanaged<sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_recordCompleteDelegate = OnRecordComplete);
            m_LiteAVLocalRecordCallbackImpl->OnRecordProgress = (delegate* unmanaged<int, int, int, int, void>)Marshal.GetFunctionPointerForDelegate(m_recordProgressDelegate = OnRecordProgress);
            m_LiteAVLocalRecord->setCallback(m_LiteAVLocalRecordCallbackImpl);
        }

        /// <summary>
        /// A null callback stops delivery.
        /// </summary>
        public void setCallback(ITXLiteAVLocalRecordCallback callback) {
            lock (m_cb_locker) {
                m_LiteAVLocalRecordCallback = callback;
            }
        }

        private void DoCleanupFunc() {
            this.DoUnmanagedCleanupFunc();
        }

        private unsafe void DoUnmanagedCleanupFunc() {
            if (m_LiteAVLocalRecord == null)
                return;

            m_LiteAVLocalRecord->setCallback(null);
            Module1.NativeDelete(m_LiteAVLocalRecordCallbackImpl);
            m_LiteAVLocalRecordCallbackImpl = null;
            Module1.destroyLiteAVLocalRecordInstance();
            m_LiteAVLocalRecord = null;
        }

        public static ITXLiteAVLocalRecord GetLiteAVLocalRecordInstance() {
            if (sInstance == null) {
                lock (slocker) {
                    // Rechecked under the lock so that concurrent first calls create only one
                    // instance.
                    if (sInstance != null) return sInstance;
                    sInstance = new ITXLiteAVLocalRecord();
                }
            }
            return sInstance;
        }

        public static void destroyLiteAVLocalRecordInstance() {
            lock (slocker) {
                // A no-op when nothing exists; no instance argument is taken, so whatever instance
                // is current gets disposed.
                if (sInstance == null)   
                    return;

                sInstance.Dispose();
                sInstance = null;
            }
        }
        
        private unsafe void OnRecordError(TXLiteAVLocalRecordError err, sbyte *msg) {
            // Without a registered callback the native string is never converted and the event is
            // dropped.
            if (m_LiteAVLocalRecordCallback != null) {
                String message = Module1.SbyteToString(msg);
                m_LiteAVLocalRecordCallback.OnRecordError(err, message);
            }
        }

        private unsafe delegate void OnRecordErrorDelegate(TXLiteAVLocalRecordError err, sbyte *msg);
        
        private unsafe void OnRecordComplete(sbyte* path) {
            if (m_LiteAVLocalRecordCallback != null) {
                String _path = Module1.SbyteToString(path);
                m_LiteAVLocalRecordCallback.OnRecordComplete(_path);
            }
        }

        private unsafe delegate void OnRecordCompleteDelegate(sbyte* path);

        private void OnRecordProgress(int duration, int fileSize, int width, int height) {
            if (m_LiteAVLocalRecordCallback != null) {
                m_LiteAVLocalRecordCallback.OnRecordProgress(duration, fileSize, width, height);
            }
        }

        private delegate void OnRecordProgressDelegate(int duration, int fileSize, int width, int height);

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.DoUnmanagedCleanupFunc();
            }
            else {
                this.DoUnmanagedCleanupFunc();
            }

        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe global::ITXLiteAVLocalRecord* m_LiteAVLocalRecord;
        
        static Object slocker = new Object();
        static ITXLiteAVLocalRecord sInstance = null;
        
        Object m_cb_locker;
        
        /// <summary>
        /// Native-side callback object, kept apart from the managed callback that receives the
        /// forwarded events.
        /// </summary>
        private unsafe ITXLiteAVLocalRecordCallbackImpl* m_LiteAVLocalRecordCallbackImpl = null;
        private ITXLiteAVLocalRecordCallback m_LiteAVLocalRecordCallback = null;
        /// <summary>
        /// These delegate fields hold references to the handler delegates for as long as this
        /// wrapper lives.
        /// </summary>
        private OnRecordErrorDelegate m_recordErrorDelegate;
        private OnRecordCompleteDelegate m_recordCompleteDelegate;
        private OnRecordProgressDelegate m_recordProgressDelegate;
    }
}
