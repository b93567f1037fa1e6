using System;
using System.Linq;
using System.Net;
using NetworkHelper;
using Xunit;

namespace Tests
{
    public class ScannerTests
    {
        [Fact]
        public void HostAddressesLieStrictlyBetweenNetworkAndBroadcast()
        {
            var hosts = IPAddressesCalculation.GetListIpInNetwork(IPAddress.Parse("10.77.0.5"), 29);
            Assert.Equal(Enumerable.Range(1, 6).Select(i => "10.77.0." + i), hosts.Select(h => h.ToString()));
            Assert.Throws<ArgumentOutOfRangeException>(() => IPAddressesCalculation.GetListIpInNetwork(IPAddress.Parse("10.77.0.0"), 33));
        }
    }
}
