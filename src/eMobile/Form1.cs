using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace eMobile
{
    public class Form1 : System.Windows.Forms.Form
    {
        public static Encoding enc = Encoding.Default;
        public static String ExternalName = "";

        static Form1 MainForm;
        static String Caption = "quaviNex";

        String path;
        String[] Settings = { "", "", "", "", "" };   // LAN server, LAN port, WAN server, WAN port, External Manager name
        RalrarenTCP Tcp = new RalrarenTCP();
        public RunEvent RE;

        private System.Windows.Forms.MainMenu mainMenu1 = new System.Windows.Forms.MainMenu();
        private System.Windows.Forms.MenuItem RunEventM = new System.Windows.Forms.MenuItem();

        [STAThread]
        static void Main(string[] args)
        {
            String path = args.Length > 0 ? Path.GetFullPath(args[0]) : AppDomain.CurrentDomain.BaseDirectory;
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                path += Path.DirectorySeparatorChar;
            Application.Run(new Form1(path));
        }

        public Form1(String Path)
        {
            path = Path;
            if (File.Exists(path + "mobile\\settings.cfg"))
            {
                String[] lines = File.ReadAllLines(path + "mobile\\settings.cfg", enc);
                Array.Copy(lines, Settings, Math.Min(lines.Length, Settings.Length));
            }
            ExternalName = Settings[4];
            RalrarenTCP.InitHashTable(new int[9]);
            Tcp.AllDevsStatus(path, enc, Settings[0], Settings[1], Settings[2], Settings[3]);
            Tcp.AllDevsTCPStatus(path, enc, Settings[0], Settings[1], Settings[2], Settings[3]);
            RE = new RunEvent(path, enc, new String[] { "RunEvent", "Device", "Event", "Now", "Calendar", "Multiple",
                "Day Of Week/Year/Month/Day/Hour/Min", "Calendar", "Run Event", "Run Event And Hide" });

            RunEventM.Text = "Run Event";
            RunEventM.Click += new System.EventHandler(this.RunEventM_Click);
            mainMenu1.MenuItems.Add(RunEventM);
            Menu = mainMenu1;
            ClientSize = new System.Drawing.Size(480, 536);
            Text = Caption;
            MainForm = this;
        }

        private void RunEventM_Click(object sender, System.EventArgs e)
        {
            RE.ShowEvent("");
        }

        // callable from the send and status threads, and before the window exists
        public static void SetCapt(String capt)
        {
            Caption = capt;
            Form1 form = MainForm;
            if (form == null)
                return;
            if (form.IsHandleCreated)
                form.BeginInvoke(new MethodInvoker(delegate { form.Text = capt; }));
            else
                form.Text = capt;
        }

        public static void SendWiFi()
        {
            Thread send = new Thread(RalrarenTCP.SendEvent);
            send.IsBackground = true;
            send.Start();
        }

        public static void WriteAllLine(String file, String[] lines)
        {
            File.WriteAllLines(file, lines, enc);
        }

        public static void ModifyDrawList(int devindex, int kind, int nr, bool state)
        {
        }
    }
}
