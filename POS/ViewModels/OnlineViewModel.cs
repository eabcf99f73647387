/*
 * Lists the signed-in user's current online orders, fetched from EndPoints on navigation.
 * HandleOrder wraps each order in an OnlineModel whose confirm button is hidden when the status is
 * 3. Viewing fetches the order again into SelectedItem and opens the bottom sheet. Confirm, close
 * and cancel send their action and then reload the whole list. Close and cancel also clear the
 * selection and hide the sheet. Each action shows the shared loading indicator while it waits.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using POS.Contracts.ViewModels;
using POS.Helpers;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Api.Models;

namespace POS.ViewModels;

public class OnlineViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// Replaced wholesale on each reload: cleared, then refilled in the order the server returns.
    /// </summary>
    public ObservableCollection<OnlineModel> Source { get; } = new();

    private OnlineModel selectedItem { get; set; }
    public OnlineModel SelectedItem
    {
        get => selectedItem;
        set
        {
            selectedItem = value;
            OnPropertyChanged(nameof(SelectedItem));
        }
    }


    /// <summary>
    /// Starts collapsed. ViewBtn sets it visible and CloseBtn collapses it.
    /// </summary>
    private Visibility showButtomSheet { get; set; } = Visibility.Collapsed;

    public Visibility ShowButtomSheet
    {
        get => showButtomSheet;
        set
        {
            showButtomSheet = value;
            OnPropertyChanged(nameof(ShowButtomSheet));
        }
    }


    /// <summary>
    /// Being async void, this does not hold up navigation. Source is emptied before the request, so
    /// stale orders disappear while loading.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        App.Helper.Showloading = Visibility.Visible;

        Source.Clear();
        var current = await EndPoints.OrderGetCurrentOnline(App.Config.Langauge, App.User.Id);
        current.ForEach(x => Source.Add(HandleOrder(x)));

        App.Helper.Showloading = Visibility.Collapsed;
    }

    public void OnNavigatedFrom()
    {
    }

    public ICommand ViewClickCommand => new RelayCommand<OnlineModel>(o => ViewBtn(o));


    private async void ViewBtn(OnlineModel online)
    {
        App.Helper.Showloading = Visibility.Visible;
        SelectedItem = HandleOrder(await EndPoints.OrderGetById(App.Config.Langauge, online.Order.Id));
        App.Helper.Showloading = Visibility.Collapsed;
        ShowButtomSheet = Visibility.Visible;
    }


    public ICommand CloseClickCommand => new RelayCommand<object>(o => CloseBtn());


    private void CloseBtn()
    {
        SelectedItem = null;
        ShowButtomSheet = Visibility.Collapsed;
    }


    public ICommand ConfirmClickCommand => new AsyncRelayCommand<OnlineModel>(o => ConfirmBtn(o));


    /// <summary>
    /// A null order gives a null Status, which is not 3, so the confirm button shows. For example,
    /// status 3 gives Collapsed and status 1 gives Visible.
    /// </summary>
    private static OnlineModel HandleOrder(OrderModel order) => new OnlineModel
    {
        Order = order,
        ShowConfirm = order?.Status != 3 ? Visibility.Visible : Visibility.Collapsed
    };

    /// <summary>
    /// Selects the submitted order as the server returns it rather than its entry in the reloaded
    /// list. The sheet stays open.
    /// </summary>
    private async Task ConfirmBtn(OnlineModel online)
    {
        App.Helper.Showloading = Visibility.Visible;
        var order = await EndPoints.OrderSubmit(App.Config.Langauge, App.User.Id, online.Order.Id);
        var current = await EndPoints.OrderGetCurrentOnline(App.Config.Langauge, App.User.Id);
        Source.Clear();
        current.ForEach(x => Source.Add(HandleOrder(x)));
        SelectedItem = HandleOrder(order);
        App.Helper.Showloading = Visibility.Collapsed;
    }

    public ICommand PrintClickCommand => new AsyncRelayCommand<OnlineModel>(o => PrintBtn(o));


    private async Task PrintBtn(OnlineModel online)
    {
        App.Helper.Showloading = Visibility.Visible;
        // Replaces the selection with the order that the print call returns, without reloading the
        // list.
        SelectedItem = HandleOrder(await EndPoints.OrderPrint(App.Config.Langauge, online.Order.Id));
        App.Helper.Showloading = Visibility.Collapsed;
    }

    public ICommand CloseOrderClickCommand => new AsyncRelayCommand<OnlineModel>(o => CloseOrderBtn(o));

    /// <summary>
    /// After closing, reloads the list and then hides the sheet, so the closed order is no longer
    /// shown.
    /// </summary>
    private async Task CloseOrderBtn(OnlineModel online)
    {
        App.Helper.Showloading = Visibility.Visible;
        await EndPoints.OrderClose(App.Config.Langauge, online.Order.Id, (0, ""));
        var current = await EndPoints.OrderGetCurrentOnline(App.Config.Langauge, App.User.Id);
        Source.Clear();
        current.ForEach(x => Source.Add(HandleOrder(x)));
        CloseBtn();
        App.Helper.Showloading = Visibility.Collapsed;
    }


    public ICommand CancelClickCommand => new AsyncRelayCommand<OnlineModel>(o => CancelBtn(o));

    private async Task CancelBtn(OnlineModel online)
    {
        App.Helper.Showloading = Visibility.Visible;

        // The cancelled order is assigned and then cleared at once by CloseBtn, after the list is
        // reloaded without it.
        SelectedItem = HandleOrder(await EndPoints.OrderCancel(App.Config.Langauge, online.Order.Id));
        var current = await EndPoints.OrderGetCurrentOnline(App.Config.Langauge, App.User.Id);
        Source.Clear();
        current.ForEach(x => Source.Add(HandleOrder(x)));
        CloseBtn();
        App.Helper.Showloading = Visibility.Collapsed;
    }


}

/// <summary>
/// ShowConfirm has no change notification. It is fixed by HandleOrder until the wrapper is rebuilt.
/// </summary>
public class OnlineModel
{
    public OrderModel Order { get; set; }
    public Visibility ShowConfirm { get; set; }
}
