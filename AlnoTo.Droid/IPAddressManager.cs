/*
 * Registers this class with Xamarin.Forms' DependencyService, so shared code can ask the platform
 * for the device's IPv4 address.
 */
[assembly: Xamarin.Forms.Dependency(typeof(AlnoTo.Droid.IPAddressManager))]

namespace AlnoTo.Droid
{
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using AlnoTo.Interfaces;

    /// <summary>
    /// The device's IPv4 address: the first one of a network interface that is up, loopback last.
    /// </summary>
    public class IPAddressManager : IIPAddressManager
    {
        public string GetIPAddress()
        {
            // Interfaces that are up come first. Ordering by the loopback flag sorts false before
            // true, so loopback addresses come last.
            var addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                .OrderBy(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            // With no IPv4 unicast address on any listed interface, the loopback text is returned
            // instead of null.
            return addresses.FirstOrDefault()?.Address.ToString() ?? "127.0.0.1";
        }
    }
}
