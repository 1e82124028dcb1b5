using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using eMobile;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace quaviNex.Tests
{
    // The sample installation in data/, started once as the program starts it (its device tables are static):
    // the main window runs its message loop on a thread of its own.
    static class Installation
    {
        /// <summary>
        /// Five levels up from the test binary's folder. The path ends in "/" because the program
        /// appends file names to it.
        /// </summary>
        public static readonly String DataPath =
            Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../data/"));

        public static readonly Form1 Main = Start(DataPath);

        static Form1 Start(String path)     // the window's thread must not wait on this class's initialisation
        {
            Form1 main = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread ui = new Thread(delegate ()
            {
                // The window is built on the thread that runs its message loop, so its controls
                // belong to that thread.
                main = new Form1(path);
                main.Shown += delegate { shown.Set(); };
                Application.Run(main);
            });
            ui.IsBackground = true;
            ui.Start();
            // If this fails, the static initialiser throws, and every later use of Installation
            // fails too.
            Assert.True(shown.WaitOne(20000), "the main window did not open");
            return main;
        }

        public static T OnUi<T>(Func<T> f)
        {
            // Invoke runs f on the window's thread and blocks until it returns.
            return (T)Main.Invoke(f);
        }

        // waits for the main window's timer and the status thread
        public static void WaitFor(Func<bool> done, int seconds = 10)
        {
            // Polls every 50 ms, so seconds × 20 tries. It returns silently on timeout, so callers
            // assert afterwards.
            for (int i = 0; i < seconds * 20 && !done(); i++)
                Thread.Sleep(50);
        }

        public static ComboBox Combo(String name)
        {
            return (ComboBox)Main.RE.Controls[name];
        }
    }
}
