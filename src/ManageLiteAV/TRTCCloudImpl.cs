/*
 * Holds music playback settings, the audio effect manager wrapper that relays native music
 * playback events to a managed observer, and the classes that carry local, remote and overall call
 * statistics. onStart, onPlayProgress and onComplete pass their arguments unchanged to
 * music_play_observer_callback_, and drop them while none is set. Explicit disposal runs the
 * unmanaged cleanup, then disposes the observer if it implements IDisposable and drops it; the
 * other dispose path only runs the unmanaged cleanup.
 */
using System;
using liteav;
using msclr;
using msclr.interop;
using std;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace ManageLiteAV
{
    //AudioMusicParam
    public class AudioMusicParam
    {
        public int id;
        public String path;
        public int loopCount;
        public bool publish;

        public bool isShortFile;
        public int startTimeMS;
        public int endTimeMS;
    
        /// <summary>
        /// Only id and path are required; playback starts unlooped, unpublished and not marked as a
        /// short file, with start and end at 0 ms.
        /// </summary>
        public AudioMusicParam(int id_, String path_)
        {
            path = path_;
            id = id_; 
            loopCount = 0;
            publish = false;
            isShortFile = false;
            startTimeMS = 0;
            endTimeMS = 0;
        }
    }

    public partial class ITXAudioEffectManager : IDisposable{
        // Singleton implement
        static private ITXAudioEffectManager sInstance = null;
        /// <summary>
        /// Lock object paired with sInstance.
        /// </summary>
        static private Object slocker = new Object();

        unsafe private delegate void StartDelegate(int id, int errCode);
        unsafe private delegate void PlayProgressDelegate(int id, int curPtsMS, int durationMS);
        unsafe private delegate void CompleteDelegate(int id, int errCode);

        unsafe private liteav.ITXAudioEffectManager *audio_effect_manager_;
        /// <summary>
        /// Native observer object, kept separate from the managed observer in
        /// music_play_observer_callback_ that receives the relayed events.
        /// </summary>
        unsafe private TXMusicPlayObserverImpl *music_play_observer_impl_ = null;
        private ITXMusicPlayObserver music_play_observer_callback_ = null;

        private StartDelegate startDelegate_;
        private PlayProgressDelegate playProgressDelegate_;
        private CompleteDelegate completeDelegate_;
     
        /// <summary>
        /// Made once over the native manager by ITRTCCloud's constructor.
        /// </summary>
        internal static unsafe ITXAudioEffectManager createInstance(liteav.ITXAudioEffectManager* manager)
        {
            if (sInstance == null)
            {
                lock (slocker)
                {
                    if (sInstance != null) return sInstance;
                    sInstance = new ITXAudioEffectManager(manager);
                }
            }
            return sInstance;
        }

        /// <summary>
        /// Disposed and cleared when the shared ITRTCCloud is destroyed.
        /// </summary>
        internal static void destroyInstance()
        {
            lock (slocker)
            {
                if (sInstance == null) return;
                sInstance.Dispose();
                sInstance = null;
            }
        }

        private unsafe ITXAudioEffectManager(liteav.ITXAudioEffectManager* manager)
        {
            audio_effect_manager_ = manager;
        }

        /// <summary>
        /// The observer receives the playback events of musicId, and of every music id set before.
        /// </summary>
        public unsafe void setMusicObserver(int musicId, ITXMusicPlayObserver observer)
        {
            music_play_observer_callback_ = observer;
            if (music_play_observer_impl_ == null)
            {
                music_play_observer_impl_ = Module1.NativeNew<TXMusicPlayObserverImpl>();
                music_play_observer_impl_->onStart = (delegate* unmanaged<int, int, void>)Marshal.GetFunctionPointerForDelegate(startDelegate_ = onStart);
                music_play_observer_impl_->onPlayProgress = (delegate* unmanaged<int, int, int, void>)Marshal.GetFunctionPointerForDelegate(playProgressDelegate_ = onPlayProgress);
                music_play_observer_impl_->onComplete = (delegate* unmanaged<int, int, void>)Marshal.GetFunctionPointerForDelegate(completeDelegate_ = onComplete);
            }
            audio_effect_manager_->setMusicObserver(musicId, music_play_observer_impl_);
        }

        private unsafe void DoUnmanagedCleanupFunc()
        {
            if (music_play_observer_impl_ != null)
            {
                audio_effect_manager_->removeMusicObserver(music_play_observer_impl_);
                Module1.NativeDelete(music_play_observer_impl_);
                music_play_observer_impl_ = null;
            }
        }

        private unsafe void DoCleanupFuncClean()
        {
            this.DoUnmanagedCleanupFunc();
            // The observer is released only here, on the explicit dispose path.
            if (this.music_play_observer_callback_ != null)
            {
                // Observers that are not IDisposable are just dropped.
                IDisposable disposable = this.music_play_observer_callback_ as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                this.music_play_observer_callback_ = null;
            }

        }

        private void onStart(int id, int errCode)
        {
            this.music_play_observer_callback_?.onStart(id, errCode);
        }

        private void onPlayProgress(int id, int curPtsMS, int durationMS)
        {
            this.music_play_observer_callback_?.onPlayProgress(id, curPtsMS, durationMS);
        }

        private void onComplete(int id, int errCode)
        {
            this.music_play_observer_callback_?.onComplete(id, errCode);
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
                this.DoUnmanagedCleanupFunc();
            }
           
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    };

    /// <summary>
    /// Figures for one local stream; streamType says which of the local user's streams they
    /// describe.
    /// </summary>
    public class TRTCLocalStatistics {
        public uint width;
        public uint height;
        public uint frameRate;
        public uint videoBitrate;
        public uint audioSampleRate;
        public uint audioBitrate;
        public TRTCVideoStreamType streamType;
    };

    /// <summary>
    /// Receive figures for one stream of one user, identified by userId and streamType.
    /// </summary>
    public class TRTCRemoteStatistics {
        public string userId;
        public uint finalLoss;
        public uint width;
        public uint height;
        public uint frameRate;
        public uint videoBitrate;
        public uint audioSampleRate;
        public uint audioBitrate;
        public TRTCVideoStreamType streamType;
    };

    public class TRTCStatistics {
        public uint upLoss;
        public uint downLoss;
        public uint appCpu;
        public uint systemCpu;
        public uint rtt;
        public uint receivedBytes;
        public uint sentBytes;
        public TRTCLocalStatistics[] localStatisticsArray;
        /// <summary>
        /// Counts are kept apart from the arrays. For two remote users, remoteStatisticsArray holds
        /// two entries and remoteStatisticsArraySize is 2, with nothing here tying them together.
        /// </summary>
        public uint localStatisticsArraySize;
        public TRTCRemoteStatistics[] remoteStatisticsArray;
        public uint remoteStatisticsArraySize;
    };

    

}
