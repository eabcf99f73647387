/*
 * Lists the user's orders and filters them by search text. On navigation it loads all orders into
 * Source and copies the matching ones into Orders; each change to SearchInput refills Orders right
 * away. Clicking an order opens the order view with it, but only when the user's privilege allows
 * order updates.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using Api.Models;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using POS.Contracts.Services;
using POS.Contracts.ViewModels;
using POS.Helpers;

namespace POS.ViewModels;

public class HistoryViewModel : ObservableObject, INavigationAware
{
    private readonly INavigationService navigation;
    public ObservableCollection<OrderModel> Orders { get; } = [];

    public HistoryViewModel(INavigationService navigation)
    {
        this.navigation = navigation;
    }

    public List<OrderModel> Source { get; set; } = default!;

    private string searchInput { get; set; } = default!;
    public string SearchInput { get { return searchInput; } set { searchInput = value; OnPropertyChanged(nameof(SearchInput)); FillOrdersWithSearch(); } }
    private void FillOrdersWithSearch()
    {
        Orders.Clear();

        // An order matches when the search is empty, its Num contains the text, or its account
        // title does; a missing address or account becomes "" so it can only match on Num.
        // Contains is case-sensitive, e.g. "12" matches Num "A123".
        Source.Where(x => String.IsNullOrEmpty(SearchInput) || x.Num.Contains(SearchInput) || (x.Address?.Account?.Title ?? "").Contains(SearchInput)).ToList().ForEach(x =>
        {
            Orders.Add(x);
        });
    }

    public async void OnNavigatedTo(object parameter)
    {
        App.Helper.Showloading = Visibility.Visible;

        Source = await EndPoints.OrderGetByUserId(App.Config.Langauge, App.User.Id);
        FillOrdersWithSearch();

        App.Helper.Showloading = Visibility.Hidden;
    }

    public void OnNavigatedFrom()
    {
    }

    public ICommand OrderClickCommand
    {
        get
        {
            return new RelayCommand<OrderModel>((o) =>
            {
                OrderBtn(o!);
            }, (_) =>
            {
                // The command can run only while App.UserPrivilege.OrderUpdate is true.
                return App.UserPrivilege.OrderUpdate;
            });
        }
    }
    private void OrderBtn(OrderModel order)
    {
        navigation.NavigateTo(typeof(OrderViewModel).FullName!, order, false);
    }
}
