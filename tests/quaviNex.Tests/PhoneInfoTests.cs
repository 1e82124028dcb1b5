using TAPI;
using Xunit;

namespace quaviNex.Tests
{
    public class PhoneInfoTests
    {
        [Fact]
        public void GetReadsThePhonesIdentity()
        {
            Tapi.Manufacturer = "HTC";
            Tapi.Model = "Touch Pro2";
            Tapi.Revision = "";
            Tapi.SerialNumber = "35391202";
            Tapi.SubscriberNumber = "260021234";
            string manufacturer, model, revision, serial, subscriber;
            PhoneInfo.Get(out manufacturer, out model, out revision, out serial, out subscriber);
            Assert.Equal(new[] { "HTC", "Touch Pro2", "", "35391202", "260021234" },
                new[] { manufacturer, model, revision, serial, subscriber });

            Tapi.SubscriberNumber = null;     // a field the phone doesn't report
            PhoneInfo.Get(out manufacturer, out model, out revision, out serial, out subscriber);
            // A null string, laid out with size 0, reads back as empty, the same as the Revision
            // that was set empty.
            Assert.Equal("", subscriber);
        }
    }
}
