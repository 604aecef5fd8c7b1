/*
 * The interfaces an application implements to receive what the SDK reports: room, user, device
 * and state events, video frames per user, raw audio frames, log lines, music playback and local
 * recording. Native strings arrive as managed strings and native buffers as byte arrays.
 */
using System;

namespace ManageLiteAV
{
    /// <summary>
    /// Each member has a same-named function pointer in TRTCCloudCallbackImpl; native 8-bit strings
    /// become String here, native booleans arrive as a byte, and native pointer-and-count pairs
    /// become arrays with the count kept as its own parameter.
    /// </summary>
    public interface ITRTCCloudCallback
    {
        /// <summary>
        /// arg stands for the native void* argument; Program's error call passes null for it.
        /// </summary>
        void onError(TXLiteAVError errCode, String errMsg, IntPtr arg);
        void onWarning(TXLiteAVWarning warningCode, String warningMsg, IntPtr arg);
        void onEnterRoom(int reason);
        void onExitRoom(int reason);
        void onSwitchRole(TXLiteAVError errCode, String errMsg);
        void onConnectOtherRoom(String userId, TXLiteAVError errCode, String errMsg);
        void onDisconnectOtherRoom(TXLiteAVError errCode, String errMsg);
        void onSwitchRoom(TXLiteAVError errCode, String errMsg);
        void onUserEnter(String userId);
        void onUserExit(String userId, int reason);
        void onRemoteUserEnterRoom(String userId);
        void onRemoteUserLeaveRoom(String userId, int reason);
        void onUserVideoAvailable(String userId, bool available);
        void onUserSubStreamAvailable(String userId, bool available);
        void onUserAudioAvailable(String userId, bool available);
        /// <summary>
        /// The native side passes a pointer to userVolumesCount entries, each user id an 8-bit
        /// string; Program's two entries print as anna:40 bob:75.
        /// </summary>
        void onUserVoiceVolume(TRTCVolumeInfo[] userVolumes, uint userVolumesCount, uint totalVolume);
        /// <summary>
        /// The native statistics carry their local and remote arrays with separate sizes; Program's
        /// Printer reads entry 0 of each.
        /// </summary>
        void onStatistics(TRTCStatistics statis);
        void onFirstVideoFrame(String userId, TRTCVideoStreamType streamType, int width, int height);
        void onFirstAudioFrame(String userId);
        void onSendFirstLocalVideoFrame(TRTCVideoStreamType streamType);
        void onSendFirstLocalAudioFrame();
        void onPlayBGMBegin(TXLiteAVError errCode);
        void onPlayBGMProgress(uint progressMS, uint durationMS);
        void onPlayBGMComplete(TXLiteAVError errCode);
        void onConnectionLost();
        void onTryToReconnect();
        void onConnectionRecovery();
        /// <summary>
        /// The native side passes a pointer to one result struct, with ip as an 8-bit string.
        /// </summary>
        void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount);
        void onCameraDidReady();
        void onMicDidReady();
        void onDeviceChange(String deviceId, TRTCDeviceType type, TRTCDeviceState state);
        void onTestMicVolume(uint volume);
        void onTestSpeakerVolume(uint volume);
        void onAudioDeviceCaptureVolumeChanged(uint volume, bool muted);
        void onAudioDevicePlayoutVolumeChanged(uint volume, bool muted);
        /// <summary>
        /// msg stands for a native byte pointer and msgSize for its length, both taken from the
        /// native call.
        /// </summary>
        void onRecvCustomCmdMsg(String userId, int cmdId, uint seq, byte[] msg, uint msgSize);
        void onMissCustomCmdMsg(String userId, int cmdId, int errCode, int missed);
        void onRecvSEIMsg(String userId, byte[] message, uint msgSize);
        void onStartPublishing(int errCode, String errMsg);
        void onStopPublishing(int errCode, String errMsg);
        void onStartPublishCDNStream(int errCode, String errMsg);
        void onStopPublishCDNStream(int errCode, String errMsg);
        void onSetMixTranscodingConfig(int errCode, String errMsg);
        void onAudioEffectFinished(int effectId, int code);
        void onScreenCaptureCovered();
        void onScreenCaptureStarted();
        void onScreenCapturePaused(int reason);
        void onScreenCaptureResumed(int reason);
        void onScreenCaptureStoped(int reason);
        /// <summary>
        /// data comes from an sbyte* natively, unlike the byte* of the message callbacks.
        /// </summary>
        void onSnapshotComplete(String userId, TRTCVideoStreamType type, byte[] data, uint length, uint width, uint height, TRTCVideoPixelFormat format);
        /// <summary>
        /// extrainfo stands for a native void*.
        /// </summary>
        void onRemoteVideoStatusUpdated(String userId, TRTCVideoStreamType streamType, TRTCAVStatusType status, TRTCAVStatusChangeReason reason, IntPtr extrainfo);
        void onLocalRecordBegin(int errCode, String storagePath);
        void onLocalRecording(int duration, String storagePath);
        void onLocalRecordComplete(int errCode, String storagePath);
    }

    /// <summary>
    /// Program registers this per remote user id, for anna.
    /// </summary>
    public interface ITRTCVideoRenderCallback
    {
        void onRenderVideoFrame(String userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame);
    }

    /// <summary>
    /// Declares no members, as its native counterpart ITRTCVideoFrameCallbackImpl has no fields.
    /// </summary>
    public interface ITRTCVideoFrameCallback { }

    /// <summary>
    /// Each member maps from a pointer to one native TRTCAudioFrame with its data and length;
    /// onPlayAudioFrame also names the user.
    /// </summary>
    public interface ITRTCAudioFrameCallback
    {
        void onCapturedRawAudioFrame(TRTCAudioFrame frame);
        void onPlayAudioFrame(TRTCAudioFrame frame, String userId);
        void onMixedPlayAudioFrame(TRTCAudioFrame frame);
        void onLocalProcessedAudioFrame(TRTCAudioFrame frame);
    }

    /// <summary>
    /// level and module arrive as native values; TRTCLogLevel names no members, so Program's level
    /// 1 prints as 1.
    /// </summary>
    public interface ITRTCLogCallback
    {
        void onLog(String log, TRTCLogLevel level, String module);
    }

    /// <summary>
    /// Found by the music id given to setMusicObserver; the id parameter is whatever the native
    /// side passes, which the tests keep equal to that key.
    /// </summary>
    public interface ITXMusicPlayObserver
    {
        void onStart(int id, int errCode);
        void onPlayProgress(int id, int curPtsMS, int durationMS);
        void onComplete(int id, int errCode);
    }

    /// <summary>
    /// Tests expect the error code as its number and the text unchanged, non-ASCII paths included.
    /// </summary>
    public interface ITXLiteAVLocalRecordCallback
    {
        void OnRecordError(TXLiteAVLocalRecordError err, String msg);
        void OnRecordComplete(String path);
        void OnRecordProgress(int duration, int fileSize, int width, int height);
    }

    public interface ITRTCDeviceCollection { }

    public interface ITRTCDeviceInfo { }
}
