/*
 * Keeps the decoded state of one device. A text description file supplies its name, two-part
 * address, kind (HM, EM or RM) and the names of its sensors, outputs and inputs.
 * WriteCheckIfChangedAndCpy merges a 256-byte status frame into CurrentStatus, unpacks its bits
 * and 16-bit readings, and reports changed items to Form1.ModifyDrawList under the index given to
 * SetStatusIndex. GetOptsIndex maps a name back to the same kind codes the draw calls use: 1
 * output, 2 input, 3 sensor, 4 and up alarm sensor. For EM devices, ReadAlarmSensorsNames must
 * fill the 128 alarm names before GetOptsIndex reaches them.
 */
using System;
using System.Text;
using System.IO;

using System.Windows.Forms;

namespace eMobile
{
    public class StatusRalraren
    {
        /// <summary>
        /// Array sizes: 35 outputs, 16 inputs and 16 analog sensors per device, plus 128 alarm
        /// sensors for the EM decode.
        /// </summary>
        const int OUTPUTS_COUNT_RM = 35;
        const int INPUTS_COUNT_RM = 16;
        const int SENSORS_COUNT_RM = 16, SENSORS_COUNT_ALARM = 128;
        /// <summary>
        /// Number of bytes compared and copied per frame, so every frame passed to
        /// WriteCheckIfChangedAndCpy must hold at least 256 bytes.
        /// </summary>
        const int STATUS_SIZE = 256;

        const int ADC_N_OFFSET = 4, O_N_OFFSET = 20, I_N_OFFSET = 55;
        const int STATUS_OFFSET = 1;

        /// <summary>
        /// Byte offsets into CurrentStatus for RM and EM frames: analog readings start at byte 2 as
        /// big-endian pairs, outputs 0-23 sit in bytes 18-20, outputs 24-31 in byte 23, inputs 0-7
        /// in byte 21 and inputs 8-15 in byte 22.
        /// </summary>
        const int RM_STATUS_ADC = 2;
        const int RM_STATUS_OUT = 18;
        /// <summary>
        /// HM frames keep outputs 0-23 in bytes 34-36 instead.
        /// </summary>
        const int HM_STATUS_OUT = 34;
        const int RM_STATUS_IN = 21, RM_STATUS_INT = 22, RM_STATUS_OUT25 = 23;
        const int RM_STATUS_LIGHT = 24;
        /// <summary>
        /// For RM and EM the zone is read from byte 27 and the program number from byte 28.
        /// </summary>
        const int RM_STATUS_ZONE_PGM = 27, RM_STATUS_PROGRAM = 28;
        /// <summary>
        /// Each alarm bank has four bytes of active bits starting here (29, 33, 37) and five bytes
        /// of alarm bits starting at 41, 51 and 61; the fifth alarm byte of each bank also feeds
        /// the active flags of that bank's last eight sensors.
        /// </summary>
        const int RM_STATUS_INPUTEXT_A_ACTIVE = 29;
        const int RM_STATUS_INPUTEXT_B_ACTIVE = 33;
        const int RM_STATUS_INPUTEXT_C_ACTIVE = 37;
        const int RM_STATUS_INPUTEXT_A = 41;
        const int RM_STATUS_INPUTEXT_B = 51;
        const int RM_STATUS_INPUTEXT_C = 61;

        /// <summary>
        /// The HM program number is taken from byte 37.
        /// </summary>
        const int HM_STATUS_PROGRAM = 37, HM_STATUS_KOMINEK = 47, HM_STATUS_RECU = 49, HM_WENT_MODE = 50;

        /// <summary>
        /// Device index passed as the first argument of every Form1.ModifyDrawList call; it stays
        /// -1 until SetStatusIndex runs, so that call must come before the first decode.
        /// </summary>
        int STATUS_INDEX = -1;

