using System.IO;

using Newtonsoft.Json;

using POS.Models;

namespace POS.Helpers;

/// <summary>
/// Reads and writes config.json in the executable's folder, whatever the working directory is.
/// </summary>
public static class ConfigrationHelper
{
    private static readonly string path = Path.Combine(AppContext.BaseDirectory, "config.json");

    public static AppConfig Read() => JsonConvert.DeserializeObject<AppConfig>(File.ReadAllText(path));

    public static void Write(AppConfig config) => File.WriteAllText(path, JsonConvert.SerializeObject(config, Formatting.Indented));
}
