/*
 * Drives the managed TRTC wrapper from the native side. Each test gets the shared ITRTCCloud and
 * registers Recorder proxies as managed callbacks. It then calls the native callback objects
 * reached through Module1.getTRTCShareInstance() directly, passing buffers built with the
 * SdkPlayer helpers. The recorded lines and arguments show how native strings, pointers, int
 * flags, enums, arrays and frames arrive converted, which callback receives each event, and when
 * frame objects and their byte buffers are reused. SdkPlayer.Dispose destroys the share instance
 * after every test, so callbacks added in one test do not carry into the next.
 */
using System;
using ManageLiteAV;
using Xunit;

namespace ManageLiteAV.Tests
{
    public unsafe class TRTCCloudTests : SdkPlayer
    {
        /// <summary>
        /// Shorthands for the stream type arguments. Recorded lines show them by enum name, for
        /// example TRTCVideoStreamTypeSub.
        /// </summary>
        private const TRTCVideoStreamType Big = TRTCVideoStreamType.TRTCVideoStreamTypeBig;
        private const TRTCVideoStreamType Sub = TRTCVideoStreamType.TRTCVideoStreamTypeSub;

        /// <summary>
        /// Builds a zeroed native video frame whose data points at a copy of the given bytes, with
        /// length equal to the byte count. The fixed timestamp, textureId and rotation let tests
        /// check that every field is copied. SdkPlayer.Dispose frees both the frame and its bytes.
        /// </summary>
        private liteav.TRTCVideoFrame* VideoFrame(uint width, uint height, params byte[] data)
        {
            liteav.TRTCVideoFrame* frame = Alloc<liteav.TRTCVideoFrame>();
            frame->data = Bytes(data);
            frame->length = (uint)data.Length;
            frame->width = width;
            frame->height = height;
            frame->timestamp = 1234;
            frame->textureId = 5;
            frame->rotation = 2;
            return frame;
        }

        /// <summary>
        /// Builds a zeroed native audio frame in the same way, with channel fixed at 2 and
        /// timestamp at 99. Only the sample rate and the bytes vary between calls.
        /// </summary>
        private liteav.TRTCAudioFrame* AudioFrame(uint sampleRate, params byte[] data)
        {
            liteav.TRTCAudioFrame* frame = Alloc<liteav.TRTCAudioFrame>();
            frame->data = Bytes(data);
            frame->length = (uint)data.Length;
            frame->sampleRate = sampleRate;
            frame->channel = 2;
            frame->timestamp = 99;
            return frame;
        }

        [Fact]
        public void ShareInstanceIsOneWrapperUntilDestroyedAndThenBuiltAfresh()
        {
            ITRTCCloud cloud = ITRTCCloud.getTRTCShareInstance();
            // Repeated calls must return the same wrapper object until the instance is destroyed.
            Assert.Same(cloud, ITRTCCloud.getTRTCShareInstance());
            Assert.NotNull(cloud.getDeviceManager());
            ITXAudioEffectManager effects = cloud.getAudioEffectManager();
            Assert.NotNull(effects);
            // oldLog is attached to the wrapper that is about to be destroyed. It must receive
            // nothing once the new wrapper exists.
            cloud.addCallback(Recorder.Create<ITRTCCloudCallback>(out Recorder oldLog));

            ITRTCCloud.destroyTRTCShareInstance();
            ITRTCCloud fresh = ITRTCCloud.getTRTCShareInstance();
            fresh.addCallback(Recorder.Create<ITRTCCloudCallback>(out Recorder log));
            // Fires an event on the rebuilt native instance. Only the callback added to fresh may
            // see it, which shows the old wrapper's callback list did not survive the destroy.
            Module1.getTRTCShareInstance()->callback->onEnterRoom(120);

            Assert.NotSame(cloud, fresh);
            // The audio effect manager is rebuilt together with the cloud, so callers must not
            // keep the old one.
            Assert.NotSame(effects, fresh.getAudioEffectManager());
            Assert.Equal(new[] { "onEnterRoom(120)" }, log.Lines);
            Assert.Empty(oldLog.Lines);
        }

