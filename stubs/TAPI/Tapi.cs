// Stand-in for the phone's TAPI (cellcore.dll on Windows Mobile): a device API that can't be had here.
// It stands for one phone line whose identity strings a caller sets; lineGetGeneralInfo lays them out as TAPI does
// (a null string: a field the phone doesn't report, of size 0).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TAPI
{
    public enum LINEINITIALIZEEXOPTION : uint { LINEINITIALIZEEXOPTION_USEEVENT }
    public enum LINECALLPRIVILEGE { LINECALLPRIVILEGE_MONITOR }
    public enum LINEMEDIAMODE { LINEMEDIAMODE_INTERACTIVEVOICE }

    [StructLayout(LayoutKind.Sequential)]
    public struct LINEINITIALIZEEXPARAMS
    {
        public uint dwTotalSize;
        public uint dwNeededSize;
        public uint dwOptions;
        public IntPtr hEvent;
        public IntPtr hCompletionPort;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LINEEXTENSIONID
    {
    }

    // header of lineGetGeneralInfo's buffer: sizes, then size and offset of each string
    [StructLayout(LayoutKind.Sequential)]
    public struct LINEGENERALINFO
    {
        public int dwTotalSize, dwNeededSize, dwUsedSize;
        public int dwManufacturerSize, dwManufacturerOffset;
        public int dwModelSize, dwModelOffset;
        public int dwRevisionSize, dwRevisionOffset;
        public int dwSerialNumberSize, dwSerialNumberOffset;
        public int dwSubscriberNumberSize, dwSubscriberNumberOffset;
    }

    public static class Tapi
    {
        public static string Manufacturer = "", Model = "", Revision = "", SerialNumber = "", SubscriberNumber = "";

        /// <summary>
        /// Always succeeds, giving handle 1 and one line device whatever the arguments; the real
        /// call starts a TAPI session and reports the phone's actual line count.
        /// </summary>
        public static int lineInitializeEx(out IntPtr hLineApp, IntPtr hInstance, IntPtr lpfnCallback, string lpszFriendlyAppName, out int lpdwNumDevs, ref int lpdwAPIVersion, ref LINEINITIALIZEEXPARAMS lpLineInitializeExParams)
        {
            hLineApp = new IntPtr(1);
            lpdwNumDevs = 1;
            return 0;
        }

        public static int lineNegotiateAPIVersion(IntPtr hLineApp, int dwDeviceID, int dwAPILowVersion, int dwAPIHighVersion, out int lpdwAPIVersion, out LINEEXTENSIONID lpExtensionID)
        {
            // Agrees on the caller's highest version without checking it against the device,
            // unlike the real call.
            lpdwAPIVersion = dwAPIHighVersion;
            lpExtensionID = new LINEEXTENSIONID();
            return 0;
        }

        public static int lineOpen(IntPtr hLineApp, int dwDeviceID, out IntPtr lphLine, int dwAPIVersion, int dwExtVersion, IntPtr dwCallbackInstance, int dwPrivileges, int dwMediaModes, IntPtr lpCallParams)
        {
            lphLine = new IntPtr(1);
            return 0;
        }

        public static int lineGetGeneralInfo(IntPtr hLine, byte[] lpLineGeneralInfo)
        {
            string[] strings = { Manufacturer, Model, Revision, SerialNumber, SubscriberNumber };
            int offset = Marshal.SizeOf(typeof(LINEGENERALINFO));
            int needed = offset;
            foreach (string s in strings)
                needed += s == null ? 0 : (s.Length + 1) * 2;
            BitConverter.GetBytes(needed).CopyTo(lpLineGeneralInfo, 4);
            if (BitConverter.ToInt32(lpLineGeneralInfo, 0) < needed)
                return 0;
            for (int i = 0; i < strings.Length; i++)
            {
                byte[] text = strings[i] == null ? new byte[0] : Encoding.Unicode.GetBytes(strings[i] + "\0");
                BitConverter.GetBytes(text.Length).CopyTo(lpLineGeneralInfo, 12 + i * 8);
                BitConverter.GetBytes(offset).CopyTo(lpLineGeneralInfo, 16 + i * 8);
                text.CopyTo(lpLineGeneralInfo, offset);
                offset += text.Length;
            }
            BitConverter.GetBytes(offset).CopyTo(lpLineGeneralInfo, 8);
            return 0;
        }

        /// <summary>
        /// Does nothing and succeeds; the real lineClose and lineShutdown release their handles.
        /// </summary>
        public static int lineClose(IntPtr hLine)
        {
            return 0;
        }

        public static int lineShutdown(IntPtr hLineApp)
        {
            return 0;
        }
    }
}
