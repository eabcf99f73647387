namespace POS.Models;

/// <summary>
/// The settings kept in config.json beside the executable. Password is stored encrypted.
/// </summary>
public class AppConfig
{
    public string Langauge { get; set; } = "en";
    public string Server { get; set; } = "https://hub.example/";
    public string Uid { get; set; }
    public string Password { get; set; }
}
