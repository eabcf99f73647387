/*
 * Drives the order screen of a point-of-sale client. It loads or creates an order for a board,
 * lists products by category, edits order lines, and takes payments, discounts, customers, drivers
 * and board changes. Most server actions go through EndPoints and replace Order with the returned
 * order, so the view shows the server's copy. Quantity, price, unit and addition edits change
 * SelectedOrderProduct in memory until SaveBtn sends the line with OrderProductUpdate.
 * HandleVisibility keeps one side panel visible at a time, and App.Helper.Showloading is raised
 * around remote calls. On stores with the BerryPay flag, card payments first send a SALE request
 * over a local WebSocket and are recorded only if MadaResponseHelper.Success accepts the reply.
 */
using Api.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Draveza.ClassLib;
using POS.Contracts.Services;
using POS.Contracts.ViewModels;
using POS.Helpers;
using System.Collections.ObjectModel;
using System.Data;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace POS.ViewModels;

/// <summary>
/// Exposes bindable collections and Visibility properties for the view, plus commands whose
/// handlers are private methods below. INavigationAware supplies the hooks for arriving at and
/// leaving the screen.
/// </summary>
public class OrderViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// The view binds to these collections. Each one is cleared and refilled from a server result
    /// or from one of the *Source lists rather than replaced, since the properties are get-only.
    /// </summary>
    public ObservableCollection<CategoryModel> Categories { get; } = [];
    public ObservableCollection<ProductModel> Products { get; } = [];
    public ObservableCollection<ProductUnitModel> ProductUnits { get; } = [];
    /// <summary>
    /// ProductAdditions, SingleProductOptions and MultipleProductOptions are filled only by
    /// OrderProductBtn, for the order line being edited.
    /// </summary>
    public ObservableCollection<CustomProductAddition> ProductAdditions { get; } = [];
    public ObservableCollection<CustomProductOptionModel> SingleProductOptions { get; } = [];
    public ObservableCollection<CustomProductOptionModel> MultipleProductOptions { get; } = [];
    public ObservableCollection<BoardModel> Boards { get; } = [];
    public ObservableCollection<AccountModel> Accounts { get; } = [];
    public ObservableCollection<DriverModel> Drivers { get; } = [];
    public ObservableCollection<CustomJournalEntry> Journals { get; } = [];
    /// <summary>
    /// Used to leave the screen after settling, voiding, splitting or moving the order. Leaving in
    /// turn runs OnNavigatedFrom.
    /// </summary>
    private readonly INavigationService navigation;

    #region Fields
    /// <summary>
    /// Backing values for the side panels. Each one starts Collapsed, while productGrid keeps the
    /// default Visibility value, Visible, so the product list shows first.
    /// </summary>
    private Visibility productUnitsGrid { get; set; } = Visibility.Collapsed;
    private Visibility customerGrid { get; set; } = Visibility.Collapsed;
    private Visibility driverGrid { get; set; } = Visibility.Collapsed;
    private Visibility noteGrid { get; set; } = Visibility.Collapsed;
    private Visibility boardGrid { get; set; } = Visibility.Collapsed;
    private Visibility settleGrid { get; set; } = Visibility.Collapsed;
    private Visibility journalGrid { get; set; } = Visibility.Collapsed;
    #endregion

    /// <summary>
    /// Unfiltered lists from the server. Products and Accounts are filtered views rebuilt from the
    /// first two, and JournalSource is wrapped into Journals.
    /// </summary>
    public List<ProductModel> ProductSource { get; set; }
    public List<AccountModel> AccountSource { get; set; }
    public List<JournalModel> JournalSource { get; set; }

    public OrderViewModel(INavigationService navigation)
    {
        this.navigation = navigation;
    }

    #region Search
    /// <summary>
    /// Rebuilds Accounts from AccountSource, applying every non-empty search field as a substring
    /// filter: Name against Title, Phone against Phone, and Description against any of the
    /// account's addresses. For example, Name "Ali" with empty Phone and Description keeps every
    /// account whose Title contains "Ali". string.Contains is case-sensitive. AccountSource is
    /// loaded by SelectCustomerBtn or PointsBtn and has to be in place before a search field
    /// changes.
    /// </summary>
    private void CustomerSearch()
    {
        Accounts.Clear();
        AccountSource.Where(x => string.IsNullOrEmpty(Name) || x.Title.Contains(Name)).Where(x => string.IsNullOrEmpty(Phone) || x.Phone.Contains(Phone)).Where(x => string.IsNullOrEmpty(Description) || x.Addresses.Any(a => a.Description.Contains(Description))).ToList().ForEach(x => { Accounts.Add(x); });
    }
    #endregion

    #region Inputs
    private string name { get; set; }
    /// <summary>
    /// Each of the three search fields reruns CustomerSearch on every set, so the customer list is
    /// filtered as the user types.
    /// </summary>
    public string Name
    {
        get => name;
        set
        {
            name = value;
            OnPropertyChanged(nameof(Name));
            CustomerSearch();
        }
    }
    private string phone { get; set; }
    public string Phone
    {
        get => phone;
        set
        {
            phone = value;
            OnPropertyChanged(nameof(Phone));
            CustomerSearch();
        }
    }
    private string description { get; set; }
    public string Description
    {
        get => description;
        set
        {
            description = value;
            OnPropertyChanged(nameof(Description));
            CustomerSearch();
        }
    }
    /// <summary>
    /// Shows what would be left after charging ChargeInput. With Order.Remaining 50 and ChargeInput
    /// "20", Remaining becomes 30, rounded to three decimals. A blank or non-numeric input resets
    /// Remaining to the order's full remaining amount, and a missing order counts as 0.
    /// </summary>
    private void CalcRemaining()
    {
        if (decimal.TryParse(ChargeInput, out decimal amount))
        {
            Remaining = Math.Round((Order?.Remaining ?? 0) - amount, 3);
        }
        else
        {
            Remaining = Order?.Remaining ?? 0;
        }
    }
    private string chargeInput { get; set; }
    /// <summary>
    /// Every change, whether from the keypad commands or from the view, recomputes Remaining
    /// through CalcRemaining.
    /// </summary>
    public string ChargeInput
    {
        get => chargeInput;
        set
        {
            chargeInput = value;
            OnPropertyChanged(nameof(ChargeInput));
            CalcRemaining();
        }
    }
    private decimal remaining { get; set; }
    public decimal Remaining
    {
        get => remaining;
        set
        {
            remaining = value;
            OnPropertyChanged(nameof(Remaining));
        }
    }
    private OrderModel order { get; set; }
    /// <summary>
    /// Holds the order as last returned by the server, and most commands overwrite it with their
    /// endpoint's result. Setting it raises only its own change notification. Remaining is
    /// recomputed from it only when ChargeInput changes.
    /// </summary>
    public OrderModel Order
    {
        get => order;
        set
        {
            order = value;
            OnPropertyChanged(nameof(Order));
        }
    }
    /// <summary>
    /// SelectedDriver is read by DriverSelectBtn and SelectedAccount by AddressAddBtn. Both are set
    /// from the view.
    /// </summary>
    public DriverModel SelectedDriver { get; set; }
    public AccountModel SelectedAccount { get; set; }
    /// <summary>
    /// Set by ChangeAndMergeTableBtn and read later by BoardBtn, which uses it to choose between
    /// merging and moving when a board is clicked.
    /// </summary>
    private bool Merge { get; set; }
    private BoardModel board { get; set; }
    /// <summary>
    /// The board this order belongs to. ProductBtn uses its Id when it has to create a new order.
    /// </summary>
    public BoardModel Board
    {
        get => board;
        set
        {
            board = value;
            OnPropertyChanged(nameof(Board));
        }
    }
    private string qtyInput { get; set; }
    /// <summary>
    /// Keypad buffer for the order-line quantity and price commands. It is separate from
    /// ChargeInput, which is used for payments.
    /// </summary>
    public string QtyInput
    {
        get => qtyInput;
        set
        {
            qtyInput = value;
            OnPropertyChanged(nameof(QtyInput));
        }
    }
    private string noteInput { get; set; }
    public string NoteInput
    {
        get => noteInput;
        set
        {
            noteInput = value;
            OnPropertyChanged(nameof(NoteInput));
        }
    }
    private OrderProductModel selectedOrderProduct { get; set; }
    /// <summary>
    /// The order line being edited in the units panel. The quantity, price, unit, gift and addition
    /// commands change this object directly, without a server call.
    /// </summary>
    public OrderProductModel SelectedOrderProduct
    {
        get => selectedOrderProduct;
        set
        {
            selectedOrderProduct = value;
            OnPropertyChanged(nameof(SelectedOrderProduct));
        }
    }
    private Visibility productGrid { get; set; }
    /// <summary>
    /// After each HandleVisibility call exactly one of the eight panel properties is Visible.
    /// Setting a panel property directly bypasses that rule.
    /// </summary>
    public Visibility ProductGrid
    {
        get => productGrid;
        set
        {
            productGrid = value;
            OnPropertyChanged(nameof(ProductGrid));
        }
    }
    public Visibility ProductUnitsGrid
    {
        get => productUnitsGrid;
        set
        {
            productUnitsGrid = value;
            OnPropertyChanged(nameof(ProductUnitsGrid));
        }
    }
    public Visibility CustomerGrid
    {
        get => customerGrid;
        set
        {
            customerGrid = value;
            OnPropertyChanged(nameof(CustomerGrid));
        }
    }
    public Visibility DriverGrid
    {
        get => driverGrid;
        set
        {
            driverGrid = value;
            OnPropertyChanged(nameof(DriverGrid));
        }
    }
    public Visibility NoteGrid
    {
        get => noteGrid;
        set
        {
            noteGrid = value;
            OnPropertyChanged(nameof(NoteGrid));
        }
    }
    public Visibility BoardGrid
    {
        get => boardGrid;
        set
        {
            boardGrid = value;
            OnPropertyChanged(nameof(BoardGrid));
        }
    }
    public Visibility SettleGrid
    {
        get => settleGrid;
        set
        {
            settleGrid = value;
            OnPropertyChanged(nameof(SettleGrid));
        }
    }
    private CustomJournalEntry _selectedJournal;
    /// <summary>
    /// The journal row the user picks in the journal panel. JournalSaveBtn reads its amount and its
    /// journal Id.
    /// </summary>
    public CustomJournalEntry SelectedJournal
    {
        get => _selectedJournal;
        set
        {
            _selectedJournal = value;
            OnPropertyChanged(nameof(SelectedJournal));
        }
    }
    public Visibility JournalGrid
    {
        get => journalGrid;
        set
        {
            journalGrid = value;
            OnPropertyChanged(nameof(JournalGrid));
        }
    }
    #endregion

    #region Load
    /// <summary>
    /// Runs when the screen is shown with either an OrderModel or a BoardModel. An order is shown
    /// at once, its Board is taken from it, and it is then reloaded by Id. A board is re-read from
    /// the server only when MaxDeviceCount exceeds 1, with a missing subscription counting as 0;
    /// otherwise the passed board's LastOrderId is used as given. If LastOrderId is set, that order
    /// is loaded. The user's product catalogue is loaded last. The method is async void, so callers
    /// cannot await it.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        App.Helper.Showloading = Visibility.Visible;
        if (parameter is OrderModel order)
        {
            Order = order;
            Board = Order.Board;
            Order = await EndPoints.OrderGetById(App.Config.Langauge, Order.Id);
        }
        else
        {
            Board = parameter as BoardModel;
            if (Board != null)
            {
                if ((App.User.Store?.Organization?.Subscription?.MaxDeviceCount ?? 0) > 1)
                {
                    Board = await EndPoints.BoardGetById(App.Config.Langauge, Board.Id);
                }
                if (Board.LastOrderId.HasValue)
                {
                    Order = await EndPoints.OrderGetById(App.Config.Langauge, Board.LastOrderId.Value);
                }
            }
        }
        ProductSource = await EndPoints.ProductGetByUserId(App.Config.Langauge, App.User.Id);
        Categories.Clear();
        Products.Clear();
        // Categories are derived from the products. Grouping by CategoryId and taking the first
        // product's Category gives one entry for each category that has at least one product,
        // sorted by Title.
        ProductSource.GroupBy(g => g.CategoryId).Select(x => x.First().Category).OrderBy(x => x.Title).ToList().ForEach(x => { Categories.Add(x); });
        // The first category in that sorted list is shown by default. With no products both lists
        // stay empty, because FirstOrDefault yields null and no CategoryId matches it.
        ProductSource.Where(x => x.CategoryId == Categories.FirstOrDefault()?.Id).OrderBy(x => x.Title).ToList().ForEach(x => { Products.Add(x); });
        App.Helper.Showloading = Visibility.Collapsed;
    }

    /// <summary>
    /// On leaving, an order with no lines is voided on the server. RefundBtn sets Order to null
    /// before going back, so an order it has already voided is skipped here.
    /// </summary>
    public async void OnNavigatedFrom()
    {
        if (Order != null && !Order.OrderProducts.Any())
        {
            App.Helper.Showloading = Visibility.Visible;
            await EndPoints.OrderVoid(App.Config.Langauge, Order.Id);
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region Helper
    /// <summary>
    /// Shows one side panel and collapses the other seven. The argument is compared with nameof of
    /// a panel property. Null or any other name, including nameof(ProductGrid), falls through to
    /// the product list.
    /// </summary>
    private void HandleVisibility(string prop = null)
    {
        if (prop == nameof(ProductUnitsGrid))
        {
            ProductUnitsGrid = Visibility.Visible;
            ProductGrid = CustomerGrid = DriverGrid = NoteGrid = BoardGrid = SettleGrid = JournalGrid = Visibility.Collapsed;
        }
        else
        if (prop == nameof(CustomerGrid))
        {
            CustomerGrid = Visibility.Visible;
            ProductGrid = ProductUnitsGrid = DriverGrid = NoteGrid = BoardGrid = SettleGrid = JournalGrid = Visibility.Collapsed;
        }
        else
        if (prop == nameof(DriverGrid))
        {
            DriverGrid = Visibility.Visible;
            ProductGrid = ProductUnitsGrid = CustomerGrid = NoteGrid = BoardGrid = SettleGrid = JournalGrid = Visibility.Collapsed;
        }
        else
        if (prop == nameof(NoteGrid))
        {
            NoteGrid = Visibility.Visible;
            ProductGrid = ProductUnitsGrid = CustomerGrid = DriverGrid = BoardGrid = SettleGrid = JournalGrid = Visibility.Collapsed;
        }
        else
        if (prop == nameof(BoardGrid))
        {
            BoardGrid = Visibility.Visible;
            ProductGrid = ProductUnitsGrid = CustomerGrid = DriverGrid = NoteGrid = SettleGrid = JournalGrid = Visibility.Collapsed;
        }
        else
        if (prop == nameof(SettleGrid))
        {
            SettleGrid = Visibility.Visible;
            ProductGrid = ProductUnitsGrid = CustomerGrid = DriverGrid = NoteGrid = BoardGrid = JournalGrid = Visibility.Collapsed;
        }
        else
        if (prop == nameof(JournalGrid))
        {
            JournalGrid = Visibility.Visible;
            ProductGrid = ProductUnitsGrid = CustomerGrid = DriverGrid = NoteGrid = BoardGrid = SettleGrid = Visibility.Collapsed;
        }
        else
        {
            ProductGrid = Visibility.Visible;
            ProductUnitsGrid = CustomerGrid = DriverGrid = NoteGrid = BoardGrid = SettleGrid = JournalGrid = Visibility.Collapsed;
        }
    }
    #endregion

    #region Commands

    #region Navigation
    /// <summary>
    /// Command properties use expression bodies, so each read creates a new command object.
    /// </summary>
    public ICommand CloseClickCommand => new RelayCommand<object>((o) => CloseBtn());
    private void CloseBtn()
    {
        navigation.GoBack();
    }
    #endregion

    #region Cashier
    /// <summary>
    /// Switches back to the product panel and refills Products with the clicked category's products
    /// from ProductSource, sorted by Title.
    /// </summary>
    public ICommand CategoryClickCommand => new RelayCommand<Guid>((o) => CategoryBtn(o));
    private void CategoryBtn(Guid Id)
    {
        HandleVisibility(nameof(ProductGrid));
        Products.Clear();
        ProductSource.Where(x => x.CategoryId == Id).OrderBy(x => x.Title).ToList().ForEach(x => { Products.Add(x); });
    }

    public ICommand ProductClickCommand => new AsyncRelayCommand<ProductModel>((o) => ProductBtn(o));
    /// <summary>
    /// Adds one unit of a product to the order. If there is no order yet, one is created on the
    /// current Board first; if that creation returns null, nothing is added. For a combo product,
    /// the newly added line is opened in the editor right away so its options can be chosen. The
    /// new line is taken to be the last entry in OrderProducts.
    /// </summary>
    private async Task ProductBtn(ProductModel product)
    {
        App.Helper.Showloading = Visibility.Visible;
        if (Order == null)
        {
            Order = await EndPoints.OrderAdd(App.Config.Langauge, App.User.Id, Board.Id);
        }
        if (Order != null)
        {
            Order = await EndPoints.OrderProductAdd(App.Config.Langauge, Order.Id, product.Id);
            if (product.Combo)
            {
                await OrderProductBtn(Order.OrderProducts.LastOrDefault());
            }
        }
        App.Helper.Showloading = Visibility.Collapsed;
    }
    #endregion

    #region Settle
    /// <summary>
    /// Cash settles the whole remaining amount at once. Both Visa commands instead open the journal
    /// panel, pre-filled with the order's remaining amount.
    /// </summary>
    public ICommand CashClickCommand => new AsyncRelayCommand(async o => await QuickSettleBtn(true));
    public ICommand VisaClickCommand => new AsyncRelayCommand(async o =>
    {
        await SelectJournalBtn(order?.Remaining);
    });
    public ICommand VisaPaymentClickCommand => new AsyncRelayCommand(async o =>
    {
        await SelectJournalBtn(order?.Remaining);
    });

    /// <summary>
    /// Shows the journal panel and wraps every journal returned for the user in a
    /// CustomJournalEntry whose amount starts at the given value, or 0 when there is no order. The
    /// previous selection is cleared first, so JournalSaveBtn sees only a row picked from the new
    /// list.
    /// </summary>
    private async Task SelectJournalBtn(decimal? amount)
    {
        HandleVisibility(nameof(JournalGrid));
        App.Helper.Showloading = Visibility.Visible;
        JournalSource = await EndPoints.JournalGetByUserId(App.Config.Langauge, App.User.Id);
        SelectedJournal = null;
        Journals.Clear();
        JournalSource.ForEach(x => { Journals.Add(new CustomJournalEntry { JournalEntry = new JournalEntryModel { Journal = x, Amount = amount ?? 0 } }); });
        App.Helper.Showloading = Visibility.Collapsed;
    }

    /// <summary>
    /// Settles the whole order in one step and returns to the previous screen. A cash settlement
    /// goes straight to the server. A non-cash settlement on a store with BerryPay set asks the
    /// card terminal first and settles only if the terminal reports success. A failure reply leaves
    /// the order open and the screen shown.
    /// </summary>
    private async Task QuickSettleBtn(bool Cash)
    {
        bool DoSettle = true;
        if (Order != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            if (order.Store.BerryPay == true && !Cash)
            {
                // The SALE request carries the remaining amount formatted with two decimals, so
                // 12.5 is sent as 12.50.
                var deviceObj = new
                {
                    Body = "SALE",
                    AppId = "",
                    Token = "",
                    Terminal_id = "1",
                    Client_id = "",
                    Amount = order.Remaining.ToString("F2")
                };

                try
                {
                    // One request gets one reply. The reply is read with a single ReceiveAsync
                    // into a 4096-byte buffer, and only the bytes received are decoded as UTF-8
                    // text.
                    using (var ws = new ClientWebSocket())
                    {
                        var uri = new Uri("ws://localhost:7001/intersoft_integration");
                        await ws.ConnectAsync(uri, CancellationToken.None);

                        var request = System.Text.Json.JsonSerializer.Serialize(deviceObj);
                        var bytesToSend = new ArraySegment<byte>(Encoding.UTF8.GetBytes(request));

                        await ws.SendAsync(bytesToSend, WebSocketMessageType.Text, true, CancellationToken.None);

                        byte[] receiveBuffer = new byte[4096];
                        var result = await ws.ReceiveAsync(new ArraySegment<byte>(receiveBuffer), CancellationToken.None);

                        var response = Encoding.UTF8.GetString(receiveBuffer, 0, result.Count);

                        if (!MadaResponseHelper.Success(response))
                        {
                            DoSettle = false;
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Any connection, send or receive error ends here: the loading overlay is
                    // hidden, a message with the exception text is shown, and nothing is settled.
                    App.Helper.Showloading = Visibility.Collapsed;
                    App.ShowMessage($"فشل الاتصال بجهاز مدى: {exp.Message}");
                    return;
                }
            }
            if (DoSettle)
            {
                // The settled order is stored and the screen is left at once. The returned order
                // is not inspected first.
                Order = await EndPoints.OrderSettle(App.Config.Langauge, Order.Id, Cash);
                navigation.GoBack();
            }
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }

    public ICommand SettleClickCommand => new RelayCommand<object>((o) => SettleBtn());
    /// <summary>
    /// The settle panel opens only when an order exists.
    /// </summary>
    private void SettleBtn()
    {
        if (Order != null)
        {
            HandleVisibility(nameof(SettleGrid));
        }
    }
    #endregion

    #region Payment
    public ICommand CashPaymentClickCommand => new AsyncRelayCommand(async o => await AddPaymentBtn(true));

    /// <summary>
    /// Records a partial payment of ChargeInput. The amount goes to the cash or the card argument
    /// depending on Cash: 20 paid as cash sends (20, 0), and as card sends (0, 20). Non-numeric
    /// input does nothing. A card payment on a BerryPay store is recorded only after the terminal
    /// approves it. The screen closes once the order's Remaining reaches 0, and the keypad input is
    /// then cleared.
    /// </summary>
    private async Task AddPaymentBtn(bool Cash)
    {
        bool DoSettle = true;
        if (decimal.TryParse(ChargeInput, out decimal amount))
        {
            App.Helper.Showloading = Visibility.Visible;
            if (order.Store.BerryPay == true && !Cash)
            {
                var deviceObj = new
                {
                    Body = "SALE",
                    AppId = "",
                    Token = "",
                    Terminal_id = "1",
                    Client_id = "",
                    Amount = amount.ToString("F2")
                };

                try
                {
                    using (var ws = new ClientWebSocket())
                    {
                        var uri = new Uri("ws://localhost:7001/intersoft_integration");
                        await ws.ConnectAsync(uri, CancellationToken.None);

                        var request = System.Text.Json.JsonSerializer.Serialize(deviceObj);
                        var bytesToSend = new ArraySegment<byte>(Encoding.UTF8.GetBytes(request));

                        await ws.SendAsync(bytesToSend, WebSocketMessageType.Text, true, CancellationToken.None);

                        byte[] receiveBuffer = new byte[4096];
                        var result = await ws.ReceiveAsync(new ArraySegment<byte>(receiveBuffer), CancellationToken.None);

                        var response = Encoding.UTF8.GetString(receiveBuffer, 0, result.Count);

                        if (!MadaResponseHelper.Success(response))
                        {
                            DoSettle = false;
                        }
                    }
                }
                catch (Exception exp)
                {
                    App.Helper.Showloading = Visibility.Collapsed;
                    App.ShowMessage($"فشل الاتصال بجهاز مدى: {exp.Message}");
                    return;
                }
            }
            if (DoSettle)
            {
                Order = await EndPoints.OrderAddPayment(App.Config.Langauge, Order.Id, Cash ? amount : 0, Cash ? 0 : amount);
            }
            // This check runs even when the terminal declined, in which case it tests the order as
            // it was before the attempt.
            if (Order.Remaining == 0)
            {
                navigation.GoBack();
            }
            ChargeClearBtn();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region Customer
    public ICommand CustomerPaymentClickCommand => new AsyncRelayCommand(async o => await CustomerSettleBtn());

    /// <summary>
    /// Settles the order to the customer's account. It runs only when an address is attached to the
    /// order, which also links it to that address's account.
    /// </summary>
    private async Task CustomerSettleBtn()
    {
        if (Order?.AddressId != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            Order = await EndPoints.OrderCustomerSettle(App.Config.Langauge, Order.Id);
            navigation.GoBack();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region Discount

    /// <summary>
    /// The coupon command has no can-execute check. The discount command is enabled only while the
    /// user has the OrderDiscount privilege.
    /// </summary>
    public ICommand CouponClickCommand => new AsyncRelayCommand(async o => await CouponBtn());
    public ICommand DiscountClickCommand => new AsyncRelayCommand(async o => await DiscountBtn(), () => (App.UserPrivilege.OrderDiscount));

    /// <summary>
    /// Sends the raw ChargeInput text as the coupon code, without parsing it. If the coupon covers
    /// the whole order, the screen closes.
    /// </summary>
    private async Task CouponBtn()
    {
        App.Helper.Showloading = Visibility.Visible;
        Order = await EndPoints.OrderAddCoupon(App.Config.Langauge, Order.Id, ChargeInput);
        if (Order.Remaining == 0)
        {
            navigation.GoBack();
        }
        ChargeClearBtn();
        App.Helper.Showloading = Visibility.Collapsed;
    }

    /// <summary>
    /// Parses ChargeInput as a number and passes it to OrderAddDiscountPer. Non-numeric input is
    /// ignored. If the discount covers the whole order, the screen closes.
    /// </summary>
    private async Task DiscountBtn()
    {
        if (decimal.TryParse(ChargeInput, out decimal per))
        {
            App.Helper.Showloading = Visibility.Visible;
            Order = await EndPoints.OrderAddDiscountPer(App.Config.Langauge, Order.Id, per);
            if (Order.Remaining == 0)
            {
                navigation.GoBack();
            }
            ChargeClearBtn();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region Points
    public ICommand PointsClickCommand => new AsyncRelayCommand(async o => await PointsBtn(), () => (App.UserPrivilege.OrderPoint));

    /// <summary>
    /// Redeems points for the customer attached through the order's address, then reloads all
    /// accounts so Accounts matches the server after the redemption. If the points cover
    /// everything, the order is settled as cash and the screen is left.
    /// </summary>
    private async Task PointsBtn()
    {
        if (Order?.AddressId != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            Order = await EndPoints.OrderCustomerPoint(App.Config.Langauge, Order.Id);
            AccountSource = await EndPoints.AccountGetAll(App.Config.Langauge, App.User.Id);
            Accounts.Clear();
            AccountSource.ForEach(x => { Accounts.Add(x); });
            if (Order.Remaining == 0)
            {
                Order = await EndPoints.OrderSettle(App.Config.Langauge, Order.Id, true);
                navigation.GoBack();
            }
            ChargeClearBtn();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region Board
    public ICommand ChangeTableClickCommand => new AsyncRelayCommand(async o => await ChangeAndMergeTableBtn());
    public ICommand MergeTableClickCommand => new AsyncRelayCommand(async o => await ChangeAndMergeTableBtn(Merge: true));

    /// <summary>
    /// Only opens the board panel; the change or merge itself happens in BoardBtn when a board is
    /// clicked, using the Merge flag stored here. Only boards whose LastOrderId is unset are
    /// listed.
    /// </summary>
    private async Task ChangeAndMergeTableBtn(bool Merge = false)
    {
        if (Order != null)
        {
            this.Merge = Merge;
            HandleVisibility(nameof(BoardGrid));
            Boards.Clear();
            App.Helper.Showloading = Visibility.Visible;
            (await EndPoints.BoardGetByUserId(App.Config.Langauge, App.User.Id)).Where(x => !x.LastOrderId.HasValue).ToList().ForEach(x => { Boards.Add(x); });
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }

    public ICommand SplitTableClickCommand => new AsyncRelayCommand(async o => await SplitTableBtn());
    /// <summary>
    /// Asks the server to split the order's board, then leaves the screen.
    /// </summary>
    private async Task SplitTableBtn()
    {
        if (Order != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            Order = await EndPoints.OrderSplitBoard(App.Config.Langauge, Order.Id);
            navigation.GoBack();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region Customer&Delivery
    public ICommand SelectCustomerClickCommand => new AsyncRelayCommand(async o => await SelectCustomerBtn());
    /// <summary>
    /// Opens the customer panel and reloads all accounts. This also fills AccountSource, which the
    /// live search fields need.
    /// </summary>
    private async Task SelectCustomerBtn()
    {
        HandleVisibility(nameof(CustomerGrid));
        App.Helper.Showloading = Visibility.Visible;
        AccountSource = await EndPoints.AccountGetAll(App.Config.Langauge, App.User.Id);
        Accounts.Clear();
        AccountSource.ForEach(x => { Accounts.Add(x); });
        App.Helper.Showloading = Visibility.Collapsed;
    }
    public ICommand SelectDriverClickCommand => new AsyncRelayCommand(async o => await SelectDriverBtn());
    /// <summary>
    /// Only delivery orders can get a driver; for any other kind the command does nothing.
    /// </summary>
    private async Task SelectDriverBtn()
    {
        if (Order?.Kind == MainKind.Delivery)
        {
            HandleVisibility(nameof(DriverGrid));
            App.Helper.Showloading = Visibility.Visible;
            Drivers.Clear();
            (await EndPoints.DriverGetAll(App.Config.Langauge, App.User.Id)).ForEach(x => { Drivers.Add(x); });
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region Note
    public ICommand TicketNoteClickCommand => new RelayCommand<object>((o) => TicketNoteBtn());
    private void TicketNoteBtn()
    {
        HandleVisibility(nameof(NoteGrid));
    }
    #endregion

    #region Print
    public ICommand PrintBillClickCommand => new AsyncRelayCommand(async o => await PrintBtn(false));
    public ICommand PrintKitchenClickCommand => new AsyncRelayCommand(async o => await PrintBtn(true));

    /// <summary>
    /// Prints either the bill or the kitchen ticket, depending on kitchen, and keeps the order the
    /// server returns.
    /// </summary>
    private async Task PrintBtn(bool kitchen)
    {
        if (Order != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            Order = await EndPoints.OrderPrint(App.Config.Langauge, Order.Id, kitchen);
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region Edit

    #region Refund
    /// <summary>
    /// Enabled only while the user has the OrderVoid privilege.
    /// </summary>
    public ICommand RefundClickCommand => new AsyncRelayCommand(async o => await RefundBtn(), () => (App.UserPrivilege.OrderVoid));

    /// <summary>
    /// Voids the order and leaves only when the server reports Success == 1. Order is set to null
    /// first, so OnNavigatedFrom finds no order to void again. Any other result keeps the screen
    /// open.
    /// </summary>
    private async Task RefundBtn()
    {
        if (Order != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            var result = await EndPoints.OrderVoid(App.Config.Langauge, Order.Id);
            if (result.Success == 1)
            {
                Order = null;
                navigation.GoBack();
            }
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region DeleteAll
    public ICommand DeleteAllClickCommand => new AsyncRelayCommand(async o => await DeleteAllBtn());

    /// <summary>
    /// Removes every line from the order on the server and returns to the product panel.
    /// </summary>
    private async Task DeleteAllBtn()
    {
        if (Order != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            Order = await EndPoints.OrderProductDeleteAll(App.Config.Langauge, Order.Id);
            HandleVisibility();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion
    #endregion

    #region OrderProduct

    /// <summary>
    /// Replaces SelectedOrderProduct with the line of the same Id inside Order.OrderProducts and
    /// raises its change notification, so the view rebinds after a local edit. If no line matches,
    /// the selection becomes null.
    /// </summary>
    private void Refresh()
    {
        SelectedOrderProduct = Order.OrderProducts.FirstOrDefault(x => x.Id == SelectedOrderProduct.Id);
    }

    #region Quantity
    public ICommand PlusClickCommand => new RelayCommand(() => PlusBtn());
    /// <summary>
    /// Quantity buttons change the selected line in memory only. The server receives the change
    /// when SaveBtn sends the line.
    /// </summary>
    private void PlusBtn()
    {
        SelectedOrderProduct.Qty++;
        Refresh();
    }
    public ICommand MinusClickCommand => new RelayCommand(() => MinusBtn());
    private void MinusBtn()
    {
        // The prefix decrement writes Qty minus 1 to the line before the value is passed to
        // MinMaxNumber, with a floor of 0.001 and decimal.MaxValue as the ceiling.
        SelectedOrderProduct.Qty = Extensions.MinMaxNumber(--SelectedOrderProduct.Qty, 0.001m, decimal.MaxValue);
        Refresh();
    }
    #endregion

    #region Gift
    /// <summary>
    /// Enabled only while the user has the OrderGift privilege.
    /// </summary>
    public ICommand GiftClickCommand => new RelayCommand(() => GiftBtn(), () => (App.UserPrivilege.OrderGift));

    /// <summary>
    /// Toggles a full discount on the line: any DiscountPer other than 100, such as 15, becomes
    /// 100, and 100 becomes 0.
    /// </summary>
    private void GiftBtn()
    {
        SelectedOrderProduct.DiscountPer = SelectedOrderProduct.DiscountPer != 100 ? 100 : 0;
        Refresh();
    }
    #endregion

    #region Delete
    public ICommand DeleteClickCommand => new AsyncRelayCommand(async o => await DeleteBtn());

    /// <summary>
    /// Deletes the selected line on the server and goes back to the product panel.
    /// </summary>
    private async Task DeleteBtn()
    {
        App.Helper.Showloading = Visibility.Visible;
        Order = await EndPoints.OrderProductDelete(App.Config.Langauge, SelectedOrderProduct.Id);
        HandleVisibility();
        App.Helper.Showloading = Visibility.Collapsed;
    }
    #endregion

    #region Note
    public ICommand SaveClickCommand => new AsyncRelayCommand(async o => await SaveBtn());

    /// <summary>
    /// Copies NoteInput into the line and sends the whole line. Quantity, price, unit and addition
    /// edits made in memory are therefore saved in the same call.
    /// </summary>
    private async Task SaveBtn()
    {
        App.Helper.Showloading = Visibility.Visible;
        SelectedOrderProduct.Note = NoteInput;
        Order = await EndPoints.OrderProductUpdate(App.Config.Langauge, SelectedOrderProduct);
        HandleVisibility();
        App.Helper.Showloading = Visibility.Collapsed;
    }
    #endregion

    #region Product
    public ICommand OrderProductClickCommand => new AsyncRelayCommand<OrderProductModel>((o) => OrderProductBtn(o));

    /// <summary>
    /// Opens the editor for one order line. It loads the product's units, additions and option
    /// groups, then marks what the line already has. Each addition gets the line's current Qty, or
    /// 0 if the line lacks it. An option row is checked when the line has an addition with the same
    /// ProductAdditionId. Groups with MaxCount 1 become single-choice and groups above 1 become
    /// multi-choice; groups with MaxCount 0 or less are not listed.
    /// </summary>
    private async Task OrderProductBtn(OrderProductModel orderProduct)
    {
        SelectedOrderProduct = orderProduct;
        NoteInput = orderProduct.Note;
        HandleVisibility(nameof(ProductUnitsGrid));

        ProductUnits.Clear();
        ProductAdditions.Clear();
        SingleProductOptions.Clear();
        MultipleProductOptions.Clear();

        App.Helper.Showloading = Visibility.Visible;
        BulkProductModel result = await EndPoints.ProductGetBulkInfo(App.Config.Langauge, orderProduct.ProductUnit.ProductId);

        // Units are listed cheapest first.
        result.ProductUnits.OrderBy(x => x.Price).ToList().ForEach(x => { ProductUnits.Add(x); });

        foreach (var row in result.ProductAdditions.OrderBy(x => x.ProductAddition.Addition.Title).ToList())
        {
            ProductAdditions.Add(new CustomProductAddition { ProductAddition = row.ProductAddition, Qty = orderProduct.OrderProductsAdditions.FirstOrDefault(x => x.ProductAdditionId == row.ProductAddition.Id)?.Qty ?? 0 });
        }
        foreach (var item in result.ProductOptions.ToList().Where(x => x.MaxCount == 1))
        {
            foreach (var row in item.ProductAdditions)
            {
                row.Checked = orderProduct.OrderProductsAdditions.Any(x => x.ProductAdditionId == row.ProductAddition.Id);
            }
            SingleProductOptions.Add(item);
        }
        foreach (var item in result.ProductOptions.ToList().Where(x => x.MaxCount > 1))
        {
            foreach (var row in item.ProductAdditions)
            {
                row.Checked = orderProduct.OrderProductsAdditions.Any(x => x.ProductAdditionId == row.ProductAddition.Id);
            }
            MultipleProductOptions.Add(item);
        }
        App.Helper.Showloading = Visibility.Collapsed;
    }

    public ICommand ChargeNumClickCommand => new RelayCommand<string>((o) => ChargeNumBtn(o));
    /// <summary>
    /// Appends one keypad character, so pressing 1 then 2 gives "12". Starting from null, the
    /// concatenation yields just the character.
    /// </summary>
    private void ChargeNumBtn(string input)
    {
        ChargeInput += input;
    }

    public ICommand StaticChargeNumClickCommand => new RelayCommand<string>((o) => StaticChargeNumBtn(o));
    /// <summary>
    /// Replaces the input with the value of a fixed-amount button.
    /// </summary>
    private void StaticChargeNumBtn(string input)
    {
        ChargeInput = input;
    }

    public ICommand AllChargeNumClickCommand => new RelayCommand<object>((o) => AllChargeNumBtn());
    /// <summary>
    /// Fills the input with the order's full remaining amount, so one payment can cover it.
    /// </summary>
    private void AllChargeNumBtn()
    {
        ChargeInput = (Order?.Remaining ?? 0).RemoveZeros().ToString();
    }

    public ICommand ChargeClearClickCommand => new RelayCommand<object>((o) => ChargeClearBtn());
    /// <summary>
    /// Setting the input to null also resets Remaining to the order's full amount through
    /// CalcRemaining.
    /// </summary>
    private void ChargeClearBtn()
    {
        ChargeInput = null;
    }

    public ICommand NumClickCommand => new RelayCommand<string>((o) => NumBtn(o));
    /// <summary>
    /// Appends to QtyInput in the same way ChargeNumBtn appends to ChargeInput.
    /// </summary>
    private void NumBtn(string input)
    {
        QtyInput += input;
    }

    public ICommand NumClearClickCommand => new RelayCommand<object>((o) => NumClearBtn());
    private void NumClearBtn()
    {
        QtyInput = null;
    }

    public ICommand OrderProductChangeQtyClickCommand => new RelayCommand(() => OrderProductChangeQtyBtn());
    /// <summary>
    /// Applies QtyInput as the line quantity only when it parses and is at least 0.001. Input such
    /// as 0 leaves both the line and the typed text unchanged.
    /// </summary>
    private void OrderProductChangeQtyBtn()
    {
        if (decimal.TryParse(QtyInput, out decimal qty) && qty >= 0.001m)
        {
            SelectedOrderProduct.Qty = qty;
            QtyInput = null;
            Refresh();
        }
    }
    public ICommand OrderProductChangePriceClickCommand => new RelayCommand(() => OrderProductChangePriceBtn(), () => (App.UserPrivilege.OrderChangePrice));

    /// <summary>
    /// Needs the OrderChangePrice privilege and accepts any value from 0 upward, so a line can be
    /// made free.
    /// </summary>
    private void OrderProductChangePriceBtn()
    {
        if (decimal.TryParse(QtyInput, out decimal price) && price >= 0)
        {
            SelectedOrderProduct.Price = price;
            QtyInput = null;
            Refresh();
        }
    }
    public ICommand OrderProductNoteClickCommand => new RelayCommand(() => OrderProductNoteBtn());
    /// <summary>
    /// Discards the typed note and rebinds the line. The line's own Note is left as it is.
    /// </summary>
    private void OrderProductNoteBtn()
    {
        NoteInput = null;
        Refresh();
    }

    public ICommand ProductUnitClickCommand => new RelayCommand<ProductUnitModel>((o) => ProductUnitBtn(o));
    /// <summary>
    /// Switches the line to another unit. The line takes that unit's price, and the unit's title is
    /// copied onto the line's existing ProductUnit object.
    /// </summary>
    private void ProductUnitBtn(ProductUnitModel productUnit)
    {
        SelectedOrderProduct.ProductUnitId = productUnit.Id;
        SelectedOrderProduct.Price = productUnit.Price;
        SelectedOrderProduct.ProductUnit.Title = productUnit.Title;
        Refresh();
    }

    public ICommand ProductAdditionPlusClickCommand => new RelayCommand<CustomProductAddition>((o) => ProductAdditionPlusBtn(o));
    /// <summary>
    /// Adds one of an addition to the line. The first click creates a line addition with Qty 1 and
    /// Total equal to its price; later clicks raise the existing addition's Qty.
    /// CustomProductAddition.Qty is raised in step so the panel's count matches the line.
    /// </summary>
    private void ProductAdditionPlusBtn(CustomProductAddition customProductAddition)
    {
        OrderProductsAdditionModel option = SelectedOrderProduct.OrderProductsAdditions.FirstOrDefault(x => x.ProductAdditionId == customProductAddition.ProductAddition.Id);
        if (option == null)
        {
            SelectedOrderProduct.OrderProductsAdditions.Add(new OrderProductsAdditionModel
            {
                Id = Guid.NewGuid(),
                OrderProductId = SelectedOrderProduct.Id,
                ProductAdditionId = customProductAddition.ProductAddition.Id,
                Qty = 1,
                Price = customProductAddition.ProductAddition.Addition.Price,
                Cost = customProductAddition.ProductAddition.Addition.Cost,
                Total = customProductAddition.ProductAddition.Addition.Price
            });
            customProductAddition.Qty++;
        }
        else
        {
            option.Qty++;
            customProductAddition.Qty++;
        }
    }
    public ICommand ProductAdditionMinusClickCommand => new RelayCommand<CustomProductAddition>((o) => ProductAdditionMinusBtn(o));
    /// <summary>
    /// Removes one of an addition. At Qty 1 the line addition is removed entirely instead of going
    /// to 0. An addition the line does not have is ignored.
    /// </summary>
    private void ProductAdditionMinusBtn(CustomProductAddition customProductAddition)
    {
        OrderProductsAdditionModel option = SelectedOrderProduct.OrderProductsAdditions.FirstOrDefault(x => x.ProductAdditionId == customProductAddition.ProductAddition.Id);
        if (option != null)
        {
            if (option.Qty > 1)
            {
                option.Qty--;
                customProductAddition.Qty--;
            }
            else
            {
                SelectedOrderProduct.OrderProductsAdditions.Remove(option);
                customProductAddition.Qty--;
            }
        }
    }

    public ICommand SingleProductOptionClickCommand => new RelayCommand<CheckedProductAdditionModel>((o) => SingleProductOptionBtn(o));
    /// <summary>
    /// Selects one choice in a single-choice group. Every addition of the line that belongs to this
    /// group is removed first, then the chosen one is added with the group's Qty. For example, a
    /// group Qty of 2 and a price of 3.5 give a Total of 7.
    /// </summary>
    private void SingleProductOptionBtn(CheckedProductAdditionModel custom)
    {
        var option = SingleProductOptions.FirstOrDefault(x => x.Id == custom.ProductAddition.ProductOptionId);
        if (option != null)
        {
            // The additions to drop are found through the line in Order.OrderProducts with the
            // selected line's Id, and they are removed from SelectedOrderProduct.
            foreach (var row in Order.OrderProducts.Where(x => x.Id == SelectedOrderProduct.Id)?.ToList()?.SelectMany(x => x.OrderProductsAdditions?.Where(x => option.ProductAdditions.Any(a => a.ProductAddition.Id == x.ProductAdditionId)))?.ToList())
            {
                SelectedOrderProduct.OrderProductsAdditions.Remove(row);
            }
            SelectedOrderProduct.OrderProductsAdditions.Add(new OrderProductsAdditionModel
            {
                Id = Guid.NewGuid(),
                OrderProductId = SelectedOrderProduct.Id,
                ProductAdditionId = custom.ProductAddition.Id,
                Qty = option.Qty,
                Price = custom.ProductAddition.Addition.Price,
                Cost = custom.ProductAddition.Addition.Cost,
                Total = option.Qty * custom.ProductAddition.Addition.Price
            });
        }
    }

    public ICommand MultipleProductOptionClickCommand => new RelayCommand<CheckBox>((o) => MultipleProductOptionBtn(o));
    /// <summary>
    /// Toggles one choice in a multi-choice group, taking the choice from the CheckBox's Tag. An
    /// already chosen addition is removed. A new one is added only while the group has fewer than
    /// MaxCount choices: with MaxCount 2 and two already picked, a third click leaves that box
    /// unchecked. IsChecked is set explicitly so the box matches the line's additions.
    /// </summary>
    private void MultipleProductOptionBtn(CheckBox checkBox)
    {
        if (checkBox.Tag is CheckedProductAdditionModel custom)
        {
            var option = MultipleProductOptions.FirstOrDefault(x => x.Id == custom.ProductAddition.ProductOptionId);

            if (option != null)
            {
                App.Helper.Showloading = Visibility.Visible;
                var value = Order.OrderProducts.Where(x => x.Id == SelectedOrderProduct.Id)?.ToList()?.SelectMany(x => x.OrderProductsAdditions?.Where(x => option.ProductAdditions.Any(a => a.ProductAddition.Id == x.ProductAdditionId)))?.ToList();
                var found = value.FirstOrDefault(x => x.ProductAdditionId == custom.ProductAddition.Id);

                if (found == null)
                {
                    if (value.Count < option.MaxCount)
                    {
                        SelectedOrderProduct.OrderProductsAdditions.Add(new OrderProductsAdditionModel
                        {
                            Id = Guid.NewGuid(),
                            OrderProductId = SelectedOrderProduct.Id,
                            ProductAdditionId = custom.ProductAddition.Id,
                            Qty = option.Qty,
                            Price = custom.ProductAddition.Addition.Price,
                            Cost = custom.ProductAddition.Addition.Cost,
                            Total = option.Qty * custom.ProductAddition.Addition.Price
                        });

                        checkBox.IsChecked = true;
                    }
                    else
                    {
                        checkBox.IsChecked = false;
                    }
                }
                else
                {
                    SelectedOrderProduct.OrderProductsAdditions.Remove(found);
                    checkBox.IsChecked = false;
                }
                App.Helper.Showloading = Visibility.Collapsed;
            }
        }
    }
    #endregion

    #endregion
    #region AddressSelectClick
    public ICommand AddressSelectClickCommand => new AsyncRelayCommand<AddressModel>(async o => await AddressSelectBtn(o));
    /// <summary>
    /// Attaches an existing address to the order, then clears the search fields and returns to the
    /// products. Each of the three assignments reruns CustomerSearch.
    /// </summary>
    private async Task AddressSelectBtn(AddressModel address)
    {
        if (Order != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            Order = await EndPoints.OrderAddAddress(App.Config.Langauge, Order.Id, address.Id);
            Phone = Description = Name = string.Empty;
            HandleVisibility();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region AddressClickClear
    public ICommand AddressClearClickCommand => new AsyncRelayCommand(async o => await AddressClearBtn());
    /// <summary>
    /// Passing null detaches the address from the order.
    /// </summary>
    private async Task AddressClearBtn()
    {
        if (Order != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            Order = await EndPoints.OrderAddAddress(App.Config.Langauge, Order.Id, null);
            Phone = Description = Name = string.Empty;
            HandleVisibility();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region AddressClickAdd
    public ICommand AddressAddClickCommand => new AsyncRelayCommand<string>(async o => await AddressAddBtn(o));
    /// <summary>
    /// Adds a new address to SelectedAccount and attaches it to the order. Text that CheckNullable
    /// leaves empty is ignored. A null result from AddressAdd leaves the panel open.
    /// </summary>
    private async Task AddressAddBtn(string description)
    {
        description = description.CheckNullable();
        if (!string.IsNullOrEmpty(description))
        {
            App.Helper.Showloading = Visibility.Visible;
            AddressModel address = await EndPoints.AddressAdd(App.Config.Langauge, new AddressModel { AccountId = SelectedAccount.Id, Description = description });
            if (address != null)
            {
                Order = await EndPoints.OrderAddAddress(App.Config.Langauge, Order.Id, address.Id);
                Phone = Description = Name = string.Empty;
                HandleVisibility();
            }
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region AccountClickAdd
    public ICommand AccountAddClickCommand => new AsyncRelayCommand(async o => await AccountAddBtn());
    /// <summary>
    /// Creates a customer from Name and Phone, gives it an address from Description, and attaches
    /// that address to the order. All three fields must be non-empty after CheckNullable. If either
    /// creation returns null, the panel stays open.
    /// </summary>
    private async Task AccountAddBtn()
    {
        string name = Name.CheckNullable();
        string phone = Phone.CheckNullable();
        string description = Description.CheckNullable();
        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(phone) && !string.IsNullOrEmpty(description))
        {
            App.Helper.Showloading = Visibility.Visible;
            AccountModel account = await EndPoints.AccountAdd(App.Config.Langauge, App.User.Id, new AccountModel { Title = name, Phone = phone });
            if (account != null)
            {
                AddressModel address = await EndPoints.AddressAdd(App.Config.Langauge, new AddressModel { AccountId = account.Id, Description = description });
                if (address != null)
                {
                    Order = await EndPoints.OrderAddAddress(App.Config.Langauge, Order.Id, address.Id);
                    Phone = Description = Name = string.Empty;
                    HandleVisibility();
                }
            }
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region DriverClickClear
    public ICommand DriverClearClickCommand => new AsyncRelayCommand(async o => await DriverClearBtn());
    /// <summary>
    /// Detaches the driver from the order and returns to the products.
    /// </summary>
    private async Task DriverClearBtn()
    {
        if (Order != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            Order = await EndPoints.OrderAddDriver(App.Config.Langauge, Order.Id, null);
            HandleVisibility();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region DriverClickSelect
    public ICommand DriverSelectClickCommand => new AsyncRelayCommand(async o => await DriverSelectBtn());
    /// <summary>
    /// Assigns the driver picked in the driver panel. Nothing happens until a driver is selected.
    /// </summary>
    private async Task DriverSelectBtn()
    {
        if (Order != null && SelectedDriver != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            Order = await EndPoints.OrderAddDriver(App.Config.Langauge, Order.Id, SelectedDriver.Id);
            HandleVisibility();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region NoteClickClose
    public ICommand NoteCloseClickCommand => new RelayCommand<object>((o) => NoteCloseBtn());
    private void NoteCloseBtn()
    {
        HandleVisibility();
    }
    #endregion

    #region NoteClickSave
    public ICommand NoteSaveClickCommand => new AsyncRelayCommand(async o => await NoteSaveBtn());
    /// <summary>
    /// Sends Order.Note as it stands on the current order, then closes the panel.
    /// </summary>
    private async Task NoteSaveBtn()
    {
        if (Order != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            Order = await EndPoints.OrderAddNote(App.Config.Langauge, Order.Id, Order.Note);
            HandleVisibility();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion

    #region JournalClickClose
    public ICommand JournalCloseClickCommand => new RelayCommand<object>((o) => JournalCloseBtn());
    private void JournalCloseBtn()
    {
        HandleVisibility();
    }
    #endregion

    #region JournalClickSave
    public ICommand JournalSaveClickCommand => new AsyncRelayCommand(async o => await JournalSaveBtn());
    /// <summary>
    /// Pays the selected journal's amount, capped at what is still owed: an entry of 80 on an order
    /// with 50 remaining pays 50. A zero or negative amount does nothing. On a BerryPay store the
    /// card terminal must approve first, whichever journal is chosen.
    /// </summary>
    private async Task JournalSaveBtn()
    {
        bool DoSettle = true;
        if (Order != null && SelectedJournal != null)
        {
            decimal amount = SelectedJournal.JournalEntry.Amount > order.Remaining ? order.Remaining : SelectedJournal.JournalEntry.Amount;
            if (amount > 0)
            {
                App.Helper.Showloading = Visibility.Visible;
                if (order.Store.BerryPay == true)
                {
                    var deviceObj = new
                    {
                        Body = "SALE",
                        AppId = "",
                        Token = "",
                        Terminal_id = "1",
                        Client_id = "",
                        Amount = amount.ToString("F2")
                    };

                    try
                    {
                        using (var ws = new ClientWebSocket())
                        {
                            var uri = new Uri("ws://localhost:7001/intersoft_integration");
                            await ws.ConnectAsync(uri, CancellationToken.None);

                            var request = System.Text.Json.JsonSerializer.Serialize(deviceObj);
                            var bytesToSend = new ArraySegment<byte>(Encoding.UTF8.GetBytes(request));

                            await ws.SendAsync(bytesToSend, WebSocketMessageType.Text, true, CancellationToken.None);

                            byte[] receiveBuffer = new byte[4096];
                            var result = await ws.ReceiveAsync(new ArraySegment<byte>(receiveBuffer), CancellationToken.None);

                            var response = Encoding.UTF8.GetString(receiveBuffer, 0, result.Count);

                            if (!MadaResponseHelper.Success(response))
                            {
                                DoSettle = false;
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        App.Helper.Showloading = Visibility.Collapsed;
                        App.ShowMessage($"فشل الاتصال بجهاز مدى: {exp.Message}");
                        return;
                    }
                }
                if (DoSettle)
                {
                    // The payment is recorded as a non-cash amount first, then tagged to the
                    // chosen journal with the same amount. Each call's result replaces the shown
                    // order.
                    Order = await EndPoints.OrderAddPayment(App.Config.Langauge, Order.Id, 0, amount);
                    Order = await EndPoints.OrderAddJournalEntry(App.Config.Langauge, Order.Id, SelectedJournal.JournalEntry.Journal.Id, amount);
                }
                // The screen closes when nothing remains. Otherwise the journal panel stays open,
                // so another journal can cover the rest.
                if (Order.Remaining == 0)
                {
                    navigation.GoBack();
                }
                ChargeClearBtn();
                App.Helper.Showloading = Visibility.Collapsed;
            }
        }
    }
    #endregion

    #region BoardClick
    public ICommand BoardClickCommand => new AsyncRelayCommand<Guid>(async o => await BoardBtn(o));
    /// <summary>
    /// Acts on the board picked from the panel that ChangeAndMergeTableBtn opened.
    /// </summary>
    private async Task BoardBtn(Guid Id)
    {
        if (Order != null)
        {
            App.Helper.Showloading = Visibility.Visible;
            // Merge adds the chosen empty board to this order, and the alternative moves the order
            // to it. Both return to the previous screen.
            if (Merge)
            {
                Order = await EndPoints.OrderMergeBoard(App.Config.Langauge, Order.Id, Id);
            }
            else
            {
                Order = await EndPoints.OrderChangeBoard(App.Config.Langauge, Order.Id, Id);
            }

            navigation.GoBack();
            App.Helper.Showloading = Visibility.Collapsed;
        }
    }
    #endregion
    #endregion
}
