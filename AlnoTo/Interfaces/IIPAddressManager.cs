namespace AlnoTo.Interfaces
{
    /// <summary>
    /// The device's IP address; each platform head implements it and registers it with
    /// DependencyService.
    /// </summary>
    public interface IIPAddressManager
    {
        string GetIPAddress();
    }
}
