/*
 * Defines the managed types the application fills in or receives when talking to the calling SDK,
 * plus a disposable wrapper around a native device manager pointer. Most types are plain classes
 * of public fields whose constructors or initializers set defaults, so a new object already holds
 * the values listed there and the caller changes only what it needs. Several pair an array with a
 * separate count, or a buffer with a separate length. A room can be named by a number or by a
 * string. Because these are classes, an instance assigned to more than one holder is shared by
 * reference.
 */
using System;
using msclr;
using msclr.interop;
using std;
using liteav;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;


namespace ManageLiteAV {
    /// <summary>
    /// Both dispose paths only set device_manager_ to null; no native release call is made here.
    /// </summary>
    public class ITXDeviceManager : IDisposable
    {
        internal unsafe ITXDeviceManager(liteav.ITXDeviceManager* device_manager)
        {
            this.device_manager_ = device_manager;
        }

        private unsafe void DoCleanupFuncClean()
        {
            this.device_manager_ = null;
        }

        private unsafe void DoCleanupFunc()
        {
            this.device_manager_ = null;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DoCleanupFuncClean();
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

        
        private unsafe liteav.ITXDeviceManager *device_manager_;
    }
    
    
    //TRTCTypes.cs
    public class TRTCImageBuffer{
	    /// <summary>
	    /// length is its own field; nothing here keeps it equal to buffer.Length.
	    /// </summary>
	    public byte[] buffer;
	    public uint length;
	    public uint width;
	    public uint height;

	    public TRTCImageBuffer(){
		    buffer = null;
		    length = 0;
		    width = 0;
		    height = 0;
	    }
    
    }
    
    public class SIZE{
	    public int cx;
	    public int cy;
	    public SIZE(){}	
    }
    
    public class TRTCScreenCaptureProperty{
		public bool enableCaptureMouse;
		public bool enableHighLight;	
		public bool enableHighPerformance;
		public bool enableCaptureChildWindow;

		public int highLightColor;
		public int highLightWidth;

		/// <summary>
		/// Defaults turn on mouse capture, highlighting and high-performance capture, turn off
		/// child-window capture, and leave the highlight colour and width at zero.
		/// </summary>
		public TRTCScreenCaptureProperty()
		{
			enableCaptureMouse = true;
            enableHighLight = true;
			enableHighPerformance = true;
			enableCaptureChildWindow = false;
			highLightColor = 0;
			highLightWidth = 0;
		}
    }

    public class TRTCLocalRecordingParams
    {
        public String filePath;
        /// <summary>
        /// Records both kinds by default; interval starts at -1, a value nothing here changes.
        /// </summary>
        public TRTCLocalRecordType recordType = TRTCLocalRecordType.TRTCLocalRecordType_Both;
        public int interval = -1;
    };

    public class TRTCParams {
        public uint sdkAppId;
        public string userId;
        public string userSig;
        public uint roomId;
        public string strRoomId;
        public TRTCRoleType role;
        public string streamId;
        public string userDefineRecordId;
        public string privateMapKey;
        public string businessInfo;
        /// <summary>
        /// Every string starts null and roomId starts at 0, so neither the numeric nor the string
        /// room id is set until the caller assigns one; role starts as anchor.
        /// </summary>
        public TRTCParams(){
            sdkAppId = 0;
            userId = null;
            userSig = null;
            roomId = 0;
            strRoomId = null;
            role = TRTCRoleType.TRTCRoleAnchor;
            streamId = null;
            userDefineRecordId = null;
            privateMapKey = null;
            businessInfo = null;
        }
    }

    public class TRTCVideoEncParam {
	    public TRTCVideoResolution videoResolution;
	    public TRTCVideoResolutionMode resMode;
	    public uint videoFps;
	    public uint videoBitrate;
        public uint minVideoBitrate;
	    public bool enableAdjustRes;

