/*
 * The native callback objects that the bridge hands to the SDK. Each is an unmanaged struct of
 * function pointers, allocated with Module1.NativeNew and freed with Module1.NativeDelete; the
 * owning wrapper fills every pointer with Marshal.GetFunctionPointerForDelegate of a delegate over
 * its own handler, so a native call lands in that handler. A [MarshalAs(U1)] bool travels as a
 * byte.
 */
namespace ManageLiteAV
{
    /// <summary>
    /// Memory from NativeNew is zeroed, so any pointer its owner never fills stays null. Each
    /// delegate behind a filled pointer has to stay referenced as long as the SDK may call it,
    /// since GetFunctionPointerForDelegate does not keep it alive.
    /// </summary>
    internal unsafe struct TRTCCloudCallbackImpl
    {
        /// <summary>
        /// sbyte* is the native 8-bit message, and void* the opaque arg that the managed side gets
        /// as an IntPtr.
        /// </summary>
        public delegate* unmanaged<TXLiteAVError, sbyte*, void*, void> onError;
        public delegate* unmanaged<TXLiteAVWarning, sbyte*, void*, void> onWarning;
        /// <summary>
        /// Names declared together share one signature but are separate pointers, each filled on
        /// its own.
        /// </summary>
        public delegate* unmanaged<int, void> onEnterRoom, onExitRoom;
        public delegate* unmanaged<TXLiteAVError, sbyte*, void> onSwitchRole, onDisconnectOtherRoom, onSwitchRoom;
        public delegate* unmanaged<sbyte*, TXLiteAVError, sbyte*, void> onConnectOtherRoom;
        public delegate* unmanaged<sbyte*, void> onUserEnter, onRemoteUserEnterRoom, onFirstAudioFrame;
        public delegate* unmanaged<sbyte*, int, void> onUserExit, onRemoteUserLeaveRoom;
        /// <summary>
        /// The availability flag comes as a byte, the U1 form of bool.
        /// </summary>
        public delegate* unmanaged<sbyte*, byte, void> onUserVideoAvailable, onUserSubStreamAvailable, onUserAudioAvailable;
        /// <summary>
        /// Points to the first of as many entries as the first uint says; the second uint is the
        /// total volume, 60 in Program.
        /// </summary>
        public delegate* unmanaged<liteav.TRTCVolumeInfo*, uint, uint, void> onUserVoiceVolume;
        /// <summary>
        /// The struct's two arrays bring their own sizes in localStatisticsArraySize and
        /// remoteStatisticsArraySize.
        /// </summary>
        public delegate* unmanaged<liteav.TRTCStatistics*, void> onStatistics;
        public delegate* unmanaged<sbyte*, TRTCVideoStreamType, int, int, void> onFirstVideoFrame;
        public delegate* unmanaged<TRTCVideoStreamType, void> onSendFirstLocalVideoFrame;
        public delegate* unmanaged<void> onSendFirstLocalAudioFrame, onConnectionLost, onTryToReconnect, onConnectionRecovery;
        public delegate* unmanaged<TXLiteAVError, void> onPlayBGMBegin, onPlayBGMComplete;
        public delegate* unmanaged<uint, uint, void> onPlayBGMProgress;
        public delegate* unmanaged<liteav.TRTCSpeedTestResult*, uint, uint, void> onSpeedTest;
        public delegate* unmanaged<void> onCameraDidReady, onMicDidReady;
        public delegate* unmanaged<sbyte*, TRTCDeviceType, TRTCDeviceState, void> onDeviceChange;
        public delegate* unmanaged<uint, void> onTestMicVolume, onTestSpeakerVolume;
        public delegate* unmanaged<uint, byte, void> onAudioDeviceCaptureVolumeChanged, onAudioDevicePlayoutVolumeChanged;
        /// <summary>
        /// A byte* with the uint size that follows it; onRecvSEIMsg below has the same pair.
        /// </summary>
        public delegate* unmanaged<sbyte*, int, uint, byte*, uint, void> onRecvCustomCmdMsg;
        public delegate* unmanaged<sbyte*, int, int, int, void> onMissCustomCmdMsg;
        public delegate* unmanaged<sbyte*, byte*, uint, void> onRecvSEIMsg;
        public delegate* unmanaged<int, sbyte*, void> onStartPublishing, onStopPublishing, onStartPublishCDNStream, onStopPublishCDNStream, onSetMixTranscodingConfig;
        public delegate* unmanaged<int, int, void> onAudioEffectFinished;
        public delegate* unmanaged<void> onScreenCaptureCovered, onScreenCaptureStarted;
        public delegate* unmanaged<int, void> onScreenCapturePaused, onScreenCaptureResumed, onScreenCaptureStoped;
        /// <summary>
        /// The snapshot buffer is an sbyte*, followed by length, width and height.
        /// </summary>
        public delegate* unmanaged<sbyte*, TRTCVideoStreamType, sbyte*, uint, uint, uint, TRTCVideoPixelFormat, void> onSnapshotComplete;
        /// <summary>
        /// The trailing void* becomes the IntPtr extrainfo.
        /// </summary>
        public delegate* unmanaged<sbyte*, TRTCVideoStreamType, TRTCAVStatusType, TRTCAVStatusChangeReason, void*, void> onRemoteVideoStatusUpdated;
        public delegate* unmanaged<int, sbyte*, void> onLocalRecordBegin, onLocalRecording, onLocalRecordComplete;
    }

    /// <summary>
    /// The native side gives the local stream's frames with an empty user id.
    /// </summary>
    internal unsafe struct TRTCVideoRenderCallbackImpl
    {
        /// <summary>
        /// The frame pointer is one liteav.TRTCVideoFrame; Program sends a 2x2 frame with length 4.
        /// </summary>
        public delegate* unmanaged<sbyte*, TRTCVideoStreamType, liteav.TRTCVideoFrame*, void> onRenderVideoFrame;
    }

    internal unsafe struct ITRTCVideoFrameCallbackImpl { }

    internal unsafe struct TRTCAudioFrameCallbackImpl
    {
        public delegate* unmanaged<liteav.TRTCAudioFrame*, void> onCapturedRawAudioFrame;
        /// <summary>
        /// Only this audio entry also carries a user id.
        /// </summary>
        public delegate* unmanaged<liteav.TRTCAudioFrame*, sbyte*, void> onPlayAudioFrame;
        public delegate* unmanaged<liteav.TRTCAudioFrame*, void> onMixedPlayAudioFrame, onLocalProcessedAudioFrame;
    }

    internal unsafe struct TRTCLogCallbackImpl
    {
        /// <summary>
        /// Message first, then level, then module name, both texts 8-bit.
        /// </summary>
        public delegate* unmanaged<sbyte*, TRTCLogLevel, sbyte*, void> onLog;
    }

    internal unsafe struct TXMusicPlayObserverImpl
    {
        /// <summary>
        /// Both take the music id and an error code, e.g. onComplete(7, -1) in the tests.
        /// </summary>
        public delegate* unmanaged<int, int, void> onStart, onComplete;
        public delegate* unmanaged<int, int, int, void> onPlayProgress;
    }

    internal unsafe struct ITXLiteAVLocalRecordCallbackImpl
    {
        public delegate* unmanaged<TXLiteAVLocalRecordError, sbyte*, void> OnRecordError;
        public delegate* unmanaged<sbyte*, void> OnRecordComplete;
        public delegate* unmanaged<int, int, int, int, void> OnRecordProgress;
    }
}
