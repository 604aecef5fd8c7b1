/*
 * A short program that uses the library as an application would. No SDK runs here, so it also
 * plays the native SDK's part through the stand-in in stubs/: it calls the native callback objects
 * that the library handed over, with native data it builds, and prints what its callbacks receive.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ManageLiteAV.Example
{
    /// <summary>
    /// Prints every callback it receives as one line.
    /// </summary>
    public class Printer : DispatchProxy
    {
        /// <summary>
        /// DispatchProxy needs T to be an interface; every call made on the proxy lands in Invoke.
        /// </summary>
        public static T Create<T>() { return DispatchProxy.Create<T, Printer>(); }

        /// <summary>
        /// Prints the method name with each argument rendered by Describe, e.g.
        /// onRemoteUserEnterRoom(anna); the null return is ignored for void methods.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Console.WriteLine(targetMethod.Name + "(" + string.Join(", ", Array.ConvertAll(args, Describe)) + ")");
            return null;
        }

        /// <summary>
        /// Chooses a rendering by runtime type; anything else, enums included, goes through
        /// Convert.ToString, which gives an empty string for null.
        /// </summary>
        private static string Describe(object arg)
        {
            switch (arg)
            {
                case TRTCVolumeInfo[] volumes:
                    return string.Join(" ", Array.ConvertAll(volumes, v => v.userId + ":" + v.volume));
                case TRTCStatistics s:
                    // Reads element 0 of both arrays, so Main sends statistics with one entry in
                    // each.
                    return $"rtt={s.rtt} upLoss={s.upLoss} local={s.localStatisticsArray[0].width}x{s.localStatisticsArray[0].height} remote={s.remoteStatisticsArray[0].userId}";
                case TRTCVideoFrame f:
                    return $"{f.width}x{f.height} [{string.Join(",", f.data)}]";
                case TRTCAudioFrame a:
                    return $"{a.sampleRate}Hz x{a.channel} [{string.Join(",", a.data)}]";
                default:
                    return Convert.ToString(arg);
            }
        }
    }

    public static unsafe class Program
    {
        /// <summary>
        /// Every block that Str, Bytes and New allocate, freed together only at the end of Main so
        /// native data outlives each callback that reads it.
        /// </summary>
        private static readonly List<IntPtr> native = new List<IntPtr>();

        /// <summary>
        /// Null-terminated 8-bit copy of the text, the form in which the native structs and
        /// callbacks take strings.
        /// </summary>
        private static sbyte* Str(string text)
        {
            native.Add(Marshal.StringToHGlobalAnsi(text));
            return (sbyte*)native[native.Count - 1];
        }

        /// <summary>
        /// Goes through New so the buffer is recorded for freeing; returned as sbyte* because the
        /// native frames hold their data that way.
        /// </summary>
        private static sbyte* Bytes(params byte[] data)
        {
            byte* p = New<byte>(data.Length);
            data.CopyTo(new Span<byte>(p, data.Length));
            return (sbyte*)p;
        }

        /// <summary>
        /// AllocHGlobal leaves memory uninitialized, so the block is cleared and unset fields read
        /// as zero or null; New&lt;TRTCVolumeInfo&gt;(2) clears two entries.
        /// </summary>
        private static T* New<T>(int count = 1) where T : unmanaged
        {
            native.Add(Marshal.AllocHGlobal(sizeof(T) * count));
            new Span<byte>((void*)native[native.Count - 1], sizeof(T) * count).Clear();
            return (T*)native[native.Count - 1];
        }

        public static void Main()
        {
            ITRTCCloud cloud = ITRTCCloud.getTRTCShareInstance();
            // Each printer is reached only through the native callback object the library hands
            // the shared native instance; the calls below read those objects back from it.
            cloud.addCallback(Printer.Create<ITRTCCloudCallback>());
            cloud.setRemoteVideoRenderCallback("anna", Printer.Create<ITRTCVideoRenderCallback>());
            cloud.setAudioFrameCallback(Printer.Create<ITRTCAudioFrameCallback>());
            cloud.setLogCallback(Printer.Create<ITRTCLogCallback>());

            // The SDK's part: its shared instance holds the callback objects the library handed it.
            liteav.ITRTCCloud* sdk = Module1.getTRTCShareInstance();
            sdk->callback->onRemoteUserEnterRoom(Str("anna"));
            sdk->callback->onRemoteUserEnterRoom(Str("bob"));

            // The count of 2 passed below must match the entries allocated here; Printer shows
            // anna:40 bob:75, 2, 60.
            liteav.TRTCVolumeInfo* volumes = New<liteav.TRTCVolumeInfo>(2);
            volumes[0] = new liteav.TRTCVolumeInfo { userId = Str("anna"), volume = 40 };
            volumes[1] = new liteav.TRTCVolumeInfo { userId = Str("bob"), volume = 75 };
            sdk->callback->onUserVoiceVolume(volumes, 2, 60);

            // Only rtt, upLoss and two one-entry arrays are set, and the rest stays zero; Printer
            // shows rtt=42 upLoss=1 local=640x360 remote=anna.
            liteav.TRTCStatistics* statis = New<liteav.TRTCStatistics>();
            statis->rtt = 42;
            statis->upLoss = 1;
            statis->localStatisticsArray = New<liteav.TRTCLocalStatistics>();
            statis->localStatisticsArray[0] = new liteav.TRTCLocalStatistics { width = 640, height = 360 };
            statis->localStatisticsArraySize = 1;
            statis->remoteStatisticsArray = New<liteav.TRTCRemoteStatistics>();
            statis->remoteStatisticsArray[0] = new liteav.TRTCRemoteStatistics { userId = Str("anna") };
            statis->remoteStatisticsArraySize = 1;
            sdk->callback->onStatistics(statis);

            // A length of 4 matches the buffer of a 2x2 frame; Printer shows 2x2 [1,2,3,4].
            liteav.TRTCVideoFrame* video = New<liteav.TRTCVideoFrame>();
            *video = new liteav.TRTCVideoFrame { data = Bytes(1, 2, 3, 4), length = 4, width = 2, height = 2 };
            sdk->videoRenderCallback->onRenderVideoFrame(Str("anna"), TRTCVideoStreamType.TRTCVideoStreamTypeBig, video);

            liteav.TRTCAudioFrame* audio = New<liteav.TRTCAudioFrame>();
            *audio = new liteav.TRTCAudioFrame { data = Bytes(5, 6), length = 2, sampleRate = 48000, channel = 1 };
            sdk->audioFrameCallback->onCapturedRawAudioFrame(audio);

            // TRTCLogLevel and TXLiteAVError name no members, so these casts pass plain values
            // that print as numbers.
            sdk->logCallback->onLog(Str("room entered"), (TRTCLogLevel)1, Str("example"));
            sdk->callback->onError((TXLiteAVError)(-1), Str("camera busy"), null);

            ITXAudioEffectManager effects = cloud.getAudioEffectManager();
            // The stub keeps the native observer under music id 1; getMusicObserver gives null for
            // an id never set.
            effects.setMusicObserver(1, Printer.Create<ITXMusicPlayObserver>());
            sdk->audioEffectManager->getMusicObserver(1)->onStart(1, 0);
            sdk->audioEffectManager->getMusicObserver(1)->onComplete(1, 0);

            ITXNetworkProxy proxy = ITXNetworkProxy.createTXNetworkProxy();
            // The stub allocates a fresh native proxy on each create; this prints whether the two
            // managed objects compare equal.
            Console.WriteLine("network proxy made, the same on every create: " + (proxy == ITXNetworkProxy.createTXNetworkProxy()));
            ITXNetworkProxy.destroyTXNetworkProxy(proxy);
            Console.WriteLine("network proxy destroyed");

            ITXLiteAVLocalRecord record = ITXLiteAVLocalRecord.GetLiteAVLocalRecordInstance();
            record.setCallback(Printer.Create<ITXLiteAVLocalRecordCallback>());
            Module1.getLiteAVLocalRecordInstance()->callback->OnRecordComplete(Str("/tmp/meeting.mp4"));

            ITXLiteAVLocalRecord.destroyLiteAVLocalRecordInstance();
            ITRTCCloud.destroyTRTCShareInstance();
            // Freed only after the last call that reads this native data.
            native.ForEach(Marshal.FreeHGlobal);
        }
    }
}
