using System;
using System.Net;

using ARPresolver;



namespace ARPresolverExample
{
    // The library's example: resolves each address given on the command line and prints it
    // with the MAC address of the host that answers.
    class Program {

        static void Main(string[] args) {
            ArpResolver resolver = new ArpResolver();
            foreach (string arg in args) {
                IPAddress ipAddress = IPAddress.Parse(arg);
                Console.WriteLine(ipAddress.ToString() + " " + resolver.GetMacAddress(ipAddress).ToString());
            }
        }
    }
}
