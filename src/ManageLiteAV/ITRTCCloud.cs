/*
 * Wraps a shared native TRTC cloud instance in a managed singleton and passes its native callbacks
 * on to managed listeners. The constructor fetches the native instance and allocates native
 * callback structures. It fills those structures with function pointers made from managed
 * delegates, then registers them. From then on, native code calls the private on* handlers. These
 * convert ANSI strings, structs and raw buffers into managed objects. They deliver them to a
 * snapshot of the registered ITRTCCloudCallback list, to the per-user render callback, or to the
 * single audio-frame or log listener. Video and audio frames go through keyed caches that reuse
 * managed buffers while frame sizes stay the same. destroyTRTCShareInstance disposes the
 * singleton: it detaches and frees the native callbacks, the managers and the native instance
 * before it clears the managed collections.
 */
namespace ManageLiteAV
{
    using liteav;
    using msclr;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Security.Permissions;

    public partial class ITRTCCloud : IDisposable
    {
        /// <summary>
        /// Native instance obtained from Module1.getTRTCShareInstance in the constructor.
        /// finalizeNative sets it to null after releasing it, and finalizeNative's own null check
        /// on this field turns a second teardown into a no-op.
        /// </summary>
        private unsafe liteav.ITRTCCloud* m_impl;
        /// <summary>
        /// This structure and the render, audio-frame and log structures below are allocated with
        /// Module1.NativeNew in the constructor and owned by this object. finalizeNative detaches
        /// them from m_impl before NativeDelete frees them, then nulls the pointers.
        /// </summary>
        private unsafe TRTCCloudCallbackImpl* m_callbackImpl;
        private unsafe TRTCVideoRenderCallbackImpl* m_videoRenderCallbackImpl;
        private unsafe ITRTCVideoFrameCallbackImpl* m_videoFrameCallbackImpl;
        private unsafe TRTCAudioFrameCallbackImpl* m_audioFrameCallbackImpl;
        private unsafe TRTCLogCallbackImpl* m_logCallbackImpl;
        /// <summary>
        /// Lock object for m_callbacks. addCallback, removeCallback, copyTRTCCallbackList and
        /// destroyObserver all take it, so the list is never changed while a snapshot of it is
        /// being copied.
        /// </summary>
        private object m_cb_locker;
        /// <summary>
        /// Room, device and status listeners in registration order. Duplicates are kept, and null
        /// entries are skipped at dispatch time rather than rejected when added.
        /// </summary>
        private List<ITRTCCloudCallback> m_callbacks;
        /// <summary>
        /// Render callbacks keyed by user id, with the empty string standing for the local stream.
        /// The dictionary object itself serves as the lock for every access, both in
        /// setRemoteVideoRenderCallback and in onRenderVideoFrame.
        /// </summary>
        private Dictionary<string, ITRTCVideoRenderCallback> m_videoRenderCallbacks;
        private ITRTCVideoFrameCallback m_videoFrameCallback;
        /// <summary>
        /// One listener shared by all four audio-frame handlers. Replacing it is a plain field
        /// write. While it is null, those handlers return without converting or caching anything.
        /// </summary>
        private ITRTCAudioFrameCallback m_audioFrameCallback;
        /// <summary>
        /// Single log listener. When it is null, onLog skips the string conversion entirely.
        /// </summary>
        private ITRTCLogCallback m_logCallback;
        /// <summary>
        /// Managed wrappers built in the constructor around the native device and audio-effect
        /// managers. finalizeNative disposes or destroys them and sets both fields to null before
        /// the native instance goes away.
        /// </summary>
        private ITXAudioEffectManager m_audioEffectManager = null;
        private ITXDeviceManager m_deviceManager = null;
        /// <summary>
        /// The process-wide instance. getTRTCShareInstance creates it lazily under slocker, and
        /// destroyTRTCShareInstance resets it to null so that a later call builds a new one.
        /// </summary>
        private static ITRTCCloud sInstance = null;
        private static object slocker = new object();
        /// <summary>
        /// Reusable managed video frames keyed by user id followed by the stream type's enum name.
        /// For example, user "alice" on the big stream gives the key "aliceTRTCVideoStreamTypeBig".
        /// onExitRoom clears it, onRemoteUserLeaveRoom prunes it, and destroyObserver sets it to
        /// null.
        /// </summary>
        private Dictionary<string, TRTCVideoFrame> m_video_frame_cache;
        /// <summary>
        /// Reusable managed audio frames. Remote playback frames are keyed by plain user id. The
        /// captured, mixed and locally processed frames use the fixed keys "local", "mix" and
        /// "processed".
        /// </summary>
        private Dictionary<string, TRTCAudioFrame> m_audio_frame_cache;
        /// <summary>
        /// These delegate fields hold the managed delegates whose function pointers the constructor
        /// hands to native code. Keeping them in instance fields keeps them reachable:
        /// Marshal.GetFunctionPointerForDelegate does not root the delegate, and a collected
        /// delegate would leave native code calling a dead thunk.
        /// </summary>
        private ErrorDelegate m_errorDelegate = null;
        private WarningDelegate m_warningDelegate = null;
        private EnterRoomDelegate m_enterRoomDelegate = null;
        private ExitRoomDelegate m_exitRoomDelegate = null;
        private UserEnterDelegate m_userEnterDelegate = null;
        private UserExitDelegate m_userExitDelegate = null;
        private RemoteUserEnterRoomDelegate m_remoteUserEnterRoomDelegate = null;
        private RemoteUserLeaveRoomDelegate m_remoteUserLeaveRoomDelegate = null;
        private SwitchRoleDelegate m_switchRoleDelegate = null;
        private SwitchRoomDelegate m_switchRoomDelegate = null;
        private ConnectOtherRoomDelegate m_connectOtherRoomDelegate = null;
        private DisconnectOtherRoomDelegate m_disconnectOtherRoomDelegate = null;
        private UserVideoAvailableDelegate m_userVideoAvailableDelegate = null;
        private UserSubStreamAvailableDelegate m_userSubStreamAvailableDelegate = null;
        private UserAudioAvailableDelegate m_userAudioAvailableDelegate = null;
        private UserVoiceVolumeDelegate m_userVoiceVolumeDelegate = null;
        private NetworkQualityDelegate m_networkQualityDelegate = null;
        private StatisticsDelegate m_statisticsDelegate = null;
        private FirstVideoFrameDelegate m_firstVideoFrameDelegate = null;
        private FirstAudioFrameDelegate m_firstAudioFrameDelegate = null;
        private SendFirstLocalVideoFrameDelegate m_sendFirstLocalVideoFrameDelegate = null;
        private SendFirstLocalAudioFrameDelegate m_sendFirstLocalAudioFrameDelegate = null;
        private PlayBGMBeginDelegate m_playBGMBeginDelegate = null;
        private PlayBGMProgressDelegate m_playBGMProgressDelegate = null;
        private PlayBGMCompleteDelegate m_playBGMCompleteDelegate = null;
        private ConnectionLostDelegate m_connectionLostDelegate = null;
        private TryToReconnectDelegate m_tryToReconnectDelegate = null;
        private ConnectionRecoveryDelegate m_connectionRecoveryDelegate = null;
        private SpeedTestDelegate m_speedTestDelegate = null;
        private CameraDidReadyDelegate m_cameraDidReadyDelegate = null;
        private MicDidReadyDelegate m_micDidReadyDelegate = null;
        private DeviceChangeDelegate m_deviceChangeDelegate = null;
        private TestMicVolumeDelegate m_testMicVolumeDelegate = null;
        private TestSpeakerVolumeDelegate m_testSpeakerVolumeDelegate = null;
        private AudioDeviceCaptureVolumeChangedDelegate m_audioDeviceCaptureVolumeChangedDelegate = null;
        private AudioDevicePlayoutVolumeChangedDelegate m_audioDevicePlayoutVolumeChangedDelegate = null;
        private RecvCustomCmdMsgDelegate m_recvCustomCmdMsgDelegate = null;
        private MissCustomCmdMsgDelegate m_missCustomCmdMsgDelegate = null;
        private RecvSEIMsgDelegate m_recvSEIMsgDelegate = null;
        private StartPublishingDelegate m_startPublishingDelegate = null;
        private StopPublishingDelegate m_stopPublishingDelegate = null;
        private StartPublishCDNStreamDelegate m_startPublishCDNStreamDelegate = null;
        private StopPublishCDNStreamDelegate m_stopPublishCDNStreamDelegate = null;
        private SetMixTranscodingConfigDelegate m_setMixTranscodingConfigDelegate = null;
        private AudioEffectFinishedDelegate m_audioEffectFinishedDelegate = null;
        private ScreenCaptureCoveredDelegate m_screenCaptureCoveredDelegate = null;
        private ScreenCaptureStartedDelegate m_screenCaptureStartedDelegate = null;
        private ScreenCapturePausedDelegate m_screenCapturePausedDelegate = null;
        private ScreenCaptureResumedDelegate m_screenCaptureResumedDelegate = null;
        private ScreenCaptureStopedDelegate m_screenCaptureStopedDelegate = null;
        private SnapshotCompleteDelegate m_snapshotCompleteDelegate = null;
        private LocalRecordBeginDelegate m_localRecordBeginDelegate = null;
        private LocalRecordingDelegate m_localRecordingDelegate = null;
        private LocalRecordCompleteDelegate m_localRecordCompleteDelegate = null;
        private RemoteVideoStatusUpdatedDelegate m_remoteVideoStatusUpdatedDelegate = null;
        private RenderVideoFrameDelegate m_renderVideoFramedelegate = null;
        private ProcessVideoFrameDelegate m_processVideoFramedelegate = null;
        private CapturedAudioFrameDelegate m_capturedAudioFrameDelegate = null;
        private PlayAudioFrameDelegate m_playAudioFrameDelegate = null;
        private MixedPlayAudioFrameDelegate m_mixedPlayAudioFrameDelegate = null;
        private CapturedAudioFrameDelegate m_localProcessedAudioFrameDelegate = null;
        private LogDelegate m_logDeleagte = null;

