using System;
using System.IO;
using System.Text;

namespace eMobile
{
    // An Ethernet device: a .dev file as StatusRalraren reads it, type "CM" for a CommManager
    public class StatusCommManager : StatusRalraren
    {
        public Boolean IsCommManager;
        public String DevAdr;   // the device's folder under mobile\: address high and low, three digits each

        public StatusCommManager(String name, Encoding enc) : base(name, enc)
        {
            if (File.Exists(name))
                IsCommManager = File.ReadAllLines(name, enc)[3] == "CM";
            DevAdr = DevAdrH.ToString("000") + DevAdrL.ToString("000");
        }
    }
}
