/*
 * Parses one "network/maskLength" argument, lists the capture devices, asks
 * Conn.GetBestInterfaceIndex which device reaches that network, and opens that device to read its
 * MAC. The argument, device and MAC are then handed to ARPscan, whose startScan sends the requests
 * and prints the replies it collects.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Linq;
using SharpPcap;
using SharpPcap.LibPcap;
using PacketDotNet;
using NetworkHelper;
using ARPresolver;

namespace ARPscanner
{
    class Program
    {
        /// <summary>
        /// Set only by parseArguments and read by Main; the mask length is passed unchecked to
        /// ARPscan.
        /// </summary>
        static IPAddress networkIP;
        static uint netMaskLenght;
        static int deviceIndex;

        static void Main(string[] args)
        {
            Console.WriteLine("ARP Scanner ver. 0.2 \nCreated by Garsavo Telberio aka Obmefen http://obmefen.example");
            Console.WriteLine();

            Console.WriteLine("Loading SharpPcap library ...");
            // This must run before GetBestInterfaceIndex because it fills networkIP, and on any
            // bad input the process exits here.
            parseArguments(args);
            printInterfaces();

            // The returned number is used directly as the position in CaptureDeviceList, so a
            // negative value is treated as "no matching device".
            deviceIndex = Conn.GetBestInterfaceIndex(networkIP);
            if (deviceIndex < 0)
            {
                Console.WriteLine("There is no network device for network {0}", networkIP.ToString());
                Environment.Exit(1);
            }
            PhysicalAddress myMac;

            //initialize SharpPcap device
            CaptureDeviceList devices = CaptureDeviceList.Instance;
            ILiveDevice device = devices[deviceIndex];
            // The device is opened before MacAddress is read; that MAC becomes both the ARP sender
            // address and the destination in ARPscan's capture filter.
            device.Open();
            myMac = device.MacAddress;
            
            ARPscan scanner = new ARPscan(device, networkIP, netMaskLenght, myMac);
            Console.WriteLine("Scanning for network {0} started!", networkIP.ToString());
            scanner.startScan();
            // Keeps the console open after the scan summary until Enter is pressed.
            Console.ReadLine();
        }

        public static void printInterfaces()
        {
            CaptureDeviceList devices = CaptureDeviceList.Instance;
            if (devices.Count < 1)
            {
                Console.WriteLine("No devices were found on this machine");
                return;
            }
            Console.WriteLine("\nThe following devices are available on this machine:");
            Console.WriteLine("----------------------------------------------------\n");
            foreach (ICaptureDevice dev in devices)
            {
                Console.WriteLine("{0}\n", dev.ToString());
            }
        }

        private static void parseArguments(string[] args)
        {
            //Is there only /h or netAdd/mask?
            if (args.Length != 1)
            {
                Console.WriteLine("Bad parameters!");
                Console.WriteLine("-------------------------------");
                printHelp();
                Environment.Exit(0);
            }

            string argumentString = args[0];

            //display help
            if (argumentString == "/h")
            {
                printHelp();
                Environment.Exit(0);
            }

            //split argument string into two strings.
            string[] parts = argumentString.Split('/');

            //Check if array has 2 elements
            if (parts.Length != 2)
            {
                Console.WriteLine("Bad parameters!");
                Console.WriteLine("-------------------------------");
                printHelp();
                Environment.Exit(0);
            }

            try
            {
                networkIP = IPAddress.Parse(parts[0]);
                netMaskLenght = uint.Parse(parts[1]);
            }
            catch (Exception e)
            {
                Console.WriteLine("Bad parameters!");
                Console.WriteLine("-------------------------------");
                Console.WriteLine(e.Message);
                printHelp();
                Environment.Exit(0);
            }          
        }

        private static void printHelp()
        {
            Console.WriteLine("HELP");
            Console.WriteLine("ARP scanner for LAN, created by Obmefen.");
            Console.WriteLine("-------------------");
            Console.WriteLine("Usage: ARPscanner networkAddres/netmaskLength");
            Console.WriteLine("Example: Arpscanner 192.168.1.0/24");
            Console.WriteLine("-------------------");
            Console.WriteLine("use parameter /h for show this help message.");
            // Because this waits for Enter, each help path in parseArguments exits only after a
            // key press.
            Console.ReadLine();
        }
    }
}