        // ------------------ constructor & destructor ------------------
        private unsafe ITRTCCloud()
        {
            // The native instance is fetched first because every registration and manager lookup
            // at the end of the constructor goes through it.
            m_impl = Module1.getTRTCShareInstance();
            // All managed collections exist before any callback structure is registered. This
            // means a handler running as soon as registration completes finds them non-null.
            m_cb_locker = new object();
            m_callbacks = new List<ITRTCCloudCallback>();
            m_videoRenderCallbacks = new Dictionary<string, ITRTCVideoRenderCallback>();
            m_video_frame_cache = new Dictionary<string, TRTCVideoFrame>();
            m_audio_frame_cache = new Dictionary<string, TRTCAudioFrame>();

            // The structures are allocated before their slots are filled. Each structure is fully
            // populated before addCallback or the set* calls below hand it to native code.
            m_callbackImpl = Module1.NativeNew<TRTCCloudCallbackImpl>();
            m_videoRenderCallbackImpl = Module1.NativeNew<TRTCVideoRenderCallbackImpl>();
            m_audioFrameCallbackImpl = Module1.NativeNew<TRTCAudioFrameCallbackImpl>();
            m_logCallbackImpl = Module1.NativeNew<TRTCLogCallbackImpl>();

            // Each assignment in this block does two things: it stores the handler delegate in its
            // field, which keeps it alive, and it converts the delegate to an unmanaged function
            // pointer for the matching native slot. The pointer type in each cast has to match the
            // delegate's parameter list and the native slot, or native code would pass arguments
            // the handler misreads.
            m_callbackImpl->onError = (delegate* unmanaged<TXLiteAVError, sbyte*, void*, void>)Marshal.GetFunctionPointerForDelegate(m_errorDelegate = onError);
            m_callbackImpl->onWarning = (delegate* unmanaged<TXLiteAVWarning, sbyte*, void*, void>)Marshal.GetFunctionPointerForDelegate(m_warningDelegate = onWarning);
            m_callbackImpl->onEnterRoom = (delegate* unmanaged<int, void>)Marshal.GetFunctionPointerForDelegate(m_enterRoomDelegate = onEnterRoom);
            m_callbackImpl->onExitRoom = (delegate* unmanaged<int, void>)Marshal.GetFunctionPointerForDelegate(m_exitRoomDelegate = onExitRoom);
            m_callbackImpl->onUserEnter = (delegate* unmanaged<sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_userEnterDelegate = onUserEnter);
            m_callbackImpl->onUserExit = (delegate* unmanaged<sbyte*, int, void>)Marshal.GetFunctionPointerForDelegate(m_userExitDelegate = onUserExit);
            m_callbackImpl->onRemoteUserEnterRoom = (delegate* unmanaged<sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_remoteUserEnterRoomDelegate = onRemoteUserEnterRoom);
            m_callbackImpl->onRemoteUserLeaveRoom = (delegate* unmanaged<sbyte*, int, void>)Marshal.GetFunctionPointerForDelegate(m_remoteUserLeaveRoomDelegate = onRemoteUserLeaveRoom);
            m_callbackImpl->onSwitchRole = (delegate* unmanaged<TXLiteAVError, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_switchRoleDelegate = onSwitchRole);
            m_callbackImpl->onSwitchRoom = (delegate* unmanaged<TXLiteAVError, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_switchRoomDelegate = onSwitchRoom);
            m_callbackImpl->onConnectOtherRoom = (delegate* unmanaged<sbyte*, TXLiteAVError, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_connectOtherRoomDelegate = onConnectOtherRoom);
            m_callbackImpl->onDisconnectOtherRoom = (delegate* unmanaged<TXLiteAVError, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_disconnectOtherRoomDelegate = onDisconnectOtherRoom);
            // The bool parameters of these handlers are marshalled as one byte (UnmanagedType.U1).
            // That matches the byte in the unmanaged pointer type here; a nonzero byte arrives as
            // true.
            m_callbackImpl->onUserVideoAvailable = (delegate* unmanaged<sbyte*, byte, void>)Marshal.GetFunctionPointerForDelegate(m_userVideoAvailableDelegate = onUserVideoAvailable);
            m_callbackImpl->onUserSubStreamAvailable = (delegate* unmanaged<sbyte*, byte, void>)Marshal.GetFunctionPointerForDelegate(m_userSubStreamAvailableDelegate = onUserSubStreamAvailable);
            m_callbackImpl->onUserAudioAvailable = (delegate* unmanaged<sbyte*, byte, void>)Marshal.GetFunctionPointerForDelegate(m_userAudioAvailableDelegate = onUserAudioAvailable);
            // The volume array arrives as a pointer plus a count. onUserVoiceVolume copies it into
            // managed objects before any listener sees it.
            m_callbackImpl->onUserVoiceVolume = (delegate* unmanaged<liteav.TRTCVolumeInfo*, uint, uint, void>)Marshal.GetFunctionPointerForDelegate(m_userVoiceVolumeDelegate = onUserVoiceVolume);
            m_callbackImpl->onStatistics = (delegate* unmanaged<liteav.TRTCStatistics*, void>)Marshal.GetFunctionPointerForDelegate(m_statisticsDelegate = onStatistics);
            m_callbackImpl->onFirstVideoFrame = (delegate* unmanaged<sbyte*, TRTCVideoStreamType, int, int, void>)Marshal.GetFunctionPointerForDelegate(m_firstVideoFrameDelegate = onFirstVideoFrame);
            m_callbackImpl->onFirstAudioFrame = (delegate* unmanaged<sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_firstAudioFrameDelegate = onFirstAudioFrame);
            m_callbackImpl->onSendFirstLocalVideoFrame = (delegate* unmanaged<TRTCVideoStreamType, void>)Marshal.GetFunctionPointerForDelegate(m_sendFirstLocalVideoFrameDelegate = onSendFirstLocalVideoFrame);
            m_callbackImpl->onSendFirstLocalAudioFrame = (delegate* unmanaged<void>)Marshal.GetFunctionPointerForDelegate(m_sendFirstLocalAudioFrameDelegate = onSendFirstLocalAudioFrame);
            m_callbackImpl->onPlayBGMBegin = (delegate* unmanaged<TXLiteAVError, void>)Marshal.GetFunctionPointerForDelegate(m_playBGMBeginDelegate = onPlayBGMBegin);
            m_callbackImpl->onPlayBGMProgress = (delegate* unmanaged<uint, uint, void>)Marshal.GetFunctionPointerForDelegate(m_playBGMProgressDelegate = onPlayBGMProgress);
            m_callbackImpl->onPlayBGMComplete = (delegate* unmanaged<TXLiteAVError, void>)Marshal.GetFunctionPointerForDelegate(m_playBGMCompleteDelegate = onPlayBGMComplete);
            m_callbackImpl->onConnectionLost = (delegate* unmanaged<void>)Marshal.GetFunctionPointerForDelegate(m_connectionLostDelegate = onConnectionLost);
            m_callbackImpl->onTryToReconnect = (delegate* unmanaged<void>)Marshal.GetFunctionPointerForDelegate(m_tryToReconnectDelegate = onTryToReconnect);
            m_callbackImpl->onConnectionRecovery = (delegate* unmanaged<void>)Marshal.GetFunctionPointerForDelegate(m_connectionRecoveryDelegate = onConnectionRecovery);
            m_callbackImpl->onSpeedTest = (delegate* unmanaged<liteav.TRTCSpeedTestResult*, uint, uint, void>)Marshal.GetFunctionPointerForDelegate(m_speedTestDelegate = onSpeedTest);
            m_callbackImpl->onCameraDidReady = (delegate* unmanaged<void>)Marshal.GetFunctionPointerForDelegate(m_cameraDidReadyDelegate = onCameraDidReady);
            m_callbackImpl->onMicDidReady = (delegate* unmanaged<void>)Marshal.GetFunctionPointerForDelegate(m_micDidReadyDelegate = onMicDidReady);
            m_callbackImpl->onDeviceChange = (delegate* unmanaged<sbyte*, TRTCDeviceType, TRTCDeviceState, void>)Marshal.GetFunctionPointerForDelegate(m_deviceChangeDelegate = onDeviceChange);
            m_callbackImpl->onTestMicVolume = (delegate* unmanaged<uint, void>)Marshal.GetFunctionPointerForDelegate(m_testMicVolumeDelegate = onTestMicVolume);
            m_callbackImpl->onTestSpeakerVolume = (delegate* unmanaged<uint, void>)Marshal.GetFunctionPointerForDelegate(m_testSpeakerVolumeDelegate = onTestSpeakerVolume);
            m_callbackImpl->onAudioDeviceCaptureVolumeChanged = (delegate* unmanaged<uint, byte, void>)Marshal.GetFunctionPointerForDelegate(m_audioDeviceCaptureVolumeChangedDelegate = onAudioDeviceCaptureVolumeChanged);
            m_callbackImpl->onAudioDevicePlayoutVolumeChanged = (delegate* unmanaged<uint, byte, void>)Marshal.GetFunctionPointerForDelegate(m_audioDevicePlayoutVolumeChangedDelegate = onAudioDevicePlayoutVolumeChanged);
            m_callbackImpl->onRecvCustomCmdMsg = (delegate* unmanaged<sbyte*, int, uint, byte*, uint, void>)Marshal.GetFunctionPointerForDelegate(m_recvCustomCmdMsgDelegate = onRecvCustomCmdMsg);
            m_callbackImpl->onMissCustomCmdMsg = (delegate* unmanaged<sbyte*, int, int, int, void>)Marshal.GetFunctionPointerForDelegate(m_missCustomCmdMsgDelegate = onMissCustomCmdMsg);
            m_callbackImpl->onRecvSEIMsg = (delegate* unmanaged<sbyte*, byte*, uint, void>)Marshal.GetFunctionPointerForDelegate(m_recvSEIMsgDelegate = onRecvSEIMsg);
            m_callbackImpl->onStartPublishing = (delegate* unmanaged<int, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_startPublishingDelegate = onStartPublishing);
            m_callbackImpl->onStopPublishing = (delegate* unmanaged<int, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_stopPublishingDelegate = onStopPublishing);
            m_callbackImpl->onStartPublishCDNStream = (delegate* unmanaged<int, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_startPublishCDNStreamDelegate = onStartPublishCDNStream);
            m_callbackImpl->onStopPublishCDNStream = (delegate* unmanaged<int, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_stopPublishCDNStreamDelegate = onStopPublishCDNStream);
            m_callbackImpl->onSetMixTranscodingConfig = (delegate* unmanaged<int, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_setMixTranscodingConfigDelegate = onSetMixTranscodingConfig);
            m_callbackImpl->onAudioEffectFinished = (delegate* unmanaged<int, int, void>)Marshal.GetFunctionPointerForDelegate(m_audioEffectFinishedDelegate = onAudioEffectFinished);
            m_callbackImpl->onScreenCaptureCovered = (delegate* unmanaged<void>)Marshal.GetFunctionPointerForDelegate(m_screenCaptureCoveredDelegate = onScreenCaptureCovered);
            m_callbackImpl->onScreenCaptureStarted = (delegate* unmanaged<void>)Marshal.GetFunctionPointerForDelegate(m_screenCaptureStartedDelegate = onScreenCaptureStarted);
            m_callbackImpl->onScreenCapturePaused = (delegate* unmanaged<int, void>)Marshal.GetFunctionPointerForDelegate(m_screenCapturePausedDelegate = onScreenCapturePaused);
            m_callbackImpl->onScreenCaptureResumed = (delegate* unmanaged<int, void>)Marshal.GetFunctionPointerForDelegate(m_screenCaptureResumedDelegate = onScreenCaptureResumed);
            m_callbackImpl->onScreenCaptureStoped = (delegate* unmanaged<int, void>)Marshal.GetFunctionPointerForDelegate(m_screenCaptureStopedDelegate = onScreenCaptureStoped);
            // The snapshot pointer type carries a data pointer, a byte length, width, height and
            // pixel format. onSnapshotComplete turns the data and length into a managed byte
            // array.
            m_callbackImpl->onSnapshotComplete = (delegate* unmanaged<sbyte*, TRTCVideoStreamType, sbyte*, uint, uint, uint, TRTCVideoPixelFormat, void>)Marshal.GetFunctionPointerForDelegate(m_snapshotCompleteDelegate = onSnapshotComplete);
            m_callbackImpl->onRemoteVideoStatusUpdated = (delegate* unmanaged<sbyte*, TRTCVideoStreamType, TRTCAVStatusType, TRTCAVStatusChangeReason, void*, void>)Marshal.GetFunctionPointerForDelegate(m_remoteVideoStatusUpdatedDelegate = onRemoteVideoStatusUpdated);
            m_callbackImpl->onLocalRecordBegin = (delegate* unmanaged<int, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_localRecordBeginDelegate = onLocalRecordBegin);
            m_callbackImpl->onLocalRecording = (delegate* unmanaged<int, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_localRecordingDelegate = onLocalRecording);
            m_callbackImpl->onLocalRecordComplete = (delegate* unmanaged<int, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_localRecordCompleteDelegate = onLocalRecordComplete);
            // The render, audio-frame and log structures get their own delegates here. The
            // audio-frame structure receives four of them, and they all forward to the single
            // m_audioFrameCallback.
            m_videoRenderCallbackImpl->onRenderVideoFrame = (delegate* unmanaged<sbyte*, TRTCVideoStreamType, liteav.TRTCVideoFrame*, void>)Marshal.GetFunctionPointerForDelegate(m_renderVideoFramedelegate = onRenderVideoFrame);
            m_audioFrameCallbackImpl->onCapturedRawAudioFrame = (delegate* unmanaged<liteav.TRTCAudioFrame*, void>)Marshal.GetFunctionPointerForDelegate(m_capturedAudioFrameDelegate = onCapturedRawAudioFrame);
            m_audioFrameCallbackImpl->onPlayAudioFrame = (delegate* unmanaged<liteav.TRTCAudioFrame*, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_playAudioFrameDelegate = onPlayAudioFrame);
            m_audioFrameCallbackImpl->onMixedPlayAudioFrame = (delegate* unmanaged<liteav.TRTCAudioFrame*, void>)Marshal.GetFunctionPointerForDelegate(m_mixedPlayAudioFrameDelegate = onMixedPlayAudioFrame);
            m_audioFrameCallbackImpl->onLocalProcessedAudioFrame = (delegate* unmanaged<liteav.TRTCAudioFrame*, void>)Marshal.GetFunctionPointerForDelegate(m_localProcessedAudioFrameDelegate = onLocalProcessedAudioFrame);
            m_logCallbackImpl->onLog = (delegate* unmanaged<sbyte*, TRTCLogLevel, sbyte*, void>)Marshal.GetFunctionPointerForDelegate(m_logDeleagte = onLog);

            // Registration comes after every slot above is filled. The room callbacks are added to
            // a list on the native side, while the render, audio-frame and log structures are set
            // as single callbacks.
            m_impl->addCallback(m_callbackImpl);
            m_impl->setVideoRenderCallback(m_videoRenderCallbackImpl);
            m_impl->setAudioFrameCallback(m_audioFrameCallbackImpl);
            m_impl->setLogCallback(m_logCallbackImpl);

            // Both managers wrap pointers obtained from the native instance. finalizeNative
            // releases them before it destroys that instance.
            m_deviceManager = new ITXDeviceManager(m_impl->getDeviceManager());
            m_audioEffectManager = ITXAudioEffectManager.createInstance(m_impl->getAudioEffectManager());
        }

