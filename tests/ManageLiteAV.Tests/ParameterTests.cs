using ManageLiteAV;
using Xunit;

namespace ManageLiteAV.Tests
{
    public class ParameterTests
    {
        [Fact]
        public void ParameterAndResultClassesKeepTheirStatedDefaults()
        {
            TRTCVideoFrame frame = new TRTCVideoFrame();
            Assert.Equal("-1 640 360 TRTCVideoPixelFormat_Unknown", $"{frame.textureId} {frame.width} {frame.height} {frame.videoFormat}");
            TRTCAudioFrame audio = new TRTCAudioFrame();
            Assert.Equal("48000 1 TRTCAudioFrameFormatNone", $"{audio.sampleRate} {audio.channel} {audio.audioFormat}");
            TRTCVideoEncParam enc = new TRTCVideoEncParam();
            Assert.Equal("TRTCVideoResolution_640_360 TRTCVideoResolutionModeLandscape 15 550 0 False", $"{enc.videoResolution} {enc.resMode} {enc.videoFps} {enc.videoBitrate} {enc.minVideoBitrate} {enc.enableAdjustRes}");
            TRTCTranscodingConfig mix = new TRTCTranscodingConfig();
            Assert.Equal("15 2 48000 64 1", $"{mix.videoFramerate} {mix.videoGOP} {mix.audioSampleRate} {mix.audioBitrate} {mix.audioChannels}");
            TRTCScreenCaptureProperty capture = new TRTCScreenCaptureProperty();
            Assert.Equal("True True True False", $"{capture.enableCaptureMouse} {capture.enableHighLight} {capture.enableHighPerformance} {capture.enableCaptureChildWindow}");
            Assert.Equal(-1, new TRTCLocalRecordingParams().interval);
            Assert.Equal(TRTCRoleType.TRTCRoleAnchor, new TRTCParams().role);
            Assert.Equal(100, new TRTCAudioEffectParam(1, "a.mp3").volume);
            Assert.Equal(TRTCQuality.TRTCQuality_Unknown, new TRTCSpeedTestResult().quality);
            Assert.Null(new TRTCMixUser().rect);
        }

        [Fact]
        public void CrashDumpIsMadeAndDisposedAndTheObsoleteCaptureTargetDoesNothing()
        {
            new CrashDump().Dispose();
            TRTCScreenCaptureSourceInfo source = new TRTCScreenCaptureSourceInfo(), before = source;
            RECT rect = new RECT();
#pragma warning disable CS0618
            ITRTCCloud.getTRTCShareInstance().selectScreenCaptureTarget(ref source, ref rect, true, true);
#pragma warning restore CS0618
            ITRTCCloud.destroyTRTCShareInstance();
            Assert.Same(before, source);
            Assert.Equal(0, rect.left + rect.right);
        }
    }
}