	    /// <summary>
	    /// Defaults describe a 640x360 landscape stream at 15 fps with videoBitrate 550, no minimum
	    /// bitrate and no resolution adjustment.
	    /// </summary>
	    public TRTCVideoEncParam(){
		    videoResolution = TRTCVideoResolution.TRTCVideoResolution_640_360;
		    resMode = TRTCVideoResolutionMode.TRTCVideoResolutionModeLandscape;
		    videoFps = 15;
		    videoBitrate = 550;
            minVideoBitrate = 0;
		    enableAdjustRes = false;
	    }
    }

    public class TRTCNetworkQosParam{
        /// <summary>
        /// Set by field initializers, so the implicit constructor already gives the clear-picture
        /// preference with server-side control.
        /// </summary>
        public TRTCVideoQosPreference preference = TRTCVideoQosPreference.TRTCVideoQosPreferenceClear;
        public TRTCQosControlMode controlMode = TRTCQosControlMode.TRTCQosControlModeServer; 
    }

    public class TRTCQualityInfo{
	    public string userId;
	    public TRTCQuality quality;

	    public TRTCQualityInfo(){
		    userId = null;
		    quality = TRTCQuality.TRTCQuality_Unknown;
	    }
    }

    public class TRTCVolumeInfo{
        public string userId;
        public uint volume;
        public TRTCVolumeInfo() {
            userId = null;
            volume = 0;
        }
    }

    public class TRTCVideoFrame{
	    public TRTCVideoPixelFormat videoFormat;
	    public TRTCVideoBufferType bufferType;
	    public byte[] data;
	    public int textureId;
	    public uint length;
	    public uint width;
	    public uint height;
	    public ulong timestamp;
	    public TRTCVideoRotation rotation;

	    /// <summary>
	    /// A new frame holds neither pixel data (null) nor a texture (-1), yet already reports 640
	    /// by 360, so width and height describe no real data until they are set along with it.
	    /// </summary>
	    public TRTCVideoFrame(){
		    videoFormat = TRTCVideoPixelFormat.TRTCVideoPixelFormat_Unknown;
		    bufferType = TRTCVideoBufferType.TRTCVideoBufferType_Unknown;
		    data = null;
		    textureId = -1;
		    length = 0;
		    width = 640;
		    height = 360;
		    timestamp = 0;
		    rotation = TRTCVideoRotation.TRTCVideoRotation0;
	    }
    }

    public class TRTCAudioFrame
    {
	    public TRTCAudioFrameFormat audioFormat;
	    public byte[] data;
	    public uint length;
	    public uint sampleRate;
	    public uint channel;
	    public ulong timestamp;
        /// <summary>
        /// Defaults to 48000 Hz mono with no format and no data; length is kept apart from
        /// data.Length.
        /// </summary>
        public TRTCAudioFrame(){
		    audioFormat = TRTCAudioFrameFormat.TRTCAudioFrameFormatNone;
		    data = null;
		    length = 0;
		    sampleRate = 48000;
		    channel = 1;
		    timestamp = 0;
	    }
    }

    public class TRTCSpeedTestResult
    {
	    public string ip;
	    public TRTCQuality quality;
	    public float upLostRate;
	    public float downLostRate;
	    public int rtt;

	    /// <summary>
	    /// quality is not set here, so it holds the enum's default value.
	    /// </summary>
	    public TRTCSpeedTestResult(){
		    ip = null;
		    upLostRate = 0.0f;
		    downLostRate = 0.0f;
		    rtt = 0;
	    }
    }

    /// <summary>
    /// A class, so a RECT assigned to two mix users is one shared object and editing it moves both.
    /// </summary>
    public class RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
        public RECT() {}
    }

    public class TRTCMixUser
    {
	    public string userId;
	    public string roomId;
		public RECT rect;
	    public int zOrder;
	    public bool pureAudio;
        public TRTCVideoStreamType streamType;
        public TRTCMixInputType inputType;
        public TRTCMixUser() {
            userId = null;
            roomId = null;            
            // rect starts null, so each mix user has no layout area until a RECT is assigned.
            rect = null;
            zOrder = 0;
            pureAudio = false;
            streamType = TRTCVideoStreamType.TRTCVideoStreamTypeBig;
            inputType = TRTCMixInputType.TRTCMixInputTypeUndefined;
        }
    }

