/*
 * Drives the board (table) screen. On navigation it loads the user's last opened period and their
 * boards, builds a category list, and fills Boards with display items for the chosen category. The
 * open and close period commands call the server and switch which of the two buttons is visible.
 * Clicking a board navigates to the order view with that board. Source must be loaded before
 * CategoryBtn runs, because filtering and title building read it.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using Api.Models;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Draveza.ClassLib;

using POS.Contracts.Services;
using POS.Contracts.ViewModels;
using POS.Helpers;

namespace POS.ViewModels;

public class BoardViewModel : ObservableObject, INavigationAware
{
    private readonly INavigationService navigation;
    /// <summary>
    /// These public auto-properties back ShowOpen and ShowClose; setting them directly raises no
    /// change notification, so bindings only update through the wrapper properties.
    /// </summary>
    public Visibility showOpen { get; set; } = Visibility.Collapsed;
    public Visibility showClose { get; set; } = Visibility.Collapsed;
    public ObservableCollection<CategoryModel> Categories { get; } = [];
    public ObservableCollection<object> Boards { get; } = [];

    public BoardViewModel(INavigationService navigation)
    {
        this.navigation = navigation;
    }

    public Visibility ShowOpen { get { return showOpen; } set { showOpen = value; OnPropertyChanged(nameof(ShowOpen)); } }
    public Visibility ShowClose { get { return showClose; } set { showClose = value; OnPropertyChanged(nameof(ShowClose)); } }

    private PeriodModel period { get; set; } = default!;
    public PeriodModel Period { get { return period; } set { period = value; OnPropertyChanged(nameof(Period)); } }

    public List<BoardModel> Source { get; set; } = default!;
    public ICommand BoardClickCommand
    {
        get
        {
            return new RelayCommand<BoardModel>((o) =>
            {
                BoardBtn(o!);
            });
        }
    }

    private void BoardBtn(BoardModel board)
    {
        navigation.NavigateTo(typeof(OrderViewModel).FullName!, board, false);
    }
    private void HandleVisibility()
    {
        // The open button shows when there is no period or the last one has ClosedBy set;
        // otherwise the close button shows. Hidden keeps the unused button's layout space, unlike
        // the Collapsed initial value.
        if (Period == null || Period.ClosedBy != null)
        {
            ShowOpen = Visibility.Visible;
            ShowClose = Visibility.Hidden;
        }
        else
        {
            ShowOpen = Visibility.Hidden;
            ShowClose = Visibility.Visible;
        }
    }

    public async void OnNavigatedTo(object parameter)
    {
        App.Helper.Showloading = Visibility.Visible;

        // Both requests run one after the other, and HandleVisibility waits for the period result.
        Period = await EndPoints.PeriodGetLastOpened(App.Config.Langauge, App.User.Id);
        Source = await EndPoints.BoardGetByUserId(App.Config.Langauge, App.User.Id);
        HandleVisibility();

        Categories.Clear();
        // Guid.Empty marks the "All" entry, which CategoryBtn treats as no filter.
        Categories.Add(new CategoryModel() { Id = Guid.Empty, Title = Properties.Resources.All });

        Source.Select(x => x.Category).Distinct().ToList().ForEach(x =>
        {
            // Each navigation gives the categories new Guids; they only need to differ from
            // Guid.Empty, because filtering matches on Title.
            Categories.Add(new CategoryModel() { Id = Guid.NewGuid(), Title = x });
        });

        // Selecting "All" first makes Boards list every board.
        CategoryBtn(Categories.First());

        App.Helper.Showloading = Visibility.Hidden;
    }

    public void OnNavigatedFrom()
    {
    }

    public ICommand CategoryClickCommand
    {
        get
        {
            return new RelayCommand<CategoryModel>((o) =>
            {
                CategoryBtn(o!);
            });
        }
    }
    private void CategoryBtn(CategoryModel category)
    {
        Boards.Clear();

        Source.Where(x => category.Id == Guid.Empty || x.Category == category.Title).ToList().ForEach(x =>
        {
            // Each item wraps the board with display values. Boards that share the same non-null
            // LastOrderId get a joined title, e.g. boards "A" and "B" on one order both show "A +
            // B"; the ?? falls back to x.Title when CheckNullable returns null. Boards with an
            // order get red with white text, others white with black text, given as colour names.
            Boards.Add(new
            {
                Board = x,
                Title = String.Join(" + ", Source.Where(a => a.LastOrderId != null && a.LastOrderId == x.LastOrderId).Select(a => a.Title).ToArray()).CheckNullable() ?? x.Title,
                Background = x.LastOrderId == null ? System.Drawing.Color.White.Name : System.Drawing.Color.Red.Name,
                Foreground = x.LastOrderId == null ? System.Drawing.Color.Black.Name : System.Drawing.Color.White.Name,
            });
        });
    }
    public ICommand OpenPeriodClickCommand
    {
        get
        {
            // The command parameter is ignored; the task returned lets AsyncRelayCommand track
            // execution.
            return new AsyncRelayCommand((o) =>
            {
                return OpenPeriodBtn();
            });
        }
    }
    private async Task OpenPeriodBtn()
    {
        App.Helper.Showloading = Visibility.Visible;
        var response = await EndPoints.PeriodOpen(App.Config.Langauge, App.User.Id);
        // Only Success == 1 replaces Period and swaps the buttons; any other value leaves both
        // unchanged, and the loading indicator is hidden either way.
        if (response.Success == 1)
        {
            Period = response.Data.ToObject<PeriodModel>()!;
            HandleVisibility();
        }
        App.Helper.Showloading = Visibility.Hidden;
    }

    public ICommand ClosePeriodClickCommand
    {
        get
        {
            return new AsyncRelayCommand((o) =>
            {
                return ClosePeriodBtn();
            });
        }
    }
    private async Task ClosePeriodBtn()
    {
        App.Helper.Showloading = Visibility.Visible;
        // Same flow as opening: the server returns the updated period, which drives
        // HandleVisibility.
        var response = await EndPoints.PeriodClose(App.Config.Langauge, App.User.Id);
        if (response.Success == 1)
        {
            Period = response.Data.ToObject<PeriodModel>()!;
            HandleVisibility();
        }
        App.Helper.Showloading = Visibility.Hidden;
    }
}
