/*
 * Queues 10-byte events, seven event bytes plus a three-byte schedule, given as raw bytes or as
 * hex text. A submit copies the oldest events into a 256-byte buffer and records how many in
 * SentCount. RemoveSentEventFromQueue then drops exactly that many from the head, so events added
 * in between stay queued. The queue and SentCount are only touched under a lock on Queue.
 */
using System;
using System.Collections.Generic;

namespace eMobile
{
    public class EventsToSend
    {
        const int EVENT_SIZE = 10;
        const int EVENTS_PER_SUBMIT = 24;   // RalrarenTCP.AppendEvent's bound: count + EVENT_SIZE < 250

        static List<EventToSend> Queue = new List<EventToSend>();
        static int SentCount = 0;

        public static void InitEventsToSend()
        {
            lock (Queue)
            {
                Queue.Clear();
                SentCount = 0;
            }
        }

        // bytes 0-6 the event, bytes 7-9 the schedule from RunEvent.EncodeDateTime
        public static bool AddEventToList(String name, byte[] evet, byte[] Schedule)
        {
            EventToSend ev = new EventToSend();
            ev.EventName = name;
            // With the hex overload only the first seven parsed bytes are kept, because the
            // schedule then overwrites bytes 7 to 9.
            Array.Copy(evet, ev.Event, 7);
            Array.Copy(Schedule, 0, ev.Event, 7, 3);
            ev.QuedLocaly = true;
            lock (Queue)
                Queue.Add(ev);
            return true;
        }

        // DirectEvent: a line of the device's .dxt file, the event as 20 hex digits
        public static bool AddEventToList(String name, String DirectEvent, byte[] Schedule)
        {
            byte[] evet = new byte[EVENT_SIZE];
            // Text that is not exactly 20 hex characters returns false and queues nothing.
            if (DirectEvent.Length != EVENT_SIZE * 2)
                return false;
            foreach (char c in DirectEvent)
                if (!Uri.IsHexDigit(c))
                    return false;
            for (int i = 0; i < EVENT_SIZE; i++)
                evet[i] = Convert.ToByte(DirectEvent.Substring(i * 2, 2), 16);
            return AddEventToList(name, evet, Schedule);
        }

        // [0] = the byte count that follows, then the oldest queued events
        public static byte[] AppendEventToWiFiSubmit()
        {
            byte[] buf = new byte[256];
            lock (Queue)
            {
                // With 30 queued events SentCount is 24 and buf[0] is 240, and with none buf[0] is
                // 0.
                SentCount = Math.Min(Queue.Count, EVENTS_PER_SUBMIT);
                for (int i = 0; i < SentCount; i++)
                    Array.Copy(Queue[i].Event, 0, buf, 1 + i * EVENT_SIZE, EVENT_SIZE);
                buf[0] = (byte)(SentCount * EVENT_SIZE);
            }
            return buf;
        }

        // the server confirmed the events of the last AppendEventToWiFiSubmit
        public static void RemoveSentEventFromQueue()
        {
            lock (Queue)
            {
                // Calling this a second time removes nothing, because SentCount was reset to 0.
                Queue.RemoveRange(0, SentCount);
                SentCount = 0;
            }
        }
    }
}