        [Fact]
        public void RoomUserAndStateEventsReachEveryAddedCallbackButNotRemovedOnes()
        {
            ITRTCCloud cloud = ITRTCCloud.getTRTCShareInstance();
            cloud.addCallback(Recorder.Create<ITRTCCloudCallback>(out Recorder first));
            cloud.addCallback(Recorder.Create<ITRTCCloudCallback>(out Recorder second));
            ITRTCCloudCallback removed = Recorder.Create<ITRTCCloudCallback>(out Recorder removedLog);
            // This callback is added and then removed straight away. It must end with no recorded
            // calls, while first and second stay registered.
            cloud.addCallback(removed);
            cloud.removeCallback(removed);
            // Every event below goes through this one native callback object. It fans out to each
            // registered managed callback in the order they were added.
            TRTCCloudCallbackImpl* cb = Module1.getTRTCShareInstance()->callback;

            // The Chinese message checks that non-ASCII text comes back unchanged. The extra
            // pointer (void*)7 is recorded as the number 7.
            cb->onError((TXLiteAVError)(-3), S("签名错误"), (void*)7);
            // A null extra pointer is recorded as 0.
            cb->onWarning((TXLiteAVWarning)1101, S("slow"), null);
            cb->onEnterRoom(250);
            cb->onSwitchRole(0, S("role"));
            cb->onConnectOtherRoom(S("anna"), (TXLiteAVError)1, S("linked"));
            cb->onDisconnectOtherRoom(0, S("unlinked"));
            cb->onSwitchRoom(0, S("moved"));
            cb->onUserEnter(S("用户甲"));
            cb->onUserExit(S("bob"), 1);
            cb->onRemoteUserEnterRoom(S("carol"));
            cb->onRemoteUserLeaveRoom(S("carol"), 2);
            // Native int flags arrive as bool: 1 is recorded as True and 0 as False.
            cb->onUserVideoAvailable(S("dave"), 1);
            cb->onUserSubStreamAvailable(S("dave"), 0);
            cb->onUserAudioAvailable(S("dave"), 1);
            // The stream type arrives as the managed enum, so Sub is recorded by name, together
            // with the 1280x720 size.
            cb->onFirstVideoFrame(S("dave"), Sub, 1280, 720);
            cb->onFirstAudioFrame(S("dave"));
            cb->onSendFirstLocalVideoFrame(Big);
            cb->onSendFirstLocalAudioFrame();
            cb->onPlayBGMBegin(0);
            cb->onPlayBGMProgress(1000, 5000);
            cb->onPlayBGMComplete((TXLiteAVError)2);
            cb->onConnectionLost();
            cb->onTryToReconnect();
            cb->onConnectionRecovery();
            cb->onCameraDidReady();
            cb->onMicDidReady();
            // The device type and state are recorded as plain numbers, here 1 and 2.
            cb->onDeviceChange(S("mic-1"), (TRTCDeviceType)1, (TRTCDeviceState)2);
            cb->onTestMicVolume(30);
            cb->onTestSpeakerVolume(40);
            // The last argument is again an int flag turned into bool, so 1 gives True here and 0
            // gives False on the next call.
            cb->onAudioDeviceCaptureVolumeChanged(50, 1);
            cb->onAudioDevicePlayoutVolumeChanged(60, 0);
            // Negative values such as -1 pass through unchanged.
            cb->onMissCustomCmdMsg(S("erin"), 3, -1, 4);
            cb->onStartPublishing(0, S("p1"));
            cb->onStopPublishing(1, S("p2"));
            cb->onStartPublishCDNStream(2, S("c1"));
            cb->onStopPublishCDNStream(3, S("c2"));
            cb->onSetMixTranscodingConfig(4, S("mix"));
            cb->onAudioEffectFinished(9, 0);
            cb->onScreenCaptureCovered();
            cb->onScreenCaptureStarted();
            cb->onScreenCapturePaused(1);
            cb->onScreenCaptureResumed(2);
            cb->onScreenCaptureStoped(3);
            cb->onLocalRecordBegin(0, S("/tmp/录像.mp4"));
            cb->onLocalRecording(5, S("/tmp/录像.mp4"));
            cb->onLocalRecordComplete(-1, S("/tmp/录像.mp4"));
            cb->onExitRoom(0);

            // The lines are listed in firing order, because Recorder appends one line per call.
            string[] expected = {
                "onError(-3, 签名错误, 7)", "onWarning(1101, slow, 0)", "onEnterRoom(250)", "onSwitchRole(0, role)",
                "onConnectOtherRoom(anna, 1, linked)", "onDisconnectOtherRoom(0, unlinked)", "onSwitchRoom(0, moved)",
                "onUserEnter(用户甲)", "onUserExit(bob, 1)", "onRemoteUserEnterRoom(carol)", "onRemoteUserLeaveRoom(carol, 2)",
                "onUserVideoAvailable(dave, True)", "onUserSubStreamAvailable(dave, False)", "onUserAudioAvailable(dave, True)",
                "onFirstVideoFrame(dave, TRTCVideoStreamTypeSub, 1280, 720)", "onFirstAudioFrame(dave)",
                "onSendFirstLocalVideoFrame(TRTCVideoStreamTypeBig)", "onSendFirstLocalAudioFrame()",
                "onPlayBGMBegin(0)", "onPlayBGMProgress(1000, 5000)", "onPlayBGMComplete(2)",
                "onConnectionLost()", "onTryToReconnect()", "onConnectionRecovery()", "onCameraDidReady()", "onMicDidReady()",
                "onDeviceChange(mic-1, 1, 2)", "onTestMicVolume(30)", "onTestSpeakerVolume(40)",
                "onAudioDeviceCaptureVolumeChanged(50, True)", "onAudioDevicePlayoutVolumeChanged(60, False)",
                "onMissCustomCmdMsg(erin, 3, -1, 4)", "onStartPublishing(0, p1)", "onStopPublishing(1, p2)",
                "onStartPublishCDNStream(2, c1)", "onStopPublishCDNStream(3, c2)", "onSetMixTranscodingConfig(4, mix)",
                "onAudioEffectFinished(9, 0)", "onScreenCaptureCovered()", "onScreenCaptureStarted()",
                "onScreenCapturePaused(1)", "onScreenCaptureResumed(2)", "onScreenCaptureStoped(3)",
                "onLocalRecordBegin(0, /tmp/录像.mp4)", "onLocalRecording(5, /tmp/录像.mp4)", "onLocalRecordComplete(-1, /tmp/录像.mp4)",
                "onExitRoom(0)",
            };
            Assert.Equal(expected, first.Lines);
            Assert.Equal(expected, second.Lines);
            // A removed callback gets no events, even those fired after other callbacks were
            // added.
            Assert.Empty(removedLog.Lines);
        }

