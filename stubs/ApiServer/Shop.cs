// Stands in for the point-of-sale back end: the shop's data in memory, seeded from seed.json, and
// the rules of orders, payments, tables and periods.
using System.Globalization;
using System.Text.Json;

using Api.Models;

namespace ApiServer;

/// <summary>
/// A refusal: the route answers it with its message instead of data.
/// </summary>
public class RefusedException(string message) : Exception(message);

/// <summary>
/// An order with what the server keeps beside what the client sees.
/// </summary>
public class Order : OrderModel
{
    public Guid? UserId { get; set; }
    public bool Online { get; set; }
    public decimal DiscountPer { get; set; }
    public decimal Coupon { get; set; }
    public decimal Cash { get; set; }
    public decimal Card { get; set; }
    public decimal Points { get; set; }
    public decimal Credit { get; set; }
    public List<JournalEntryModel> JournalEntries { get; } = [];
}

public class Shop
{
    public const int Open = 0, Placed = 1, Submitted = 3, Closed = 4, Voided = 5;

    private record SeedUser(string Uid, string Password, string Title, UserPrivilegeModel Privilege);
    private record SeedOption(string Title, int MaxCount, decimal Qty, List<string> Additions);
    private record SeedProduct(string Title, string Category, bool Combo, Dictionary<string, decimal> Units, List<string> Additions, List<SeedOption> Options);
    private record SeedAccount(string Title, string Phone, decimal Points, List<string> Addresses);
    private record Seed(StoreModel Store, List<SeedUser> Users, Dictionary<string, decimal[]> Additions, List<SeedProduct> Products,
        Dictionary<string, List<string>> Boards, List<SeedAccount> Accounts, List<string> Drivers, List<string> Journals, Dictionary<string, decimal> Coupons);

    private readonly ILogger<Shop> logger;
    private readonly List<(UserModel User, string Uid, string Password, UserPrivilegeModel Privilege)> users = [];
    private readonly Dictionary<string, decimal> coupons;
    private readonly Dictionary<Guid, BulkProductModel> bulk = [];
    private readonly Dictionary<Guid, ProductAdditionModel> productAdditions = [];
    private readonly List<Order> orders = [];
    private readonly List<PeriodModel> periods = [];
    private int lastNum = 1000;

    public StoreModel Store { get; }
    public List<ProductModel> Products { get; } = [];
    public List<BoardModel> Boards { get; } = [];
    public List<AccountModel> Accounts { get; } = [];
    public List<DriverModel> Drivers { get; }
    public List<JournalModel> Journals { get; }

