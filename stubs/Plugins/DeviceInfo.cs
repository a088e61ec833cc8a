// Stand-in for the Xam.Plugin.DeviceInfo package (not served here): model and version from the OS.
using System;
using System.Runtime.InteropServices;

namespace Plugin.DeviceInfo
{
    public interface IDeviceInfo
    {
        string Model { get; }
        string Version { get; }
    }

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();

        class DeviceInfoImplementation : IDeviceInfo
        {
            public string Model => Environment.MachineName;
            public string Version => RuntimeInformation.OSDescription;
        }
    }
}