        /// <summary>
        /// Filled in file order by the constructor; GetOptsIndex reads Length on every entry, so a
        /// file with too few lines leaves null entries (ReadLine returns null at end of stream)
        /// that would throw there.
        /// </summary>
        public String[] OutputNames = new String[OUTPUTS_COUNT_RM];
        public String[] InputNames = new String[INPUTS_COUNT_RM];
        public String[] SensorNames = new String[SENSORS_COUNT_RM];

        /// <summary>
        /// SensorABSValues holds each raw 16-bit reading; temperature, light and percent are
        /// recomputed from it on every decode, and the constructor sets every Calibration entry to
        /// -27315.
        /// </summary>
        public int[] SensorABSValues = new int[SENSORS_COUNT_RM];
        public int[] Calibration = new int[SENSORS_COUNT_RM];
        public double[] SensorTemps = new double[SENSORS_COUNT_RM];
        public double[] SensorPercents = new double[SENSORS_COUNT_RM];
        public double[] SensorLights = new double[SENSORS_COUNT_RM];

        /// <summary>
        /// These hold the previous frame's bits until the decoder compares and overwrites them,
        /// which is how a change is detected.
        /// </summary>
        public Boolean[] OutputStates = new Boolean[OUTPUTS_COUNT_RM];
        public Boolean[] InputStates = new Boolean[INPUTS_COUNT_RM];

        /// <summary>
        /// Indexed 0-127; names come from ReadAlarmSensorsNames, and the active and alarm flags
        /// from the EM decode.
        /// </summary>
        public Boolean[] AlarmSensorsActive = new Boolean[SENSORS_COUNT_ALARM];
        public Boolean[] AlarmSensorsWarning = new Boolean[SENSORS_COUNT_ALARM];
        public Boolean[] AlarmSensorsAlarm = new Boolean[SENSORS_COUNT_ALARM];
        public String[] AlarmSensorsNames = new String[SENSORS_COUNT_ALARM];

        public String DeviceName;
        /// <summary>
        /// Parsed from the second and third lines of the description file and compared by
        /// isAddress.
        /// </summary>
        public int DevAdrH, DevAdrL;

        /// <summary>
        /// Last frame merged in; each new frame is compared against it byte by byte.
        /// </summary>
        public byte[] CurrentStatus = new byte[STATUS_SIZE];

        public Boolean changed;
        /// <summary>
        /// Raised when any raw analog reading changes; only ChkIsAdcChanged clears it.
        /// </summary>
        public Boolean AdcChanged;

        /// <summary>
        /// Set from the frame on each RM, EM or HM decode, where the name fields are reset to empty
        /// strings.
        /// </summary>
        public int CurrentProgram;
        public String CurrentProgramName;
        public int CurrentZone;
        public String CurrentZoneName;

        /// <summary>
        /// The constructor sets at most one of IsHM, IsEM and IsRM, since the type line is matched
        /// against three different strings; with none set, only the first eight analog readings are
        /// decoded.
        /// </summary>
        public Boolean IsBatch, IsRM, IsHM, IsEM, IsAlarm, IsEthernet;

        /// <summary>
        /// Supply value passed to gettemplm on every decode; the constructor sets 5000.
        /// </summary>
        public int VCC;
        /// <summary>
        /// The value given here travels with every draw-list update this object sends.
        /// </summary>
        public void SetStatusIndex(int nr)
        {
            STATUS_INDEX = nr;
        }

