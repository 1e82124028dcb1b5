/*
 * Keeps a static registry of device status objects loaded from configuration files and talks to a
 * status server over TCP, either to upload buffered events or to stream status records back into
 * those devices. Every field is static, so all instances and the background query thread share one
 * set of state. AllDevsStatus, AllDevsTCPStatus or EnableInternet must store the server addresses,
 * and InitHashTable must fill HashTable, before SendEvent or SendQueryInit connect, because both
 * resolve that address and answer the server's six-byte challenge through MakeChalangeResponse.
 * Received records go through QueryReceived into the matching device, which raises Changed and
 * AdcChanged for the UI to poll. KeepRunQueries is meant to be called repeatedly and steps a small
 * state machine that starts, watches and tears down the thread running SendQueryInit.
 */
using System;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace eMobile
{
  /// <summary>
  /// Instance methods such as IsChanged and GetStatusIndexes read and write the same static fields
  /// as the static methods, so every instance sees one shared device list and one shared set of
  /// flags.
  /// </summary>
  public class RalrarenTCP
    {

		/// <summary>
		/// Loaded into WiFiSendTimeOut when SendEvent starts; DecWiFiTimeOut counts it down and a
		/// successful upload clears it to zero.
		/// </summary>
		private const int WiFiSENDTIMEOUT         = 3;

        public const int CLIENT_BSD_CONNECT  = 3;
        public const int CLIENT_BSD_RECEIVE_CHALANGE  = 4;
        public const int CLIENT_BSD_RECEIVE_PROMPT  = 5;
        public const int CLIENT_BSD_RECEIVE_PROMPT_AFTER_SIZE  = 6;
        public const int CLIENT_BSD_RECEIVE_COMPLETE_AFTER_DATA  = 7;
        public const int CLIENT_BSD_OPERATION  = 8;
        public const int CLIENT_BSD_CLOSE  = 9;
        public const int CLIENT_BSD_DONE  = 10;
        public const int CLIENT_BSD_REPORT  = 11;
        public const int CLIENT_BSD_REPORT_END  = 12;

        /// <summary>
        /// AppendEvent copies exactly this many bytes for each event it accepts.
        /// </summary>
        private const int EVENT_SIZE = 10;
		private const int MAX_SIZE_OF_RALRAREN_DEVS = 16;
		private const int MAX_SIZE_OF_RALRAREN_DEVS_TCP = 16;
		/// <summary>
		/// AppendEvent accepts an event only while the total stays below this, so at most 24 events
		/// fit: at EventSize 240, 240 + 10 = 250 is not below 250 and the event is refused.
		/// </summary>
		private const int EventLengtMax = 250;

        /// <summary>
        /// Raised by QueryReceived when a device reports an ADC change and stays set until
        /// IsAdcChanged consumes it together with OnlyTheFirst.
        /// </summary>
        public static bool AdcChanged;
        private static String WIFITCPLocalServer;
        private static String WIFITCPLocalPort;
        private static RunEvent RE;
        /// <summary>
        /// Shared static loop counter used by GetStatusIndexes, AllDevsStatus and AllDevsTCPStatus;
        /// methods that declare their own local i shadow it.
        /// </summary>
        private static int i;

        /// <summary>
        /// Background thread running SendQueryInit; only KeepRunQueries creates, joins and aborts
        /// it.
        /// </summary>
        private static Thread RunQuery = null;
        public static int QueryOffset = 2;
        /// <summary>
        /// Gate for the query thread: KeepRunQueries starts it only while this is true and
        /// SendQueryInit returns at once when it is false. TerminateQuery, a failed SendQueryInit
        /// and teardown state 10 all clear it.
        /// </summary>
        public static bool TCPPanelEnabled = false;
        private static String WANTCPRemoteServer = "";
        private static String WANTCPRemotePort = "";
        public static bool EnabledWan = false;
        public static String statustemp = "";
        /// <summary>
        /// Raised by InitQueries and by QueryReceived when device slot 0 matches; OnlyFirst and
        /// IsAdcChanged read it and clear it.
        /// </summary>
        public static bool OnlyTheFirst = false;
        /// <summary>
        /// Outgoing event bytes, filled by AppendEvent or BufferEvents; SendEvent sends the first
        /// EventSize bytes.
        /// </summary>
        private static byte[] EventList = new byte[256];
        private static int EventSize = 0;
        /// <summary>
        /// Chosen by SetMode and read by SendEvent after an acknowledged upload: 0 sends a zero
        /// byte and closes, 1 sends 1 and keeps the connection open to read status records, any
        /// other value sends nothing more.
        /// </summary>
        private static Byte ClientOpts = 0;
        private static int WiFiSendTimeOut = 0;
        /// <summary>
        /// Holds one received status record; QueryReceived takes bytes 0 and 1 as the device
        /// address. The record length arrives as a single byte, so at most 255 bytes are written.
        /// </summary>
        private static byte[] QueryBuff = new byte[1024];
        /// <summary>
        /// Outcome of SendEvent: 0 while running, 2 while reading status records after the upload,
        /// 1 on success, -1 on failure.
        /// </summary>
        private static int Status = 0;
        /// <summary>
        /// Progress of SendQueryInit: 0 while connecting, 2 once the status stream is running, -1
        /// after it ends or fails. KeepRunQueries state 4 stops the thread when this drops below 2.
        /// </summary>
        public static int QueryStatus = 0;
        /// <summary>
        /// Starts true so the first IsChanged poll reports a change; set again whenever device
        /// content changes and cleared only by ClrChanged.
        /// </summary>
        private static bool Changed = true;
        /// <summary>
        /// Step counter for SendEvent, raised once per protocol step and set to 100 when the
        /// attempt ends.
        /// </summary>
        public static int ProgressIndicator = 0;
        /// <summary>
        /// Step counter for SendQueryInit, raised per handshake step and set to 100 when the
        /// connection ends.
        /// </summary>
        public static int QueryProgressIndicator = 0;
        /// <summary>
        /// Challenge key; InitHashTable fills entries 0 to 8 and MakeChalangeResponse reads them.
        /// </summary>
        private static int[] HashTable = new int[15];
        /// <summary>
        /// Cooperative stop flag for SendEvent, checked between protocol steps; SendEvent also sets
        /// it after a successful upload.
        /// </summary>
        public static bool TerminateSend = false;
        /// <summary>
        /// Cooperative stop flag for SendQueryInit, checked between protocol steps and on each pass
        /// of its read loop.
        /// </summary>
        public static bool QueryTerminateSend = false;
        /// <summary>
        /// Set after a device file is read; InitQueries acts only while it is set and clears it, so
        /// it runs once per load.
        /// </summary>
        public static bool RalrarenDevicesInitiated = false;
        public static int BSDClientState = 0;
        /// <summary>
        /// Challenge answer at indices 6 to 13, matching the positions these bytes take in the
        /// reply buffer.
        /// </summary>
        private static int[] RESP = new int[20];
        /// <summary>
        /// The six challenge bytes read from the server, input to MakeChalangeResponse.
        /// </summary>
        private static int[] response = new int[20];
        /// <summary>
        /// Devices from devices.txt, filled from slot 0 without gaps; RM_COUNT counts them and
        /// GetStatusIndexes stops at the first null slot.
        /// </summary>
        private static StatusRalraren[] EhDev = new StatusRalraren[MAX_SIZE_OF_RALRAREN_DEVS];
        /// <summary>
        /// Devices from tcpdevices.cfg, counted by TCP_COUNT.
        /// </summary>
        private static StatusCommManager[] EhDevTCP = new StatusCommManager[MAX_SIZE_OF_RALRAREN_DEVS_TCP];
        private static int RM_COUNT = 0;
        private static int TCP_COUNT = 0;
        /// <summary>
        /// Current state, 0 to 10, of the KeepRunQueries state machine.
        /// </summary>
        private static int QueryRunnerStatus = 0;

        /// <summary>
        /// One-shot check: returns true the first time after OnlyTheFirst was raised and clears it,
        /// so the next call returns false.
        /// </summary>
        public bool OnlyFirst()
        {
            if (RalrarenTCP.OnlyTheFirst)
            {
                RalrarenTCP.OnlyTheFirst = false;

                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// Fires only when both flags are set and then clears both; if AdcChanged is set without
        /// OnlyTheFirst, it stays pending for a later call.
        /// </summary>
        public bool IsAdcChanged()
        {
            if (AdcChanged && OnlyTheFirst)
            {

                RalrarenTCP.OnlyTheFirst = false;
                AdcChanged = false;
                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// Returns a byte count, not an event count: after two AppendEvent calls it returns 20.
        /// </summary>
        public static int GetEventsCount()
        {
            return EventSize;
        }


        /// <summary>
        /// opts picks the value set of device devindex: 0 absolute values, 1 temperatures, 2 light
        /// values, 3 percentages, each sensor nr formatted with ToString. For example
        /// Replacement(2, 1, 5) returns the text of EhDev[2].SensorTemps[5]; an index at or above
        /// 16 or opts above 3 returns an empty string.
        /// </summary>
        public static string Replacement(int devindex, int opts, int nr)
        {

            if (devindex >= MAX_SIZE_OF_RALRAREN_DEVS)
                return "";
            if (opts > 3)
                return "";
            if (nr >= MAX_SIZE_OF_RALRAREN_DEVS)
                return "";

            switch (opts)
            {
                case 0:
                    return EhDev[devindex].SensorABSValues[nr].ToString();
                case 1:
                    return EhDev[devindex].SensorTemps[nr].ToString();
                case 2:
                    return EhDev[devindex].SensorLights[nr].ToString();
                case 3:
                    return EhDev[devindex].SensorPercents[nr].ToString();

                case 4:
                    return EhDev[devindex].SensorPercents[nr].ToString();
            }
            return "";
        }

        /// <summary>
        /// Resets each loaded device by passing a null record with the second argument true to
        /// WriteCheckIfChangedAndCpy, and raises OnlyTheFirst and Changed so the UI redraws
        /// everything.
        /// </summary>
        public static void InitQueries()
        {
            int i = 0;
            if (!RalrarenDevicesInitiated)
                return;
            // Cleared before the work so that later calls return early until another device file
            // is loaded.
            RalrarenDevicesInitiated = false;

            OnlyTheFirst = true;
	        for(i=0;i<RM_COUNT;i++)
	            {

                    if(EhDev[i] != null)
			        if(EhDev[i].WriteCheckIfChangedAndCpy(null,true))
				        Changed = true;
	            }
	            // Changed is forced true whatever the devices reported, so a reset always triggers
	            // a redraw.
	            Changed = true;

        }

		/// <summary>
		/// Counts down and stops at zero: after SendEvent loads 3, successive calls return 2, 1, 0,
		/// 0.
		/// </summary>
		public static int DecWiFiTimeOut()
        {
            if (WiFiSendTimeOut > 0)
                WiFiSendTimeOut--;

            return WiFiSendTimeOut;
        }

		        /// <summary>
		        /// Finds the first loaded device whose address equals QueryBuff[0] and
		        /// QueryBuff[1], copies the record into it and returns its slot, or -1 if none of
		        /// the first RM_COUNT devices match.
		        /// </summary>
		        public static int QueryReceived()
		        {
			        int i=0;
            for(i=0;i<RM_COUNT;i++)
				        {
                    if(EhDev[i].isAddress(QueryBuff[0],QueryBuff[1]))
					        {
                        if(i == 0)      //because the query is for all
                            OnlyTheFirst = true;

                        if (EhDev[i].WriteCheckIfChangedAndCpy(QueryBuff, false))
						        {
                            Changed = true;
                        }
                        // AdcChanged stays set until IsAdcChanged consumes it, so changes from
                        // several records collapse into one notification.
                        if (EhDev[i].ChkIsAdcChanged())
                            AdcChanged = true;
                        return i;
					        }
				        }
				        return -1;
		        }

        public bool IsChanged()
        {
            return Changed;
        }

        public void ClrChanged()
        {

            Changed = false;
        }

        /// <summary>
        /// Splits "device - options" and returns five entries: slot, two option indexes, address
        /// high and address low byte, or 255 in every entry when the device is not found. For
        /// "Alarm - Door" the separator sits at 5, options is Substring(8, 12 - 5 - 3) = "Door",
        /// device becomes Form1.ExternalName and GetOptsIndex("Door", 1) supplies the two option
        /// indexes.
        /// </summary>
        public int[] GetStatusIndexes(String devicename)
        {
	        String device;
            String options ="";
            int[] status = new int[5];
			int[] opts;
            int tmp = 0;
            
            opts = new int[2];
            // IndexOf must be above 0, so a name that begins with " - " is taken whole as the
            // device name.
            if(devicename.IndexOf(" - ") > 0)
                {
		            device=devicename.Substring(0,(devicename.IndexOf(" - ")));
		            options=devicename.Substring((devicename.IndexOf(" - ")+3),(devicename.Length)-device.Length-3);
	            } else 
	            { 
		            device=devicename;
	            }

	            // The three keywords all map to Form1.ExternalName and select the status kind
	            // passed to GetOptsIndex; any other name keeps kind 0.
	            if(device.CompareTo("Alarm")==0)
	            {
		            device=Form1.ExternalName;
                    tmp = 1;    //alarm status
	            }

	            if(device.CompareTo("Active")==0)
	            {
		            device=Form1.ExternalName;
                    tmp = 0;    //active status
	            }

	            if(device.CompareTo("Warning")==0)
	            {
                    tmp = 2;    //sys status
		            device=Form1.ExternalName;
	            }
	            // Slots are filled without gaps, so the first null slot ends the search.
	            for (i=0;i<MAX_SIZE_OF_RALRAREN_DEVS;i++)
	            {
		            if(EhDev[i]!=null)
		            {
			            if(EhDev[i].IsDeviceName(device))
			            {
				            if(options.Length>0)
				                opts=EhDev[i].GetOptsIndex(options,tmp); 
				            else
                            {
					            // 255 marks an option index as not given.
					            opts[0]=255;
					            opts[1]=255;
				            }
				            status[0]=i;
				            status[1]=opts[0];
				            status[2]=opts[1];
				            status[3]=EhDev[i].DevAdrH;
				            status[4]=EhDev[i].DevAdrL;
				            return status;
			            }
		            }
		            else
		            {
			            break;
		            }
	            }
	            status[0]=255;
	            status[1]=255;
	            status[2]=255;
	            status[3]=255;
	            status[4]=255;

              return status;
        }

        /// <summary>
        /// Stores the four server addresses, then reads devices.txt under path, which must end with
        /// a separator because the file name is appended directly. The first two lines are headers;
        /// each later line names a device loaded from devs\&lt;name&gt;.dev, for up to 16 devices,
        /// and loading stops at an empty line or at end of file.
        /// </summary>
        public void AllDevsStatus(String path, System.Text.Encoding enc, String TCPLocalServer, String TCPLocalPort, String TCPRemoteServer, String TCPRemotePort)
        {
			        String St;
			
			        WIFITCPLocalServer = TCPLocalServer;
			        WIFITCPLocalPort   = TCPLocalPort;
			        WANTCPRemoteServer = TCPRemoteServer;
			        WANTCPRemotePort   = TCPRemotePort;

			        if(System.IO.File.Exists(path+"mobile\\devices.txt"))
			        {
				          try{
					
						        StreamReader file = new StreamReader(path+"mobile\\devices.txt", enc);
						        file.ReadLine();
						        file.ReadLine();

					        for(i=0;i<MAX_SIZE_OF_RALRAREN_DEVS;i++)
					            {
					                // Peek returns -1 at end of file, which ends loading.
					                if(file.Peek() > 0) 
						            {
							            St = file.ReadLine();
                                        // Skips lines containing any of the markers " - P", " -
                                        // E", " - U", " - A", " - O", " - R", " - S" or " - Z"
                                        // after at least one character; at end of stream the last
                                        // line read is kept.
                                        while (!(St.IndexOf(" - P") <= 0 && St.IndexOf(" - E") <= 0 && St.IndexOf(" - U") <= 0 && St.IndexOf(" - A") <= 0 && St.IndexOf(" - O") <= 0 && St.IndexOf(" - R") <= 0 && St.IndexOf(" - S") <= 0) || St.IndexOf(" - Z") > 0)
                                            if (!file.EndOfStream)
					                            St = file.ReadLine();
                                            else break;

							            if(St.Length > 0)
							            {
								            St = path+"devs\\"+St+".dev";
								            EhDev[i] = new StatusRalraren(St, enc);
                                            // The device learns its own slot number.
                                            EhDev[i].SetStatusIndex(i);
                                            if (EhDev[i].IsEM)
                                            {
                                                EhDev[i].ReadAlarmSensorsNames(path + "AlarmSensors.txt");
                                            }
                                            RM_COUNT++;
							            } else {
                                            break;
							            }
						            } else {
                                        break;
						            }
					            }
					            // Set only when the file was read without an exception, which
					            // allows one InitQueries run.
					            RalrarenDevicesInitiated = true;
					
				            }
				            catch(Exception e) 
				            {
					            // Any failure is only shown in a message box; devices loaded
					            // before it stay in place.
					            MessageBox.Show("error opening devname file"+e.ToString());
				            }

			        }
        }

        /// <summary>
        /// Stores both address pairs; enab picks the pair used by the next SendEvent or
        /// SendQueryInit: false the local pair, true the remote pair.
        /// </summary>
        public static void EnableInternet(bool enab, String TCPLocalServer, String TCPLocalPort, String TCPRemoteServer, String TCPRemotePort)
        {
           WIFITCPLocalServer = TCPLocalServer;
           WIFITCPLocalPort = TCPLocalPort;
           WANTCPRemoteServer = TCPRemoteServer;
           WANTCPRemotePort = TCPRemotePort;

            if(enab)
                EnabledWan = true;
            else
                 EnabledWan = false;
        }

        /// <summary>
        /// Same loading pattern as AllDevsStatus but without header lines or marker filtering: each
        /// line names mobile\tcpdevs\&lt;name&gt;.dev, for up to 16 entries. CommManager devices
        /// also read sensor names from mobile\&lt;DevAdr&gt;\names\SensorNames.txt.
        /// </summary>
        public  void AllDevsTCPStatus(String path, System.Text.Encoding enc, String TCPLocalServer, String TCPLocalPort, String TCPRemoteServer, String TCPRemotePort)
        {
            String St;


            WIFITCPLocalServer = TCPLocalServer;
            WIFITCPLocalPort = TCPLocalPort;
            WANTCPRemoteServer = TCPRemoteServer;
            WANTCPRemotePort = TCPRemotePort;

            if (System.IO.File.Exists(path + "mobile\\tcpdevices.cfg"))
            {
                try
                {

                    StreamReader file = new StreamReader(path + "mobile\\tcpdevices.cfg", enc);

                    for (i = 0; i < MAX_SIZE_OF_RALRAREN_DEVS_TCP; i++)
                    {
                        if (file.Peek() > 0)
                        {
                            St = file.ReadLine();

                            if (St.Length > 0)
                            {
                                St = path + "mobile\\tcpdevs\\" + St + ".dev";
                                EhDevTCP[i] = new StatusCommManager(St, enc);
                                EhDevTCP[i].SetStatusIndex(i);
                                if (EhDevTCP[i].IsCommManager)
                                {
                                    EhDevTCP[i].ReadAlarmSensorsNames(path + "mobile\\" + EhDevTCP[i].DevAdr +"\\names\\" + "SensorNames.txt");
                                }
                                TCP_COUNT++;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Raises the same flag as AllDevsStatus, so the next InitQueries call resets
                    // the EhDev entries.
                    RalrarenDevicesInitiated = true;

                    file.Close();
                }
                catch (Exception e)
                {
                    MessageBox.Show("error opening devname file" + e.ToString());
                }

            }
        }


        public static int GetProgress()
        {
            return RalrarenTCP.ProgressIndicator;
        }


        /// <summary>
        /// Only the length is reset; the bytes stay in EventList and get overwritten by the next
        /// append.
        /// </summary>
        public static void ClrEvents()
        {
            EventSize = 0;
        }

        public static void SetMode(Byte mode)
        {
            ClientOpts = mode;
        }


        /// <summary>
        /// Copies the first 10 bytes of events, so the caller must pass at least 10. Returns the
        /// new byte length, e.g. 10 after the first event, or 0 when the buffer is full.
        /// </summary>
        public static int AppendEvent(Byte[] events)
        {
	        int i;

	        if( (EventSize+EVENT_SIZE) < EventLengtMax)
	        {
		        for(i=0;i<EVENT_SIZE;i++)
		        {
			        EventList[EventSize++]=events[i];
		        }
		        return EventSize;
	        }
	        else
	        {
		        return 0;
	        }
        }



        /// <summary>
        /// When the first three entries of hsh are all zero the built-in table is used; otherwise
        /// hsh[0] to hsh[8] are copied, so hsh then needs at least nine entries.
        /// </summary>
        public static void InitHashTable(int[] hsh)
        {
	        if(hsh[0]==0 && hsh[1]==0 && hsh[2]==0)
	        {
		        HashTable[0]=0x55;
		        HashTable[1]=0xaa;
		        HashTable[2]=0x96;
		        HashTable[3]=0x69;
		        HashTable[4]=0x59;
		        HashTable[5]=0xa9;
		        HashTable[6]=0x6a;
		        HashTable[7]=0x95;
		        HashTable[8]=0x65;
	        } else
	        {
		        HashTable[0]=hsh[0];
		        HashTable[1]=hsh[1];
		        HashTable[2]=hsh[2];
		        HashTable[3]=hsh[3];
		        HashTable[4]=hsh[4];
		        HashTable[5]=hsh[5];
		        HashTable[6]=hsh[6];
		        HashTable[7]=hsh[7];
		        HashTable[8]=hsh[8];
	        }
        }

        /// <summary>
        /// Each of the six challenge bytes is XORed with two HashTable entries; for example with
        /// response[0] = 0x10, HashTable[8] = 0x01 and HashTable[3] = 0x02, RESP[6] becomes 0x13. A
        /// 0x0d terminator follows in RESP[12].
        /// </summary>
        static void MakeChalangeResponse()
        {

	        RESP[6] = response[0]^HashTable[8]^HashTable[3];
	        RESP[7] = response[1]^HashTable[7]^HashTable[1];
	        RESP[8] = response[2]^HashTable[6]^HashTable[2];
	        RESP[9] = response[3]^HashTable[5]^HashTable[4];
	        RESP[10] = response[4]^HashTable[1]^HashTable[6];
	        RESP[11] = response[5]^HashTable[7]^HashTable[3];
            RESP[12] = 0x0d;
            RESP[13] = 0x00;


        }

        static void PerformQuery()
        {
        }

        public static bool isTerminated()
        {
            if (RalrarenTCP.TerminateSend)
                return true;
            return false;
        }

        /// <summary>
        /// Only raises the flag; SendEvent notices it at its next check, so a Read that is already
        /// blocking continues until data arrives or the connection drops.
        /// </summary>
        public static void Terminate()
        {
            RalrarenTCP.TerminateSend = true;
        }


        /// <summary>
        /// Also clears TCPPanelEnabled, so KeepRunQueries state 4 moves on to tearing the thread
        /// down.
        /// </summary>
        public static void TerminateQuery()
        {
            RalrarenTCP.QueryTerminateSend = true;
            TCPPanelEnabled = false;
        }

        /// <summary>
        /// Convert.ToInt32 throws on a non-numeric port, which lands in the caller's outer catch,
        /// and turns a null string into 0.
        /// </summary>
        static int check_in(String stt, int defaut)
        {
            return Convert.ToInt32( stt);
        }



        /// <summary>
        /// Each call advances one state. State 0 starts the query thread once TCPPanelEnabled is
        /// set; states 1 to 3 only pass time, giving the thread three calls to reach QueryStatus 2
        /// before state 4 checks it. State 4 asks the thread to stop when the panel is disabled or
        /// QueryStatus is below 2, and the following calls lead to state 10, which joins, aborts
        /// and resets. After a failed connection state 4 moves to 5 and six more calls reach the
        /// teardown; with the panel disabled it jumps to 8 and three more calls do.
        /// </summary>
        public static void KeepRunQueries()
        {

	switch(QueryRunnerStatus)
	{
		case 0:
			if(TCPPanelEnabled)
			{
				QueryTerminateSend=false;
                // An earlier thread is stopped before its replacement starts: Join waits up to 100
                // ms, then Abort ends it.
                if (RunQuery != null)
                {
                    TerminateQuery();

                    RunQuery.Join(100);
                    RunQuery.Abort();
                    RunQuery = null;
                    
                }
                // SendQueryInit returns at once unless TCPPanelEnabled is set, which state 0 has
                // just checked.
                RunQuery = new Thread(SendQueryInit);
                RunQuery.Priority = ThreadPriority.Lowest;

                RunQuery.Start();
				QueryRunnerStatus=1;
			}
        break;

		case 1:
			QueryRunnerStatus=2;
        break;
		case 2:
			QueryRunnerStatus=3;
        break;
		case 3:
			QueryRunnerStatus=4;
        break;
		case 4:
			if(!TCPPanelEnabled)
			{
				QueryTerminateSend=true;
				QueryRunnerStatus=8;
			}
			else
			{

                // Kept at lowest priority so the stream loop yields to the UI thread.
                if (RunQuery.IsAlive) RunQuery.Priority = ThreadPriority.Lowest;
				if(QueryStatus<2)
				{
					QueryTerminateSend=true;
					QueryRunnerStatus=5;
				}
			}
        break;
		case 5:
			QueryRunnerStatus=6;
        break;
		case 6:
			QueryRunnerStatus=7;
        break;
		case 7:
			QueryRunnerStatus=8;
        break;
		case 8:
			QueryRunnerStatus=9;
        break;
		case 9:
			QueryRunnerStatus=10;
        break;
		case 10:
			if (RunQuery != null)
			{

                RunQuery.Join(100);
                RunQuery.Abort();
                RunQuery = null;
                
			}
			// Clearing the panel flag keeps state 0 from starting a new thread until something
			// enables it again.
			TCPPanelEnabled=false;
			QueryTerminateSend=true;
			QueryStatus=-1;
			QueryRunnerStatus=0;
        break;
		default:
	break;
	}
        }


        /// <summary>
        /// Runs on the RunQuery thread. Connects to the chosen server, reads a six-byte challenge,
        /// replies with 13 bytes, waits for a 0x3e prompt, sends 1 to ask for statuses and then
        /// reads length-prefixed records into QueryBuff, handing each complete one to
        /// QueryReceived. Setting QueryTerminateSend makes it send a single 0 byte and close.
        /// </summary>
        public static void SendQueryInit()
        {
            byte[] buf = new byte[16];
            int count, reads, h;
            String chSocketAddress;
            Socket oSocket = null;

            if (!TCPPanelEnabled)
                return;

            try
            {

                QueryTerminateSend = false;

                NetworkStream stream = null;
                IPEndPoint oEndpoint = null;

                if (!EnabledWan)
                {
                    chSocketAddress = WIFITCPLocalServer;
                    h = check_in(WIFITCPLocalPort, 9876);
                }
                else
                {
                    chSocketAddress = WANTCPRemoteServer;
                    h = check_in(WANTCPRemotePort, 9876);
                }



                // A literal IP address is used as is; otherwise a DNS lookup takes the first
                // address, and the resolved text is stored back so later connections skip the
                // lookup. With no address returned the host name fails to parse again and the
                // method returns with an error caption.
                try
                {
                    oEndpoint = new IPEndPoint(
                    IPAddress.Parse(chSocketAddress),
                    h
                        );
                }
                catch (Exception e2)
                {
                    Form1.SetCapt("DNS Query: " + chSocketAddress);
                    IPHostEntry entry = Dns.GetHostEntry(chSocketAddress);
                    if (entry.AddressList.Length > 0)
                        chSocketAddress = entry.AddressList.GetValue(0).ToString();

                    try
                    {
                        oEndpoint = new IPEndPoint(
                        IPAddress.Parse(chSocketAddress),
                        h
                            );
                        if (!EnabledWan)
                            WIFITCPLocalServer = chSocketAddress;
                        else
                            WANTCPRemoteServer = chSocketAddress;
                    }
                    catch (Exception e3)
                    {
                        Form1.SetCapt("Error Lookup: " + chSocketAddress);
                        return;
                    }
                }

                // Create a TCP/IP socket.
                oSocket = new
                Socket(
                oEndpoint.AddressFamily,
                SocketType.Stream,
                ProtocolType.Tcp
                );

                // Connect the socket to the remote endpoint.

                oSocket.Connect(oEndpoint);
                if (oSocket == null)
                {
                    Form1.SetCapt("Can't Create Connection");
                }

                stream = new NetworkStream(oSocket);


                ProgressIndicator = 0;

                QueryStatus = 0;
                if (!QueryTerminateSend)
                {
                    QueryProgressIndicator++;
                    // Any read shorter than six bytes ends the attempt without a retry.
                    count = stream.Read(buf, 0, 6);

                    if (!QueryTerminateSend && count == 6)
                    {
                        QueryProgressIndicator++;
                        count = 0;

                        // C# evaluates the left index before count++ on the right, so each line
                        // copies buf[n] to response[n] for n from 0 to 5.
                        response[count] = buf[count++];
                        response[count] = buf[count++];
                        response[count] = buf[count++];
                        response[count] = buf[count++];
                        response[count] = buf[count++];
                        response[count] = buf[count++];

                        MakeChalangeResponse();

                        count = 6;
                        // buf[0..5] still hold the challenge, so the 13 bytes sent are the echoed
                        // challenge, six answer bytes and 0x0d.
                        buf[count] = (Byte)RESP[count++];
                        buf[count] = (Byte)RESP[count++];
                        buf[count] = (Byte)RESP[count++];
                        buf[count] = (Byte)RESP[count++];
                        buf[count] = (Byte)RESP[count++];
                        buf[count] = (Byte)RESP[count++];
                        buf[count++] = (Byte)0x0d;
                        buf[count++] = (Byte)0x00;


                        if (!QueryTerminateSend)
                        {
                            stream.Write(buf, 0, 13);
                            QueryProgressIndicator++;
                            count = stream.Read(buf, 0, 1);
                            // 0x3e is the server's prompt that the answer was accepted.
                            if (count == 1 && buf[0] == 0x3e)
                            {
                                QueryProgressIndicator++;
                                // The byte 1 asks the server to stream statuses, the same value
                                // SendEvent sends for ClientOpts 1.
                                buf[0] = 1;
                                if (!QueryTerminateSend)
                                {
                                    stream.Write(buf, 0, 1);
                                    QueryProgressIndicator++;

                                    if (!QueryTerminateSend)
                                    {
                                        QueryStatus = 2;
                                        //IN THIS POINT WE HAVE THE CONNECTION ESTABLISHED:
                                        // FROM NOW ON, WE HAVE TO QUERY SOMETHING
                                        while (true)
                                        {
                                            // On a stop request a single 0 byte tells the server
                                            // to end the stream before the loop exits.
                                            if (QueryTerminateSend)
                                            {
                                                buf[0] = 0;
                                                stream.Write(buf, 0, 1);
                                                break;

                                            }
                                            reads = stream.Read(buf, 0, 1);
                                            if (reads == 1)
                                            {
                                                if (QueryTerminateSend)
                                                {
                                                    break;
                                                }
                                                // One length byte precedes each record; a 0 is
                                                // followed by a second length byte, e.g. 00 05 then
                                                // five record bytes, and 00 00 or a closed stream
                                                // ends the loop.
                                                count = buf[0];
                                                if (count == 0)
                                                    count = (stream.Read(buf, 0, 1) == 1) ? buf[0] : 0;
                                                if (count == 0)
                                                {
                                                    break;
                                                }

                                                // Only a read that returns the full record reaches
                                                // QueryReceived; a read of zero or less ends the
                                                // loop.
                                                reads = stream.Read(QueryBuff, 0, count);

                                                if (reads == count)
                                                {
                                                    QueryReceived();
                                                }
                                                else if (reads <= 0)
                                                {
                                                    break;
                                                }
                                            }
                                            else if (reads <= 0)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    stream.Flush();
                                    stream.Close();
                                    stream = null;
                                    QueryProgressIndicator = 100;

                                    oSocket.Close();
                                    oSocket = null;
                                    QueryStatus = 1;
                                }
                            }
                        }
                    }
                }



                // Every path that reaches here, including a finished stream, leaves QueryStatus at
                // -1.
                QueryProgressIndicator = 100;

                QueryStatus = -1;


                if (stream != null)
                    stream.Close();
                stream = null;

                if (oSocket != null)
                    oSocket.Close();
                oSocket = null;
                return;


            }
            catch (Exception ex)
            {
                // Any exception, such as a refused connection, an unknown host or a bad port,
                // disables the panel, marks QueryStatus -1 and shows the message.
                TCPPanelEnabled = false;
                QueryStatus = -1;
                if (oSocket != null)
                    oSocket.Close();
                oSocket = null;
                Form1.SetCapt("error : "+ex.Message);


            }


        }

        /// <summary>
        /// The first byte of the packet from EventsToSend is its length and the rest is copied to
        /// EventList; for e = {20, ...} bytes e[1] to e[20] are copied. This replaces anything
        /// AppendEvent put there.
        /// </summary>
        public static void BufferEvents()
        {
            byte[] e = EventsToSend.AppendEventToWiFiSubmit();
            EventSize = e[0];
            for (int i = 0; i < EventSize; i++)
                EventList[i] = e[i + 1];

        }


        /// <summary>
        /// Uploads buffered events. Uses the same address choice and challenge handshake as
        /// SendQueryInit, then sends a length byte and the EventList bytes and expects 0x2b; only
        /// on that reply is the event removed from the EventsToSend queue. ClientOpts then decides
        /// whether the connection closes or stays open to read status records. Only the
        /// acknowledged path returns early; every other outcome falls through to the error block.
        /// </summary>
        public static void SendEvent()
        {
            int count;
            byte[] buf = new byte[16];
            byte[] bu2 = new byte[16];
            int reads, h, k; 
            IPEndPoint oEndpoint =null;
            Socket oSocket;
            String chSocketAddress;


            try
            {


                TerminateSend = false;
                // Restarts the countdown that DecWiFiTimeOut decrements.
                WiFiSendTimeOut = WiFiSENDTIMEOUT;
                oSocket = null;

                NetworkStream stream = null;

                if (!EnabledWan)
                {
                    chSocketAddress = WIFITCPLocalServer;
                    h       = check_in(WIFITCPLocalPort, 9876);
                }
                else
                {
                    chSocketAddress = WANTCPRemoteServer;
                    h = check_in(WANTCPRemotePort, 9876);
                }


                try
                {
                    oEndpoint = new IPEndPoint(
                    IPAddress.Parse(chSocketAddress),
                    h
                        );
                }
                catch (Exception e2)
                {
                    Form1.SetCapt("DNS Query: " + chSocketAddress);
                    IPHostEntry entry = Dns.GetHostEntry(chSocketAddress);
                    if (entry.AddressList.Length > 0)
                        chSocketAddress = entry.AddressList.GetValue(0).ToString();

                    try
                    {
                        oEndpoint = new IPEndPoint(
                        IPAddress.Parse(chSocketAddress),
                        h
                            );
                        if (!EnabledWan)
                            WIFITCPLocalServer = chSocketAddress;
                        else
                            WANTCPRemoteServer = chSocketAddress;
                    }
                    catch (Exception e3)
                    {
                        Form1.SetCapt("Error Connecting to Server: " + chSocketAddress);
                        return;
                    }
                }

                // Create a TCP/IP socket.
                oSocket = new
                Socket(
                oEndpoint.AddressFamily,
                SocketType.Stream,
                ProtocolType.Tcp
                );

                // Connect the socket to the remote endpoint.
                oSocket.Connect(oEndpoint);

                //SENDING THE INFO TO MY WIFI

            ProgressIndicator = 0;  //INIT PROGRESS BAR TO ZERO
		
			Status = 0;//UPLOADSTATUS IDLE
						//NO NEED TO DISABLE STATUS BAR
                        if (!TerminateSend)
                        {

                        ProgressIndicator++;


                        if (oSocket == null)
                        {
                            Form1.SetCapt("Socket is null");
                        }

                        stream = new NetworkStream(oSocket);

                        ProgressIndicator++;
                            count = 0;
                            h=0;
                            // Partial reads are appended into bu2 until six bytes arrive, e.g. a
                            // read of 4 then one of 2; a read of zero or less stops early and the
                            // count check below takes the error path.
                            while (h != 6)
                            {
                            count = stream.Read(buf, 0, 6);
                            k=0;
                            for (; k < count; k++)
                                bu2[h + k] = buf[k];
                            h += count;
                            

                            if (count <= 0)
                                break;
                        }
                            count=h;
                        if (count == 6)		
                        {
                            ProgressIndicator++;
                            count = 0;

                            response[count] = bu2[count++];
                            response[count] = bu2[count++];
                            response[count] = bu2[count++];
                            response[count] = bu2[count++];
                            response[count] = bu2[count++];
                            response[count] = bu2[count++];

                            MakeChalangeResponse();

                            count = 6;
                            bu2[count] = (Byte)RESP[count++];
                            bu2[count] = (Byte)RESP[count++];
                            bu2[count] = (Byte)RESP[count++];
                            bu2[count] = (Byte)RESP[count++];
                            bu2[count] = (Byte)RESP[count++];
                            bu2[count] = (Byte)RESP[count++];
                            bu2[count++] = (Byte)0x0d;
                            bu2[count++] = (Byte)0x00;
                            if (!TerminateSend)
                            {
                            stream.Write(bu2, 0, 13);
				            ProgressIndicator++;
				            count=0;
                            // Waits for the single prompt byte or a closed connection.
                            while (count < 1)
                            {
                                count = stream.Read(bu2, 0, 1);
                                if (count <= 0)
                                    break;
				            }
		
                            if (count == 1 && bu2[0] == 0x3e)
                            {
			        ProgressIndicator++;

				        BufferEvents();

			            // The length is sent as one byte; EventSize comes from a single byte in
			            // BufferEvents, so it fits.
			            bu2[0]=(Byte)EventSize;
				        if(!TerminateSend)
				        {

                                stream.Write(bu2, 0, 1);
				        ProgressIndicator++;
                                ProgressIndicator++;
				        stream.Write(EventList, 0, EventSize);
				        ProgressIndicator++;

                                count = stream.Read(bu2,0,1);
				        // 0x2b is the acknowledgement; without it this method leaves the
				        // EventsToSend queue untouched.
				        if(count > 0 && bu2[0]==0x2b)
				        {
		                    
					        EventsToSend.RemoveSentEventFromQueue();
					WiFiSendTimeOut = 0;
                                            ClrEvents();
                                            ProgressIndicator = 100;
					
                                            Status = 1;//UPLOAD SUCCESS
		                             EventSize=0;
						       
			                           
                                            if (!TerminateSend)	//USER IS NOT LEAVING
					{
                                                if(ClientOpts==0)
                                                {

                                                    bu2[0] = 0;
                                                    stream.Write(bu2, 0, 1);
                                                }
                                                else if (ClientOpts == 1)
                                                {
                                                  //ok we have to establish the connection with our server,
                                                  //so that it'll go quicker.
                                                  //we want statuses
                                                    Status = 2;	//AUTOSCAN
                                                    bu2[0] = ClientOpts;
                                                    stream.Write(bu2, 0, 1);

                                                  //IN THIS POINT WE HAVE THE CONNECTION ESTABLISHED:
                                                  // FROM NOW ON, WE HAVE TO QUERY SOMETHING
                                                  while (true)
                                                  {
							
						            // Records here carry a single length byte each and are applied
						            // by QueryReceived, as in the query thread.
						            if (TerminateSend)
						            {
							            break;
                                        }
                                        count = stream.Read(bu2, 0, 1);
                                        if (count == 1)
                                        {
							                if (TerminateSend)
							                {
								                break;
							                }
							                count = bu2[0];
							                reads = stream.Read(QueryBuff, 0, count);
							                if (reads == count)
							                {
								                QueryReceived();
							                }
							                else if (reads <= 0)
							                {
								                break;
							                }
						                } else if (count <= 0)
						                {
							                break;
						                }
					                
						            }
				
                                                }
					}

                                            

                                            // Reached after any acknowledged upload: closes the
                                            // connection, sets Status 1 and raises TerminateSend
                                            // so later checks see the upload as finished.
                                            Form1.SetCapt("OK Sending WiFi");
                                            stream.Flush();
                                            stream.Close();
                                            stream = null;

                                            //WE UPDATE THE PROGRESS BAR: THE PROGRESS IS TO 100%
                                            ProgressIndicator = 100;


                                            oSocket.Close();
                                            oSocket = null;

                                            //WE CLOSE THE STATUS BAR SO IT'LL DISAPPEAR
                                            Status = 1;
					                        TerminateSend = true;
						        return; //UPLOAD OK
					
				        } 
				        }
                        
                        }
                            }

                            } 
                        }
	            
		
                        // Reached when any step failed, the server refused or a stop was
                        // requested; Status -1 marks the upload as failed.
                        Form1.SetCapt("Error Sending WiFi");
                        ProgressIndicator = 100;
			
                        Status = -1;//ERROR UPLOADING
			
                        stream = null;
                        oSocket = null;
                 
                    } catch (Exception e) {
                        // Exceptions only update the caption; Status and ProgressIndicator keep
                        // whatever values they had when it was thrown.
                        Form1.SetCapt("error : "+e.Message);
                    }
        }



    }

    
}
