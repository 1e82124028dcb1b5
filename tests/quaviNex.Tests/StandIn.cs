using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using eMobile;
using Xunit;

namespace quaviNex.Tests
{
    // The stand-in server (stubs/RalrarenServer) started as a user starts it, on a free port; the program pointed at it.
    class StandIn : IDisposable
    {
        public readonly int Port;
        readonly Process Server;
        readonly BlockingCollection<String> Lines = new BlockingCollection<String>();

        public StandIn(String framesFile = "")
        {
            Port = FreePort();
            // An empty frames-file argument makes the server's File.Exists false, so it sends no
            // status frames.
            Server = Process.Start(new ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RalrarenServer.exe") + "\" " + Port + " \"" + framesFile + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            Server.OutputDataReceived += (s, e) => { if (e.Data != null) Lines.Add(e.Data); };
            Server.BeginOutputReadLine();
            // Waits for the listening line, so the port is open before the program connects.
            Assert.StartsWith("listening", NextLine());
            PointProgramAt(Port);
        }

        public static void PointProgramAt(int port)
        {
            Assert.NotNull(Installation.Main);   // started first: the start reads the servers from settings.cfg
            RalrarenTCP.EnableInternet(false, "127.0.0.1", port.ToString(), "127.0.0.1", port.ToString());
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so the port can be
            // used again.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public String NextLine()
        {
            String line;
            Assert.True(Lines.TryTake(out line, 20000), "the stand-in printed nothing");
            return line;
        }

        // sends the queue as the Run Event buttons do and waits for the caption
        public static String Send()
        {
            Func<String> caption = () => Installation.OnUi(() => Installation.Main.Text);
            // Clears the caption first and waits for that, so the next non-empty caption is this
            // send's result. If none comes within WaitFor's ten seconds, whatever caption is there
            // is returned.
            Form1.SetCapt("");
            Installation.WaitFor(() => caption() == "");
            Form1.SendWiFi();
            Installation.WaitFor(() => caption() != "");
            return caption();
        }

        public void Dispose()
        {
            // Kills the server and waits for it to exit, so the next test starts with it gone.
            Server.Kill();
            Server.WaitForExit();
        }
    }
}