        [Fact]
        public void PayloadEventsArriveConvertedFromNativeData()
        {
            ITRTCCloud.getTRTCShareInstance().addCallback(Recorder.Create<ITRTCCloudCallback>(out Recorder log));
            TRTCCloudCallbackImpl* cb = Module1.getTRTCShareInstance()->callback;

            // Two zeroed volume entries. The count passed alongside them, 2, tells the wrapper how
            // many entries to copy into the managed array.
            liteav.TRTCVolumeInfo* volumes = Alloc<liteav.TRTCVolumeInfo>(2);
            volumes[0].userId = S("anna");
            volumes[0].volume = 40;
            volumes[1].userId = S("李雷");
            volumes[1].volume = 90;
            cb->onUserVoiceVolume(volumes, 2, 70);

            // The counters 1 to 7 let the test check each scalar field separately after
            // conversion.
            liteav.TRTCStatistics* statis = Alloc<liteav.TRTCStatistics>();
            *statis = new liteav.TRTCStatistics { upLoss = 1, downLoss = 2, appCpu = 3, systemCpu = 4, rtt = 5, receivedBytes = 6, sentBytes = 7 };
            statis->localStatisticsArray = Alloc<liteav.TRTCLocalStatistics>();
            // streamType 1 is read back as TRTCVideoStreamTypeSub, so native 1 maps to Sub.
            statis->localStatisticsArray[0] = new liteav.TRTCLocalStatistics { width = 640, height = 360, frameRate = 15, videoBitrate = 550, audioSampleRate = 48000, audioBitrate = 64, streamType = 1 };
            statis->localStatisticsArraySize = 1;
            statis->remoteStatisticsArray = Alloc<liteav.TRTCRemoteStatistics>(2);
            statis->remoteStatisticsArray[0] = new liteav.TRTCRemoteStatistics { userId = S("anna"), finalLoss = 8, width = 320, height = 240, frameRate = 10, videoBitrate = 200, audioSampleRate = 16000, audioBitrate = 32 };
            // bob's entry sets only userId, finalLoss and streamType. Its other fields stay zero
            // from Alloc, and a zero streamType on anna's entry reads back as Big.
            statis->remoteStatisticsArray[1] = new liteav.TRTCRemoteStatistics { userId = S("bob"), finalLoss = 9, streamType = 1 };
            statis->remoteStatisticsArraySize = 2;
            cb->onStatistics(statis);

            liteav.TRTCSpeedTestResult* speed = Alloc<liteav.TRTCSpeedTestResult>();
            *speed = new liteav.TRTCSpeedTestResult { ip = S("127.0.0.1"), upLostRate = 0.5f, downLostRate = 0.25f, rtt = 30 };
            // quality is never set, so it stays 0 and arrives as TRTCQuality_Unknown.
            cb->onSpeedTest(speed, 1, 3);
            // The payload pointer and its length 3 become a managed byte[] {1, 2, 3}. The recorded
            // arguments show the command id as an int and the sequence and length as uint.
            cb->onRecvCustomCmdMsg(S("anna"), 7, 9, (byte*)Bytes(1, 2, 3), 3);
            cb->onRecvSEIMsg(S("bob"), (byte*)Bytes(0xAA, 0xBB), 2);
            // An empty native user id arrives as an empty string, not null.
            cb->onSnapshotComplete(S(""), Sub, Bytes(10, 200), 2, 1, 2, (TRTCVideoPixelFormat)2);
            // The extra pointer (void*)5 is recorded as 5, and the status and reason as their
            // numbers.
            cb->onRemoteVideoStatusUpdated(S("anna"), Sub, (TRTCAVStatusType)1, (TRTCAVStatusChangeReason)2, (void*)5);

            // Args[i] belongs to the i-th event fired above, because Recorder adds exactly one
            // entry per call.
            TRTCVolumeInfo[] infos = (TRTCVolumeInfo[])log.Args[0][0];
            Assert.Equal(new[] { "anna:40", "李雷:90" }, Array.ConvertAll(infos, v => v.userId + ":" + v.volume));
            // In the line, the array shows only its type name, because string.Join uses each
            // argument's ToString.
            Assert.Equal("onUserVoiceVolume(ManageLiteAV.TRTCVolumeInfo[], 2, 70)", log.Lines[0]);

            TRTCStatistics s = (TRTCStatistics)log.Args[1][0];
            // The final two values are the copied array sizes, 1 and 2.
            Assert.Equal("1 2 3 4 5 6 7 1 2", $"{s.upLoss} {s.downLoss} {s.appCpu} {s.systemCpu} {s.rtt} {s.receivedBytes} {s.sentBytes} {s.localStatisticsArraySize} {s.remoteStatisticsArraySize}");
            TRTCLocalStatistics l = Assert.Single(s.localStatisticsArray);
            Assert.Equal("640 360 15 550 48000 64 TRTCVideoStreamTypeSub", $"{l.width} {l.height} {l.frameRate} {l.videoBitrate} {l.audioSampleRate} {l.audioBitrate} {l.streamType}");
            Assert.Equal(new[] { "anna 8 320 240 10 200 16000 32 TRTCVideoStreamTypeBig", "bob 9 0 0 0 0 0 0 TRTCVideoStreamTypeSub" },
                Array.ConvertAll(s.remoteStatisticsArray, r => $"{r.userId} {r.finalLoss} {r.width} {r.height} {r.frameRate} {r.videoBitrate} {r.audioSampleRate} {r.audioBitrate} {r.streamType}"));

            TRTCSpeedTestResult result = (TRTCSpeedTestResult)log.Args[2][0];
            Assert.Equal("127.0.0.1 TRTCQuality_Unknown 0.5 0.25 30", $"{result.ip} {result.quality} {result.upLostRate} {result.downLostRate} {result.rtt}");
            // xUnit compares the object arrays element by element, so the counts must be boxed
            // uint values (1u, 3u) to match.
            Assert.Equal(new object[] { result, 1u, 3u }, log.Args[2]);
            Assert.Equal(new object[] { "anna", 7, 9u, new byte[] { 1, 2, 3 }, 3u }, log.Args[3]);
            Assert.Equal(new object[] { "bob", new byte[] { 0xAA, 0xBB }, 2u }, log.Args[4]);
            Assert.Equal(new object[] { "", Sub, new byte[] { 10, 200 }, 2u, 1u, 2u, (TRTCVideoPixelFormat)2 }, log.Args[5]);
            Assert.Equal("onRemoteVideoStatusUpdated(anna, TRTCVideoStreamTypeSub, 1, 2, 5)", log.Lines[6]);
        }

