using System.Text.Json;

namespace POS.Helpers;

/// <summary>
/// Reads the card terminal's answer to a SALE: a JSON object whose ResponseCode is "00" when the
/// payment was approved.
/// </summary>
public static class MadaResponseHelper
{
    public static bool Success(string response)
    {
        try
        {
            using var json = JsonDocument.Parse(response);
            return json.RootElement.TryGetProperty("ResponseCode", out var code) && code.GetString() == "00";
        }
        catch (Exception ex) when (ex is JsonException or InvalidOperationException or ArgumentNullException)
        {
            return false;
        }
    }
}
