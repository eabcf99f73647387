/*
 * Keeps a SignalR link to the server hub for one store. Connect builds an auto-reconnecting
 * connection to Config.Server plus "drarenoHub", passing StoreId in the query. Each
 * "ReceiveMessage" call raises the Online menu item's badge count on the UI thread and plays an
 * embedded sound. Connection failures are shown through App.ShowMessage rather than thrown.
 * Disconnect stops and disposes the connection.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

public class SignalRService
{
    private readonly POS.ViewModels.ShellViewModel _shellViewModel;
    private HubConnection _connection;

    public SignalRService(POS.ViewModels.ShellViewModel shellViewModel)
    {
        _shellViewModel = shellViewModel;
    }

    public async Task Connect(Guid StoreId)
    {
        try
        {
            string url = POS.App.Config.Server + "drarenoHub";

            // بناء الاتصال
            _connection = new HubConnectionBuilder()
                .WithUrl($"{url}?StoreId={StoreId}")
                .WithAutomaticReconnect()
                .ConfigureLogging(logging =>
                {
                    logging.SetMinimumLevel(LogLevel.Information);
                })
                .Build();

            // The orderId payload is not read; each message adds one to the badge.
            _connection.On<string>("ReceiveMessage", (orderId) =>
            {
                // The handler runs off the UI thread, and the menu items belong to the UI, so the
                // update is marshalled through Invoke.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The item is matched by its localized label, so it must equal the Online
                    // resource in the current culture.
                    var onlineMenu = _shellViewModel.MenuItems.FirstOrDefault(m => m.Label == POS.Properties.Resources.Online);
                    if (onlineMenu != null)
                    {
                        // A count of "3" becomes "4", while an empty or non-numeric count restarts
                        // at "1".
                        if (int.TryParse(onlineMenu.NotificationCount, out int currentCount))
                        {
                            onlineMenu.NotificationCount = (currentCount + 1).ToString();
                        }
                        else
                        {
                            onlineMenu.NotificationCount = "1";
                        }
                        // The sound plays only when the Online item was found.
                        var assembly = Assembly.GetExecutingAssembly();
                        using var stream = assembly.GetManifestResourceStream("POS.Assets.Sounds.Notification.wav");
                        new SoundPlayer(stream).Play();

                    }
                });
            });

            await _connection.StartAsync();
        }
        catch (Exception ex)
        {
            POS.App.ShowMessage(ex.Message);
        }
    }

    /// <summary>
    /// This is a no-op when Connect never built a connection.
    /// </summary>
    public async Task Disconnect()
    {
        if (_connection != null)
        {
            await _connection.StopAsync();
            await _connection.DisposeAsync();
        }
    }
}
