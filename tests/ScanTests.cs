using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using CalneRexNas;
using QuadaTra.MainClass;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalneRexTools.Tests
{
    public class ScanTests
    {
        [Fact]
        public void ScanListsAnOldCalneRexAndAWindows10Nas()
        {
            using (NasServer old = new NasServer("127.0.0.2", "OldNas", "CR-400", "SN-OLD", "2.1.0", "00-11-22-33-44-55", "admin", "pw", false))
            using (NasServer win = new NasServer("127.0.0.3", "WinNas", "CR-W10", "SN-WIN", "10.0.1", "", "admin", "pw", true))
            {
                old.Start();
                win.Start();
                FindCalneRex finder = new FindCalneRex();
                List<NasInfo> found = null;
                // Changed may fire with partial lists, so only a list holding both devices is
                // kept.
                finder.Changed += (sender, list, e) => { if (list.Count == 2) found = list; };

                finder.Scan();

                // Allows up to 30 seconds for the scan to reach both loopback addresses.
                Assert.True(SpinWait.SpinUntil(() => found != null, 30000), "the scan did not list both NAS devices");
                NasInfo o = found.Single(n => n.NasIP.Equals(IPAddress.Parse("127.0.0.2")));
                // These come from the Hostname, Model, SN, Version and MacAddr elements of the XML
                // answer.
                Assert.Equal(new[] { "OldNas", "CR-400", "SN-OLD", "2.1.0", "00-11-22-33-44-55" }, new[] { o.HostName, o.Model, o.SN, o.Version, o.MacAddr });
                NasInfo w = found.Single(n => n.NasIP.Equals(IPAddress.Parse("127.0.0.3")));
                Assert.Equal(new[] { "WinNas", "CR-W10", "SN-WIN", "10.0.1" }, new[] { w.HostName, w.Model, w.SN, w.Version });
            }
        }
    }
}
