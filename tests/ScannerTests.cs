using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using NetworkHelper;
using Xunit;

namespace Tests
{
    public class ScannerTests
    {
        /// <summary>
        /// Starts the scanner as its users do, "dotnet ARPscanner.dll argument" with standard input
        /// closed, and returns what it prints.
        /// </summary>
        static string RunScanner(string argument)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ARPscanner.dll"));
            if (argument != null) start.ArgumentList.Add(argument);
            using var scanner = Process.Start(start);
            // Closed input keeps a console read from waiting for a key that nobody types.
            scanner.StandardInput.Close();
            // Reading all output before waiting matters: otherwise a full output pipe could block
            // the scanner, and WaitForExit would never return.
            string output = scanner.StandardOutput.ReadToEnd();
            Assert.True(scanner.WaitForExit(60000), "the scanner did not end");
            return output;
        }

        [Fact]
        public void ScanListsTheDevicesThenTheHostsThatAnswer()
        {
            TestLan.Check();
            // Of the hosts .1 to .6, only .2 and .3 answer, giving 2 hosts UP.
            string output = RunScanner("10.77.0.0/29");
            Assert.Contains("lan0", output);
            Assert.Contains("host 10.77.0.2 is online!", output);
            Assert.Contains("host 10.77.0.3 is online!", output);
            Assert.Contains("Scan done:  2 hosts UP", output);
        }

        [Fact]
        public void ScanOutsideTheLocalSubnetsGoesThroughTheGatewaysDevice()
        {
            TestLan.Check();
            Assert.Contains("Scan done:  0 hosts UP", RunScanner("10.99.0.0/30"));
        }

        [Fact]
        public void HelpShowsTheUsage()
        {
            Assert.Contains("Usage: ARPscanner networkAddres/netmaskLength", RunScanner("/h"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("10.77.0.0")]
        [InlineData("abc/24")]
        public void BadParametersShowTheHelp(string argument)
        {
            string output = RunScanner(argument);
            int bad = output.IndexOf("Bad parameters!");
            // The error must come before the usage text. The output is shown as the failure
            // message.
            Assert.True(bad >= 0 && output.IndexOf("Usage: ARPscanner", bad) > bad, output);
        }

        [Fact]
        public void HostAddressesLieStrictlyBetweenNetworkAndBroadcast()
        {
            var hosts = IPAddressesCalculation.GetListIpInNetwork(IPAddress.Parse("10.77.0.5"), 29);
            Assert.Equal(Enumerable.Range(1, 6).Select(i => "10.77.0." + i), hosts.Select(h => h.ToString()));
            Assert.Throws<ArgumentOutOfRangeException>(() => IPAddressesCalculation.GetListIpInNetwork(IPAddress.Parse("10.77.0.0"), 33));
        }
    }
}
