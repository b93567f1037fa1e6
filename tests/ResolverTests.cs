using System;
using System.Net;
using System.Net.NetworkInformation;
using ARPresolver;
using SharpPcap;
using SharpPcap.LibPcap;
using Xunit;

namespace Tests
{
    public class ResolverTests
    {
        [Fact]
        public void GetMacAddressReturnsTheMacOfTheHostThatAnswers()
        {
            TestLan.Check();
            var resolver = new ArpResolver();
            Assert.Equal(PhysicalAddress.Parse("02-00-00-77-00-02"), resolver.GetMacAddress(IPAddress.Parse("10.77.0.2")));
            Assert.Equal(PhysicalAddress.Parse("02-00-00-77-00-03"), resolver.GetMacAddress(IPAddress.Parse("10.77.0.3")));
            Assert.Throws<TimeoutException>(() => resolver.GetMacAddress(IPAddress.Parse("10.77.0.9")));
            // A lookup that times out must still leave the interface's capture device closed.
            Assert.False(((LibPcapLiveDevice)CaptureDeviceList.Instance[Conn.GetBestInterfaceIndex(IPAddress.Parse("10.77.0.9"))]).Opened);
        }

        [Theory]
        [InlineData("10.77.0.9", "lan0")]
        [InlineData("10.88.0.9", "wan0")]
        [InlineData("10.99.0.1", "wan0")]
        public void BestInterfaceHoldsTheTargetInItsSubnetElseHasTheGateway(string target, string device)
        {
            TestLan.Check();
            Assert.Equal(device, CaptureDeviceList.Instance[Conn.GetBestInterfaceIndex(IPAddress.Parse(target))].Name);
        }
    }
}
