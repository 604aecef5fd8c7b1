/*
 * Checks the audio effect manager's music observers end to end: each test plays the SDK by calling
 * the native observer kept under a music id and compares the lines each recorder logs. It covers a
 * working observer, clearing an observer, disposing the manager, and destroying the share
 * instance.
 */
using System;
using ManageLiteAV;
using Xunit;

namespace ManageLiteAV.Tests
{
    /// <summary>
    /// Lets a recorder log a Dispose call on the observer.
    /// </summary>
    public interface IDisposableMusicObserver : ITXMusicPlayObserver, IDisposable { }

    public unsafe class AudioEffectManagerTests : SdkPlayer
    {
        [Fact]
        public void MusicPlaybackEventsReachTheObserver()
        {
            ITXAudioEffectManager effects = ITRTCCloud.getTRTCShareInstance().getAudioEffectManager();
            effects.setMusicObserver(7, Recorder.Create<ITXMusicPlayObserver>(out Recorder log));
            TXMusicPlayObserverImpl* observer = Module1.getTRTCShareInstance()->audioEffectManager->getMusicObserver(7);

            observer->onStart(7, 0);
            observer->onPlayProgress(7, 1500, 3000);
            observer->onComplete(7, -1);
            // Clearing the observer leaves the test holding the old native pointer; calling
            // through it again must add no line.
            effects.setMusicObserver(7, null);
            observer->onStart(7, 0);

            Assert.Equal(new[] { "onStart(7, 0)", "onPlayProgress(7, 1500, 3000)", "onComplete(7, -1)" }, log.Lines);
        }

        [Fact]
        public void ExplicitDisposeDisposesAndDropsTheObserver()
        {
            ITXAudioEffectManager effects = ITRTCCloud.getTRTCShareInstance().getAudioEffectManager();
            effects.setMusicObserver(3, Recorder.Create<IDisposableMusicObserver>(out Recorder log));
            effects.setMusicObserver(4, Recorder.Create<IDisposableMusicObserver>(out Recorder latest));

            // Only the observer for id 4, set last, is expected to log Dispose(), yet both ids
            // lose their native observer.
            effects.Dispose();

            Assert.Empty(log.Lines);
            Assert.Equal(new[] { "Dispose()" }, latest.Lines);
            Assert.True(Module1.getTRTCShareInstance()->audioEffectManager->getMusicObserver(3) == null);
            Assert.True(Module1.getTRTCShareInstance()->audioEffectManager->getMusicObserver(4) == null);
        }

        [Fact]
        public void ANewShareInstanceGetsANewWorkingManager()
        {
            ITXAudioEffectManager old = ITRTCCloud.getTRTCShareInstance().getAudioEffectManager();
            old.setMusicObserver(1, Recorder.Create<IDisposableMusicObserver>(out Recorder oldLog));
            // Destroying the share instance is expected to dispose the old observer; the new
            // manager then works again under the same id 1.
            ITRTCCloud.destroyTRTCShareInstance();

            ITXAudioEffectManager effects = ITRTCCloud.getTRTCShareInstance().getAudioEffectManager();
            effects.setMusicObserver(1, Recorder.Create<ITXMusicPlayObserver>(out Recorder log));
            Module1.getTRTCShareInstance()->audioEffectManager->getMusicObserver(1)->onStart(1, 0);

            Assert.NotSame(old, effects);
            Assert.Equal(new[] { "Dispose()" }, oldLog.Lines);
            Assert.Equal(new[] { "onStart(1, 0)" }, log.Lines);
        }
    }
}
