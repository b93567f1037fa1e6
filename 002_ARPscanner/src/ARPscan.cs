using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using SharpPcap;
using SharpPcap.LibPcap;
using PacketDotNet;
using System.Threading;
using NetworkHelper;

namespace ARPscanner
{
    /// <summary>
    /// Sends one ARP request to every address in the given network and collects the sender address
    /// of each ARP frame that comes back to this MAC.
    /// </summary>
    class ARPscan
    {
        ILiveDevice device;
        List<IPAddress> liveHosts;

        public IPAddress Network
        {
            get;
            set;
        }

        public PhysicalAddress SrcMac
        {
            get;
            set;
        }

        public uint NetMaskLenght
        {
            get;
            set;
        }

        private PhysicalAddress broadcastMac = PhysicalAddress.Parse("FF-FF-FF-FF-FF-FF");

        public ARPscan(ILiveDevice device, IPAddress network, uint netMaskLenght, PhysicalAddress srcMac)
        {
            this.device = device;
            this.Network = network;
            this.SrcMac = srcMac;
            this.NetMaskLenght = netMaskLenght;
            this.liveHosts = new List<IPAddress>();
        }

        public void startScan()
        {
            //open device and register event handler
            device.Open();
            // The handler is registered before capture starts so that replies to the first
            // requests are not lost.
            device.OnPacketArrival += new PacketArrivalEventHandler(catchArpPacketsEventHandler);

            //set device filter:
            //fetch only ARP packets sent to this machine
            string filterRule = "ether proto 0x0806 and ether dst host " + this.SrcMac.ToString();
            // 0x0806 is the ARP EtherType; the destination-MAC clause drops the broadcast
            // requests, including this scanner's own.
            device.Filter = filterRule;

            //Now, start capturing:
            device.StartCapture();

            //Get all possible addresses in network
            List <IPAddress> allIPs = IPAddressesCalculation.GetListIpInNetwork(this.Network, this.NetMaskLenght);

            //Get my source IP address
            LibPcapLiveDevice liveDevice = (LibPcapLiveDevice)device;
            // Takes the device's second listed address as the source IP, so the scan depends on
            // that entry being the IPv4 address.
            IPAddress srcIP = liveDevice.Addresses[1].Addr.ipAddress;

            // Runs a single pass; raising the bound would resend every request, and the duplicate
            // check in the handler keeps repeat replies out of the list.
            for (int i = 0; i < 1; i++)
            {
                //Now for each address send ARP request
                foreach(IPAddress dstIP in allIPs)
                {
                    //Send ARP request with source ip src MAC
                    //to destination IP. Mac address broadcast.
                    Sender.SendArpRequest(device, srcIP, dstIP, this.SrcMac, this.broadcastMac);

                    // With a 100 ms gap, a /24 of 254 hosts takes roughly 25 seconds to send.
                    Thread.Sleep(100);
                }
            }

           //and wait ...
           Console.WriteLine("waiting on ARP frames arrival");
           // Gives late replies 2 seconds to arrive before capture stops; anything later is not
           // counted.
           Thread.Sleep(2000);
            device.StopCapture();
            device.Close();
            printLiveHosts();
        }

        /// <summary>
        /// Runs on the capture thread. Any ARP frame sent to this MAC is counted, replies or not,
        /// and each sender IP is reported only once.
        /// </summary>
        private void catchArpPacketsEventHandler(object sender, PacketCapture e)
        {
            //parse a packet from e.GetPacket().Data array
            Packet packet = e.GetPacket().GetPacket();

            //Extract encapsulated ARP packet
            ArpPacket arpPacket = packet.Extract<ArpPacket>();

            //Extract IP address from ARP packet.
            IPAddress senderAddr = arpPacket.SenderProtocolAddress;

            // Contains makes each check linear in the number of hosts already found.
            if (!liveHosts.Contains(senderAddr))
            {
                liveHosts.Add(senderAddr);
                Console.WriteLine("host {0} is online!", senderAddr.ToString());
            }
        }

        public void printLiveHosts()
        {
            Console.WriteLine("--------------");
            Console.WriteLine("Live hosts: ");
            foreach (IPAddress addr in liveHosts)
            {
                Console.WriteLine(addr.ToString());
            }
            Console.WriteLine();
            Console.WriteLine("Scan done:  {0} hosts UP", liveHosts.Count);
        }

    }
}
