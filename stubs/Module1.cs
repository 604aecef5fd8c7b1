/*
 * Stand-in for the native SDK's and the C runtime's global entries of Module1: not the SDK. It
 * makes and frees the shared native instance with its managers, the network proxy and the local
 * recorder in native memory, and copies and clears exception_ptr values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static unsafe partial class Module1
{
    private static liteav.ITRTCCloud* s_trtcCloud;
    private static ITXLiteAVLocalRecord* s_localRecord;

    /// <summary>
    /// The one shared native instance, made on first use.
    /// </summary>
    public static liteav.ITRTCCloud* getTRTCShareInstance()
    {
        if (s_trtcCloud == null)
        {
            s_trtcCloud = NativeNew<liteav.ITRTCCloud>();
            s_trtcCloud->deviceManager = NativeNew<liteav.ITXDeviceManager>();
            s_trtcCloud->audioEffectManager = NativeNew<liteav.ITXAudioEffectManager>();
            s_trtcCloud->audioEffectManager->observers = GCHandle.ToIntPtr(GCHandle.Alloc(new Dictionary<int, IntPtr>()));
        }
        return s_trtcCloud;
    }

    public static void destroyTRTCShareInstance()
    {
        if (s_trtcCloud == null) return;
        GCHandle.FromIntPtr(s_trtcCloud->audioEffectManager->observers).Free();
        NativeDelete(s_trtcCloud->audioEffectManager);
        NativeDelete(s_trtcCloud->deviceManager);
        NativeDelete(s_trtcCloud);
        s_trtcCloud = null;
    }

    public static ITXNetworkProxy* createTXNetworkProxy()
    {
        return NativeNew<ITXNetworkProxy>();
    }

    public static void destroyTXNetworkProxy(ITXNetworkProxy* proxy)
    {
        NativeDelete(proxy);
    }

    /// <summary>
    /// The one native local recorder, made on first use.
    /// </summary>
    public static ITXLiteAVLocalRecord* getLiteAVLocalRecordInstance()
    {
        if (s_localRecord == null) s_localRecord = NativeNew<ITXLiteAVLocalRecord>();
        return s_localRecord;
    }

    public static void destroyLiteAVLocalRecordInstance()
    {
        NativeDelete(s_localRecord);
        s_localRecord = null;
    }

    /// <summary>
    /// exception_ptr is one pointer-sized value here: copying assigns it, destroying clears it.
    /// </summary>
    public static void __ExceptionPtrCopy(void* dest, void* src)
    {
        *(IntPtr*)dest = *(IntPtr*)src;
    }

    public static void __ExceptionPtrDestroy(void* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
    }
}
