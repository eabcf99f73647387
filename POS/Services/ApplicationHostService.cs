/*
 * Runs as a hosted service: when the host starts, it hands the shell window's frame to navigation,
 * shows the window, then loads the launch page by its view model's full name.
 */
using Microsoft.Extensions.Hosting;

using POS.Contracts.Services;
using POS.Contracts.Views;
using POS.ViewModels;

namespace POS.Services;

/// <summary>
/// Opens the shell window once the host starts and shows the launch page in it.
/// </summary>
public class ApplicationHostService : IHostedService
{
    private readonly IServiceProvider serviceProvider;
    private readonly INavigationService navigation;

    public ApplicationHostService(IServiceProvider serviceProvider, INavigationService navigation)
    {
        this.serviceProvider = serviceProvider;
        this.navigation = navigation;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        var shellWindow = serviceProvider.GetService(typeof(IShellWindow)) as IShellWindow;
        // Must come before NavigateTo, which navigates the frame this call stores.
        navigation.Initialize(shellWindow.GetNavigationFrame());
        shellWindow.ShowWindow();
        navigation.NavigateTo(typeof(LaunchViewModel).FullName);
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
