/*
 * Checks the local recorder's callback by calling the native callback object that the native
 * recorder keeps, as the SDK would, and comparing the lines the recorder logs: all three events
 * with their values, none after the callback is cleared, and a fresh recorder after destroy.
 */
using ManageLiteAV;
using Xunit;

namespace ManageLiteAV.Tests
{
    public unsafe class LocalRecordTests : SdkPlayer
    {
        [Fact]
        public void RecorderEventsReachItsCallback()
        {
            ITXLiteAVLocalRecord.GetLiteAVLocalRecordInstance().setCallback(Recorder.Create<ITXLiteAVLocalRecordCallback>(out Recorder log));
            ITXLiteAVLocalRecordCallbackImpl* callback = Module1.getLiteAVLocalRecordInstance()->callback;

            callback->OnRecordError((TXLiteAVLocalRecordError)(-2), S("disk full"));
            // The non-ASCII path is expected back unchanged in the logged line.
            callback->OnRecordComplete(S("/tmp/会议.mp4"));
            callback->OnRecordProgress(3000, 4096, 1280, 720);

            Assert.Equal(new[] { "OnRecordError(-2, disk full)", "OnRecordComplete(/tmp/会议.mp4)", "OnRecordProgress(3000, 4096, 1280, 720)" }, log.Lines);
        }

        [Fact]
        public void EventsAreDroppedWithoutACallback()
        {
            ITXLiteAVLocalRecord record = ITXLiteAVLocalRecord.GetLiteAVLocalRecordInstance();
            record.setCallback(Recorder.Create<ITXLiteAVLocalRecordCallback>(out Recorder log));
            record.setCallback(null);
            // The pointer read after setCallback(null) is still called through; the test expects
            // no line from it.
            ITXLiteAVLocalRecordCallbackImpl* callback = Module1.getLiteAVLocalRecordInstance()->callback;

            callback->OnRecordError(0, S("lost"));
            callback->OnRecordComplete(S("/tmp/a.mp4"));
            callback->OnRecordProgress(1, 2, 3, 4);

            Assert.Empty(log.Lines);
        }

        [Fact]
        public void DestroyThenGetGivesANewRecorder()
        {
            ITXLiteAVLocalRecord old = ITXLiteAVLocalRecord.GetLiteAVLocalRecordInstance();
            old.setCallback(Recorder.Create<ITXLiteAVLocalRecordCallback>(out Recorder oldLog));
            // After destroy, the next get makes a new recorder, and later gets return that same
            // one.
            ITXLiteAVLocalRecord.destroyLiteAVLocalRecordInstance();

            ITXLiteAVLocalRecord record = ITXLiteAVLocalRecord.GetLiteAVLocalRecordInstance();
            record.setCallback(Recorder.Create<ITXLiteAVLocalRecordCallback>(out Recorder log));
            Module1.getLiteAVLocalRecordInstance()->callback->OnRecordComplete(S("/tmp/b.mp4"));

            Assert.NotSame(old, record);
            Assert.Same(record, ITXLiteAVLocalRecord.GetLiteAVLocalRecordInstance());
            // The old callback logs nothing, since the completion call reads the new native
            // recorder's callback.
            Assert.Empty(oldLog.Lines);
            Assert.Equal(new[] { "OnRecordComplete(/tmp/b.mp4)" }, log.Lines);
        }
    }
}