        /// <summary>
        /// Takes the callback objects back from the native instance and frees them, disposes the
        /// managers, then frees the native instance, so the next getTRTCShareInstance builds afresh.
        /// </summary>
        private unsafe void finalizeNative()
        {
            // A second call, or a call after destroyTRTCShareInstance has already run, returns
            // here without touching freed memory.
            if (m_impl == null) return;

            // The structures are detached from the native instance before they are freed.
            // Reversing this order would leave native code holding pointers into memory that
            // NativeDelete has already released.
            m_impl->removeCallback(m_callbackImpl);
            m_impl->setVideoRenderCallback(null);
            m_impl->setAudioFrameCallback(null);
            m_impl->setLogCallback(null);
            // Frees the four structures allocated in the constructor. The managed delegates they
            // pointed at stay referenced by their fields.
            Module1.NativeDelete(m_callbackImpl);
            Module1.NativeDelete(m_videoRenderCallbackImpl);
            Module1.NativeDelete(m_audioFrameCallbackImpl);
            Module1.NativeDelete(m_logCallbackImpl);
            // The pointers are cleared so that nothing here refers to freed native memory after
            // teardown.
            m_callbackImpl = null;
            m_videoRenderCallbackImpl = null;
            m_audioFrameCallbackImpl = null;
            m_logCallbackImpl = null;

            // The managers are released while the native instance they came from still exists, one
            // step ahead of destroyTRTCShareInstance below.
            m_deviceManager.Dispose();
            m_deviceManager = null;
            ITXAudioEffectManager.destroyInstance();
            m_audioEffectManager = null;

            // The native instance is released last. m_impl is then set to null so the guard at the
            // top trips on any later call.
            Module1.destroyTRTCShareInstance();
            m_impl = null;
        }

        /// <summary>
        /// Full teardown used by Dispose(true). Native release comes first, then each managed
        /// collection is cleared and set to null under its own lock.
        /// </summary>
        private void destroyObserver()
        {
            // Native teardown goes first so the callback structures are detached before the
            // collections go away. Handlers that test these fields for null then skip their cache
            // and dispatch work.
            finalizeNative();

            if (m_callbacks != null)
            {
                // Clearing and nulling happen under the same lock that copyTRTCCallbackList takes.
                // A snapshot taken concurrently therefore sees either the full list or null, never
                // a half-cleared list.
                using (@lock _lock1 = new @lock(m_cb_locker))
                {
                    m_callbacks.Clear();
                    IDisposable id = m_callbacks as IDisposable;
                    if (id != null) id.Dispose();
                    m_callbacks = null;
                }
            }

            if (m_video_frame_cache != null)
            {
                // Each cache is locked on itself, the same object the frame handlers lock, so this
                // cannot interleave with a handler reusing a cached frame.
                using (@lock _lock1 = new @lock(m_video_frame_cache))
                {
                    m_video_frame_cache.Clear();
                    IDisposable id = m_video_frame_cache as IDisposable;
                    if (id != null) id.Dispose();
                    m_video_frame_cache = null;
                }
            }

            if (m_audio_frame_cache != null)
            {
                using (@lock _lock1 = new @lock(m_audio_frame_cache))
                {
                    m_audio_frame_cache.Clear();
                    IDisposable id = m_audio_frame_cache as IDisposable;
                    if (id != null) id.Dispose();
                    m_audio_frame_cache = null;
                }
            }

            if (m_videoRenderCallbacks != null)
            {
                // Locked on the dictionary itself, matching setRemoteVideoRenderCallback and the
                // lookup in onRenderVideoFrame.
                using (@lock _lock1 = new @lock(m_videoRenderCallbacks))
                {
                    m_videoRenderCallbacks.Clear();
                    IDisposable id = m_videoRenderCallbacks as IDisposable;
                    if (id != null) id.Dispose();
                    m_videoRenderCallbacks = null;
                }
            }
        }

