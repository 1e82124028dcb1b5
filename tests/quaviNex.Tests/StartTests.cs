/*
 * Checks what RunEvent builds from a data folder: the device list, the chosen device's events, and
 * nothing to run when the event files are empty or missing. Also checks how StatusCommManager
 * reads a .dev file's type line and address.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using eMobile;
using Xunit;

namespace quaviNex.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartListsTheDevicesAndTheChosenDevicesEvents()
        {
            var devices = Installation.Combo("DeviceName");
            var events = Installation.Combo("EventName");
            // The sample installation's devices.txt order.
            Assert.Equal(new object[] { "Programs - P", "Scenes - S", "Living Room", "External Manager" }, devices.Items.Cast<object>());

            devices.SelectedIndex = 2;
            Assert.Equal(new object[] { "Ceiling Light On", "Ceiling Light Off", "Heating On", "Heating Off" }, events.Items.Cast<object>());
            Assert.Equal(4, Installation.Combo("DirectEvent").Items.Count);

            devices.SelectedIndex = 0;
            // Programs - P has no events.
            Assert.Empty(events.Items.Cast<object>());
        }

        [Fact]
        public void EmptyOrMissingEventFilesLeaveNothingToRun()
        {
            String path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(path + "mobile");
            File.WriteAllText(path + "mobile/devices.txt", "");
            var re = new RunEvent(path, Form1.enc, new String[10]);     // no devices
            Assert.Empty(((ComboBox)re.Controls["DeviceName"]).Items.Cast<object>());

            // Empty has an empty event file and a .dxt of one blank line; No Commands has one
            // event, On, but no .dxt file.
            File.WriteAllText(path + "mobile/devices.txt", "Empty\nNo Commands\n");
            File.WriteAllText(path + "mobile/Empty.txt", "");
            File.WriteAllText(path + "mobile/Empty.dxt", "\n");
            File.WriteAllText(path + "mobile/No Commands.txt", "On\n");
            re = new RunEvent(path, Form1.enc, new String[10]);         // "Empty" chosen: no events, no commands
            Assert.Empty(((ComboBox)re.Controls["EventName"]).Items.Cast<object>());
            ((ComboBox)re.Controls["DeviceName"]).SelectedIndex = 1;     // an event without its .dxt line
            // Without the .dxt line there is nothing to append, so the append is refused and the
            // queue is left empty.
            Assert.False(re.AppendEventFromRunCommand());
            Assert.Empty(EventsToSendTests.Queued());
            Directory.Delete(path, true);
        }

        [Fact]
        public void CommManagerIsKnownByItsTypeLineAndNamesItsFolderByAddress()
        {
            // The file's lines are name, 0, 254, CM: the type is line index 3, and the two address
            // parts are padded to three digits each.
            String dev = StatusRalrarenTests.DevFile("0\n254\nCM");
            var cm = new StatusCommManager(dev, Form1.enc);
            Assert.True(cm.IsCommManager);
            Assert.Equal("000254", cm.DevAdr);
            File.Delete(dev);

            // RM is not a CommManager, and 12 and 3 give 012003.
            dev = StatusRalrarenTests.DevFile("12\n3\nRM");
            cm = new StatusCommManager(dev, Form1.enc);
            Assert.False(cm.IsCommManager);
            Assert.Equal("012003", cm.DevAdr);
            File.Delete(dev);
        }
    }
}
