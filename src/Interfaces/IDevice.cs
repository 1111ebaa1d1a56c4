namespace CaltaNia.Interfaces
{
    /// <summary>
    /// Platform identity of the device, sent with every request.
    /// </summary>
    public interface IDevice
    {
        string GetIdentifier();
    }
}