        [Fact]
        public void EmptyNativePayloadsGiveEmptyArrays()
        {
            ITRTCCloud.getTRTCShareInstance().addCallback(Recorder.Create<ITRTCCloudCallback>(out Recorder log));
            TRTCCloudCallbackImpl* cb = Module1.getTRTCShareInstance()->callback;

            // Null payload pointers with zero counts must not be read.
            cb->onUserVoiceVolume(null, 0, 0);
            // A fully zeroed statistics struct has null array pointers and sizes of 0.
            cb->onStatistics(Alloc<liteav.TRTCStatistics>());
            cb->onRecvCustomCmdMsg(S("anna"), 1, 1, null, 0);
            cb->onRecvSEIMsg(S("anna"), null, 0);
            cb->onSnapshotComplete(S("anna"), Big, null, 0, 0, 0, 0);

            // Each empty payload arrives as an empty array, not null, so callbacks can read Length
            // without a null check.
            Assert.Empty((TRTCVolumeInfo[])log.Args[0][0]);
            TRTCStatistics s = (TRTCStatistics)log.Args[1][0];
            Assert.Empty(s.localStatisticsArray);
            Assert.Empty(s.remoteStatisticsArray);
            Assert.Empty((byte[])log.Args[2][3]);
            Assert.Empty((byte[])log.Args[3][1]);
            Assert.Empty((byte[])log.Args[4][2]);
        }

