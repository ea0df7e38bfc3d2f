// Replacement for the XLabs library (XLabs.Platform.Services): INetwork and Network, the connection status read from this machine's network interfaces.
using System.Net.NetworkInformation;

namespace XLabs.Platform.Services
{
    /// <summary>How the internet can be reached.</summary>
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork
    }

    /// <summary>Tells the connection status.</summary>
    public interface INetwork
    {
        /// <summary>The current connection status.</summary>
        NetworkStatus InternetConnectionStatus();
    }

    /// <summary>The connection status of the device stand-in, from this machine's interfaces.</summary>
    public class Network : INetwork
    {
        /// <summary>NotReachable in airplane mode; else carrier data for an Up Wwan/Ppp interface, Wi-Fi for any other Up one.</summary>
        public NetworkStatus InternetConnectionStatus()
        {
            if (Stubs.Device.Phone.AirplaneMode)
            {
                return NetworkStatus.NotReachable;
            }

            var status = NetworkStatus.NotReachable;
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (!IsUp(nic))
                {
                    continue;
                }

                var type = nic.NetworkInterfaceType;
                if (type == NetworkInterfaceType.Wwanpp || type == NetworkInterfaceType.Wwanpp2 || type == NetworkInterfaceType.Ppp)
                {
                    return NetworkStatus.ReachableViaCarrierDataNetwork;
                }
                status = NetworkStatus.ReachableViaWiFiNetwork;
            }
            return status;
        }

        private static bool IsUp(NetworkInterface nic)
        {
            if (nic.OperationalStatus == OperationalStatus.Up)
            {
                return true;
            }

            // Linux reports the loopback as Unknown (it has no carrier); it works all the same.
            return nic.NetworkInterfaceType == NetworkInterfaceType.Loopback && nic.OperationalStatus == OperationalStatus.Unknown;
        }
    }
}
