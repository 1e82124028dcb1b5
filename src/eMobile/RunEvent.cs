/*
 * Lets the user pick a device and one of its events, choose to run it now or on a schedule, and
 * queue it for sending. The constructor stores the base path, encoding and label texts, builds the
 * controls, then Init fills the device list from a text file and prepares the date combo boxes.
 * Selecting a device makes LoadEvents read that device's event list and a parallel direct-command
 * list. Both run buttons pair the chosen event with the direct command at the same index, encode
 * the schedule into three bytes, hand it to EventsToSend and then call Form1.SendWiFi. StoreEvent
 * instead writes the event as a .run file.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.IO;


namespace eMobile 
{
	public class RunEvent : System.Windows.Forms.Form
	{

		/// <summary>
		/// Base folder; "mobile\\" and "emails\\" are appended to it directly, so it must end with
		/// a backslash.
		/// </summary>
		string path;
		/// <summary>
		/// SetLang reads indices 0 through 9, so the array given to the constructor needs at least
		/// ten entries.
		/// </summary>
		string[] RELang = new string[15];
		string Any="Any";
		/// <summary>
		/// Paired by index with Unicode, and LoadEvents loops over Asci.Length, so both arrays must
		/// stay the same length.
		/// </summary>
		char[] Asci = new char[] { 'a', 'A', 'c', 'C', 'e', 'E', 'l', 'L', 'n', 'N', 'o', 'O', 's', 'S', 'z', 'Z', 'z', 'Z' };
		/// <summary>
		/// Each letter here is replaced by the Asci letter at the same index to build a file name,
		/// e.g. "Pokój" becomes "Pokoj".
		/// </summary>
		char[] Unicode = new char[] { 'ą', 'Ą', 'ć', 'Ć', 'ę', 'Ę', 'ł', 'Ł', 'ń', 'Ń', 'ó', 'Ó', 'ś', 'Ś', 'ż', 'Ż', 'ź', 'Ź' };
		System.DateTime DT;
		System.Text.Encoding enc;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label DevNameL;
		private System.Windows.Forms.Label EventL;
		private System.Windows.Forms.ComboBox DeviceName;
		private System.Windows.Forms.ComboBox EventName;
		private System.Windows.Forms.Button RunEventB;
		private System.Windows.Forms.ComboBox YearC;
		private System.Windows.Forms.ComboBox MonthC;
		private System.Windows.Forms.ComboBox DOMC;
		private System.Windows.Forms.ComboBox DOWC;
		private System.Windows.Forms.ComboBox HourC;
		private System.Windows.Forms.ComboBox MinuteC;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button RunEventHideB;
		private System.Windows.Forms.MonthCalendar monthCalendar1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.DateTimePicker dateTimePicker1;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButton3;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Hidden list whose items line up by index with EventName; the text at the matching index
		/// is what gets queued.
		/// </summary>
		private System.Windows.Forms.ComboBox DirectEvent;
		private System.ComponentModel.IContainer components = null;


		//**************************************************************************
		public RunEvent(string Path, System.Text.Encoding Enc, string[] reLang)
		{
			RELang = reLang;
			path = Path;
			enc = Enc;
			// Must run before Init, which fills the controls created here.
			InitializeComponent();
			Init();
			EventsToSend.InitEventsToSend();
		}
		//**************************************************************************
		void LoadEvents(string devname)
		{
			// Folds accented letters to plain ones so the device name can be used as a file name.
			string Evname=devname;
			for (int f=0;f<Asci.Length;f++)
			  Evname= Evname.Replace(Unicode[f], Asci[f]);

			//   Event INI
			EventName.Items.Clear();
			// Both lists are cleared even when the files are missing, so a device without files
			// leaves them empty.
			DirectEvent.Items.Clear();
			// Reading stops at end of file or at the first empty line, so lines after a blank line
			// are ignored.
			if (File.Exists(path+"mobile\\"+Evname+".txt"))
			{
				System.IO.StreamReader myStream = new System.IO.StreamReader(path+"mobile\\"+Evname+".txt", enc);
				while (myStream.Peek()>0)
				{
					string str3 = myStream.ReadLine();
					if (str3.Length>0) EventName.Items.Add(str3);
					else break;
				}
				myStream.Close();
				if (EventName.Items.Count>0) EventName.SelectedIndex=0;
			}
			//   Direct command INI
			if (File.Exists(path+"mobile\\"+Evname+".dxt"))
			{
				// Read the same way as the event list; line N here is the command for event line
				// N.
				System.IO.StreamReader myStream = new System.IO.StreamReader(path+"mobile\\"+Evname+".dxt", enc);
				while (myStream.Peek()>0)
				{
					string str3 = myStream.ReadLine();
					if (str3.Length>0) DirectEvent.Items.Add(str3);
					else break;
				}
				myStream.Close();
				if (DirectEvent.Items.Count>0) DirectEvent.SelectedIndex=0;
			}
		}
		//**************************************************************************
		public void ShowEvent(string STR)
		{
			// Only an exact text match changes the selection; a new index fires
			// DeviceName_SelectedIndexChanged, which reloads the event lists.
			int ind=DeviceName.Items.IndexOf(STR);
			if (ind>=0) DeviceName.SelectedIndex =ind;
			Show();
		}
		//**************************************************************************
		void SetLang()
		{
			this.Text=RELang[0];
			DevNameL.Text=RELang[1];
			EventL.Text=RELang[2];
			radioButton1.Text=RELang[3];
			radioButton2.Text=RELang[4];
			radioButton3.Text=RELang[5];
			linkLabel1.Text=RELang[6];
			label5.Text=RELang[7];
			RunEventB.Text=RELang[8];
			RunEventHideB.Text=RELang[9];
		}
		//**************************************************************************
		private void RunEvent_Load(object sender, System.EventArgs e)
		{

		}
		//**************************************************************************
		void Init()
		{
			SetLang();
			int i;
			//   Devices INI
			if (File.Exists(path+"mobile\\devices.txt")) 
			{
				DeviceName.Items.Clear();
				EventName.Items.Clear();
				DirectEvent.Items.Clear();
				System.IO.StreamReader myStream = new System.IO.StreamReader(path+"mobile\\devices.txt", enc);
				while (myStream.Peek()>0)
				{
					string str3 = myStream.ReadLine();
					if (str3.Length>0) DeviceName.Items.Add(str3);
					else break;
				}
				myStream.Close();
				// Setting the index fires SelectedIndexChanged, which loads the first device's
				// events before the next two checks run.
				if (DeviceName.Items.Count>0) DeviceName.SelectedIndex=0;
				if (EventName.Items.Count>0) EventName.SelectedIndex=0;
				if (DirectEvent.Items.Count>0) DirectEvent.SelectedIndex=0;
			}
			// "Any" takes index 0 here, so index equals value: month index 3 is "3", day index 15
			// is "15", and days of week run Su=1 to Sa=7.
			YearC.Items.Add(Any);
			MonthC.Items.Add(Any);
			DOMC.Items.Add(Any);
			DOWC.Items.Add(Any);
			DT=DateTime.Now;
			// Five years, starting with the current one.
			for (i=0;i<5;i++) YearC.Items.Add((DT.Year+i).ToString());
			for (i=1;i<13;i++) MonthC.Items.Add((i).ToString());
			for (i=0;i<24;i++) HourC.Items.Add((i).ToString());
			for (i=0;i<60;i++) MinuteC.Items.Add((i).ToString());
			for (i=1;i<32;i++) DOMC.Items.Add((i).ToString());
			DOWC.Items.Add("Su");
			DOWC.Items.Add("Mo");
			DOWC.Items.Add("Tu");
			DOWC.Items.Add("We");
			DOWC.Items.Add("Th");
			DOWC.Items.Add("Fr");
			DOWC.Items.Add("Sa");
			// For hour and minute "Any" is added last (index 24 and 60), so index 0 to 23 and 0 to
			// 59 equal the hour and minute.
			HourC.Items.Add(Any);
			MinuteC.Items.Add(Any);
			// Presets the combo boxes from the picker's current value.
			dateTimePicker1_ValueChanged(null, null);
			// Checking this fires radioButton1_CheckedChanged, which hides the schedule controls.
			radioButton1.Checked=true;
		}
		//**************************************************************************
		#region Windows Forms Designer generated code
		private void DeviceName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadEvents(DeviceName.Text);
		}
		//**************************************************************************
		bool StoreEvent()
		{
			string DevName, EvName;
			if ((DeviceName.SelectedIndex<0)||(EventName.SelectedIndex<0))
			{
				MessageBox.Show("Device or Event not selected");
				return false;
			}
			DevName=DeviceName.Text;
			// Strips a trailing " - E" only when its first occurrence is exactly at the end: "Lamp
			// - E" becomes "Lamp", "Lamp - E1" is unchanged.
			if ((DevName.IndexOf(" - E")>=0)&&(DevName.IndexOf(" - E")>(DevName.Length-5))) DevName=DevName.Substring(0,DevName.IndexOf(" - E"));
			if ((DevName.IndexOf(" - P")>=0)&&(DevName.IndexOf(" - P")>(DevName.Length-5))) DevName=DevName.Substring(0,DevName.IndexOf(" - P"));
			EvName=DevName+" - "+EventName.Text.Trim();
			// The event name becomes part of a file name, so each of these characters is replaced
			// with '-'.
			EvName=EvName.Replace('<','-');
			EvName=EvName.Replace(':','-');
			EvName=EvName.Replace('>','-');
			EvName=EvName.Replace(';','-');
			string EvCode;
			EvCode=DevName+"; "+EventName.Text.Trim();
			if (radioButton1.Checked == false)
			{
				EvCode=EvCode+"; -";
				// A chosen year is written as its text; otherwise the index 0 ("Any") is written.
				// E.g. any year, month 3, day 15, any weekday, 8:30 gives "; -0-3-15-0-8-30".
				if (YearC.SelectedIndex>0) EvCode=EvCode+YearC.Text+"-";
				else EvCode=EvCode+YearC.SelectedIndex.ToString()+"-";
				EvCode=EvCode+MonthC.SelectedIndex.ToString()+"-"+DOMC.SelectedIndex.ToString()+"-"+
					DOWC.SelectedIndex.ToString()+"-"+HourC.SelectedIndex.ToString()+"-"+MinuteC.SelectedIndex.ToString();
			}
			string endstr="";
			try
			{
			while (File.Exists(path+@"emails\"+EvName+endstr+".run")) endstr=endstr+'_';
			string[] str = {EvCode+'\r'+'\n'};
			Form1.WriteAllLine(path+@"emails\"+EvName+endstr+".run",str);
			}
			catch
			{
			}
			// Exceptions from the check and write are caught above, and true is returned either
			// way.
			return true;
		}
		//**************************************************************************
 		public byte[] EncodeDateTime(int month, int dayofm, int dayofw, int hour, int min, bool RunSchedule)
		{
			// Packs combo indices into three bytes; the year is not included, and an unscheduled
			// event is all zeros.
			byte[] STR=new byte[3];
			byte bt;
			if (!RunSchedule)     // Schedule Now
			{
				STR[0]=0;               
				STR[1]=0;
				STR[2]=0;
			}
			else                  // Schedule Time
			{
				// Day of month is split: its low 2 bits go in bits 6-7 of byte 0 and the rest in
				// bits 5-7 of byte 1. E.g. month 3, day 15, weekday 0, hour 8, minute 30 gives
				// 222, 104, 24.
				bt=(byte)((dayofm&3)<<6);
				// Six bits hold minute indices 0 to 60, including "Any" at 60.
				STR[0]=(byte)(min&0x3f|bt); 
				bt=(byte)((dayofm>>2)<<5);
				// Five bits hold hour indices 0 to 24, including "Any" at 24.
				STR[1]=(byte)(hour&0x1f|bt); 
				bt=(byte)((month&0x0f)<<3);
				// Three bits hold weekday indices 0 to 7; month indices 0 to 12 fill bits 3-6.
				STR[2]=(byte)(dayofw&0x07|bt);
			}
			return STR;
		}
		//**************************************************************************
		public bool AppendEventFromRunCommand(string name, byte[] evet, byte[] Schedule)  // Run command from other program
		{
			return EventsToSend.AddEventToList(name, evet, Schedule);
		}
		//**************************************************************************
		public bool AppendEventFromRunCommand()  // Run command from this program
		{
			string EventST;
			bool FR;
			// Picks the direct command with the same index as the event, or -1 when the command
			// list is shorter.
			DirectEvent.SelectedIndex=(EventName.SelectedIndex<DirectEvent.Items.Count) ? EventName.SelectedIndex : -1;
			EventST=DeviceName.Text.Trim()+"; "+EventName.Text.Trim();
			if (radioButton1.Checked == false)
			{
				EventST=EventST+"; -";
				EventST=EventST+YearC.SelectedIndex.ToString()+"-";
				EventST=EventST+MonthC.SelectedIndex.ToString()+"-"+DOMC.SelectedIndex.ToString()+"-"+
					DOWC.SelectedIndex.ToString()+"-"+HourC.SelectedIndex.ToString()+"-"+MinuteC.SelectedIndex.ToString();
			}
			// Calendar and Multiple modes both count as scheduled; in Calendar mode the combo
			// indices come from the picker.
			FR=EventsToSend.AddEventToList(DeviceName.Text+" - "+EventName.Text,
				DirectEvent.Text, 
				EncodeDateTime(MonthC.SelectedIndex, DOMC.SelectedIndex, DOWC.SelectedIndex, HourC.SelectedIndex, MinuteC.SelectedIndex, radioButton1.Checked == false));
			return FR;
		}
		//**************************************************************************
		private void RunEventB_Click(object sender, System.EventArgs e)
		{
			AppendEventFromRunCommand();
			// The event is queued before the send is started.
			Form1.SendWiFi();
		}
		
		private void RunEventHideB_Click(object sender, System.EventArgs e)
		{
			AppendEventFromRunCommand();
			Form1.SendWiFi();

			Hide();
		}

		private void RunEvent_GotFocus(object sender, System.EventArgs e)
		{
			// Refreshes the stored time whenever the form gains focus.
			DT=DateTime.Now;
		}

		private void linkLabel1_Click(object sender, System.EventArgs e)
		{
			if (dateTimePicker1.Visible) dateTimePicker1.Hide();
			else dateTimePicker1.Show();
		}

		private void MonCal_DateChanged(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
		}

		private void dateTimePicker1_ValueChanged(object sender, System.EventArgs e)
		{
			// Selects the item whose text matches each part of the picker value, e.g. day 15
			// selects index 15; a value not in the list gives -1.
			DOMC.SelectedIndex    = DOMC.Items.IndexOf(dateTimePicker1.Value.Day.ToString());
			YearC.SelectedIndex   = YearC.Items.IndexOf(dateTimePicker1.Value.Year.ToString());
			MonthC.SelectedIndex  = MonthC.Items.IndexOf(dateTimePicker1.Value.Month.ToString());
			HourC.SelectedIndex   = HourC.Items.IndexOf(dateTimePicker1.Value.Hour.ToString());
			MinuteC.SelectedIndex = MinuteC.Items.IndexOf(dateTimePicker1.Value.Minute.ToString());
			// Weekday is reset to "Any", since a calendar date fixes the day itself.
			DOWC.SelectedIndex=0;
		}

		private void radioButton2_CheckedChanged(object sender, System.EventArgs e)
		{
			dateTimePicker1.Update();
			dateTimePicker1.Show();
			DOMC.Hide();
			DOWC.Hide();
			YearC.Hide();
			MonthC.Hide();
			MinuteC.Hide();
			HourC.Hide();
			label5.Show();
			linkLabel1.Hide();
		}

		private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
		{
			dateTimePicker1.Hide();
			DOMC.Hide();
			DOWC.Hide();
			YearC.Hide();
			MonthC.Hide();
			MinuteC.Hide();
			HourC.Hide();
			label5.Hide();
			linkLabel1.Hide();
		}

		private void radioButton3_CheckedChanged(object sender, System.EventArgs e)
		{
			dateTimePicker1.Hide();
			DOMC.Show();
			DOWC.Show();
			YearC.Show();
			MonthC.Show();
			MinuteC.Show();
			HourC.Show();
			label5.Hide();
			linkLabel1.Show();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Hides the form without queuing anything.
			this.Hide();
		}

		private void RunEvent_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up)
			{
			}
			if (e.KeyCode == Keys.Down)
			{
			}
			if (e.KeyCode == Keys.Left)
			{
			}
			if (e.KeyCode == Keys.Right)
			{
			}
			if (e.KeyCode == Keys.Enter)
			{
			}
		}

		private void DevNameL_ParentChanged(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		/// <summary>
		/// Builds the controls; the schedule combos, picker, calendar label, link and DirectEvent
		/// start hidden, and KeyPreview sends key presses to the form first.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.DevNameL = new System.Windows.Forms.Label();
			this.EventL = new System.Windows.Forms.Label();
			this.DeviceName = new System.Windows.Forms.ComboBox();
			this.EventName = new System.Windows.Forms.ComboBox();
			this.RunEventB = new System.Windows.Forms.Button();
			this.YearC = new System.Windows.Forms.ComboBox();
			this.MonthC = new System.Windows.Forms.ComboBox();
			this.DOMC = new System.Windows.Forms.ComboBox();
			this.DOWC = new System.Windows.Forms.ComboBox();
			this.HourC = new System.Windows.Forms.ComboBox();
			this.MinuteC = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.RunEventHideB = new System.Windows.Forms.Button();
			this.monthCalendar1 = new System.Windows.Forms.MonthCalendar();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.button1 = new System.Windows.Forms.Button();
			this.DirectEvent = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// DevNameL
			// 
			this.DevNameL.Location = new System.Drawing.Point(3, 0);
			this.DevNameL.Name = "DevNameL";
			this.DevNameL.Size = new System.Drawing.Size(404, 40);
			this.DevNameL.Text = "Device";
			this.DevNameL.ParentChanged += new System.EventHandler(this.DevNameL_ParentChanged);
			// 
			// EventL
			// 
			this.EventL.Location = new System.Drawing.Point(3, 73);
			this.EventL.Name = "EventL";
			this.EventL.Size = new System.Drawing.Size(454, 38);
			this.EventL.Text = "Event";
			// 
			// DeviceName
			// 
			this.DeviceName.Location = new System.Drawing.Point(6, 29);
			this.DeviceName.Name = "DeviceName";
			this.DeviceName.Size = new System.Drawing.Size(468, 41);
			this.DeviceName.TabIndex = 2;
			this.DeviceName.SelectedIndexChanged += new System.EventHandler(this.DeviceName_SelectedIndexChanged);
			// 
			// EventName
			// 
			this.EventName.Location = new System.Drawing.Point(6, 100);
			this.EventName.Name = "EventName";
			this.EventName.Size = new System.Drawing.Size(468, 41);
			this.EventName.TabIndex = 3;
			// 
			// RunEventB
			// 
			this.RunEventB.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.RunEventB.Location = new System.Drawing.Point(6, 284);
			this.RunEventB.Name = "RunEventB";
			this.RunEventB.Size = new System.Drawing.Size(241, 40);
			this.RunEventB.TabIndex = 4;
			this.RunEventB.Text = "Run Event";
			this.RunEventB.Click += new System.EventHandler(this.RunEventB_Click);
			// 
			// YearC
			// 
			this.YearC.Location = new System.Drawing.Point(83, 237);
			this.YearC.Name = "YearC";
			this.YearC.Size = new System.Drawing.Size(89, 41);
			this.YearC.TabIndex = 8;
			this.YearC.Visible = false;
			// 
			// MonthC
			// 
			this.MonthC.Location = new System.Drawing.Point(172, 237);
			this.MonthC.Name = "MonthC";
			this.MonthC.Size = new System.Drawing.Size(77, 41);
			this.MonthC.TabIndex = 9;
			this.MonthC.Visible = false;
			// 
			// DOMC
			// 
			this.DOMC.Location = new System.Drawing.Point(249, 237);
			this.DOMC.Name = "DOMC";
			this.DOMC.Size = new System.Drawing.Size(77, 41);
			this.DOMC.TabIndex = 10;
			this.DOMC.Visible = false;
			// 
			// DOWC
			// 
			this.DOWC.Location = new System.Drawing.Point(6, 237);
			this.DOWC.Name = "DOWC";
			this.DOWC.Size = new System.Drawing.Size(77, 41);
			this.DOWC.TabIndex = 11;
			this.DOWC.Visible = false;
			// 
			// HourC
			// 
			this.HourC.Location = new System.Drawing.Point(326, 237);
			this.HourC.Name = "HourC";
			this.HourC.Size = new System.Drawing.Size(77, 41);
			this.HourC.TabIndex = 12;
			this.HourC.Visible = false;
			// 
			// MinuteC
			// 
			this.MinuteC.Location = new System.Drawing.Point(403, 237);
			this.MinuteC.Name = "MinuteC";
			this.MinuteC.Size = new System.Drawing.Size(77, 41);
			this.MinuteC.TabIndex = 13;
			this.MinuteC.Visible = false;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(2, 238);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(108, 40);
			this.label5.Text = "Calendar";
			this.label5.Visible = false;
			// 
			// RunEventHideB
			// 
			this.RunEventHideB.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.RunEventHideB.Location = new System.Drawing.Point(6, 330);
			this.RunEventHideB.Name = "RunEventHideB";
			this.RunEventHideB.Size = new System.Drawing.Size(468, 40);
			this.RunEventHideB.TabIndex = 20;
			this.RunEventHideB.Text = "Run Event And Hide";
			this.RunEventHideB.Click += new System.EventHandler(this.RunEventHideB_Click);
			// 
			// monthCalendar1
			// 
			this.monthCalendar1.FirstDayOfWeek = System.Windows.Forms.Day.Sunday;
			this.monthCalendar1.Location = new System.Drawing.Point(0, 0);
			this.monthCalendar1.MaxDate = new System.DateTime(2108, 12, 31, 0, 0, 0, 0);
			this.monthCalendar1.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.monthCalendar1.Name = "monthCalendar1";
			this.monthCalendar1.Size = new System.Drawing.Size(312, 298);
			this.monthCalendar1.TabIndex = 0;
			// 
			// linkLabel1
			// 
			this.linkLabel1.Location = new System.Drawing.Point(-4, 195);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(464, 35);
			this.linkLabel1.TabIndex = 29;
			this.linkLabel1.Text = "Day Of Week/Year/Month/Day/Hour/Min";
			this.linkLabel1.Visible = false;
			this.linkLabel1.Click += new System.EventHandler(this.linkLabel1_Click);
			// 
			// dateTimePicker1
			// 
			this.dateTimePicker1.CustomFormat = "yyyy-MMMM-dd  HH:mm";
			this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePicker1.Location = new System.Drawing.Point(118, 238);
			this.dateTimePicker1.MaxDate = new System.DateTime(2100, 12, 31, 0, 0, 0, 0);
			this.dateTimePicker1.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.dateTimePicker1.Name = "dateTimePicker1";
			this.dateTimePicker1.Size = new System.Drawing.Size(355, 36);
			this.dateTimePicker1.TabIndex = 30;
			this.dateTimePicker1.Visible = false;
			this.dateTimePicker1.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
			// 
			// radioButton1
			// 
			this.radioButton1.Location = new System.Drawing.Point(6, 147);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(139, 40);
			this.radioButton1.TabIndex = 31;
			this.radioButton1.Text = "Now";
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// radioButton2
			// 
			this.radioButton2.Location = new System.Drawing.Point(140, 147);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(167, 40);
			this.radioButton2.TabIndex = 32;
			this.radioButton2.Text = "Calendar";
			this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// radioButton3
			// 
			this.radioButton3.Location = new System.Drawing.Point(301, 147);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new System.Drawing.Size(175, 40);
			this.radioButton3.TabIndex = 33;
			this.radioButton3.Text = "Multiple";
			this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(264, 284);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(210, 40);
			this.button1.TabIndex = 37;
			this.button1.Text = "Hide";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// DirectEvent
			// 
			this.DirectEvent.Location = new System.Drawing.Point(6, 376);
			this.DirectEvent.Name = "DirectEvent";
			this.DirectEvent.Size = new System.Drawing.Size(467, 41);
			this.DirectEvent.TabIndex = 41;
			this.DirectEvent.Visible = false;
			// 
			// RunEvent
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(480, 536);
			this.ControlBox = false;
			this.Controls.Add(this.DirectEvent);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.radioButton3);
			this.Controls.Add(this.radioButton2);
			this.Controls.Add(this.radioButton1);
			this.Controls.Add(this.dateTimePicker1);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.RunEventHideB);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.MinuteC);
			this.Controls.Add(this.HourC);
			this.Controls.Add(this.DOWC);
			this.Controls.Add(this.DOMC);
			this.Controls.Add(this.MonthC);
			this.Controls.Add(this.YearC);
			this.Controls.Add(this.RunEventB);
			this.Controls.Add(this.EventName);
			this.Controls.Add(this.DeviceName);
			this.Controls.Add(this.EventL);
			this.Controls.Add(this.DevNameL);
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(0, 52);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "RunEvent";
			this.Text = "RunEvent";
			this.Load += new System.EventHandler(this.RunEvent_Load);
			this.GotFocus += new System.EventHandler(this.RunEvent_GotFocus);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RunEvent_KeyDown);
			this.ResumeLayout(false);

		}
	}

	public class EventToSend
	{
		public string EventName;
		public string EventST;
		/// <summary>
		/// Each instance starts with its own ten-byte buffer.
		/// </summary>
		public byte[] Event=new byte[10];
		public bool QuedLocaly;
		public bool StoredToFile;
		public string DeviceName;
	}
}
