using System.Net;
using System.Net.NetworkInformation;

using System.Collections;
using System.Linq;


using SharpPcap.LibPcap;
using SharpPcap;


namespace ARPresolver {
    public class Conn {

        public static int GetBestInterfaceIndex(IPAddress dstIp) {

            CaptureDeviceList devices = CaptureDeviceList.Instance;
            int index = 0;

            foreach (ICaptureDevice device in devices) {
                LibPcapLiveDevice deviceLib = (LibPcapLiveDevice)device;
                if (isDstIpInLocalSubnet(dstIp, deviceLib)) {
                    return index;
                }
                index++;
            }

            index = 0;

            foreach (ICaptureDevice device in devices) {
                LibPcapLiveDevice deviceLib = (LibPcapLiveDevice)device;
                IPAddress gatewayIp = deviceLib.Interface.GatewayAddresses.FirstOrDefault() ?? IPAddress.Any;
                if (gatewayIp.ToString() != "0.0.0.0") {
                    return index;
                }
                index++;                
            }

            return -1;
        }

        private static bool isDstIpInLocalSubnet(IPAddress dstIp, LibPcapLiveDevice deviceLib) {

            IPAddress srcIpAddress = null;
            IPAddress maskIpAdress = null;

            // Devices with fewer than two address entries, or with a null address or mask in the
            // second one, are never treated as local.
            if (deviceLib.Addresses.Count > 1 && deviceLib.Addresses[1].Addr.ipAddress != null && deviceLib.Addresses[1].Netmask.ipAddress != null) {
                srcIpAddress = deviceLib.Addresses[1].Addr.ipAddress;
                maskIpAdress = deviceLib.Addresses[1].Netmask.ipAddress;
            }
            else {
                return false;
            }

 
            byte[] ipBytes = srcIpAddress.GetAddressBytes();
            byte[] maskBytes = maskIpAdress.GetAddressBytes();
            byte[] dstBytes = dstIp.GetAddressBytes();


            BitArray maskBits = new BitArray(maskBytes);
            int counter = 0;


            // Counting set bits gives the prefix length, for example 24 for 255.255.255.0.
            for (int i = 0; i < maskBits.Count; i++) {
                if (maskBits.Get(i))  {
                    counter++;
                }
            }


            BitArray ipBits = new BitArray(ipBytes);
            BitArray dstBits = new BitArray(dstBytes);

            for (int i = 0; i < counter; i++) {
                // BitArray stores each byte least significant bit first, so this maps the i-th bit
                // in network order to its index: i=0 gives 7 (top bit of byte 0), and i=9 gives
                // 8+7-1=14 (second bit of byte 1).
                int bit = (i / 8) * 8 + 7 - i % 8;
                if (ipBits.Get(bit) != dstBits.Get(bit)) {
                    return false;
                }
                
            }
            

            return true;
        }
    }
}
