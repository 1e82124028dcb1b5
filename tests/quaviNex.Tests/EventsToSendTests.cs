/*
 * Checks EventsToSend's queue through the bytes of the next submission. A direct event given as
 * hex keeps its first seven bytes and takes the three schedule bytes. Bad hex is refused. A long
 * queue goes out 24 ten-byte events at a time. Each test starts from InitEventsToSend, since the
 * queue is reached only through static members.
 */
using System;
using eMobile;
using Xunit;

namespace quaviNex.Tests
{
    public class EventsToSendTests
    {
        // the events that the next submission carries
        public static byte[] Queued()
        {
            // The buffer's first byte is the events' byte count, and the events follow it.
            byte[] buf = EventsToSend.AppendEventToWiFiSubmit();
            byte[] events = new byte[buf[0]];
            Array.Copy(buf, 1, events, 0, buf[0]);
            return events;
        }

        [Fact]
        public void DirectEventIsDecodedFromHexAndTakesTheScheduleBytes()
        {
            EventsToSend.InitEventsToSend();
            // The last three hex bytes, FFFFFF, give way to 7, 8, 9, and mixed-case hex digits are
            // accepted.
            Assert.True(EventsToSend.AddEventToList("Heating On", "00010102a1B2c3FFFFFF", new byte[] { 7, 8, 9 }));
            Assert.Equal(new byte[] { 0, 1, 1, 2, 0xa1, 0xb2, 0xc3, 7, 8, 9 }, Queued());
        }

        [Theory]
        [InlineData("0001010201000000000")]
        [InlineData("00 01 01 02 01 00 00")]
        public void BadDirectEventIsRefused(String line)
        {
            EventsToSend.InitEventsToSend();
            Assert.False(EventsToSend.AddEventToList("Bad", line, new byte[3]));
            Assert.Empty(Queued());
        }

        [Fact]
        public void MoreThan24EventsGoInTwoSubmissionsAndOnlySentOnesAreRemoved()
        {
            EventsToSend.InitEventsToSend();
            for (byte i = 0; i < 30; i++)
                EventsToSend.AddEventToList("E" + i, new byte[] { i, 0, 0, 0, 0, 0, 0, 0xee, 0xee, 0xee }, new byte[3]);

            byte[] first = Queued();
            // This is 24 events of ten bytes: event 23 starts at 230, and byte 9 comes from the
            // new byte[3] schedule, not the 0xee given.
            Assert.Equal(240, first.Length);
            Assert.Equal(23, first[230]);
            Assert.Equal(0, first[9]);
            EventsToSend.AddEventToList("Late", new byte[] { 99, 0, 0, 0, 0, 0, 0 }, new byte[3]);
            // Late was queued after the first submission was built, so it survives the removal
            // along with the six unsent events: 7 events, 70 bytes, with event 24 first and Late
            // at 60.
            EventsToSend.RemoveSentEventFromQueue();

            byte[] second = Queued();
            Assert.Equal(70, second.Length);
            Assert.Equal(24, second[0]);
            Assert.Equal(99, second[60]);
            EventsToSend.RemoveSentEventFromQueue();
            Assert.Empty(Queued());
        }
    }
}
