using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using eMobile;
using Xunit;

namespace quaviNex.Tests
{
    public class SendTests
    {
        static RunEvent RE { get { return Installation.Main.RE; } }

        static void Choose(String eventName)
        {
            // Index 2 is Living Room, whose events StartTests lists.
            Installation.Combo("DeviceName").SelectedIndex = 2;
            Installation.Combo("EventName").SelectedItem = eventName;
        }

        [Fact]
        public void RunEventSendsTheChosenEventNowOrScheduled()
        {
            EventsToSend.InitEventsToSend();
            using (var server = new StandIn())
            {
                Choose("Heating On");
                ((RadioButton)RE.Controls["radioButton1"]).Checked = true;
                Assert.True(RE.AppendEventFromRunCommand());
                Assert.Equal("OK Sending WiFi", StandIn.Send());
                // These are Heating On's seven event bytes and, because it runs now, three zero
                // schedule bytes; the queue is empty afterwards because sent events are removed.
                Assert.Equal("00010102010000000000", server.NextLine());
                Assert.Empty(EventsToSendTests.Queued());

                Choose("Ceiling Light Off");
                ((RadioButton)RE.Controls["radioButton3"]).Checked = true;
                Installation.Combo("DOWC").SelectedIndex = 2;       // Mo
                Installation.Combo("MonthC").SelectedIndex = 3;
                Installation.Combo("DOMC").SelectedIndex = 20;
                Installation.Combo("HourC").SelectedIndex = 7;
                Installation.Combo("MinuteC").SelectedIndex = 30;
                Assert.True(RE.AppendEventFromRunCommand());
                Assert.Equal("OK Sending WiFi", StandIn.Send());
                // Schedule bytes 1E A7 1A: minute 30 sits in 1E's low six bits, hour 7 in A7's low
                // five bits, and day 20 as A7's top bits 101 above 1E's top bits 00; day of week 2
                // and month 3 are in 1A.
                Assert.Equal("000101000000001EA71A", server.NextLine());
                Assert.Empty(EventsToSendTests.Queued());
            }
        }

        [Fact]
        public void CalendarSchedulesThePickedDateAndTime()
        {
            RunEvent fresh = new RunEvent(Installation.DataPath, Form1.enc, new String[10]);     // its picker never changed
            ((ComboBox)fresh.Controls["DeviceName"]).SelectedIndex = 2;
            ((RadioButton)fresh.Controls["radioButton2"]).Checked = true;
            DateTime shown = ((DateTimePicker)fresh.Controls["dateTimePicker1"]).Value;
            Assert.True(fresh.AppendEventFromRunCommand());
            // The schedule bytes follow the seven event bytes, and the calendar path passes 0 as
            // the day of week.
            Assert.Equal(fresh.EncodeDateTime(shown.Month, shown.Day, 0, shown.Hour, shown.Minute, true), EventsToSendTests.Queued().Skip(7));

            EventsToSend.InitEventsToSend();
            Choose("Heating Off");
            ((RadioButton)RE.Controls["radioButton2"]).Checked = true;
            ((DateTimePicker)RE.Controls["dateTimePicker1"]).Value = new DateTime(DateTime.Now.Year, 11, 5, 22, 15, 0);
            Assert.True(RE.AppendEventFromRunCommand());
            // November 5, 22:15: 4F holds minute 15 and day bits 01, 36 holds hour 22 and day bits
            // 001, and 58 holds month 11 with day of week 0.
            Assert.Equal(new byte[] { 0, 1, 1, 2, 0, 0, 0, 0x4f, 0x36, 0x58 }, EventsToSendTests.Queued());
        }

        [Fact]
        public void EncodeDateTimePacksEachField()
        {
            // With the last argument false every field is dropped and all three bytes are zero, as
            // for an event run now.
            Assert.Equal(new byte[] { 0, 0, 0 }, RE.EncodeDateTime(12, 31, 7, 23, 59, false));
            Assert.Equal(new byte[] { 0x3b, 0, 0 }, RE.EncodeDateTime(0, 0, 0, 0, 59, true));     // minute: bits 0-5
            Assert.Equal(new byte[] { 0, 0x17, 0 }, RE.EncodeDateTime(0, 0, 0, 23, 0, true));     // hour: bits 0-4
            Assert.Equal(new byte[] { 0xc0, 0xe0, 0 }, RE.EncodeDateTime(0, 31, 0, 0, 0, true));  // day: 2 bits, then 3 bits
            Assert.Equal(new byte[] { 0, 0, 0x07 }, RE.EncodeDateTime(0, 0, 7, 0, 0, true));      // day of week: bits 0-2
            Assert.Equal(new byte[] { 0, 0, 0x60 }, RE.EncodeDateTime(12, 0, 0, 0, 0, true));     // month: bits 3-6
        }

        [Fact]
        public void EventFromAnotherProgramIsSent()
        {
            EventsToSend.InitEventsToSend();
            using (var server = new StandIn())
            {
                // The name carries device and event joined by " - "; the printed line is the seven
                // event bytes followed by the zero schedule bytes.
                Assert.True(RE.AppendEventFromRunCommand("Living Room - Wall Light On", new byte[] { 0, 1, 1, 1, 1, 0, 0 }, RE.EncodeDateTime(0, 0, 0, 0, 0, false)));
                Assert.Equal("OK Sending WiFi", StandIn.Send());
                Assert.Equal("00010101010000000000", server.NextLine());
            }
        }

        [Fact]
        public void StayingForStatusEndsWhenTheServerLeaves()
        {
            String frames = Path.GetTempFileName();
            File.WriteAllText(frames, "zz\n");     // the stand-in ends the connection at this line
            EventsToSend.InitEventsToSend();
            RalrarenTCP.SetMode(1);
            try
            {
                using (var server = new StandIn(frames))
                {
                    RE.AppendEventFromRunCommand("Living Room - Heating On", new byte[] { 0, 1, 1, 2, 1, 0, 0 }, new byte[3]);
                    Assert.Equal("OK Sending WiFi", StandIn.Send());
                    Assert.Equal("00010102010000000000", server.NextLine());
                }
            }
            finally
            {
                // Restored even on failure, so later sends don't stay for status.
                RalrarenTCP.SetMode(0);
                File.Delete(frames);
            }
        }

        [Fact]
        public void RefusedLoginKeepsTheEventForTheNextTry()
        {
            EventsToSend.InitEventsToSend();
            using (var server = new StandIn())
            {
                RE.AppendEventFromRunCommand("Living Room - Heating On", new byte[] { 0, 1, 1, 2, 1, 0, 0 }, new byte[3]);
                RalrarenTCP.InitHashTable(new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
                try
                {
                    Assert.Equal("Error Sending WiFi", StandIn.Send());
                    Assert.Equal("login refused", server.NextLine());
                }
                finally
                {
                    RalrarenTCP.InitHashTable(new int[9]);
                }
                // With the table restored, the kept event goes out on the next send.
                Assert.Equal("OK Sending WiFi", StandIn.Send());
                Assert.Equal("00010102010000000000", server.NextLine());
            }
        }

        [Fact]
        public void NoServerShowsTheError()
        {
            // Nothing listens on the free port, so the connection fails and the caption shows the
            // error text.
            StandIn.PointProgramAt(StandIn.FreePort());
            Assert.StartsWith("error : ", StandIn.Send());
        }
    }
}