        /// <summary>
        /// Read-and-clear: returns true once after analog changes and resets the flag, so a second
        /// call with no new change returns false.
        /// </summary>
        public Boolean ChkIsAdcChanged()
        {
            if (AdcChanged == true)
            {
                AdcChanged = false;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Gives true only for a non-empty exact match with the loaded name, using culture-aware
        /// CompareTo; dname must not be null because its Length is read.
        /// </summary>
        public Boolean IsDeviceName(String dname)
        {
            if (DeviceName == null)
                return false;
            if (DeviceName.Length == 0)
                return false;
            if (dname.Length > 0)
            {
                if (dname.CompareTo(DeviceName) == 0)
                    return true;
            }
            return false;

        }

        /// <summary>
        /// Computes dta*VCC/(1023*k) plus calibration/100, where the second term is integer
        /// division and drops its fraction. With the defaults, dta 600, VCC 5000, k 10 and
        /// calibration -27315 give 3000000/10230 = 293.255, plus -273, which is 20.255 and rounds
        /// to 20.3. The VCC parameter hides the field of the same name.
        /// </summary>
        double gettemplm(int dta,int calibration,double k,int VCC)
        {
            double a = (((dta*VCC)/(1023*k)) + (calibration / 100));
            
            // vypočítaj teplotu na jedno desatinné číslo
            a = Math.Round(a,1);

            return a;
        }

        /// <summary>
        /// Convert.ToInt32 turns a null line into 0 and throws FormatException on non-numeric text,
        /// which the constructor's catch shows in a message box.
        /// </summary>
        int check_in(string stt,int defaut)
        {
            return Convert.ToInt32(stt);
        }

        /// <summary>
        /// Reloads the alarm sensor names from the text file pat, one name per line, and clears all
        /// three flags of every slot; lines beyond the 128th are ignored.
        /// </summary>
        public void ReadAlarmSensorsNames(String pat)
        {
            int a = 0;
            try {
                StreamReader f = new StreamReader(pat,Form1.enc);

                // Peek returns -1 at end of stream, which ends the loop.
                while (f.Peek()>0)
                {
                    AlarmSensorsActive[a] = false;
                    AlarmSensorsAlarm[a] = false;
                    AlarmSensorsWarning[a] = false;
                    // An empty line gives an empty name, which GetOptsIndex skips.
                    AlarmSensorsNames[a] = f.ReadLine();
                    a++;
                    // Stopping at 128 keeps the index inside the arrays.
                    if (a == SENSORS_COUNT_ALARM)
                        break;
                }

                // vymaž staré náznaky ak z nejakého dôvodu pri editovaní 
                // súboru nie sú už určené senzory
                while(a<SENSORS_COUNT_ALARM)
                {
                    AlarmSensorsActive[a] = false;
                    AlarmSensorsAlarm[a] = false;
                    AlarmSensorsWarning[a] = false;
                    AlarmSensorsNames[a] = "";
                    a++;
                }

                f.Close();

            }
            catch (Exception status)
            {
                // A failure only shows a message; slots not yet reached keep their earlier names
                // and flags.
                MessageBox.Show("Cant Open \"AlarmSensors.txt\" : " + status.Message);
            }

        }

        /// <summary>
        /// Reads the description file in a fixed order: name, high address, low address, type, 16
        /// sensor names, 35 output names, 16 input names. If the file does not exist nothing is
        /// loaded, and every field keeps its default (null names, no type flag, VCC 0).
        /// </summary>
        public StatusRalraren(String name, Encoding enc)
        {
            int i;
            String tmpstr;
            try {

            if (File.Exists(name) == true)
            {
                StreamReader file = new StreamReader(name, enc);

                DeviceName = file.ReadLine();
                DevAdrH = check_in(file.ReadLine(), 0);
                DevAdrL = check_in(file.ReadLine(), 0);
                tmpstr = file.ReadLine();
                // If the file ends before this line, tmpstr is null and CompareTo throws, which
                // lands in the catch below.
                if (tmpstr.CompareTo("HM")==0)
                    IsHM = true;
                if (tmpstr.CompareTo("EM") == 0)
                    IsEM = true;
                if (tmpstr.CompareTo("RM") == 0)
                    IsRM = true;

                for (i = 0; i < SENSORS_COUNT_RM; i++)
                {
                    SensorNames[i] = file.ReadLine();
                    SensorABSValues[i] = 0;
                    SensorTemps[i] = 0;
                    SensorPercents[i] = 0;
                    SensorLights[i] = 0;
                    // gettemplm adds calibration/100, so this start value contributes -273 after
                    // integer division.
                    Calibration[i] = -27315;
                }

                // This value is used in every temperature calculation.
                VCC = 5000;

                for (i = 0; i < OUTPUTS_COUNT_RM; i++)
                {
                    OutputNames[i] = file.ReadLine();
                    OutputStates[i] = false;
                }

                for (i = 0; i < INPUTS_COUNT_RM; i++)
                {
                    InputNames[i] = file.ReadLine();
                    InputStates[i] = false;
                }

                changed = false;

                CurrentProgram = 0;
                CurrentProgramName = "";
                for (i = 0; i < STATUS_SIZE; i++)
                    CurrentStatus[i] = 0;

                IsBatch = false;
                
                IsAlarm = false;

                IsEthernet = false;

                file.Close();
            }
            }
            catch (Exception status)
            {
                // Errors are shown, not rethrown, so the object is still created with whatever
                // fields were filled before the failure.
                MessageBox.Show("Error Reading File: " + name + " " + status.ToString());
            }
        }

        /// <summary>
        /// (dta*100)/1023 is integer division, so the value is already whole before Round runs: dta
        /// 600 gives 60000/1023 = 58.
        /// </summary>
        public double calculate_percent(int dta)
        {
            double a = Math.Round((double)((dta * 100) / 1023), 2);

            return a;
        }

        /// <summary>
        /// Division in double keeps the fraction: dta 600 gives 58.651..., rounded to 58.7.
        /// </summary>
        public double getlight(int dta)
        {
            double res;

            res = (dta * 100);
            res = res / 1023;

            return Math.Round(res,1);
        }
        

        /// <summary>
        /// Tests bit offset of dta, counting from the least significant bit: dta 0x05 gives true
        /// for offset 2 and false for offset 1.
        /// </summary>
        public Boolean GetInOutValue(int dta, int offset)
        {
            int ndata;

            ndata = dta >> offset;
            if ((ndata & 0x01)>0)
                return true;
            return false;
        }

        /// <summary>
        /// Searches outputs, inputs and analog sensors, then alarm sensors for EM devices, and
        /// returns {kind, index} for the first exact name match. The kinds are 1, 2, 3, and 4 plus
        /// AlarmState. Empty names are skipped, so an empty EventName never matches.
        /// </summary>
        public int[] GetOptsIndex(String EventName, int AlarmState)
        {
            int a;
            int[] ret = new int[2];


            for (a = 0; a < OUTPUTS_COUNT_RM; a++)
            {
                if (OutputNames[a].Length > 0)
                    if (EventName.CompareTo(OutputNames[a]) == 0)
                    {
                        ret[1] = a;
                        ret[0] = 1;
                        return ret;
                    }
            }


            for (a = 0; a < INPUTS_COUNT_RM; a++)
            {
                if (InputNames[a].Length > 0)
                    if (EventName.CompareTo(InputNames[a]) == 0)
                    {
                        ret[1] = a;
                        ret[0] = 2;
                        return ret;
                    }
            }

            for (a = 0; a < SENSORS_COUNT_RM; a++)
            {
                if (SensorNames[a].Length > 0)
                    if (EventName.CompareTo(SensorNames[a]) == 0)
                    {
                        ret[1] = a;
                        ret[0] = 3;
                        return ret;
                    }
            }

            // Every AlarmSensorsNames entry has its Length read here, so ReadAlarmSensorsNames
            // must have filled the array first.
            if (IsEM == true)
            {
                for (a = 0; a < SENSORS_COUNT_ALARM; a++)
                    if(AlarmSensorsNames[a].Length>0)
                    {
                        if (EventName.CompareTo(AlarmSensorsNames[a]) == 0)
                        {
                            ret[1] = a;
                            ret[0] = 4 + AlarmState;
                            return ret;
                        }
                    }


            }


            // With no match, both entries are 0xff.
            ret[1] = 0xff;
            ret[0] = 0xff;

            return ret;
        }


        // ak je InitFromPrevious tak inicializuj hodnoty s aktualneho


        public Boolean WriteCheckIfChangedAndCpy(byte[] dta, Boolean InitFromPrevious)
        {
            // Returns true when the frame was decoded. With InitFromPrevious false, each differing
            // byte of dta is copied into CurrentStatus, and nothing is decoded if none differ.
            // With true, dta is not read; the stored frame is decoded again, and every output,
            // input and alarm-active bit is reported whether or not it changed.
            int i, j;
            Boolean tmp = false;
            Boolean init = InitFromPrevious;

            // Count of analog readings decoded: 8 unless the device is HM, which uses 16.
            int sensorsCount = 8;


            Boolean AnyChanged = false;

            if (InitFromPrevious == true)
                AnyChanged = true;

            if(InitFromPrevious==false)
            for (i = 0; i < STATUS_SIZE; i++)
            {
                if(CurrentStatus[i]!=dta[i])
                {
                    CurrentStatus[i] = dta[i];
                    AnyChanged = true;
                }
            }

            if (AnyChanged == true)
            {

                if (IsRM || IsEM)
                {
                    sensorsCount = 8;

                    // Zeroing byte 255 after the copy means the next frame's byte 255 counts as a
                    // change whenever it is nonzero, so such a frame is always decoded.
                    if ((IsRM == true) && (InitFromPrevious == false))
                       CurrentStatus[255] = 0;


                    // Pass j handles bit j of every status byte; for example, bit 3 of byte 19 is
                    // output 11 (8 + 3). Each comparison must run before the state arrays are
                    // overwritten below, because those arrays still hold the previous frame's
                    // bits.
                    for (j = 0; j < 8; j++)
                    {
                        i = 0;
                        tmp = GetInOutValue(CurrentStatus[RM_STATUS_OUT], j);
                        if ((tmp != OutputStates[j + i]) || (init == true))
                            Form1.ModifyDrawList(STATUS_INDEX, 1, j + i, tmp);

                        i = 8; 
                        tmp = GetInOutValue(CurrentStatus[RM_STATUS_OUT + 1], j);
                        if ((tmp != OutputStates[j + i]) || (init == true))
                            Form1.ModifyDrawList(STATUS_INDEX, 1, j + i, tmp);

                        i = 16;
                        tmp = GetInOutValue(CurrentStatus[RM_STATUS_OUT + 2], j);
                        if ((tmp != OutputStates[j + i]) || (init == true))
                            Form1.ModifyDrawList(STATUS_INDEX, 1, j + i, tmp);

                        i = 24;
                        // Outputs 24-31 come from byte 23; byte 21 holds inputs.
                        tmp = GetInOutValue(CurrentStatus[RM_STATUS_OUT25], j);
                        if ((tmp != OutputStates[j + i]) || (init == true))
                            Form1.ModifyDrawList(STATUS_INDEX, 1, j + i, tmp);

                        i = 0;
                        tmp = GetInOutValue(CurrentStatus[RM_STATUS_IN], j);
                        if ((tmp != InputStates[j + i]) || (init == true))
                            Form1.ModifyDrawList(STATUS_INDEX, 2, j + i, tmp); 

                        i = 8; 
                        tmp = GetInOutValue(CurrentStatus[RM_STATUS_INT], j);
                        if ((tmp != InputStates[j + i]) || (init == true))
                            Form1.ModifyDrawList(STATUS_INDEX, 2, j + i, tmp); 
                        
                        // The state arrays are updated only after every comparison in this pass
                        // has run.
                        i = 8;
                        OutputStates[j] =
                            GetInOutValue(CurrentStatus[RM_STATUS_OUT], j);
                        OutputStates[j + 8] =
                            GetInOutValue(CurrentStatus[RM_STATUS_OUT+1], j);
                        OutputStates[j + 16] =
                            GetInOutValue(CurrentStatus[RM_STATUS_OUT + 2], j);
                        OutputStates[j + 24] =
                            GetInOutValue(CurrentStatus[RM_STATUS_OUT25], j);
                        InputStates[j] =
                            GetInOutValue(CurrentStatus[RM_STATUS_IN], j);
                        InputStates[j + 8] =
                            GetInOutValue(CurrentStatus[RM_STATUS_INT], j);


                        // Only active-flag changes are reported, as kind 4; the alarm flags below
                        // are stored without a draw-list call.
                        if (IsEM == true)
                        {
                            i = 0;
                            tmp =GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A_ACTIVE], j);
                            if((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 

                            i = 8; 
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A_ACTIVE + 1], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 

                            i = 16;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A_ACTIVE + 2], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 

                            i = 24;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A_ACTIVE + 3], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 

                            // Sensors 32-39 take their active bits from byte 45, the fifth byte of
                            // the A alarm group, which also supplies their alarm flags.
                            i = 32;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A + 4], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 
                            i = 40;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B_ACTIVE], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 

                            i = 48;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B_ACTIVE + 1], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 
                            
                            i = 56;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B_ACTIVE + 2], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 
                            
