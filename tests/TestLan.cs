using System.Linq;
using SharpPcap;
using SharpPcap.LibPcap;
using Xunit;

// The tests that use the LAN run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class TestLan
    {
        /// <summary>
        /// Fails the calling test, before anything is sent, unless it runs in the test LAN's
        /// namespace arpscan (tests/lan.sh): a capture device lan0 that holds 10.77.0.1.
        /// </summary>
        public static void Check()
        {
            Assert.True(CaptureDeviceList.New().OfType<LibPcapLiveDevice>().Any(d => d.Name == "lan0"
                && d.Addresses.Any(a => a.Addr.ipAddress?.ToString() == "10.77.0.1")),
                "not on the test LAN: run the tests with ip netns exec arpscan, after tests/lan.sh up");
        }
    }
}
