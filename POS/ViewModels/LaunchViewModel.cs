/*
 * Checks the app version at startup. Success 1 goes on to the user view; 0 downloads the installer
 * whose url comes in the response data, starts it and exits; any other value shows the server
 * message and exits.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Web;

using Api.Models;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using MahApps.Metro.Controls;

using Newtonsoft.Json;

using POS.Contracts.Services;
using POS.Contracts.ViewModels;
using POS.Helpers;

namespace POS.ViewModels;

public class LaunchViewModel : ObservableObject, INavigationAware
{
    private readonly INavigationService navigation;

    public LaunchViewModel(INavigationService navigation)
    {
        this.navigation = navigation;
    }

    public async void OnNavigatedTo(object parameter)
    {
        App.Helper.DisplayMode = SplitViewDisplayMode.Inline;

        var response = await EndPoints.AuthenticationCheckAppVersion();
        if (response.Success == 1)
        {
            navigation.NavigateTo(typeof(UserViewModel).FullName!, null, true);
        }
        else if (response.Success == 0)
        {
            var setup = JsonConvert.DeserializeObject<dynamic>(response.Data.ToString());
            var link = Convert.ToString(setup.url);
            // The last URL segment is URL-decoded and trimmed again to a bare file name, so
            // ".../Setup%20v2.exe" is saved as "Setup v2.exe" in the user profile folder.
            var temp = $"{Environment.GetEnvironmentVariable("USERPROFILE")}\\{Path.GetFileName(HttpUtility.UrlDecode(Path.GetFileName(link)))}";

            using WebClient client = new();
            await client.DownloadFileTaskAsync(link, temp);
            Process.Start(temp);

            // The app exits right after starting the downloaded file, without waiting for it to
            // finish.
            System.Windows.Application.Current.Shutdown();
        }
        else
        {
            App.ShowMessage(response.Message);
            System.Windows.Application.Current.Shutdown();
        }
    }

    public void OnNavigatedFrom()
    {
    }
}