        [Fact]
        public void VideoFramesReachOnlyTheRenderCallbackOfTheirUser()
        {
            ITRTCCloud cloud = ITRTCCloud.getTRTCShareInstance();
            // Remote render callbacks are registered per user id. The local callback is registered
            // separately.
            cloud.setRemoteVideoRenderCallback("anna", Recorder.Create<ITRTCVideoRenderCallback>(out Recorder anna));
            cloud.setLocalVideoRenderCallback(Recorder.Create<ITRTCVideoRenderCallback>(out Recorder local));
            cloud.setRemoteVideoRenderCallback("bob", Recorder.Create<ITRTCVideoRenderCallback>(out Recorder bob));
            // Setting null removes bob's callback, so bob's later frame must not reach it.
            cloud.setRemoteVideoRenderCallback("bob", null);
            TRTCVideoRenderCallbackImpl* render = Module1.getTRTCShareInstance()->videoRenderCallback;

            render->onRenderVideoFrame(S("anna"), Sub, VideoFrame(2, 1, 1, 2));
            // An empty user id routes the frame to the local render callback, which receives "" as
            // its user id.
            render->onRenderVideoFrame(S(""), Big, VideoFrame(1, 1, 3));
            render->onRenderVideoFrame(S("bob"), Big, VideoFrame(1, 1, 4));
            // carol has no callback, so nothing should record this frame.
            render->onRenderVideoFrame(S("carol"), Big, VideoFrame(1, 1, 5));

            Assert.Equal(new[] { "onRenderVideoFrame(anna, TRTCVideoStreamTypeSub, ManageLiteAV.TRTCVideoFrame)" }, anna.Lines);
            TRTCVideoFrame frame = (TRTCVideoFrame)anna.Args[0][2];
            Assert.Equal(new byte[] { 1, 2 }, frame.data);
            // length is 2 from the two bytes, and the other fields are copied as VideoFrame set
            // them.
            Assert.Equal("2 2 1 1234 5 2", $"{frame.length} {frame.width} {frame.height} {frame.timestamp} {frame.textureId} {(int)frame.rotation}");
            Assert.Equal(new byte[] { 3 }, ((TRTCVideoFrame)Assert.Single(local.Args)[2]).data);
            Assert.Equal("", local.Args[0][0]);
            Assert.Empty(bob.Lines);
        }

