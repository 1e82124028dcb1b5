/*
 * Reads connection settings and a view list from a "mobile" folder under a base path, hands them
 * to RalrarenTCP and RunEvent, and shows one list row per view line. A one-second timer keeps
 * queries running and rebuilds row text only when RalrarenTCP reports a change. Row i refers to
 * the same view line in DrawNames, DrawIndexes, DrawStates and DrawList. Static members reach the
 * window through MainForm, which is set at the end of construction, so calls made earlier do not
 * touch the form.
 */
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
        /// <summary>
        /// Settings.cfg lines beyond the fifth are ignored, and missing lines leave their slots
        /// empty.
        /// </summary>
        String[] Settings = { "", "", "", "", "" };   // LAN server, LAN port, WAN server, WAN port, External Manager name
        RalrarenTCP Tcp = new RalrarenTCP();
        public RunEvent RE;

        String[] DrawNames = new String[0];   // mobile\view.txt: "Device - Signal" a line
        int[][] DrawIndexes;                  // RalrarenTCP.GetStatusIndexes: device index, kind, number
        bool[] DrawStates;

        private System.Windows.Forms.MainMenu mainMenu1 = new System.Windows.Forms.MainMenu();
        private System.Windows.Forms.MenuItem RunEventM = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem StatusM = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem InternetM = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.ListBox DrawList = new System.Windows.Forms.ListBox();
        private System.Windows.Forms.Timer QueryTimer = new System.Windows.Forms.Timer();

        [STAThread]
        static void Main(string[] args)
        {
            // The base path is the first argument made absolute, or else the program folder. A
            // trailing separator is added so that concatenations like path +
            // "mobile\\settings.cfg" form valid paths.
            String path = args.Length > 0 ? Path.GetFullPath(args[0]) : AppDomain.CurrentDomain.BaseDirectory;
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                path += Path.DirectorySeparatorChar;
            Application.Run(new Form1(path));
            Environment.Exit(0);   // the status thread may still wait on its connection
        }

        public Form1(String Path)
        {
            path = Path;
            if (File.Exists(path + "mobile\\settings.cfg"))
            {
                String[] lines = File.ReadAllLines(path + "mobile\\settings.cfg", enc);
                // A three-line file fills the LAN server, LAN port and WAN server slots, and
                // leaves the WAN port and External Manager name empty.
                Array.Copy(lines, Settings, Math.Min(lines.Length, Settings.Length));
            }
            ExternalName = Settings[4];
            RalrarenTCP.InitHashTable(new int[9]);
            Tcp.AllDevsStatus(path, enc, Settings[0], Settings[1], Settings[2], Settings[3]);
            Tcp.AllDevsTCPStatus(path, enc, Settings[0], Settings[1], Settings[2], Settings[3]);
            RE = new RunEvent(path, enc, new String[] { "RunEvent", "Device", "Event", "Now", "Calendar", "Multiple",
                "Day Of Week/Year/Month/Day/Hour/Min", "Calendar", "Run Event", "Run Event And Hide" });

            if (File.Exists(path + "mobile\\view.txt"))
                DrawNames = File.ReadAllLines(path + "mobile\\view.txt", enc);
            // These arrays are sized from DrawNames, so without view.txt they are all empty and
            // the tick loop does nothing.
            DrawIndexes = new int[DrawNames.Length][];
            DrawStates = new bool[DrawNames.Length];
            for (int i = 0; i < DrawNames.Length; i++)
            {
                DrawIndexes[i] = Tcp.GetStatusIndexes(DrawNames[i]);
                DrawList.Items.Add(DrawNames[i]);
            }

            RunEventM.Text = "Run Event";
            RunEventM.Click += new System.EventHandler(this.RunEventM_Click);
            StatusM.Text = "Status";
            StatusM.Click += new System.EventHandler(this.StatusM_Click);
            InternetM.Text = "Internet";
            InternetM.Click += new System.EventHandler(this.InternetM_Click);
            mainMenu1.MenuItems.AddRange(new MenuItem[] { RunEventM, StatusM, InternetM });
            Menu = mainMenu1;
            DrawList.Name = "DrawList";
            DrawList.Dock = DockStyle.Fill;
            Controls.Add(DrawList);
            ClientSize = new System.Drawing.Size(480, 536);
            Text = Caption;
            // Until this point, SetCapt only stores the caption and ModifyDrawList returns at
            // once.
            MainForm = this;

            RalrarenTCP.InitQueries();
            QueryTimer.Interval = 1000;
            QueryTimer.Tick += new System.EventHandler(this.QueryTimer_Tick);
            QueryTimer.Enabled = true;
        }

        private void RunEventM_Click(object sender, System.EventArgs e)
        {
            // With no selection the device is empty. Otherwise it is the text before the first " -
            // ", so "Lamp - Power" gives "Lamp". A line that starts with " - " stays whole because
            // the test is > 0.
            String device = DrawList.SelectedIndex < 0 ? "" : DrawNames[DrawList.SelectedIndex];
            if (device.IndexOf(" - ") > 0)
                device = device.Substring(0, device.IndexOf(" - "));
            RE.ShowEvent(device);
        }

        private void StatusM_Click(object sender, System.EventArgs e)
        {
            // Each tick copies TCPPanelEnabled back into this check mark, so the menu follows
            // changes made elsewhere.
            StatusM.Checked = !StatusM.Checked;
            if (StatusM.Checked)
                RalrarenTCP.TCPPanelEnabled = true;
            else
                RalrarenTCP.TerminateQuery();
        }

        private void InternetM_Click(object sender, System.EventArgs e)
        {
            InternetM.Checked = !InternetM.Checked;
            RalrarenTCP.EnableInternet(InternetM.Checked, Settings[0], Settings[1], Settings[2], Settings[3]);
        }

        private void QueryTimer_Tick(object sender, System.EventArgs e)
        {
            RalrarenTCP.KeepRunQueries();
            StatusM.Checked = RalrarenTCP.TCPPanelEnabled;
            // Rows are rewritten only when the change flag is set, and the flag is cleared before
            // the rewrite.
            if (!Tcp.IsChanged())
                return;
            Tcp.ClrChanged();
            for (int i = 0; i < DrawNames.Length; i++)
            {
                // For kind 3, the row shows the text returned by Replacement for that device index
                // and number. Every other kind shows the DrawStates value, for example "Lamp -
                // Power: on".
                String line = DrawNames[i] + ": " + (DrawIndexes[i][1] == 3
                    ? RalrarenTCP.Replacement(DrawIndexes[i][0], 1, DrawIndexes[i][2])
                    : DrawStates[i] ? "on" : "off");
                // An item is replaced only when its text differs, so unchanged rows are not
                // rewritten.
                if (!line.Equals(DrawList.Items[i]))
                    DrawList.Items[i] = line;
            }
        }

        // callable from the send and status threads, and before the window exists
        public static void SetCapt(String capt)
        {
            Caption = capt;
            Form1 form = MainForm;
            if (form == null)
                return;
            // Before the handle exists, the text is set directly. After that, the change is posted
            // to the UI thread with BeginInvoke, which returns without waiting.
            if (form.IsHandleCreated)
                form.BeginInvoke(new MethodInvoker(delegate { form.Text = capt; }));
            else
                form.Text = capt;
        }

        public static void SendWiFi()
        {
            Thread send = new Thread(RalrarenTCP.SendEvent);
            // A background thread does not keep the process alive after the window closes.
            send.IsBackground = true;
            send.Start();
        }

        public static void WriteAllLine(String file, String[] lines)
        {
            File.WriteAllLines(file, lines, enc);
        }

        // kind: 1 output, 2 input, 3 sensor, 4 alarm sensor of the External Manager
        public static void ModifyDrawList(int devindex, int kind, int nr, bool state)
        {
            // Only DrawStates changes here, and the list text follows on a later tick once the
            // change flag is set. Every row whose device index, kind and number all match is
            // updated, so duplicate view lines share one state.
            Form1 form = MainForm;
            if (form == null)
                return;
            for (int i = 0; i < form.DrawNames.Length; i++)
                if (form.DrawIndexes[i][0] == devindex && form.DrawIndexes[i][1] == kind && form.DrawIndexes[i][2] == nr)
                    form.DrawStates[i] = state;
        }
    }
}