                            i = 64;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B_ACTIVE + 3], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 
                            
                            i = 72;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B + 4], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 
                            
                            i = 80;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C_ACTIVE], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 
                            
                            i = 88;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C_ACTIVE + 1], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp);
                            
                            i = 96;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C_ACTIVE + 2], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 

                            i = 104;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C_ACTIVE + 3], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 

                            i = 112;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C + 4], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp);

                            i = 120;
                            tmp = GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C], j);
                            if ((tmp != AlarmSensorsActive[j + i]) || (init == true))
                                Form1.ModifyDrawList(STATUS_INDEX, 4, j + i, tmp); 

                            AlarmSensorsActive[j] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A_ACTIVE], j);
                            AlarmSensorsActive[j + 8] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A_ACTIVE + 1], j);
                            AlarmSensorsActive[j + 16] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A_ACTIVE + 2], j);
                            AlarmSensorsActive[j + 24] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A_ACTIVE + 3], j);
                            AlarmSensorsActive[j + 32] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A + 4], j);
                            AlarmSensorsActive[j + 40] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B_ACTIVE], j);
                            AlarmSensorsActive[j + 48] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B_ACTIVE + 1], j);
                            AlarmSensorsActive[j + 56] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B_ACTIVE + 2], j);
                            AlarmSensorsActive[j + 64] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B_ACTIVE + 3], j);
                            AlarmSensorsActive[j + 72] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B + 4], j);
                            AlarmSensorsActive[j + 80] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C_ACTIVE], j);
                            AlarmSensorsActive[j + 88] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C_ACTIVE + 1], j);     
                            AlarmSensorsActive[j + 96] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C_ACTIVE + 2], j);
                            AlarmSensorsActive[j + 104] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C_ACTIVE + 3], j);
                            AlarmSensorsActive[j + 112] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C + 4], j);
                            AlarmSensorsAlarm[j] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A], j);
                            AlarmSensorsAlarm[j + 8] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A + 1], j);
                            AlarmSensorsAlarm[j + 16] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A + 2], j);
                            AlarmSensorsAlarm[j + 24] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A + 3], j);
                            AlarmSensorsAlarm[j + 32] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_A + 4], j);
                            AlarmSensorsAlarm[j + 40] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B], j);
                            AlarmSensorsAlarm[j + 48] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B + 1], j);
                            AlarmSensorsAlarm[j + 56] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B + 2], j);
                            AlarmSensorsAlarm[j + 64] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B + 3], j);
                            AlarmSensorsAlarm[j + 72] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_B + 4], j);
                            AlarmSensorsAlarm[j + 80] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C], j);
                            AlarmSensorsAlarm[j + 88] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C + 1], j);
                            AlarmSensorsAlarm[j + 96] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C + 2], j);
                            AlarmSensorsAlarm[j + 104] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C + 3], j);
                            AlarmSensorsAlarm[j + 112] =
                                GetInOutValue(CurrentStatus[RM_STATUS_INPUTEXT_C + 4], j);
                        }

                        
                    }

                    // RM and EM frames set program and zone here, after the bit decode.
                    CurrentProgram = CurrentStatus[RM_STATUS_PROGRAM];
                    CurrentZone = CurrentStatus[RM_STATUS_ZONE_PGM];
                    CurrentProgramName = "";
                    CurrentZoneName = "";
                }

                if(IsEM == true)
                {
                    CurrentProgramName = "";
                }

                // HM frames take the program from byte 37 and outputs 0-23 from bytes 34-36; no
                // inputs are decoded for HM.
                if (IsHM == true)
                {
                    sensorsCount = 16;
                    CurrentProgram = CurrentStatus[HM_STATUS_PROGRAM];
                    CurrentProgramName = "";

                    for (j = 0; j < 8; j++)
                    {
                        i = 0;
                        tmp = GetInOutValue(CurrentStatus[HM_STATUS_OUT], j);
                        if ((tmp != OutputStates[j + i]) || (init == true))
                            Form1.ModifyDrawList(STATUS_INDEX, 1, j + i, tmp); 

                        i = 8;
                        tmp = GetInOutValue(CurrentStatus[HM_STATUS_OUT + 1], j);
                        if ((tmp != OutputStates[j + i]) || (init == true))
                            Form1.ModifyDrawList(STATUS_INDEX, 1, j + i, tmp);

                        i = 16;
                        tmp = GetInOutValue(CurrentStatus[HM_STATUS_OUT + 2], j);
                        if ((tmp != OutputStates[j + i]) || (init == true))
                            Form1.ModifyDrawList(STATUS_INDEX, 1, j + i, tmp);

                        OutputStates[j] = GetInOutValue(CurrentStatus[HM_STATUS_OUT], j);
                        OutputStates[j + 8] = GetInOutValue(CurrentStatus[HM_STATUS_OUT+1], j);
                        OutputStates[j + 16] = GetInOutValue(CurrentStatus[HM_STATUS_OUT+2], j);
                        
                    }
                }

                // Reading i is big-endian from bytes 2+2i and 3+2i, so 8 sensors use bytes 2-17
                // and 16 use bytes 2-33. For example, bytes 0x02 and 0x58 give 600, which yields
                // 20.3 from gettemplm with the defaults, 58.7 light and 58 percent.
                for (i = 0; i < sensorsCount; i++)
                {
                    int ttmp = ((CurrentStatus[i*2+RM_STATUS_ADC] << 8)) + CurrentStatus[i*2+1+RM_STATUS_ADC];
                    // Only a changed raw value is reported, as kind 3, and raises AdcChanged,
                    // while the derived values are recomputed every time; since the constructor
                    // starts each raw value at 0, the first nonzero reading always counts as a
                    // change.
                    if (SensorABSValues[i] != ttmp)
                    {
                        Form1.ModifyDrawList(STATUS_INDEX, 3, i, tmp);
                        AnyChanged = true;
                        AdcChanged = true;
                    }
                    SensorABSValues[i] = ttmp;
                    SensorTemps[i] = gettemplm(SensorABSValues[i], Calibration[i], 10, VCC);
                    SensorLights[i] = getlight(SensorABSValues[i]);
                    SensorPercents[i] = calculate_percent(SensorABSValues[i]);
                }

            }
           
          
            
            return AnyChanged;
        }

        /// <summary>
        /// True only when both address parts equal those loaded from the description file.
        /// </summary>
        public Boolean isAddress(int devadrh, int devadrl)
        {
            if ((devadrh == DevAdrH) && (devadrl == DevAdrL))
                return true;
            return false;
        }
    }

}