        [Fact]
        public void VideoFrameCacheIsReusedWhileItsSizeHoldsAndDroppedOnLeaveAndExit()
        {
            ITRTCCloud.getTRTCShareInstance().setRemoteVideoRenderCallback("anna", Recorder.Create<ITRTCVideoRenderCallback>(out Recorder anna));
            TRTCCloudCallbackImpl* cb = Module1.getTRTCShareInstance()->callback;
            TRTCVideoRenderCallbackImpl* render = Module1.getTRTCShareInstance()->videoRenderCallback;
            // Returns the managed frame handed to anna's callback on the i-th render call.
            Func<int, TRTCVideoFrame> delivered = i => (TRTCVideoFrame)anna.Args[i][2];

            render->onRenderVideoFrame(S("anna"), Big, VideoFrame(2, 1, 1, 2));
            byte[] buffer = delivered(0).data;
            // Same user, stream and 2x1 size as before. The same TRTCVideoFrame object and byte[]
            // come back, overwritten with {3, 4}, so a frame kept from an earlier call changes
            // under the holder.
            render->onRenderVideoFrame(S("anna"), Big, VideoFrame(2, 1, 3, 4));
            Assert.Same(delivered(0), delivered(1));
            Assert.Same(buffer, delivered(1).data);
            Assert.Equal(new byte[] { 3, 4 }, buffer);

            // A 1x2 frame holds as many bytes as a 2x1 frame, yet the changed size still gives a
            // new buffer. The frame object itself is kept and its width and height are updated.
            render->onRenderVideoFrame(S("anna"), Big, VideoFrame(1, 2, 5, 6));
            Assert.Same(delivered(0), delivered(2));
            Assert.NotSame(buffer, delivered(2).data);
            Assert.Equal("1 2", $"{delivered(2).width} {delivered(2).height}");

            // The Sub stream of the same user gets a separate frame object from the Big stream.
            render->onRenderVideoFrame(S("anna"), Sub, VideoFrame(1, 2, 7, 8));
            Assert.NotSame(delivered(0), delivered(3));

            // The user leaving drops that user's cached frame, so the next frame is a new object.
            cb->onRemoteUserLeaveRoom(S("anna"), 0);
            render->onRenderVideoFrame(S("anna"), Big, VideoFrame(1, 2, 9, 9));
            Assert.NotSame(delivered(0), delivered(4));

            // Exiting the room drops the cache as well.
            cb->onExitRoom(0);
            render->onRenderVideoFrame(S("anna"), Big, VideoFrame(1, 2, 9, 9));
            Assert.NotSame(delivered(4), delivered(5));
        }