    public Shop(ILogger<Shop> logger)
    {
        this.logger = logger;
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });
        Store = seed.Store;
        Store.Id = Guid.NewGuid();
        users.AddRange(seed.Users.Select(x => (new UserModel { Id = Guid.NewGuid(), Title = x.Title, StoreId = Store.Id, Store = Store }, x.Uid, x.Password, x.Privilege)));
        var additions = seed.Additions.ToDictionary(x => x.Key, x => new AdditionModel { Id = Guid.NewGuid(), Title = x.Key, Price = x.Value[0], Cost = x.Value[1] });
        CheckedProductAdditionModel Offer(string title, Guid? optionId)
        {
            var productAddition = new ProductAdditionModel { Id = Guid.NewGuid(), ProductOptionId = optionId, Addition = additions[title] };
            productAdditions[productAddition.Id] = productAddition;
            return new CheckedProductAdditionModel { ProductAddition = productAddition };
        }
        var categories = seed.Products.Select(x => x.Category).Distinct().ToDictionary(x => x, x => new CategoryModel { Id = Guid.NewGuid(), Title = x });
        foreach (var x in seed.Products)
        {
            var product = new ProductModel { Id = Guid.NewGuid(), Title = x.Title, CategoryId = categories[x.Category].Id, Category = categories[x.Category], Combo = x.Combo };
            Products.Add(product);
            bulk[product.Id] = new BulkProductModel
            {
                ProductUnits = x.Units.Select(u => new ProductUnitModel { Id = Guid.NewGuid(), ProductId = product.Id, Title = u.Key, Price = u.Value }).ToList(),
                ProductAdditions = (x.Additions ?? []).Select(a => Offer(a, null)).ToList(),
                ProductOptions = (x.Options ?? []).Select(o =>
                {
                    var id = Guid.NewGuid();
                    return new CustomProductOptionModel { Id = id, Title = o.Title, MaxCount = o.MaxCount, Qty = o.Qty, ProductAdditions = o.Additions.Select(a => Offer(a, id)).ToList() };
                }).ToList(),
            };
        }
        Boards.AddRange(seed.Boards.SelectMany(x => x.Value.Select(b => new BoardModel { Id = Guid.NewGuid(), Title = b, Category = x.Key })));
        foreach (var x in seed.Accounts)
        {
            var account = new AccountModel { Id = Guid.NewGuid(), Title = x.Title, Phone = x.Phone, Points = x.Points };
            Accounts.Add(account);
            x.Addresses.ForEach(a => AddressAdd(new AddressModel { AccountId = account.Id, Description = a }));
        }
        Drivers = seed.Drivers.Select(x => new DriverModel { Id = Guid.NewGuid(), Title = x }).ToList();
        Journals = seed.Journals.Select(x => new JournalModel { Id = Guid.NewGuid(), Title = x }).ToList();
        coupons = seed.Coupons;
    }

    private static T Known<T>(T value, string what) => value ?? throw new RefusedException($"Unknown {what}.");

    public object Login(string uid, string password)
    {
        var user = users.FirstOrDefault(x => x.Uid == uid && x.Password == password);
        return user.User == null ? throw new RefusedException("Wrong user or password.") : new { user.User, user.Privilege };
    }

    #region Periods
    public PeriodModel LastPeriod => periods.LastOrDefault();

    private PeriodModel OpenPeriod => periods.LastOrDefault(x => x.ClosedBy == null);

    public PeriodModel PeriodOpen()
    {
        if (OpenPeriod != null)
        {
            throw new RefusedException("A period is already open.");
        }
        periods.Add(new PeriodModel { Id = Guid.NewGuid(), OpenDate = DateTime.Now });
        return LastPeriod;
    }

    public PeriodModel PeriodClose(Guid userId)
    {
        var period = OpenPeriod ?? throw new RefusedException("No period is open.");
        period.ClosedBy = userId;
        period.CloseDate = DateTime.Now;
        return period;
    }
    #endregion

    #region Catalogue and customers
    public BoardModel Board(Guid id) => Known(Boards.FirstOrDefault(x => x.Id == id), "table");

    public BulkProductModel Bulk(Guid productId) => Known(bulk.GetValueOrDefault(productId), "product");

    public AccountModel AccountAdd(AccountModel account)
    {
        account.Id = Guid.NewGuid();
        account.Addresses = [];
        Accounts.Add(account);
        return account;
    }

    public AddressModel AddressAdd(AddressModel address)
    {
        address.Id = Guid.NewGuid();
        address.Account = Known(Accounts.FirstOrDefault(x => x.Id == address.AccountId), "customer");
        address.Account.Addresses.Add(address);
        return address;
    }
    #endregion

    #region Orders
    public Order Order(Guid id) => Known(orders.FirstOrDefault(x => x.Id == id), "order");

    public IEnumerable<Order> Orders(Guid userId) => orders.Where(x => x.UserId == userId).Reverse();

    public IEnumerable<Order> CurrentOnline => orders.Where(x => x.Online && x.Status is Placed or Submitted);

    /// <summary>
    /// The order, refused once it is closed, voided or cancelled.
    /// </summary>
    private static Order Opened(Order order) => order.Status is Closed or Voided ? throw new RefusedException($"Order {order.Num} is already closed.") : order;

    private Order OpenOrder(Guid id) => Opened(Order(id));

    /// <summary>
    /// The open order that holds the line.
    /// </summary>
    private Order OrderOfLine(Guid lineId) => Opened(Known(orders.FirstOrDefault(x => x.OrderProducts.Any(l => l.Id == lineId)), "line"));

    private static void Free(BoardModel board) => board.LastOrderId = null;

    private void FreeBoards(Guid orderId) => Boards.Where(x => x.LastOrderId == orderId).ToList().ForEach(Free);

    private BoardModel FreeBoard(Guid id)
    {
        var board = Board(id);
        return board.LastOrderId == null ? board : throw new RefusedException($"Table {board.Title} already has an order.");
    }

    private Order NewOrder(Guid? userId, bool online)
    {
        var order = new Order { Id = Guid.NewGuid(), Num = (++lastNum).ToString(), Kind = MainKind.Local, Status = online ? Placed : Open, Store = Store, UserId = userId, Online = online };
        orders.Add(order);
        return order;
    }

    public Order OrderAdd(Guid userId, Guid boardId)
    {
        var board = FreeBoard(boardId);
        var order = NewOrder(userId, false);
        order.BoardId = board.Id;
        order.Board = board;
        board.LastOrderId = order.Id;
        return order;
    }

    /// <summary>
    /// A web order: lines for the products named, delivered to the customer's first address.
    /// </summary>
    public Order OnlinePlace(IEnumerable<string> products, string phone)
    {
        var order = NewOrder(null, true);
        foreach (var title in products)
        {
            ProductAdd(order, Known(Products.FirstOrDefault(x => x.Title == title.Trim()), "product " + title).Id);
        }
        var address = Accounts.FirstOrDefault(x => x.Phone == phone)?.Addresses.FirstOrDefault();
        return address == null ? order : AddAddress(order.Id, address.Id);
    }

    /// <summary>
    /// Line: quantity times price less its discount percent, plus its additions. The order's
    /// discount is its percent of the total plus any coupon, never above the total.
    /// </summary>
    private static Order Recompute(Order order)
    {
        foreach (var line in order.OrderProducts)
        {
            line.OrderProductsAdditions.ForEach(x => x.Total = x.Qty * x.Price);
            line.Total = Math.Round(line.Qty * line.Price * (100 - line.DiscountPer) / 100 + line.OrderProductsAdditions.Sum(x => x.Total), 2);
        }
        order.Total = order.OrderProducts.Sum(x => x.Total);
        order.Discount = Math.Min(order.Total, Math.Round(order.Total * order.DiscountPer / 100, 2) + order.Coupon);
        order.Paid = order.Cash + order.Card + order.Points + order.Credit;
        order.Remaining = order.Total - order.Discount - order.Paid;
        return order;
    }

    /// <summary>
    /// Recomputes the order and closes it once something on it is paid in full.
    /// </summary>
    private Order Charge(Order order)
    {
        if (Recompute(order).Remaining <= 0 && order.OrderProducts.Count > 0)
        {
            order.Status = Closed;
            FreeBoards(order.Id);
        }
        return order;
    }

    private Order ProductAdd(Order order, Guid productId)
    {
        var unit = Bulk(productId).ProductUnits[0];
        order.OrderProducts.Add(new OrderProductModel { Id = Guid.NewGuid(), OrderId = order.Id, ProductUnitId = unit.Id, ProductUnit = unit, Qty = 1, Price = unit.Price });
        return Recompute(order);
    }

    public Order OrderProductAdd(Guid orderId, Guid productId) => ProductAdd(OpenOrder(orderId), productId);

    /// <summary>
    /// Takes the line's size, quantity, price, discount, note and additions; each addition's price
    /// and cost come from the catalogue.
    /// </summary>
    public Order OrderProductUpdate(OrderProductModel changed)
    {
        var order = OrderOfLine(changed.Id);
        var line = order.OrderProducts.First(x => x.Id == changed.Id);
        line.ProductUnit = Known(bulk[line.ProductUnit.ProductId].ProductUnits.FirstOrDefault(x => x.Id == changed.ProductUnitId), "size");
        line.ProductUnitId = line.ProductUnit.Id;
        (line.Qty, line.Price, line.DiscountPer, line.Note) = (changed.Qty, changed.Price, changed.DiscountPer, changed.Note);
        line.OrderProductsAdditions = changed.OrderProductsAdditions.Select(x =>
        {
            var addition = Known(productAdditions.GetValueOrDefault(x.ProductAdditionId), "addition").Addition;
            return new OrderProductsAdditionModel { Id = x.Id, OrderProductId = line.Id, ProductAdditionId = x.ProductAdditionId, Qty = x.Qty, Price = addition.Price, Cost = addition.Cost };
        }).ToList();
        return Recompute(order);
    }

    public Order OrderProductDelete(Guid id)
    {
        var order = OrderOfLine(id);
        order.OrderProducts.RemoveAll(x => x.Id == id);
        return Recompute(order);
    }

    public Order OrderProductDeleteAll(Guid orderId)
    {
        var order = OpenOrder(orderId);
        order.OrderProducts.Clear();
        return Recompute(order);
    }

    /// <summary>
    /// Cash above what is left is change and is not taken; card is taken up to what cash left.
    /// Both count in the open period.
    /// </summary>
    private Order Pay(Order order, decimal cash, decimal card)
    {
        cash = Math.Clamp(cash, 0, Math.Max(order.Remaining, 0));
        card = Math.Clamp(card, 0, Math.Max(order.Remaining - cash, 0));
        order.Cash += cash;
        order.Card += card;
        if (OpenPeriod is { } period)
        {
            period.Cash += cash;
            period.Card += card;
            period.Total = period.Cash + period.Card;
        }
        return Charge(order);
    }

    public Order OrderAddPayment(Guid id, decimal cash, decimal card) => Pay(OpenOrder(id), cash, card);

    /// <summary>
    /// Pays all that is left, in cash or by card, and closes the order.
    /// </summary>
    public Order OrderSettle(Guid id, bool cash)
    {
        var order = OpenOrder(id);
        return Pay(order, cash ? order.Remaining : 0, cash ? 0 : order.Remaining);
    }

    private static AccountModel Customer(Order order) => order.Address?.Account ?? throw new RefusedException($"Order {order.Num} has no customer address.");

    /// <summary>
    /// What is left goes on the customer's account.
    /// </summary>
    public Order OrderCustomerSettle(Guid id)
    {
        var order = OpenOrder(id);
        logger.LogInformation("Order {Num}: {Amount} put on the account of {Customer}", order.Num, order.Remaining, Customer(order).Title);
        order.Credit += Math.Max(order.Remaining, 0);
        return Charge(order);
    }

    /// <summary>
    /// The customer's points pay what they can; the order stays open for the settle.
    /// </summary>
    public Order OrderCustomerPoint(Guid id)
    {
        var order = OpenOrder(id);
        var account = Customer(order);
        var points = Math.Clamp(account.Points, 0, Math.Max(order.Remaining, 0));
        account.Points -= points;
        order.Points += points;
        return Recompute(order);
    }

    public Order OrderAddCoupon(Guid id, string code)
    {
        var order = OpenOrder(id);
        order.Coupon = coupons.TryGetValue(code ?? "", out var amount) ? amount : throw new RefusedException($"Unknown coupon {code}.");
        return Charge(order);
    }

    public Order OrderAddDiscountPer(Guid id, decimal per)
    {
        var order = OpenOrder(id);
        order.DiscountPer = per is >= 0 and <= 100 ? per : throw new RefusedException("The discount must be between 0 and 100 percent.");
        return Charge(order);
    }

    public Order OrderChangeBoard(Guid id, Guid boardId)
    {
        var order = OpenOrder(id);
        var board = FreeBoard(boardId);
        FreeBoards(id);
        (order.BoardId, order.Board, board.LastOrderId) = (board.Id, board, id);
        return order;
    }

    /// <summary>
    /// The order takes the free table beside its own.
    /// </summary>
    public Order OrderMergeBoard(Guid id, Guid boardId)
    {
        var order = OpenOrder(id);
        FreeBoard(boardId).LastOrderId = id;
        return order;
    }

    /// <summary>
    /// The order keeps its first table and frees the ones merged into it.
    /// </summary>
    public Order OrderSplitBoard(Guid id)
    {
        var order = OpenOrder(id);
        Boards.Where(x => x.LastOrderId == id && x.Id != order.BoardId).ToList().ForEach(Free);
        return order;
    }

    /// <summary>
    /// An order with an address is a delivery; without one it is local again and loses its driver.
    /// </summary>
    public Order AddAddress(Guid id, Guid? addressId)
    {
        var order = Order(id);
        order.Address = addressId == null ? null : Known(Accounts.SelectMany(x => x.Addresses).FirstOrDefault(x => x.Id == addressId), "address");
        order.AddressId = order.Address?.Id;
        order.Kind = order.Address == null ? MainKind.Local : MainKind.Delivery;
        order.DriverId = order.Address == null ? null : order.DriverId;
        return order;
    }

    public Order AddDriver(Guid id, Guid? driverId)
    {
        var order = Order(id);
        order.DriverId = driverId == null ? null : Known(Drivers.FirstOrDefault(x => x.Id == driverId), "driver").Id;
        return order;
    }

    public Order AddNote(Guid id, string note)
    {
        var order = Order(id);
        order.Note = string.IsNullOrWhiteSpace(note) ? null : note.Trim();
        return order;
    }

    public Order AddJournalEntry(Guid id, Guid journalId, decimal amount)
    {
        var order = Order(id);
        order.JournalEntries.Add(new JournalEntryModel { Journal = Known(Journals.FirstOrDefault(x => x.Id == journalId), "journal"), Amount = amount });
        return order;
    }

    /// <summary>
    /// The ticket is written to the log: the bill with prices, or the kitchen's with notes only.
    /// </summary>
    public Order Print(Guid id, bool kitchen)
    {
        var order = Order(id);
        var c = CultureInfo.InvariantCulture;
        var lines = order.OrderProducts.Select(x => kitchen
            ? $"{x.Qty.ToString(c)} x {x.ProductUnit.Title} {x.Note}"
            : $"{x.Qty.ToString(c)} x {x.ProductUnit.Title} {x.Total.ToString("F2", c)}");
        var totals = kitchen ? "" : string.Format(c, "\nTotal {0:F2}  Discount {1:F2}  Paid {2:F2}  Remaining {3:F2}", order.Total, order.Discount, order.Paid, order.Remaining);
        logger.LogInformation("{Ticket} ticket, order {Num} {Board}\n{Lines}{Totals}", kitchen ? "Kitchen" : "Bill", order.Num, order.Board?.Title, string.Join("\n", lines), totals);
        return order;
    }

    /// <summary>
    /// Voids (or cancels) the order and frees its tables.
    /// </summary>
    public Order Void(Guid id)
    {
        var order = Order(id);
        order.Status = Voided;
        FreeBoards(id);
        return order;
    }

    public Order Submit(Guid userId, Guid id)
    {
        var order = OpenOrder(id);
        if (order.Status != Placed)
        {
            throw new RefusedException($"Order {order.Num} is not a new online order.");
        }
        (order.Status, order.UserId) = (Submitted, userId);
        return order;
    }

    /// <summary>
    /// Closes an online order as delivered: what is left is taken in cash.
    /// </summary>
    public Order Close(Guid id, int code, string text)
    {
        var order = OpenOrder(id);
        logger.LogInformation("Online order {Num} closed: {Code} {Text}", order.Num, code, text);
        return Pay(order, order.Remaining, 0);
    }
    #endregion
}