        /// <summary>
        /// 获取 ITRTCCloud 单例对象
        /// </summary>
        public static ITRTCCloud getTRTCShareInstance()
        {
            // Double-checked creation. The unlocked test skips the lock once the instance exists.
            // The second test inside the lock stops two threads that both saw null from each
            // building an instance and registering duplicate native callbacks.
            if (sInstance == null)
            {
                using (@lock _lock1 = new @lock(slocker))
                {
                    if (sInstance == null)
                        sInstance = new ITRTCCloud();
                }
            }
            // Returns the same object to every caller until destroyTRTCShareInstance clears it.
            return sInstance;
        }

        /// <summary>
        /// 销毁 ITRTCCloud 单例对象
        /// </summary>
        public static void destroyTRTCShareInstance()
        {
            // Disposal and reset happen under slocker, so the locked part of getTRTCShareInstance
            // cannot run between the Dispose and the null assignment.
            using (@lock _lock1 = new @lock(slocker))
            {
                // With no live instance this does nothing, so calling destroy twice is harmless.
                if (sInstance != null)
                {
                    // Dispose runs the full teardown in destroyObserver, releasing the native
                    // instance as well as the managed collections.
                    sInstance.Dispose();
                    sInstance = null;
                }
            }
        }

        /// <summary>
        /// These return the wrappers created in the constructor. On an instance that has been
        /// disposed they return null, because finalizeNative clears both fields.
        /// </summary>
        public ITXDeviceManager getDeviceManager() { return m_deviceManager; }
        public ITXAudioEffectManager getAudioEffectManager() { return m_audioEffectManager; }

        // ------------------ callback registration ------------------
        public void addCallback(ITRTCCloudCallback callback)
        {
            // Add does not check for duplicates or null. A listener added twice is notified twice
            // per event, and a null entry is skipped during dispatch.
            using (@lock _lock1 = new @lock(m_cb_locker))
            {
                m_callbacks.Add(callback);
            }
        }

        /// <summary>
        /// List.Remove deletes only the first matching entry, so a listener added twice must be
        /// removed twice. Removing a listener that is not present does nothing.
        /// </summary>
        public void removeCallback(ITRTCCloudCallback callback)
        {
            using (@lock _lock1 = new @lock(m_cb_locker))
            {
                m_callbacks.Remove(callback);
            }
        }

        /// <summary>
        /// The native side gives the local stream's frames with an empty user id.
        /// </summary>
        public void setLocalVideoRenderCallback(ITRTCVideoRenderCallback callback)
        {
            setRemoteVideoRenderCallback("", callback);
        }

        /// <summary>
        /// A null callback removes the one set for userId.
        /// </summary>
        public void setRemoteVideoRenderCallback(string userId, ITRTCVideoRenderCallback callback)
        {
            // Registration and lookup share this lock. A second registration for the same user id
            // replaces the first. userId must not be null, since Dictionary rejects null keys both
            // when setting and when removing.
            using (@lock _lock1 = new @lock(m_videoRenderCallbacks))
            {
                if (callback == null)
                    m_videoRenderCallbacks.Remove(userId);
                else
                    m_videoRenderCallbacks[userId] = callback;
            }
        }

        /// <summary>
        /// Replaces any earlier audio-frame listener without locking. The frame handlers read this
        /// field on each call, so the change takes effect from the next frame.
        /// </summary>
        public void setAudioFrameCallback(ITRTCAudioFrameCallback callback) { m_audioFrameCallback = callback; }
        /// <summary>
        /// Replaces any earlier log listener. Passing null stops onLog from converting and
        /// forwarding log lines.
        /// </summary>
        public void setLogCallback(ITRTCLogCallback callback) { m_logCallback = callback; }

        // ------------------ obsoleted functions ------------------
        [Obsolete("use selectScreenCaptureTarget(TRTCScreenCaptureSourceInfo,RECT,TRTCScreenCaptureProperty) instead")]
        public void selectScreenCaptureTarget(ref TRTCScreenCaptureSourceInfo source, ref RECT captureRect, [MarshalAs(UnmanagedType.U1)] bool captureMouse, [MarshalAs(UnmanagedType.U1)] bool highlightWindow) {}

