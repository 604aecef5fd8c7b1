/*
 * Stand-in for the native SDK's declarations: not the SDK. The SDK is a closed native binary that
 * can't be had here, so this holds only what the bridge uses: the data structs with the fields it
 * reads, and the native objects that keep the callback objects the bridge hands them. Nothing
 * here raises an event: whoever plays the SDK's part reads the kept callback objects and calls
 * their function pointers with native data it builds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ManageLiteAV;

namespace liteav
{
    internal unsafe struct TRTCVolumeInfo
    {
        public sbyte* userId;
        public uint volume;
    }

    internal struct TRTCQualityInfo { }

    internal struct TRTCLocalStatistics
    {
        public uint width, height, frameRate, videoBitrate, audioSampleRate, audioBitrate;
        public int streamType;
    }

    internal unsafe struct TRTCRemoteStatistics
    {
        public sbyte* userId;
        public uint finalLoss, width, height, frameRate, videoBitrate, audioSampleRate, audioBitrate;
        public int streamType;
    }

    internal unsafe struct TRTCStatistics
    {
        public uint upLoss, downLoss, appCpu, systemCpu, rtt, receivedBytes, sentBytes;
        public TRTCLocalStatistics* localStatisticsArray;
        public uint localStatisticsArraySize;
        public TRTCRemoteStatistics* remoteStatisticsArray;
        public uint remoteStatisticsArraySize;
    }

    internal unsafe struct TRTCSpeedTestResult
    {
        public sbyte* ip;
        public int quality;
        public float upLostRate, downLostRate;
        public int rtt;
    }

    internal unsafe struct TRTCVideoFrame
    {
        public int videoFormat, bufferType;
        public sbyte* data;
        public int textureId;
        public uint length, width, height;
        public ulong timestamp;
        public int rotation;
    }

    internal unsafe struct TRTCAudioFrame
    {
        public int audioFormat;
        public sbyte* data;
        public uint length, sampleRate, channel;
        public ulong timestamp;
    }

    internal struct ITXDeviceManager { }

    internal struct ITXDeviceCollection { }

    internal struct ITXDeviceInfo { }

    /// <summary>
    /// Keeps the music observer object handed to it for each music id, in a managed table held
    /// through a GCHandle.
    /// </summary>
    internal unsafe struct ITXAudioEffectManager
    {
        public IntPtr observers;

        private Dictionary<int, IntPtr> table
        {
            get { return (Dictionary<int, IntPtr>)GCHandle.FromIntPtr(observers).Target; }
        }

        public void setMusicObserver(int musicId, TXMusicPlayObserverImpl* observer)
        {
            table[musicId] = (IntPtr)observer;
        }

        /// <summary>
        /// Drops the observer from every music id it was handed for.
        /// </summary>
        public void removeMusicObserver(TXMusicPlayObserverImpl* observer)
        {
            foreach (int musicId in new List<int>(table.Keys))
            {
                if (table[musicId] == (IntPtr)observer) table.Remove(musicId);
            }
        }

        public TXMusicPlayObserverImpl* getMusicObserver(int musicId)
        {
            IntPtr observer;
            return table.TryGetValue(musicId, out observer) ? (TXMusicPlayObserverImpl*)observer : null;
        }
    }

    /// <summary>
    /// The shared native instance: keeps the callback objects and owns one device manager and one
    /// audio effect manager.
    /// </summary>
    internal unsafe struct ITRTCCloud
    {
        public TRTCCloudCallbackImpl* callback;
        public TRTCVideoRenderCallbackImpl* videoRenderCallback;
        public TRTCAudioFrameCallbackImpl* audioFrameCallback;
        public TRTCLogCallbackImpl* logCallback;
        public ITXDeviceManager* deviceManager;
        public ITXAudioEffectManager* audioEffectManager;

        public void addCallback(TRTCCloudCallbackImpl* callback) { this.callback = callback; }
        public void removeCallback(TRTCCloudCallbackImpl* callback) { if (this.callback == callback) this.callback = null; }
        public void setVideoRenderCallback(TRTCVideoRenderCallbackImpl* callback) { videoRenderCallback = callback; }
        public void setAudioFrameCallback(TRTCAudioFrameCallbackImpl* callback) { audioFrameCallback = callback; }
        public void setLogCallback(TRTCLogCallbackImpl* callback) { logCallback = callback; }
        public ITXDeviceManager* getDeviceManager() { return deviceManager; }
        public ITXAudioEffectManager* getAudioEffectManager() { return audioEffectManager; }
    }
}

internal struct ITXNetworkProxy { }

/// <summary>
/// The native local recorder: keeps its callback object.
/// </summary>
internal unsafe struct ITXLiteAVLocalRecord
{
    public ManageLiteAV.ITXLiteAVLocalRecordCallbackImpl* callback;

    public void setCallback(ManageLiteAV.ITXLiteAVLocalRecordCallbackImpl* callback) { this.callback = callback; }
}
