// Stand-in for the publishing SDK (TabTale): the network check, which asks the machine.
using System.Net.NetworkInformation;

namespace TabTale
{
    public class NetworkCheck
    {
        /// <summary>
        /// True when a network interface other than loopback is up.
        /// </summary>
        public bool HasInternetConnection()
        {
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkInterface.OperationalStatus == OperationalStatus.Up && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