        // ------------------ callbacks from native sdk ------------------
        private unsafe void onError(TXLiteAVError errCode, sbyte* errMsg, void* arg)
        {
            // Room-event handlers dispatch to a copy of the listener list. Listeners may then add
            // or remove callbacks during dispatch without changing the list being walked, and the
            // lock is not held while listener code runs.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    // The native argument pointer is passed through unchanged as an IntPtr;
                    // nothing is read from it here.
                    IntPtr tmp = new IntPtr(arg);
                    // AnsiToCLRString is called inside the loop, so each listener receives its own
                    // conversion of the error message.
                    callbackList[i].onError(errCode, Module1.AnsiToCLRString(errMsg), tmp);
                }
            }
        }

        private unsafe void onWarning(TXLiteAVWarning warningCode, sbyte* warningMsg, void* arg)
        {
            // Same snapshot-and-forward pattern as onError, with the warning code and a converted
            // message.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    IntPtr tmp = new IntPtr(arg);
                    callbackList[i].onWarning(warningCode, Module1.AnsiToCLRString(warningMsg), tmp);
                }
            }
        }

        private void onEnterRoom(int reason)
        {
            // The reason value is forwarded unchanged to every non-null listener in the snapshot.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onEnterRoom(reason);
                }
            }
        }

        /// <summary>
        /// Before notifying listeners, drops every cached video and audio frame, so buffers sized
        /// for the old room are not kept.
        /// </summary>
        private void onExitRoom(int reason)
        {
            // The caches are cleared before listeners hear about the exit. After a rejoin, the
            // first frame of each key allocates a fresh buffer.
            if (m_video_frame_cache != null)
            {
                using (@lock _lock1 = new @lock(m_video_frame_cache))
                {
                    m_video_frame_cache.Clear();
                }
            }

            if (m_audio_frame_cache != null)
            {
                using (@lock _lock1 = new @lock(m_audio_frame_cache))
                {
                    m_audio_frame_cache.Clear();
                }
            }

            // Listeners are notified only after both caches have been emptied.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onExitRoom(reason);
                }
            }
        }

        private unsafe void onSwitchRole(TXLiteAVError errCode, sbyte* errMsg)
        {
            // The error code is forwarded as is, and the message is converted per listener.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onSwitchRole(errCode, Module1.AnsiToCLRString(errMsg));
                }
            }
        }

        private unsafe void onConnectOtherRoom(sbyte* userId, TXLiteAVError errCode, sbyte* errMsg)
        {
            // Converts both the user id and the message for each listener, then forwards them with
            // the error code.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onConnectOtherRoom(Module1.AnsiToCLRString(userId), errCode, Module1.AnsiToCLRString(errMsg));
                }
            }
        }

        private unsafe void onDisconnectOtherRoom(TXLiteAVError errCode, sbyte* errMsg)
        {
            // Same pattern as onSwitchRole, for leaving a connected room.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onDisconnectOtherRoom(errCode, Module1.AnsiToCLRString(errMsg));
                }
            }
        }

        private unsafe void onSwitchRoom(TXLiteAVError errCode, sbyte* errMsg)
        {
            // Forwards the switch-room result code and converted message to each listener.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onSwitchRoom(errCode, Module1.AnsiToCLRString(errMsg));
                }
            }
        }

        private unsafe void onUserEnter(sbyte* userId)
        {
            // Converts the user id per listener and forwards it.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onUserEnter(Module1.AnsiToCLRString(userId));
                }
            }
        }

        private unsafe void onUserExit(sbyte* userId, int reason)
        {
            // Forwards the converted user id together with the exit reason code.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onUserExit(Module1.AnsiToCLRString(userId), reason);
                }
            }
        }

        private unsafe void onRemoteUserEnterRoom(sbyte* userId)
        {
            // Converts the user id per listener; no cache is touched on entry, because caches fill
            // on the first frame.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onRemoteUserEnterRoom(Module1.AnsiToCLRString(userId));
                }
            }
        }

        private unsafe void onRemoteUserLeaveRoom(sbyte* userId, int reason)
        {
            // The user id is converted once here to build the cache keys; dispatch below converts
            // it again per listener.
            string strUserId = Module1.AnsiToCLRString(userId);
            if (m_video_frame_cache != null)
            {
                using (@lock _lock1 = new @lock(m_video_frame_cache))
                {
                    // Rebuilds the keys exactly as onRenderVideoFrame does, user id followed by
                    // the enum member name. For user "bob" this removes
                    // "bobTRTCVideoStreamTypeBig" and "bobTRTCVideoStreamTypeSub". Removing a key
                    // that is absent does nothing.
                    m_video_frame_cache.Remove(strUserId + TRTCVideoStreamType.TRTCVideoStreamTypeBig.ToString());
                    m_video_frame_cache.Remove(strUserId + TRTCVideoStreamType.TRTCVideoStreamTypeSub.ToString());
                }
            }

            if (m_audio_frame_cache != null)
            {
                using (@lock _lock1 = new @lock(m_audio_frame_cache))
                {
                    // The playback audio key is the bare user id, matching the key used by
                    // onPlayAudioFrame.
                    m_audio_frame_cache.Remove(strUserId);
                }
            }

            // The departing user's cached buffers are released before listeners are told they
            // left.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onRemoteUserLeaveRoom(Module1.AnsiToCLRString(userId), reason);
                }
            }
        }

        private unsafe void onUserVideoAvailable(sbyte* userId, [MarshalAs(UnmanagedType.U1)] bool available)
        {
            // The availability flag arrives through U1 marshalling as a bool and is forwarded
            // unchanged with the converted user id.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onUserVideoAvailable(Module1.AnsiToCLRString(userId), available);
                }
            }
        }

        private unsafe void onUserSubStreamAvailable(sbyte* userId, [MarshalAs(UnmanagedType.U1)] bool available)
        {
            // Same as onUserVideoAvailable, for the user's sub stream.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onUserSubStreamAvailable(Module1.AnsiToCLRString(userId), available);
                }
            }
        }

        private unsafe void onUserAudioAvailable(sbyte* userId, [MarshalAs(UnmanagedType.U1)] bool available)
        {
            // Same as onUserVideoAvailable, for the user's audio.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onUserAudioAvailable(Module1.AnsiToCLRString(userId), available);
                }
            }
        }

        private unsafe void onUserVoiceVolume(liteav.TRTCVolumeInfo* userVolumes, uint userVolumesCount, uint totalVolume)
        {
            // The managed array is built only when copyTRTCCallbackList returned listeners, so an
            // unobserved event costs no allocation.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                TRTCVolumeInfo[] userVolumesArry;
                // The count is unsigned, so this branch means a count of zero. It yields an empty
                // array without reading the native pointer.
                if (userVolumesCount <= 0) {
                    userVolumesArry = new TRTCVolumeInfo[0];
                }else {
                    userVolumesArry = new TRTCVolumeInfo[userVolumesCount]; 
                    // The native array is read by index up to the count. For example, a count of 3
                    // reads entries 0, 1 and 2, converting each user id and volume.
                    for (uint i = 0; i < userVolumesCount; ++i)
                    {
                        TRTCVolumeInfo volameInfo = new TRTCVolumeInfo();
                        volameInfo.userId = Module1.AnsiToCLRString(userVolumes[i].userId);
                        volameInfo.volume = (uint)userVolumes[i].volume;
                        userVolumesArry[i] = (volameInfo);
                    }
                }

                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    // The same array instance goes to every listener, so a listener that changes
                    // an element changes what later listeners see. The count passed alongside
                    // equals the array length.
                    callbackList[i].onUserVoiceVolume(userVolumesArry, userVolumesCount, totalVolume);
                }
            }
        }

        private unsafe void onStatistics(liteav.TRTCStatistics* statis)
        {
            // Conversion happens only when there are listeners; the native struct is read field by
            // field into one managed object.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                TRTCStatistics statistics = new TRTCStatistics();
                statistics.upLoss = (uint)(statis->upLoss);
                statistics.downLoss = (uint)(statis->downLoss);
                statistics.appCpu = (uint)(statis->appCpu);
                statistics.systemCpu = (uint)(statis->systemCpu);
                statistics.rtt = (uint)(statis->rtt);
                statistics.receivedBytes = (uint)(statis->receivedBytes);
                statistics.sentBytes = (uint)(statis->sentBytes);

                // The size is copied as a separate field alongside the array that is built from it
                // below.
                statistics.localStatisticsArraySize = (uint)(statis->localStatisticsArraySize);


                TRTCLocalStatistics[] localStatisticsArray;
                // A size of zero produces an empty array and leaves the native
                // localStatisticsArray pointer unread.
                if (statis->localStatisticsArraySize <= 0)
                {
                    localStatisticsArray = new TRTCLocalStatistics[0];
                }
                else
                {
                    localStatisticsArray = new TRTCLocalStatistics[statis->localStatisticsArraySize];
                    // The native local entries are walked by index. Each entry's fields are copied
                    // into a new managed object, and the stream type is cast to the managed enum.
                    liteav.TRTCLocalStatistics* ls = statis->localStatisticsArray;
                    for (uint i = 0; i < statis->localStatisticsArraySize; ++i)
                    {
                        TRTCLocalStatistics localStatistics = new TRTCLocalStatistics();
                        localStatistics.audioBitrate = (uint)(ls[i].audioBitrate);
                        localStatistics.audioSampleRate = (uint)(ls[i].audioSampleRate);
                        localStatistics.frameRate = (uint)(ls[i].frameRate);
                        localStatistics.height = (uint)(ls[i].height);
                        localStatistics.streamType = (TRTCVideoStreamType)(ls[i].streamType);
                        localStatistics.videoBitrate = (uint)(ls[i].videoBitrate);
                        localStatistics.width = (uint)(ls[i].width);
                        localStatisticsArray[i] = localStatistics;
                    }
                }
                statistics.localStatisticsArray = (localStatisticsArray);

                // The remote section mirrors the local one, with a size field followed by an array
                // built from the native pointer.
                statistics.remoteStatisticsArraySize = (uint)(statis->remoteStatisticsArraySize);
                TRTCRemoteStatistics[] remoteStatisticsArray;
                if (statis->remoteStatisticsArraySize <= 0)
                {
                    remoteStatisticsArray = new TRTCRemoteStatistics[0];
                }
                else
                {
                    remoteStatisticsArray = new TRTCRemoteStatistics[statis->remoteStatisticsArraySize];
                    liteav.TRTCRemoteStatistics* ls = statis->remoteStatisticsArray;
                    for (uint i = 0; i < statis->remoteStatisticsArraySize; ++i)
                    {
                        TRTCRemoteStatistics remoteStatistics = new TRTCRemoteStatistics();
                        // Each remote entry carries its own user id, which is converted per entry.
                        remoteStatistics.userId = Module1.AnsiToCLRString(ls[i].userId);
                        remoteStatistics.finalLoss = (uint)(ls[i].finalLoss);
                        remoteStatistics.audioBitrate = (uint)(ls[i].audioBitrate);
                        remoteStatistics.audioSampleRate = (uint)(ls[i].audioSampleRate);
                        remoteStatistics.frameRate = (uint)(ls[i].frameRate);
                        remoteStatistics.height = (uint)(ls[i].height);
                        remoteStatistics.streamType = (TRTCVideoStreamType)(ls[i].streamType);
                        remoteStatistics.videoBitrate = (uint)(ls[i].videoBitrate);
                        remoteStatistics.width = (uint)(ls[i].width);
                        remoteStatisticsArray[i] = remoteStatistics;
                    }
                }
                statistics.remoteStatisticsArray = (remoteStatisticsArray);


                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    // One statistics object, with its two arrays, is shared by every listener.
                    callbackList[i].onStatistics(statistics);
                }
            }
        }

        private unsafe void onFirstVideoFrame(sbyte* userId, TRTCVideoStreamType streamType, int width, int height)
        {
            // Forwards the converted user id, stream type and first-frame dimensions unchanged.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onFirstVideoFrame(Module1.AnsiToCLRString(userId), streamType, width, height);
                }
            }
        }

        private unsafe void onFirstAudioFrame(sbyte* userId)
        {
            // Converts the user id per listener and forwards it.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onFirstAudioFrame(Module1.AnsiToCLRString(userId));
                }
            }
        }

        private void onSendFirstLocalVideoFrame(TRTCVideoStreamType streamType)
        {
            // Forwards the local stream type unchanged.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onSendFirstLocalVideoFrame(streamType);
                }
            }
        }

        private void onSendFirstLocalAudioFrame()
        {
            // No arguments, so only the snapshot and loop remain.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onSendFirstLocalAudioFrame();
                }
            }
        }

        private void onPlayBGMBegin(TXLiteAVError errCode)
        {
            // Forwards the start result code.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onPlayBGMBegin(errCode);
                }
            }
        }

        private void onPlayBGMProgress(uint progressMS, uint durationMS)
        {
            // Progress and duration in milliseconds are forwarded unchanged; no ratio is computed
            // here.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onPlayBGMProgress(progressMS, durationMS);
                }
            }
        }

        private void onPlayBGMComplete(TXLiteAVError errCode)
        {
            // Forwards the completion result code.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onPlayBGMComplete(errCode);
                }
            }
        }

        private void onConnectionLost()
        {
            // Parameterless notification, sent to each non-null listener in the snapshot.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onConnectionLost();
                }
            }
        }

        private void onTryToReconnect()
        {
            // Parameterless notification sent on each reconnect attempt.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onTryToReconnect();
                }
            }
        }

        private void onConnectionRecovery()
        {
            // Parameterless notification sent when the connection recovers.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onConnectionRecovery();
                }
            }
        }

        private unsafe void onSpeedTest(liteav.TRTCSpeedTestResult* currentResult, uint finishedCount, uint totalCount)
        {
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            // The result is converted only when the snapshot holds listeners.
            if (callbackList != null && m_callbacks.Count != 0) {
                // The native result is converted once into one managed object that is shared by
                // every listener. The address string is converted and the quality value is cast to
                // the managed enum.
                TRTCSpeedTestResult trtcCurrentResult = new TRTCSpeedTestResult();
                trtcCurrentResult.downLostRate = (float)(currentResult->downLostRate);
                trtcCurrentResult.ip = Module1.AnsiToCLRString(currentResult->ip);
                trtcCurrentResult.quality = (TRTCQuality)(currentResult->quality);
                // The round-trip time is narrowed to int, and both loss rates are cast to float.
                trtcCurrentResult.rtt = (int)(currentResult->rtt);
                trtcCurrentResult.upLostRate = (float)(currentResult->upLostRate);

                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    // The progress counts are forwarded unchanged alongside the converted result.
                    callbackList[i].onSpeedTest(trtcCurrentResult, finishedCount, totalCount);
                }
            }
        }

        private void onCameraDidReady()
        {
            // Parameterless notification.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onCameraDidReady();
                }
            }
        }

        private void onMicDidReady()
        {
            // Parameterless notification.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onMicDidReady();
                }
            }
        }

        private unsafe void onDeviceChange(sbyte* deviceId, TRTCDeviceType type, TRTCDeviceState state)
        {
            // The device id is converted per listener; the type and state enums pass through
            // unchanged.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onDeviceChange(Module1.AnsiToCLRString(deviceId), type, state);
                }
            }
        }

        private void onTestMicVolume(uint volume)
        {
            // Forwards the measured microphone test volume.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onTestMicVolume(volume);
                }
            }
        }

        private void onTestSpeakerVolume(uint volume)
        {
            // Forwards the measured speaker test volume.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onTestSpeakerVolume(volume);
                }
            }
        }

        private void onAudioDeviceCaptureVolumeChanged(uint volume, [MarshalAs(UnmanagedType.U1)] bool muted)
        {
            // Forwards the capture volume and the muted flag, which was marshalled from one byte.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onAudioDeviceCaptureVolumeChanged(volume, muted);
                }
            }
        }

        private void onAudioDevicePlayoutVolumeChanged(uint volume, [MarshalAs(UnmanagedType.U1)] bool muted)
        {
            // Forwards the playout volume and the muted flag.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onAudioDevicePlayoutVolumeChanged(volume, muted);
                }
            }
        }

        private unsafe void onRecvCustomCmdMsg(sbyte* userId, int cmdId, uint seq, byte* msg, uint msgSize)
        {
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                // The payload is copied into a managed array before any listener runs, so no
                // listener ever touches the native buffer.
                byte[] data;
                // msgSize is unsigned, so this branch handles zero. It gives an empty array and
                // never dereferences msg.
                if (msgSize <= 0) {
                    data = new byte[0];
                }else {
                    data = new byte[msgSize]; 
                    // Copies byte by byte from the native buffer. For example, a msgSize of 4
                    // copies msg[0] through msg[3].
                    for (uint i = 0; i < msgSize; ++i)
                    {
                        data[i] = msg[i];
                    }
                }
                
                
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    // Every listener gets the same array, and the msgSize passed with it equals
                    // data.Length.
                    callbackList[i].onRecvCustomCmdMsg(Module1.AnsiToCLRString(userId), cmdId, seq, data, msgSize);
                }
            }
        }

        private unsafe void onMissCustomCmdMsg(sbyte* userId, int cmdId, int errCode, int missed)
        {
            // Forwards the converted user id, command id, error code and missed count unchanged.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onMissCustomCmdMsg(Module1.AnsiToCLRString(userId), cmdId, errCode, missed);
                }
            }
        }

        private unsafe void onRecvSEIMsg(sbyte* userId, byte* message, uint msgSize)
        {
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                // Same copy-first handling as onRecvCustomCmdMsg, applied to the SEI payload.
                byte[] data;
                // Zero length gives an empty array without reading message.
                if (msgSize <= 0)
                {
                    data = new byte[0];
                }
                else
                {
                    data = new byte[msgSize];
                    for (uint i = 0; i < msgSize; ++i)
                    {
                        data[i] = message[i];
                    }
                }

                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    // The shared array and its size go to each listener.
                    callbackList[i].onRecvSEIMsg(Module1.AnsiToCLRString(userId), data, msgSize);
                }
            }
        }

        private unsafe void onStartPublishing(int errCode, sbyte* errMsg)
        {
            // The error code here is a plain int rather than TXLiteAVError; it is forwarded with
            // the converted message.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onStartPublishing(errCode, Module1.AnsiToCLRString(errMsg));
                }
            }
        }

        private unsafe void onStopPublishing(int errCode, sbyte* errMsg)
        {
            // Same as onStartPublishing, for stopping.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onStopPublishing(errCode, Module1.AnsiToCLRString(errMsg));
                }
            }
        }

        private unsafe void onStartPublishCDNStream(int errCode, sbyte* errMsg)
        {
            // Forwards the CDN start result and converted message.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onStartPublishCDNStream(errCode, Module1.AnsiToCLRString(errMsg));
                }
            }
        }

        private unsafe void onStopPublishCDNStream(int errCode, sbyte* errMsg)
        {
            // Forwards the CDN stop result and converted message.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onStopPublishCDNStream(errCode, Module1.AnsiToCLRString(errMsg));
                }
            }
        }

        private unsafe void onSetMixTranscodingConfig(int errCode, sbyte* errMsg)
        {
            // Forwards the mix transcoding result and converted message.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onSetMixTranscodingConfig(errCode, Module1.AnsiToCLRString(errMsg));
                }
            }
        }

        private void onAudioEffectFinished(int effectId, int code)
        {
            // Forwards the effect id and completion code unchanged.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onAudioEffectFinished(effectId, code);
                }
            }
        }

        private void onScreenCaptureCovered()
        {
            // Parameterless notification.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onScreenCaptureCovered();
                }
            }
        }

        private void onScreenCaptureStarted()
        {
            // Parameterless notification.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onScreenCaptureStarted();
                }
            }
        }

        private void onScreenCapturePaused(int reason)
        {
            // Forwards the pause reason code.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onScreenCapturePaused(reason);
                }
            }
        }

        private void onScreenCaptureResumed(int reason)
        {
            // Forwards the resume reason code.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onScreenCaptureResumed(reason);
                }
            }
        }

        private void onScreenCaptureStoped(int reason)
        {
            // Forwards the stop reason code.
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onScreenCaptureStoped(reason);
                }
            }
        }

        private unsafe void onSnapshotComplete(sbyte* userId, TRTCVideoStreamType type, sbyte* data, uint length, uint width, uint height, TRTCVideoPixelFormat format)
        {
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                // The user id is converted once here and shared by all listeners, unlike most
                // handlers, which convert per listener.
                String user = Module1.AnsiToCLRString(userId);
                byte[] cdata;
                // Zero length gives an empty array without reading data.
                if (length <= 0)
                {
                    cdata = new byte[0];
                }
                else
                {
                    cdata = new byte[length];
                    for (uint i = 0; i < length; ++i)
                    {
                        // The native data pointer is signed. Casting each sbyte to byte keeps the
                        // bit pattern in the default unchecked context, so -1 becomes 255.
                        cdata[i] = (byte)data[i];
                    }
                }

                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    // The same image array goes to every listener, and the length passed with it
                    // equals cdata.Length.
                    callbackList[i].onSnapshotComplete(user, type, cdata, length, width, height, format);
                }
            }
        }

        private unsafe void onRemoteVideoStatusUpdated(sbyte* userId, TRTCVideoStreamType streamType, TRTCAVStatusType status, TRTCAVStatusChangeReason reason, void* extrainfo)
        {
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                // The user id is converted once and shared across listeners.
                String user = Module1.AnsiToCLRString(userId);
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (null == callbackList[i]) continue;
                    // The extra-info pointer is wrapped as an IntPtr without being read.
                    IntPtr tmp = new IntPtr(extrainfo);
                    callbackList[i].onRemoteVideoStatusUpdated(user, streamType, status, reason, tmp);
                }
            }
        }

        private unsafe void onLocalRecordBegin(int errCode, sbyte* storagePath)
        {
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                // The storage path is converted once and shared by all listeners.
                String strStoragePath = Module1.AnsiToCLRString(storagePath);
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onLocalRecordBegin(errCode, strStoragePath);
                }
            }
        }

        private unsafe void onLocalRecording(int duration, sbyte* storagePath)
        {
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                // Converts the path once and forwards it with the elapsed recording duration.
                String strStoragePath = Module1.AnsiToCLRString(storagePath);
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onLocalRecording(duration, strStoragePath);
                }
            }
        }

        private unsafe void onLocalRecordComplete(int errCode, sbyte* storagePath)
        {
            List<ITRTCCloudCallback> callbackList = copyTRTCCallbackList();
            if (callbackList != null)
            {
                // Converts the path once and forwards it with the completion code.
                String strStoragePath = Module1.AnsiToCLRString(storagePath);
                int len = callbackList.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (callbackList[i] == null) continue;
                    callbackList[i].onLocalRecordComplete(errCode, strStoragePath);
                }
            }
        }

        private unsafe void onRenderVideoFrame(sbyte* userId, TRTCVideoStreamType streamType, liteav.TRTCVideoFrame* frame)
        {
            // Only the dictionary lookup runs under the lock. Conversion and the listener call run
            // outside it, so setRemoteVideoRenderCallback is not blocked for a whole frame.
            ITRTCVideoRenderCallback callback = null;
            bool found;
            using (@lock _lock1 = new @lock(m_videoRenderCallbacks))
            {
                string key = Module1.AnsiToCLRString(userId);
                found = m_videoRenderCallbacks.TryGetValue(key, out callback);
            }

            // Frames for a user id with no registered callback are dropped without any copy or
            // allocation.
            if (found && callback != null)
            {
                TRTCVideoFrame renderFame = null;
                // The key joins the user id with the stream type's enum name. A user's big and sub
                // streams therefore get separate cached frames.
                string cacheKey = Module1.AnsiToCLRString(userId) + streamType.ToString();
                if (m_video_frame_cache != null)
                {
                    using (@lock _lock2 = new @lock(m_video_frame_cache))
                    {
                        // A cached frame is reused when its buffer exists and its width, height
                        // and length all match. For example, a cached 640x360 frame of length
                        // 345600 takes another such frame as is, while a 1280x720 frame of length
                        // 1382400 forces a new array.
                        if (m_video_frame_cache.TryGetValue(cacheKey, out renderFame))
                        {
                            if (renderFame.data != null && renderFame.width == frame->width && renderFame.height == frame->height && renderFame.length == frame->length)
                            {
                                //找到可以用的缓存
                            }
                            else
                            {
                                //找到了缓存，但缓存中size不适用
                                renderFame.width = frame->width;
                                renderFame.height = frame->height;
                                renderFame.length = frame->length;
                                // The data array is replaced rather than resized; the old array is
                                // left to the garbage collector.
                                renderFame.data = new byte[frame->length];
                            }
                        }
                        else
                        {
                            //没有找到缓存，新建立一个个缓存
                            renderFame = new TRTCVideoFrame();
                            renderFame.width = frame->width;
                            renderFame.height = frame->height;
                            renderFame.length = frame->length;
                            renderFame.data = new byte[frame->length];
                            // The first frame for a key creates its cache entry, which later
                            // frames reuse until the size changes, the user leaves or the room is
                            // exited.
                            m_video_frame_cache.Add(cacheKey, renderFame);
                        }
                    }
                }

                // The pixel copy runs outside the cache lock. It copies exactly frame->length
                // bytes into an array that the steps above sized to that length.
                IntPtr pInstance = new IntPtr(frame->data);
                System.Runtime.InteropServices.Marshal.Copy(pInstance, renderFame.data, 0, (int)(frame->length));
                // These fields are refreshed on every frame, because they can change even when the
                // size does not.
                renderFame.bufferType = (TRTCVideoBufferType)frame->bufferType;
                renderFame.rotation = (TRTCVideoRotation)frame->rotation;
                renderFame.textureId = (int)frame->textureId;
                renderFame.timestamp = (ulong)frame->timestamp;
                renderFame.videoFormat = (TRTCVideoPixelFormat)frame->videoFormat;

                // The same TRTCVideoFrame object is handed out for every frame under this key, and
                // the next frame overwrites its contents. A listener that needs the pixels after
                // returning must copy them.
                callback.onRenderVideoFrame(Module1.AnsiToCLRString(userId), streamType, renderFame);
            }
        }

        private unsafe void onCapturedRawAudioFrame(liteav.TRTCAudioFrame* frame)
        {
            // While no audio-frame listener is set, nothing is cached, copied or converted.
            if (null != m_audioFrameCallback)
            {
                TRTCAudioFrame audioFrame = null;
                {
                    // Captured microphone frames share one fixed cache key, so one buffer serves
                    // every such frame.
                    string cacheKey = "local";
                    if (m_audio_frame_cache != null)
                    {
                        using (@lock _lock1 = new @lock(m_audio_frame_cache))
                        {
                            if (m_audio_frame_cache.TryGetValue(cacheKey, out audioFrame))
                            {
                                // A cached frame is reused while channel, length and sample rate
                                // all match. For example, a cached frame with sampleRate 48000,
                                // channel 2 and length 3840 keeps its buffer until any of the
                                // three changes.
                                if (audioFrame.data != null && audioFrame.channel == frame->channel && audioFrame.length == frame->length && audioFrame.sampleRate == frame->sampleRate)
                                {
                                    //找到可以用的缓存
                                }
                                else
                                {
                                    //找到了缓存，但缓存中size不适用
                                    audioFrame.channel = frame->channel;
                                    audioFrame.length = frame->length;
                                    audioFrame.sampleRate = frame->sampleRate;
                                    audioFrame.data = new byte[frame->length];
                                }
                            }
                            else
                            {
                                //没有找到缓存，新建立一个个缓存
                                audioFrame = new TRTCAudioFrame();
                                audioFrame.channel = frame->channel;
                                audioFrame.length = frame->length;
                                audioFrame.sampleRate = frame->sampleRate;
                                audioFrame.data = new byte[frame->length];
                                m_audio_frame_cache.Add(cacheKey, audioFrame);
                            }
                        }
                    }

                    IntPtr pInstance = new IntPtr(frame->data);
                    // Copies frame->length bytes from native memory into the managed buffer, after
                    // the lock is released.
                    System.Runtime.InteropServices.Marshal.Copy(pInstance, audioFrame.data, 0, (int)(frame->length));
                    audioFrame.audioFormat = (TRTCAudioFrameFormat)frame->audioFormat;
                    audioFrame.timestamp = (ulong)frame->timestamp;

                    // The listener receives the same object on each call, so the data must be
                    // copied if it is kept.
                    m_audioFrameCallback.onCapturedRawAudioFrame(audioFrame);
                }
            }
        }

        private unsafe void onPlayAudioFrame(liteav.TRTCAudioFrame* frame, sbyte* userId)
        {
            if (null != m_audioFrameCallback)
            {
                TRTCAudioFrame audioFrame = null;
                // The converted user id serves as the cache key, giving one reusable frame per
                // remote user. The same string is also passed to the listener.
                String cacheKey = Module1.AnsiToCLRString(userId);
                if (m_audio_frame_cache != null)
                {
                    using (@lock _lock1 = new @lock(m_audio_frame_cache))
                    {
                        if (m_audio_frame_cache.TryGetValue(cacheKey, out audioFrame))
                        {
                            // Uses the same reuse rule as the captured-frame handler: channel,
                            // length and sample rate must all match.
                            if (audioFrame.data != null && audioFrame.channel == frame->channel && audioFrame.length == frame->length && audioFrame.sampleRate == frame->sampleRate)
                            {
                                //找到可以用的缓存
                            }
                            else
                            {
                                //找到了缓存，但缓存中size不适用
                                audioFrame.channel = frame->channel;
                                audioFrame.length = frame->length;
                                audioFrame.sampleRate = frame->sampleRate;
                                audioFrame.data = new byte[frame->length];
                            }
                        }
                        else
                        {
                            //没有找到缓存，新建立一个个缓存
                            audioFrame = new TRTCAudioFrame();
                            audioFrame.channel = frame->channel;
                            audioFrame.length = frame->length;
                            audioFrame.sampleRate = frame->sampleRate;
                            audioFrame.data = new byte[frame->length];
                            m_audio_frame_cache.Add(cacheKey, audioFrame);
                        }
                    }
                }

                IntPtr pInstance = new IntPtr(frame->data);
                System.Runtime.InteropServices.Marshal.Copy(pInstance, audioFrame.data, 0, (int)(frame->length));
                audioFrame.audioFormat = (TRTCAudioFrameFormat)frame->audioFormat;
                audioFrame.timestamp = (ulong)frame->timestamp;

                // The cache key doubles as the user id argument for the listener.
                m_audioFrameCallback.onPlayAudioFrame(audioFrame, cacheKey);
            }
        }

        private unsafe void onMixedPlayAudioFrame(liteav.TRTCAudioFrame* frame)
        {
            if (null != m_audioFrameCallback)
            {
                TRTCAudioFrame audioFrame = null;
                {
                    // Mixed playback frames share one fixed key, separate from the per-user
                    // playback entries.
                    String cacheKey = "mix";
                    if (m_audio_frame_cache != null)
                    {
                        using (@lock _lock1 = new @lock(m_audio_frame_cache))
                        {
                            if (m_audio_frame_cache.TryGetValue(cacheKey, out audioFrame))
                            {
                                if (audioFrame.data != null && audioFrame.channel == frame->channel && audioFrame.length == frame->length && audioFrame.sampleRate == frame->sampleRate)
                                {
                                    //找到可以用的缓存
                                }
                                else
                                {
                                    //找到了缓存，但缓存中size不适用
                                    audioFrame.channel = frame->channel;
                                    audioFrame.length = frame->length;
                                    audioFrame.sampleRate = frame->sampleRate;
                                    audioFrame.data = new byte[frame->length];
                                }
                            }
                            else
                            {
                                //没有找到缓存，新建立一个个缓存
                                audioFrame = new TRTCAudioFrame();
                                audioFrame.channel = frame->channel;
                                audioFrame.length = frame->length;
                                audioFrame.sampleRate = frame->sampleRate;
                                audioFrame.data = new byte[frame->length];
                                m_audio_frame_cache.Add(cacheKey, audioFrame);
                            }
                        }
                    }
                    IntPtr pInstance = new IntPtr(frame->data);
                    System.Runtime.InteropServices.Marshal.Copy(pInstance, audioFrame.data, 0, (int)(frame->length));
                    audioFrame.audioFormat = (TRTCAudioFrameFormat)frame->audioFormat;
                    audioFrame.timestamp = (ulong)frame->timestamp;

                    // Reused object again; the next mixed frame overwrites it.
                    m_audioFrameCallback.onMixedPlayAudioFrame(audioFrame);
                }
            }
        }

        private unsafe void onLocalProcessedAudioFrame(liteav.TRTCAudioFrame* frame)
        {
            if (null != m_audioFrameCallback)
            {
                TRTCAudioFrame audioFrame = null;
                {
                    // Locally processed frames use their own fixed key, so they never reuse the
                    // captured-frame buffer.
                    String cacheKey = "processed";
                    if (m_audio_frame_cache != null)
                    {
                        using (@lock _lock1 = new @lock(m_audio_frame_cache))
                        {
                            if (m_audio_frame_cache.TryGetValue(cacheKey, out audioFrame))
                            {
                                if (audioFrame.data != null && audioFrame.channel == frame->channel && audioFrame.length == frame->length && audioFrame.sampleRate == frame->sampleRate)
                                {
                                    //找到可以用的缓存
                                }
                                else
                                {
                                    //找到了缓存，但缓存中size不适用
                                    audioFrame.channel = frame->channel;
                                    audioFrame.length = frame->length;
                                    audioFrame.sampleRate = frame->sampleRate;
                                    audioFrame.data = new byte[frame->length];
                                }
                            }
                            else
                            {
                                //没有找到缓存，新建立一个个缓存
                                audioFrame = new TRTCAudioFrame();
                                audioFrame.channel = frame->channel;
                                audioFrame.length = frame->length;
                                audioFrame.sampleRate = frame->sampleRate;
                                audioFrame.data = new byte[frame->length];
                                m_audio_frame_cache.Add(cacheKey, audioFrame);
                            }
                        }
                    }
                    IntPtr pInstance = new IntPtr(frame->data);
                    System.Runtime.InteropServices.Marshal.Copy(pInstance, audioFrame.data, 0, (int)(frame->length));
                    audioFrame.audioFormat = (TRTCAudioFrameFormat)frame->audioFormat;
                    audioFrame.timestamp = (ulong)frame->timestamp;

                    // Same reuse contract: the frame object is overwritten on the next call.
                    m_audioFrameCallback.onLocalProcessedAudioFrame(audioFrame);
                }
            }
        }

        private unsafe void onLog(sbyte* log, TRTCLogLevel level, sbyte* module)
        {
            // The log text and module name are converted only when a log listener is set.
            if (null != m_logCallback)
            {
                m_logCallback.onLog(Module1.AnsiToCLRString(log), level, Module1.AnsiToCLRString(module));
            }
        }



        // ------------------ helper function ------------------
        private List<ITRTCCloudCallback> copyTRTCCallbackList()
        {
            // The listener list is copied under m_cb_locker so dispatch can run after the lock is
            // released.
            using (@lock _lock1 = new @lock(m_cb_locker))
            {
                // Returns null both after teardown and when nobody is registered. Every dispatch
                // handler treats null as nobody to notify and skips its conversion work.
                if (m_callbacks != null && m_callbacks.Count != 0)
                {
                    // A fresh list is built on each call, so listeners changed during one dispatch
                    // affect only later events.
                    List<ITRTCCloudCallback> list = new List<ITRTCCloudCallback>();
                    foreach (ITRTCCloudCallback item in m_callbacks)
                    {
                        list.Add(item);
                    }
                    return list;
                }
                else {
                    return null;
                }
            }
        }

        /// <summary>
        /// When called with true, tears down the native side and also clears the managed
        /// collections. When called with false, it only releases native resources and leaves the
        /// other managed objects alone.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                destroyObserver();
            }
            else
            {
                finalizeNative();
            }
        }

        public void Dispose()
        {
            // After the full teardown, SuppressFinalize tells the runtime not to run a finalizer
            // for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// These delegate signatures mirror the unmanaged function pointer types cast in the
        /// constructor and must stay in step with them. bool parameters are declared U1 so they
        /// occupy one byte, matching the byte in those pointer types.
        /// </summary>
        private delegate void AudioDeviceCaptureVolumeChangedDelegate(uint volume, [MarshalAs(UnmanagedType.U1)] bool muted);
        private delegate void AudioDevicePlayoutVolumeChangedDelegate(uint volume, [MarshalAs(UnmanagedType.U1)] bool muted);
        private delegate void AudioEffectFinishedDelegate(int effectId, int code);
        private delegate void CameraDidReadyDelegate();
        /// <summary>
        /// This signature is also used for the locally processed audio frame field, since both take
        /// only a frame pointer.
        /// </summary>
        private unsafe delegate void CapturedAudioFrameDelegate(liteav.TRTCAudioFrame* frame);
        private unsafe delegate void ConnectOtherRoomDelegate(sbyte* userId, TXLiteAVError errCode, sbyte* errMsg);
        private delegate void ConnectionLostDelegate();
        private delegate void ConnectionRecoveryDelegate();
        private unsafe delegate void DeviceChangeDelegate(sbyte* deviceId, TRTCDeviceType type, TRTCDeviceState state);
        private unsafe delegate void DisconnectOtherRoomDelegate(TXLiteAVError errCode, sbyte* errMsg);
        private delegate void EnterRoomDelegate(int reason);
        private unsafe delegate void ErrorDelegate(TXLiteAVError errCode, sbyte* errMsg, void* arg);
        private delegate void ExitRoomDelegate(int reason);
        private unsafe delegate void FirstAudioFrameDelegate(sbyte* userId);
        private unsafe delegate void FirstVideoFrameDelegate(sbyte* userId, TRTCVideoStreamType streamType, int width, int height);
        private unsafe delegate void LocalProcessedAudioFrame(liteav.TRTCAudioFrame* frame);
        private unsafe delegate void LocalRecordBeginDelegate(int errCode, sbyte* storagePath);
        private unsafe delegate void LocalRecordCompleteDelegate(int errCode, sbyte* storagePath);
        private unsafe delegate void LocalRecordingDelegate(int duration, sbyte* storagePath);
        private unsafe delegate void LogDelegate(sbyte* log, TRTCLogLevel level, sbyte* module);
        private delegate void MicDidReadyDelegate();
        private unsafe delegate void MissCustomCmdMsgDelegate(sbyte* userId, int cmdId, int errCode, int missed);
        private unsafe delegate void MixedPlayAudioFrameDelegate(liteav.TRTCAudioFrame* frame);
        private unsafe delegate void NetworkQualityDelegate(liteav.TRTCQualityInfo localQuality, liteav.TRTCQualityInfo* remoteQuality, uint remoteQualityCount);
        private unsafe delegate void PlayAudioFrameDelegate(liteav.TRTCAudioFrame* frame, sbyte* userId);
        private delegate void PlayBGMBeginDelegate(TXLiteAVError errCode);
        private delegate void PlayBGMCompleteDelegate(TXLiteAVError errCode);
        private delegate void PlayBGMProgressDelegate(uint progressMS, uint durationMS);
        private unsafe delegate int ProcessVideoFrameDelegate(liteav.TRTCVideoFrame* srcFrame, liteav.TRTCVideoFrame* dstFrame);
        private unsafe delegate void RecvCustomCmdMsgDelegate(sbyte* userId, int cmdId, uint seq, byte* msg, uint msgSize);
        private unsafe delegate void RecvSEIMsgDelegate(sbyte* userId, byte* message, uint msgSize);
        private unsafe delegate void RemoteUserEnterRoomDelegate(sbyte* userId);
        private unsafe delegate void RemoteUserLeaveRoomDelegate(sbyte* userId, int reason);
        private unsafe delegate void RemoteVideoStatusUpdatedDelegate(sbyte* userId, TRTCVideoStreamType streamType, TRTCAVStatusType status, TRTCAVStatusChangeReason reason, void* extrainfo);
        /// <summary>
        /// The render delegate receives the native frame pointer, which onRenderVideoFrame reads
        /// and copies.
        /// </summary>
        private unsafe delegate void RenderVideoFrameDelegate(sbyte* userId, TRTCVideoStreamType streamType, liteav.TRTCVideoFrame* frame);
        private delegate void ScreenCaptureCoveredDelegate();
        private delegate void ScreenCapturePausedDelegate(int reason);
        private delegate void ScreenCaptureResumedDelegate(int reason);
        private delegate void ScreenCaptureStartedDelegate();
        private delegate void ScreenCaptureStopedDelegate(int reason);
        private delegate void SendFirstLocalAudioFrameDelegate();
        private delegate void SendFirstLocalVideoFrameDelegate(TRTCVideoStreamType streamType);
        private unsafe delegate void SetMixTranscodingConfigDelegate(int errCode, sbyte* errMsg);
        private unsafe delegate void SnapshotCompleteDelegate(sbyte* userId, TRTCVideoStreamType type, sbyte* data, uint length, uint width, uint height, TRTCVideoPixelFormat format);
        private unsafe delegate void SpeedTestDelegate(liteav.TRTCSpeedTestResult* currentResult, uint finishedCount, uint totalCount);
        private unsafe delegate void StartPublishCDNStreamDelegate(int errCode, sbyte* errMsg);
        private unsafe delegate void StartPublishingDelegate(int errCode, sbyte* errMsg);
        private unsafe delegate void StatisticsDelegate(liteav.TRTCStatistics* statis);
        private unsafe delegate void StopPublishCDNStreamDelegate(int errCode, sbyte* errMsg);
        private unsafe delegate void StopPublishingDelegate(int errCode, sbyte* errMsg);
        private unsafe delegate void SwitchRoleDelegate(TXLiteAVError errCode, sbyte* errMsg);
        private unsafe delegate void SwitchRoomDelegate(TXLiteAVError errCode, sbyte* errMsg);
        private delegate void TestMicVolumeDelegate(uint volume);
        private delegate void TestSpeakerVolumeDelegate(uint volume);
        private delegate void TryToReconnectDelegate();
        private unsafe delegate void UserAudioAvailableDelegate(sbyte* userId, [MarshalAs(UnmanagedType.U1)] bool available);
        private unsafe delegate void UserEnterDelegate(sbyte* userId);
        private unsafe delegate void UserExitDelegate(sbyte* userId, int reason);
        private unsafe delegate void UserSubStreamAvailableDelegate(sbyte* userId, [MarshalAs(UnmanagedType.U1)] bool available);
        private unsafe delegate void UserVideoAvailableDelegate(sbyte* userId, [MarshalAs(UnmanagedType.U1)] bool available);
        private unsafe delegate void UserVoiceVolumeDelegate(liteav.TRTCVolumeInfo* userVolumes, uint userVolumesCount, uint totalVolume);
        private unsafe delegate void WarningDelegate(TXLiteAVWarning warningCode, sbyte* warningMsg, void* arg);
    }
}