    public class TRTCTranscodingConfig
    {
	    public TRTCTranscodingConfigMode mode;
	    public uint appId;
	    public uint bizId;
	    public uint videoWidth;
	    public uint videoHeight;
	    public uint videoBitrate;
	    public uint videoFramerate;
	    public uint videoGOP;
	    public uint backgroundColor;
        public string backgroundImage;
        public uint audioSampleRate;
        public uint audioBitrate;
        public uint audioChannels;
        public TRTCMixUser[] mixUsersArray;
        /// <summary>
        /// The count is kept apart from mixUsersArray. With three users the array holds three
        /// entries and this field is set to 3 separately, because nothing here derives it.
        /// </summary>
        public uint mixUsersArraySize;
        public string streamId;
        /// <summary>
        /// appId and bizId are not assigned and stay 0. Video size and bitrate start at 0, frame
        /// rate at 15 and GOP at 2, and audio at 48000 Hz, bitrate 64 and one channel.
        /// </summary>
        public TRTCTranscodingConfig() {
            mode = TRTCTranscodingConfigMode.TRTCTranscodingConfigMode_Unknown;
            videoWidth = 0;
            videoHeight = 0;
            videoBitrate = 0;
            videoFramerate = 15;
            videoGOP = 2;
            backgroundColor = 0;
            backgroundImage = null;
            audioSampleRate = 48000;
            audioBitrate = 64;
            audioChannels = 1;
            mixUsersArray = null;
            mixUsersArraySize = 0;
            streamId = null;
        }
    }

    public class TRTCPublishCDNParam
    {
	    public uint appId;
	    public uint bizId;
	    public string url;
        public TRTCPublishCDNParam() {
            appId = 0;
            bizId = 0;
            url = null;
        }
    }

    public class TRTCAudioRecordingParams
    {
	    public string filePath;
        public TRTCAudioRecordingContent recordingContent;
        /// <summary>
        /// Starts with no file path and the record-all content setting.
        /// </summary>
        public TRTCAudioRecordingParams() {
            filePath = null;
            recordingContent = TRTCAudioRecordingContent.TRTCAudioRecordingContentAll;
        }
    }

    public class TRTCAudioEffectParam
    {
	    public int effectId;
	    public string path;
	    public int loopCount;
	    public bool publish; 
	    public int volume;	 

	    /// <summary>
	    /// Only the id and path are required; the effect starts unpublished, with loopCount 0 and
	    /// volume 100.
	    /// </summary>
	    public TRTCAudioEffectParam( int _effectId, String _path){
		    loopCount = 0;
		    publish = false;
		    volume = 100;
		    effectId = _effectId;
		    path = _path;
	    }
    }

    //TRTCSwitchRoomConfig
    public class TRTCSwitchRoomConfig{
        /// <summary>
        /// As in TRTCParams, a room can be given by number or by string; both start unset as 0 and
        /// null.
        /// </summary>
        public uint roomId;
        public string strRoomId;
        public string userSig;
        public string privateMapKey;
        public TRTCSwitchRoomConfig() {
            roomId = 0;
            strRoomId = null;
            userSig = null;
            privateMapKey = null;
        }
    }

    public class TRTCRenderParams {
	    public TRTCVideoRotation rotation;
	    public TRTCVideoFillMode fillMode;
	    public TRTCVideoMirrorType mirrorType;

	    /// <summary>
	    /// Defaults to no rotation, fit fill mode and mirroring disabled.
	    /// </summary>
	    public TRTCRenderParams(){
            rotation = TRTCVideoRotation.TRTCVideoRotation0;
            fillMode = TRTCVideoFillMode.TRTCVideoFillMode_Fit;
		    mirrorType = TRTCVideoMirrorType.TRTCVideoMirrorType_Disable;
	    }
    };
}
