/*
 * Starts and stops the POS app. The constructor reads the config, points the HTTP and encryption
 * helpers at it, and sets the UI culture and flow direction before any window exists. OnStartup
 * then builds and starts a generic host whose container holds the navigation services, the shell
 * and the pages with their view models. Shared state such as the config, the signed-in user, the
 * privileges and the SignalR link lives in static fields. OnExit tears the host down and then
 * disconnects SignalR. Two handlers show errors and warnings as Metro dialogs over the shell
 * window.
 */
using System;
using System.IO;
using System.Windows;

using Api.Models;

using Draveza.ClassLib;

using MahApps.Metro.Controls.Dialogs;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

using POS.Contracts.Services;
using POS.Contracts.Views;
using POS.Helpers;
using POS.Models;
using POS.Services;
using POS.ViewModels;
using POS.Views;

namespace POS;

// For more information about application lifecycle events see https://docs.microsoft.com/dotnet/framework/wpf/app-development/application-management-overview

// WPF UI elements use language en-US by default.
// If you need to support other cultures make sure you add converters and explicitly specify the language of displayed strings.
// see https://docs.microsoft.com/dotnet/framework/wpf/advanced/wpf-globalization-and-localization-overview
public partial class App : Application
{
    public static string Version;
    public static string ApiKey = "YOUR_API_KEY";
    public static AppConfig Config;
    /// <summary>
    /// These start as empty instances, so reads made before sign-in find an object rather than
    /// null.
    /// </summary>
    public static UserModel User = new();
    public static UserPrivilegeModel UserPrivilege = new();
    public static VisibilityHelper Helper = new();
    /// <summary>
    /// This is not created in this file, yet OnExit awaits Disconnect on it.
    /// </summary>
    public static SignalRService SignalRService;
    // The.NET Generic Host provides dependency injection, configuration, logging, and other services.
    // https://docs.microsoft.com/dotnet/core/extensions/generic-host
    // https://docs.microsoft.com/dotnet/core/extensions/dependency-injection
    // https://docs.microsoft.com/dotnet/core/extensions/configuration
    // https://docs.microsoft.com/dotnet/core/extensions/logging
    private IHost _host;

    /// <summary>
    /// Resolves from the host container, and the `as` cast yields null for an unregistered type. It
    /// works only after OnStartup has built the host.
    /// </summary>
    public T GetService<T>()
        where T : class
        => _host.Services.GetService(typeof(T)) as T;

    public App()
    {
        try
        {
            Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".0.0", "");
            Config = ConfigrationHelper.Read();
            // "api/" is appended directly, so Config.Server must end with a slash. The login path
            // carries ApiKey as a query value.
            HttpHelper.SetConfigration(Config.Server + "api/", "Authentication/Login?Key=" + ApiKey, "Admin", "YOUR_PASSWORD", Device.MachineCode, Device.GetUserAgent());

            EncryptionHelper.SetConfigration("YOUR_ENCRYPTION_KEY");
            // An unknown language name makes CultureInfo throw, which the catch below turns into
            // an exit.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Config.Langauge.ToLower());
            // Only Arabic switches the shared helper to right-to-left; any other language leaves
            // it as it is.
            if (Config.Langauge.ToLower() == "ar")
            {
                Helper.FlowDirection = FlowDirection.RightToLeft;
            }

        }
        catch (Exception ex)
        {
            // Without a readable config the app has no server or language to run with.
            MessageBox.Show(ex.Message);
            // Exit code 1 ends the process before the host is built or any window opens.
            Environment.Exit(1);
        }
    }

    /// <summary>
    /// This is async void, so every failure has to be caught inside; the catch shows the full
    /// exception text.
    /// </summary>
    private async void OnStartup(object sender, StartupEventArgs e)
    {
        try
        {

            var appLocation = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            // The base path is the executable's folder, so configuration files are found there
            // whatever the working directory is.
            _host = Host.CreateDefaultBuilder(e.Args).ConfigureAppConfiguration(c => { c.SetBasePath(appLocation); })
        .ConfigureServices(ConfigureServices)
        .Build();
            // Starting the host runs its hosted services, including the ApplicationHostService
            // registered below.
            await _host.StartAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.ToString());
        }
    }

    private void ConfigureServices(HostBuilderContext context, IServiceCollection services)
    {
        // The page and navigation services are singletons, so every consumer shares one instance.
        services.AddHostedService<ApplicationHostService>();
        services.AddSingleton<IPageService, PageService>();
        services.AddSingleton<INavigationService, NavigationService>();

        // Shell
        services.AddTransient<IShellWindow, ShellWindow>();
        services.AddTransient<ShellViewModel>();

        // Main
        services.AddTransient<UserViewModel>();
        // Pages and view models are transient, so each resolution gives a fresh pair.
        services.AddTransient<UserPage>();
        services.AddTransient<LaunchViewModel>();
        services.AddTransient<LaunchPage>();
        services.AddTransient<BoardViewModel>();
        services.AddTransient<BoardPage>();
        services.AddTransient<OrderViewModel>();
        services.AddTransient<OrderPage>();
        services.AddTransient<HistoryViewModel>();
        services.AddTransient<HistoryPage>();
        services.AddTransient<OnlineViewModel>();
        services.AddTransient<OnlinePage>();
        services.AddTransient<SummaryViewModel>();
        services.AddTransient<SummaryPage>();
    }

    /// <summary>
    /// The host is stopped and disposed first, and SignalR is disconnected afterwards.
    /// </summary>
    private async void OnExit(object sender, ExitEventArgs e)
    {
        await _host.StopAsync();
        _host.Dispose();
        _host = null;
        await SignalRService.Disconnect();

    }

    private async void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        // Marking the exception handled keeps the app running after an unhandled UI-thread
        // exception.
        e.Handled = true;
        // The inner message is shown when present, because wrapper exceptions carry the real cause
        // inside.
        await DialogManager.ShowMessageAsync((Current.MainWindow as ShellWindow), POS.Properties.Resources.Exception, e.Exception.InnerException?.Message ?? e.Exception.Message, MessageDialogStyle.Affirmative, new MetroDialogSettings()
        {
            ColorScheme = MetroDialogColorScheme.Theme,
            AnimateShow = true,
        });
    }
    public static void ShowMessage(string message)
    {
        // BeginInvoke queues the dialog and returns at once, so callers such as the catch in
        // SignalRService.Connect are not held up.
        System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(async () =>
        {
            await DialogManager.ShowMessageAsync((Current.MainWindow as ShellWindow), POS.Properties.Resources.Warning, message, MessageDialogStyle.Affirmative, new MetroDialogSettings()
            {
                ColorScheme = MetroDialogColorScheme.Theme,
                AnimateShow = true,
            });
        });


    }
}
