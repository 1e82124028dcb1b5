/*
 * Reads the manufacturer, model, revision, serial number and subscriber ID of TAPI line device 0.
 * Get initializes TAPI, negotiates an API version for that device, opens the line for monitoring
 * with the negotiated version, then calls lineGetGeneralInfo twice: first to learn the required
 * buffer size, then to fill a buffer of that size. Each string is decoded from a size and offset
 * pair stored in the returned bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace TAPI {
    public static class PhoneInfo {

        public static void Get(out string manufacturer, out string model, out string revision, out string serialNumber, out string subsciberId) {
            IntPtr hLineApp;
            int cbNumDevs;
            int dwAPIVersion = 0x00020000;
      LINEINITIALIZEEXPARAMS exparams = new LINEINITIALIZEEXPARAMS();
      // dwTotalSize tells TAPI how many bytes the caller's structure holds, and dwNeededSize
      // starts out equal to it.
      exparams.dwTotalSize = (uint)Marshal.SizeOf(exparams);
      exparams.dwNeededSize = exparams.dwTotalSize;
      exparams.dwOptions = (uint)LINEINITIALIZEEXOPTION.LINEINITIALIZEEXOPTION_USEEVENT;
      exparams.hEvent = System.IntPtr.Zero;
      exparams.hCompletionPort = System.IntPtr.Zero;

            int status = Tapi.lineInitializeEx(out hLineApp, System.IntPtr.Zero, System.IntPtr.Zero, null, out cbNumDevs, ref dwAPIVersion, ref exparams);
            if (status != 0) throw new ApplicationException(string.Format("lineInitializeEx failed!\n\nError Code:{0}", status.ToString()));

            int dwAPILowVersion = 0x00010004;
            int dwAPIHighVersion = 0x00020000;
      int pdwAPIVersion;
      LINEEXTENSIONID line;
      // The version agreed on between the low and high bounds comes back in pdwAPIVersion, which
      // lineOpen then uses.
      status = Tapi.lineNegotiateAPIVersion(hLineApp, 0, dwAPILowVersion, dwAPIHighVersion, out pdwAPIVersion, out line);
            if (status != 0) throw new ApplicationException(string.Format("lineNegotiateAPIVersion failed!\n\nError Code: {0}", status.ToString()));

            System.IntPtr hLine = System.IntPtr.Zero;
            status = Tapi.lineOpen(hLineApp, 0, out hLine, pdwAPIVersion, 0, System.IntPtr.Zero, (int)LINECALLPRIVILEGE.LINECALLPRIVILEGE_MONITOR, (int)LINEMEDIAMODE.LINEMEDIAMODE_INTERACTIVEVOICE, System.IntPtr.Zero);
            if (status != 0) throw new ApplicationException(string.Format("lineNegotiateAPIVersion failed!\n\nError Code: {0}", status.ToString()));

            // The first call uses a buffer only as large as the fixed part of LINEGENERALINFO, so
            // TAPI can report how many bytes the variable strings need.
            int extSize = Marshal.SizeOf(new LINEGENERALINFO());

            byte[] structInfo = new byte[extSize];
            byte[] sizeOfStruct = BitConverter.GetBytes(extSize);

            // The first four bytes are dwTotalSize, written in machine byte order so TAPI knows
            // the buffer's capacity.
            for (int i = 0; i < sizeOfStruct.Length; i++) {
                structInfo[i] = sizeOfStruct[i];
            }

            status = Tapi.lineGetGeneralInfo(hLine, structInfo);
            // Bytes 4 to 7 hold dwNeededSize, the full size including the string data.
            int linfoSize = BitConverter.ToInt32(structInfo, 4);

            structInfo = new byte[linfoSize];
            sizeOfStruct = BitConverter.GetBytes(linfoSize);

            for (int i = 0; i < sizeOfStruct.Length; i++) {
                structInfo[i] = sizeOfStruct[i];
            }

            status = Tapi.lineGetGeneralInfo(hLine, structInfo);
            if (status != 0) throw new ApplicationException(Marshal.GetLastWin32Error().ToString());

      int length;
      int offset;
      // Each field is a byte size followed by a byte offset from the buffer start. For example, a
      // size of 12 at offset 52 decodes to 6 UTF-16 characters, and the split at the first null
      // drops the terminator.
      length = BitConverter.ToInt32(structInfo, 12);
      offset = BitConverter.ToInt32(structInfo, 16);
      manufacturer = System.Text.Encoding.Unicode.GetString(structInfo, offset, length);
      manufacturer = manufacturer.Split('\0')[0];

      length = BitConverter.ToInt32(structInfo, 20);
      offset = BitConverter.ToInt32(structInfo, 24);
      model = System.Text.Encoding.Unicode.GetString(structInfo, offset, length);
      model = model.Split('\0')[0];

      length = BitConverter.ToInt32(structInfo, 28);
      offset = BitConverter.ToInt32(structInfo, 32);
      revision = System.Text.Encoding.Unicode.GetString(structInfo, offset, length);
      revision = revision.Split('\0')[0];

      length = BitConverter.ToInt32(structInfo, 36);
      offset = BitConverter.ToInt32(structInfo, 40);
      serialNumber = System.Text.Encoding.Unicode.GetString(structInfo, offset, length);
      serialNumber = serialNumber.Split('\0')[0];

      length = BitConverter.ToInt32(structInfo, 44);
      offset = BitConverter.ToInt32(structInfo, 48);
      subsciberId = System.Text.Encoding.Unicode.GetString(structInfo, offset, length);
      subsciberId = subsciberId.Split('\0')[0];

      // The line handle is closed before TAPI is shut down, because the line was opened through
      // hLineApp.
      Tapi.lineClose(hLine);
            Tapi.lineShutdown(hLineApp);
        }
    }
}
