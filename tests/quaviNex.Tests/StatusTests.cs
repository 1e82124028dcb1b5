using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using eMobile;
using Xunit;

namespace quaviNex.Tests
{
    public class StatusTests
    {
        static String Line(int i)
        {
            // Read on the UI thread through Invoke, since the list belongs to the main window.
            return Installation.OnUi(() => (String)((ListBox)Installation.Main.Controls["DrawList"]).Items[i]);
        }

        static void ClickStatus()
        {
            // Menu item 1 is Status; the click is made on the UI thread.
            Installation.OnUi(() => { Installation.Main.Menu.MenuItems[1].PerformClick(); return 0; });
        }

        [Fact]
        public void StatusFramesShowOnTheMainWindowsLines()
        {
            String frames = Path.GetTempFileName();
            // Frame bytes count from the address: 00 01 are bytes 0-1, 02 5B are bytes 2-3, and
            // the last 01 is byte 18.
            File.WriteAllText(frames, "00 01 02 5B 00 00 00 00 00 00 00 00 00 00 00 00 00 00 01\n");   // sensor 1: 603, output 1 on
            using (new StandIn(frames))
            {
                ClickStatus();
                Installation.WaitFor(() => Line(0) == "Living Room - Ceiling Light: on");
                // WaitFor gives up silently, so the check is repeated as an assertion.
                Assert.Equal("Living Room - Ceiling Light: on", Line(0));
                Assert.Equal("Living Room - Living Room Temperature: " + 21.7, Line(5));

                // The second argument picks the form of sensor 0's value: raw 603, temperature,
                // light or percent, while 4 gives empty; 16 as the first argument gives empty too.
                Assert.Equal("603", RalrarenTCP.Replacement(0, 0, 0));
                Assert.Equal(21.7.ToString(), RalrarenTCP.Replacement(0, 1, 0));
                Assert.Equal(58.9.ToString(), RalrarenTCP.Replacement(0, 2, 0));   // light
                Assert.Equal("58", RalrarenTCP.Replacement(0, 3, 0));              // percent
                Assert.Equal("", RalrarenTCP.Replacement(0, 4, 0));
                Assert.Equal("", RalrarenTCP.Replacement(16, 1, 0));

                File.WriteAllText(frames, "00 01 02 5B 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00\n");
                Installation.WaitFor(() => Line(0) == "Living Room - Ceiling Light: off");
                Assert.Equal("Living Room - Ceiling Light: off", Line(0));

                // A second click ends the querying, and QueryStatus leaves 2.
                ClickStatus();
                Installation.WaitFor(() => RalrarenTCP.QueryStatus != 2);
                Assert.NotEqual(2, RalrarenTCP.QueryStatus);
            }
            File.Delete(frames);
        }

        [Fact]
        public void AZeroBeforeTheLengthByteAndTheServerLeaving()
        {
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);     // a server that sends one frame and leaves
            server.Start();
            StandIn.PointProgramAt(((IPEndPoint)server.LocalEndpoint).Port);
            ClickStatus();
            using (TcpClient client = server.AcceptTcpClient())
            {
                NetworkStream s = client.GetStream();
                // A zero challenge, then the 13 login bytes read without checking, before 0x3e
                // accepts the login.
                s.Write(new byte[6], 0, 6);
                for (int i = 0; i < 13; i++)
                    s.ReadByte();
                s.WriteByte(0x3e);
                // A 1 here is the client asking for status.
                Assert.Equal(1, s.ReadByte());
                byte[] frame = new byte[21];
                frame[1] = 19;          // a zero, then the length
                frame[3] = 1;           // address 0/1
                frame[20] = 0x02;       // status byte 18: output 1, the Wall Light
                s.Write(frame, 0, frame.Length);
                Installation.WaitFor(() => Line(1) == "Living Room - Wall Light: on");
            }
            // The using block has already closed the connection, so the program sees the server
            // leave.
            server.Stop();
            Assert.Equal("Living Room - Wall Light: on", Line(1));
            Installation.WaitFor(() => !RalrarenTCP.TCPPanelEnabled, 20);     // about eight ticks of the query timer
            Assert.False(RalrarenTCP.TCPPanelEnabled);     // the status thread ended, and Status with it
        }

        [Fact]
        public void GetStatusIndexesFindsDeviceKindAndNumber()
        {
            Assert.NotNull(Installation.Main);
            RalrarenTCP tcp = new RalrarenTCP();
            // Each name gives five numbers. A device name without a part gives 255 in the second
            // and third places, and an unknown device gives 255 in every place.
            Assert.Equal(new[] { 0, 1, 2, 0, 1 }, tcp.GetStatusIndexes("Living Room - Heating"));
            Assert.Equal(new[] { 0, 2, 1, 0, 1 }, tcp.GetStatusIndexes("Living Room - Window"));
            Assert.Equal(new[] { 0, 3, 1, 0, 1 }, tcp.GetStatusIndexes("Living Room - Outside Temperature"));
            Assert.Equal(new[] { 0, 255, 255, 0, 1 }, tcp.GetStatusIndexes("Living Room"));
            Assert.Equal(new[] { 1, 4, 1, 0, 2 }, tcp.GetStatusIndexes("Active - Garage Door"));     // External Manager
            Assert.Equal(new[] { 1, 5, 1, 0, 2 }, tcp.GetStatusIndexes("Alarm - Garage Door"));
            Assert.Equal(new[] { 255, 255, 255, 255, 255 }, tcp.GetStatusIndexes("Cellar - Lamp"));
        }
    }
}
