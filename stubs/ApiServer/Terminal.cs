// Stands in for the card terminal ("Mada") that the client reaches over a local WebSocket.
using System.Globalization;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;

namespace ApiServer;

/// <summary>
/// Answers each SALE: approved (ResponseCode "00") for an amount above zero, declined ("05")
/// otherwise, and "12" for a request it cannot read.
/// </summary>
public static class Terminal
{
    private static readonly string Invalid = JsonSerializer.Serialize(new { ResponseCode = "12", Status = "INVALID TRANSACTION" });

    public static string Answer(string request)
    {
        try
        {
            using var json = JsonDocument.Parse(request);
            var body = json.RootElement.GetProperty("Body").GetString();
            var amount = decimal.Parse(json.RootElement.GetProperty("Amount").GetString(), CultureInfo.InvariantCulture);
            if (body != "SALE")
            {
                return Invalid;
            }
            var (code, status) = amount > 0 ? ("00", "APPROVED") : ("05", "DECLINED");
            return JsonSerializer.Serialize(new { ResponseCode = code, Status = status, Amount = amount.ToString("F2", CultureInfo.InvariantCulture) });
        }
        catch (Exception ex) when (ex is JsonException or KeyNotFoundException or InvalidOperationException or FormatException or ArgumentNullException)
        {
            return Invalid;
        }
    }

    /// <summary>
    /// One answer for each text message until the client goes away.
    /// </summary>
    public static async Task Serve(HttpContext context)
    {
        if (!context.WebSockets.IsWebSocketRequest)
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }
        using var socket = await context.WebSockets.AcceptWebSocketAsync();
        var buffer = new byte[4096];
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                using var message = new MemoryStream();
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(buffer, context.RequestAborted);
                    message.Write(buffer, 0, result.Count);
                }
                while (!result.EndOfMessage);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                    return;
                }
                var answer = Encoding.UTF8.GetBytes(Answer(Encoding.UTF8.GetString(message.ToArray())));
                await socket.SendAsync(answer, WebSocketMessageType.Text, true, context.RequestAborted);
            }
        }
        catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
        {
            // The client left without closing, as the point of sale does after its one answer.
        }
    }
}
