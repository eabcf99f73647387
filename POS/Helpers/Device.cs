using System.Management;

namespace POS.Helpers;

public static class Device
{
    /// <summary>
    /// The first disk's serial and the processor id joined by a dot. It is read once.
    /// </summary>
    public static string MachineCode { get; } = Read("Win32_DiskDrive", "SerialNumber") + "." + Read("Win32_Processor", "ProcessorId");

    private static string Read(string table, string property)
    {
        using var searcher = new ManagementObjectSearcher($"SELECT {property} FROM {table}");
        return searcher.Get().Cast<ManagementBaseObject>().Select(x => x[property]?.ToString().Trim()).FirstOrDefault(x => !string.IsNullOrEmpty(x));
    }

    /// <summary>
    /// The server reads the app's version from this.
    /// </summary>
    public static string GetUserAgent() => "POS/" + App.Version;
}
