/*
 * Decodes status bytes into a StatusRalraren built from a temporary .dev file of the given type.
 * The tests check where RM, HM and EM devices take their outputs, inputs, sensor values,
 * temperatures and alarm states from.
 */
using System;
using System.IO;
using System.Linq;
using eMobile;
using Xunit;

namespace quaviNex.Tests
{
    public class StatusRalrarenTests
    {
        // a .dev file: name, address high, address low, type, then 67 empty name lines
        public static String DevFile(String addressAndType)
        {
            String dev = Path.GetTempFileName();
            File.WriteAllText(dev, "Dev\n" + addressAndType + "\n" + new String('\n', 67));
            return dev;
        }

        static StatusRalraren Decode(String type, params int[] indexAndValue)
        {
            String dev = DevFile("0\n1\n" + type);
            StatusRalraren device = new StatusRalraren(dev, Form1.enc);
            File.Delete(dev);
            // Every status byte not named is zero.
            byte[] status = new byte[256];
            for (int i = 0; i < indexAndValue.Length; i += 2)
                status[indexAndValue[i]] = (byte)indexAndValue[i + 1];
            Assert.True(device.WriteCheckIfChangedAndCpy(status, false));
            return device;
        }

        static int[] On(bool[] states)
        {
            return Enumerable.Range(0, states.Length).Where(i => states[i]).ToArray();
        }

        [Fact]
        public void RmOutputsAndInputsComeFromTheirBytes()
        {
            // Bytes 18, 19, 20 and 23 hold outputs 0-7, 8-15, 16-23 and 24-31, bit 0 first. Bytes
            // 21 and 22 hold inputs 0-15: 0x10 in 21 is input 4, and 0x20 in 22 is input 13.
            StatusRalraren rm = Decode("RM", 18, 0x01, 19, 0x02, 20, 0x04, 23, 0x80, 21, 0x10, 22, 0x20);
            Assert.Equal(new[] { 0, 9, 18, 31 }, On(rm.OutputStates));
            Assert.Equal(new[] { 4, 13 }, On(rm.InputStates));
        }

        [Fact]
        public void HmOutputsComeFromBytes34To36AndItHas16Sensors()
        {
            StatusRalraren hm = Decode("HM", 34, 0x01, 35, 0x02, 36, 0x04, 18, 0x01, 19, 0x02);
            Assert.Equal(new[] { 0, 9, 18 }, On(hm.OutputStates));
            // Sensor 8's raw value is bytes 18 and 19, high byte first.
            Assert.Equal(0x0102, hm.SensorABSValues[8]);
        }

        [Fact]
        public void TemperatureWithTheDefaultCalibration()
        {
            StatusRalraren rm = Decode("RM", 2, 0x02, 3, 0x5B, 4, 0x02, 5, 0x39);
            // Raw 0x025B = 603 gives 21.7 and 0x0239 = 569 gives 5.1; a sensor left at zero gives
            // -273.
            Assert.Equal(new[] { 21.7, 5.1, -273 }, rm.SensorTemps.Take(3));
        }

        [Fact]
        public void EmAlarmSensorsActive()
        {
            StatusRalraren em = Decode("EM", 29, 0x01, 30, 0x80, 31, 0x02);
            // Bytes 29 and 30 give sensors 0-15, and byte 31 starts at 16: 0x80 in 30 is 15, and
            // 0x02 in 31 is 17.
            Assert.Equal(new[] { 0, 15, 17 }, On(em.AlarmSensorsActive));

            em = Decode("EM", 61, 0x01, 65, 0x02);     // group C's alarm bytes: sensors 80-111, then 112-119
            // 0x02 in byte 65 is sensor 112 + 1.
            Assert.Equal(new[] { 80, 113 }, On(em.AlarmSensorsAlarm));
        }
    }
}
