/*
 * The SDK's enumerations as the managed side names them. Each holds only the members that this
 * library names; the native side passes the others through as plain values.
 */
namespace ManageLiteAV
{
    public enum TXLiteAVError { }
    public enum TXLiteAVWarning { }
    public enum TXLiteAVLocalRecordError { }
    public enum TRTCVideoStreamType { TRTCVideoStreamTypeBig, TRTCVideoStreamTypeSub }
    public enum TRTCVideoPixelFormat { TRTCVideoPixelFormat_Unknown }
    public enum TRTCVideoBufferType { TRTCVideoBufferType_Unknown }
    public enum TRTCVideoRotation { TRTCVideoRotation0 }
    public enum TRTCVideoResolution { TRTCVideoResolution_640_360 }
    public enum TRTCVideoResolutionMode { TRTCVideoResolutionModeLandscape }
    public enum TRTCVideoFillMode { TRTCVideoFillMode_Fit }
    public enum TRTCVideoMirrorType { TRTCVideoMirrorType_Disable }
    public enum TRTCVideoQosPreference { TRTCVideoQosPreferenceClear }
    public enum TRTCQosControlMode { TRTCQosControlModeServer }
    public enum TRTCQuality { TRTCQuality_Unknown }
    public enum TRTCRoleType { TRTCRoleAnchor }
    public enum TRTCLogLevel { }
    public enum TRTCDeviceType { }
    public enum TRTCDeviceState { }
    public enum TRTCAVStatusType { }
    public enum TRTCAVStatusChangeReason { }
    public enum TRTCMixInputType { TRTCMixInputTypeUndefined }
    public enum TRTCTranscodingConfigMode { TRTCTranscodingConfigMode_Unknown }
    public enum TRTCLocalRecordType { TRTCLocalRecordType_Both }
    public enum TRTCAudioRecordingContent { TRTCAudioRecordingContentAll }
    public enum TRTCAudioFrameFormat { TRTCAudioFrameFormatNone }

    /// <summary>
    /// A screen or window to capture; only the obsolete selectScreenCaptureTarget takes it.
    /// </summary>
    public class TRTCScreenCaptureSourceInfo { }
}
