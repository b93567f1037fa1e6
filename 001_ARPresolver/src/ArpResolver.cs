/*
 * Resolves an IP address to a MAC address by broadcasting an ARP request on the interface chosen
 * by Conn.GetBestInterfaceIndex and waiting for a matching reply. GetMacAddress opens that device,
 * takes its own MAC and IP, narrows capture to ARP frames sent to its own MAC, then calls
 * SendArpRequest and polls captured packets. It returns the sender hardware address of the first
 * reply whose sender IP equals the target, or throws after about two seconds.
 */
using System;
using System.Net;
using System.Diagnostics;
using System.Net.NetworkInformation;



using SharpPcap;
using PacketDotNet;
using SharpPcap.LibPcap;



namespace ARPresolver
{
    public class ArpResolver {


        public PhysicalAddress GetMacAddress(IPAddress ipAddress) {

            PhysicalAddress srcMac = null;
            IPAddress srcIp = null;    

            CaptureDeviceList devices = CaptureDeviceList.Instance;
            // The index refers to the order of CaptureDeviceList.Instance, which Conn walks in the
            // same way, so it indexes straight into devices.
            int indexDevice = Conn.GetBestInterfaceIndex(ipAddress);
            if (indexDevice < 0 || indexDevice >= devices.Count) {
                throw new Exception("There is no network device for this acction");
            } 
            ILiveDevice device = devices[indexDevice];
            device.Open();
            srcMac = device.MacAddress;
            LibPcapLiveDevice deviceLib = (LibPcapLiveDevice)device;
            // Takes the second address entry, the same one Conn uses for its subnet test, as the
            // sender IP placed in the request.
            srcIp = deviceLib.Addresses[1].Addr.ipAddress;
            // 0x0806 is the ARP EtherType, and the MAC clause drops ARP broadcasts from other
            // hosts, leaving replies addressed to this interface.
            string filter = "ether proto 0x0806 and ether dst host " + srcMac.ToString();
            device.Filter = filter;

            Debug.WriteLine("resolving mac adress for " + ipAddress.ToString());

            PhysicalAddress dstMac = PhysicalAddress.Parse("FF-FF-FF-FF-FF-FF");

            SendArpRequest(device, srcIp, ipAddress, srcMac, dstMac);

            Debug.WriteLine("request send");

            Packet p = null;
            IPAddress arpSenderIp = null;
            PhysicalAddress arpDstMac = null;

            Stopwatch timer = new Stopwatch();
            timer.Start();

            while (true) {
                RawCapture packet = device.GetNextPacket(out PacketCapture e) == GetPacketStatus.PacketRead ? e.GetPacket() : null;
                // The deadline is checked after each read, so a packet that arrives past 2000 ms
                // still ends in a TimeoutException, and the device is closed before the throw.
                if (timer.ElapsedMilliseconds > 2000) { device.Close(); throw new TimeoutException("Timeout exceeded"); }
                if (packet == null) continue;
                p = PacketDotNet.Packet.ParsePacket(packet.LinkLayerType, packet.Data);
                ArpPacket arpPacket = p.Extract<ArpPacket>();
                arpSenderIp = arpPacket.SenderProtocolAddress;
                // The addresses are compared as strings, so any ARP frame from another sender is
                // skipped and polling continues.
                if (arpSenderIp.ToString() == ipAddress.ToString()) { 
                    arpDstMac = arpPacket.SenderHardwareAddress;
                    break;
                }
            }

            Debug.WriteLine("closing device");
            device.Close();

            return arpDstMac;
        }

        public static void SendArpRequest(ILiveDevice device, IPAddress srcIp, IPAddress dstIp, PhysicalAddress srcMac, PhysicalAddress dstMac) {
            PhysicalAddress zeroMac = PhysicalAddress.Parse("00-00-00-00-00-00");
            // The target hardware address is zeroed because it is the unknown being asked for,
            // while the Ethernet destination comes from the caller.
            ArpPacket arp = new ArpPacket(ArpOperation.Request, zeroMac, dstIp, srcMac, srcIp);
            EthernetPacket ether = new EthernetPacket(srcMac, dstMac, EthernetType.Arp);
            ether.PayloadPacket = arp;
            device.SendPacket(ether);
        }
    }
}
