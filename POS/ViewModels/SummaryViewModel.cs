using System.Windows;

using Api.Models;

using CommunityToolkit.Mvvm.ComponentModel;

using POS.Contracts.ViewModels;
using POS.Helpers;

namespace POS.ViewModels;

/// <summary>
/// Shows the last period opened, with the cash and card taken in it.
/// </summary>
public class SummaryViewModel : ObservableObject, INavigationAware
{
    private PeriodModel period;
    public PeriodModel Period { get => period; set => SetProperty(ref period, value); }

    public async void OnNavigatedTo(object parameter)
    {
        App.Helper.Showloading = Visibility.Visible;
        Period = await EndPoints.PeriodGetLastOpened(App.Config.Langauge, App.User.Id);
        App.Helper.Showloading = Visibility.Collapsed;
    }

    public void OnNavigatedFrom()
    {
    }
}
