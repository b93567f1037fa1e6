using System.Net;
using System.Net.NetworkInformation;
using SharpPcap;
using PacketDotNet;
using PacketDotNet.Utils;

namespace ARPscanner
{
    static class Sender
    {
        public static void SendArpRequest(ILiveDevice device, IPAddress srcIp, IPAddress dstIp, PhysicalAddress srcMac,  PhysicalAddress dstMac)
        {
            //Create target hardware address - all zeroes
            PhysicalAddress zeroMac = PhysicalAddress.Parse("00-00-00-00-00-00");
            //Create ARP request
            ArpPacket arpRequest = new ArpPacket(ArpOperation.Request, zeroMac, dstIp, srcMac, srcIp);

            //Create Ethernet frame to destination address
            EthernetPacket ethPacket = new EthernetPacket(srcMac, dstMac, EthernetType.Arp);
            // The ARP packet becomes the Ethernet payload, so a single send puts the whole frame
            // on the wire.
            ethPacket.PayloadPacket = arpRequest;

            //send the ARP request
            device.SendPacket(ethPacket);
        }
    }
}