        [Fact]
        public void AudioFramesOfEachKindReachTheAudioFrameCallback()
        {
            ITRTCCloud.getTRTCShareInstance().setAudioFrameCallback(Recorder.Create<ITRTCAudioFrameCallback>(out Recorder log));
            TRTCAudioFrameCallbackImpl* audio = Module1.getTRTCShareInstance()->audioFrameCallback;

            // One call for each kind of audio frame. Only onPlayAudioFrame also carries a user id.
            audio->onCapturedRawAudioFrame(AudioFrame(48000, 1, 2));
            audio->onPlayAudioFrame(AudioFrame(48000, 3, 4), S("安娜"));
            audio->onMixedPlayAudioFrame(AudioFrame(48000, 5, 6));
            audio->onLocalProcessedAudioFrame(AudioFrame(48000, 7, 8));

            Assert.Equal(new[] { "onCapturedRawAudioFrame", "onPlayAudioFrame", "onMixedPlayAudioFrame", "onLocalProcessedAudioFrame" },
                log.Lines.ConvertAll(line => line.Substring(0, line.IndexOf('('))));
            Assert.Equal("安娜", log.Args[1][1]);
            TRTCAudioFrame[] frames = log.Args.ConvertAll(args => (TRTCAudioFrame)args[0]).ToArray();
            Assert.Equal(new[] { "1,2", "3,4", "5,6", "7,8" }, Array.ConvertAll(frames, f => string.Join(",", f.data)));
            // Four distinct objects: frames of different kinds do not share a cached frame.
            Assert.Equal(4, new System.Collections.Generic.HashSet<TRTCAudioFrame>(frames).Count);
            // The channel (2) and timestamp (99) come from AudioFrame, and length from the two
            // bytes.
            Assert.Equal("2 48000 2 99", $"{frames[0].length} {frames[0].sampleRate} {frames[0].channel} {frames[0].timestamp}");
        }

        [Fact]
        public void AudioFrameCacheIsReusedWhileItsSizeHoldsAndDroppedWhenTheUserLeaves()
        {
            ITRTCCloud.getTRTCShareInstance().setAudioFrameCallback(Recorder.Create<ITRTCAudioFrameCallback>(out Recorder log));
            TRTCCloudCallbackImpl* cb = Module1.getTRTCShareInstance()->callback;
            TRTCAudioFrameCallbackImpl* audio = Module1.getTRTCShareInstance()->audioFrameCallback;
            Func<int, TRTCAudioFrame> delivered = i => (TRTCAudioFrame)log.Args[i][0];

            audio->onPlayAudioFrame(AudioFrame(48000, 1, 2), S("anna"));
            byte[] buffer = delivered(0).data;
            // Same user, sample rate and length, so both the frame object and its buffer are
            // reused.
            audio->onPlayAudioFrame(AudioFrame(48000, 3, 4), S("anna"));
            Assert.Same(delivered(0), delivered(1));
            Assert.Same(buffer, delivered(1).data);

            // Only the sample rate changes, from 48000 to 16000, with the length still 2. A new
            // buffer is still made, and the new rate is delivered.
            audio->onPlayAudioFrame(AudioFrame(16000, 5, 6), S("anna"));
            Assert.NotSame(buffer, delivered(2).data);
            Assert.Equal(16000u, delivered(2).sampleRate);

            // The user leaving drops the cached audio frame, as it does for video.
            cb->onRemoteUserLeaveRoom(S("anna"), 0);
            audio->onPlayAudioFrame(AudioFrame(16000, 7, 8), S("anna"));
            Assert.NotSame(delivered(0), delivered(3));
        }

        [Fact]
        public void SdkLogLinesReachTheLogCallback()
        {
            ITRTCCloud.getTRTCShareInstance().setLogCallback(Recorder.Create<ITRTCLogCallback>(out Recorder log));

            // The log level arrives as the number 2, and the Chinese text comes back unchanged.
            Module1.getTRTCShareInstance()->logCallback->onLog(S("连接成功"), (TRTCLogLevel)2, S("net"));

            Assert.Equal(new[] { "onLog(连接成功, 2, net)" }, log.Lines);
        }
    }
}
