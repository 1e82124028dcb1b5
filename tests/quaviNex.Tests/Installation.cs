using System;
using System.IO;
using System.Windows.Forms;
using eMobile;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace quaviNex.Tests
{
    // The sample installation in data/, started once as the program starts it (its device tables are static).
    static class Installation
    {
        public static readonly String DataPath =
            Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../data/"));

        public static readonly Form1 Main = new Form1(DataPath);

        public static ComboBox Combo(String name)
        {
            return (ComboBox)Main.RE.Controls[name];
        }

        // the events that the next submission carries
        public static byte[] Queued()
        {
            byte[] buf = EventsToSend.AppendEventToWiFiSubmit();
            byte[] events = new byte[buf[0]];
            Array.Copy(buf, 1, events, 0, buf[0]);
            return events;
        }
    }
}
