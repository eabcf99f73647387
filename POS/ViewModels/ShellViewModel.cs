/*
 * Builds the shell's four menu items, each holding a label from the resources and the view model
 * type it opens. A click navigates by that type's full name, the key PageService maps to a page.
 * ShellMenuItem raises change notification on NotificationCount, so a count set later shows in the
 * menu; SignalRService gets this view model to reach the items.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using POS.Contracts.Services;

namespace POS.ViewModels;

/// <summary>
/// The shell's menu. It also creates the app's hub service, which raises the Online item's count.
/// </summary>
public class ShellViewModel : ObservableObject
{
    private readonly INavigationService navigation;
    public ObservableCollection<ShellMenuItem> MenuItems { get; } = [];

    public ShellViewModel(INavigationService navigation)
    {
        this.navigation = navigation;
        MenuItems.Add(new ShellMenuItem { Label = Properties.Resources.Board, ViewModel = typeof(BoardViewModel) });
        MenuItems.Add(new ShellMenuItem { Label = Properties.Resources.History, ViewModel = typeof(HistoryViewModel) });
        MenuItems.Add(new ShellMenuItem { Label = Properties.Resources.Online, ViewModel = typeof(OnlineViewModel) });
        MenuItems.Add(new ShellMenuItem { Label = Properties.Resources.Summary, ViewModel = typeof(SummaryViewModel) });
        // Created after MenuItems is filled, so all four items already exist when the service
        // receives this view model.
        App.SignalRService = new SignalRService(this);
    }

    public ICommand MenuItemClickCommand => new RelayCommand<ShellMenuItem>(o => navigation.NavigateTo(o.ViewModel.FullName));
}

public class ShellMenuItem : ObservableObject
{
    public string Label { get; set; }
    public Type ViewModel { get; set; }

    private string notificationCount;
    public string NotificationCount { get => notificationCount; set => SetProperty(ref notificationCount, value); }
}
