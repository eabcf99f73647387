/*
 * Drives the client's EndPoints helpers against a live server started by ServerFixture, one test
 * per job, calling them in the order the view models do. Every test opens its order with
 * TakeOrder, which takes the first board with no LastOrderId, so each test claims a board that no
 * other test holds. Holder then reads back which order holds a board. Payments, settles and voids
 * are checked by the totals they leave and by whether the board is freed. The card terminal is
 * reached over a raw WebSocket, and online orders over an HTTP POST while the SignalR hub is
 * listened to.
 */
using System.Net.WebSockets;
using System.Text;

using Api.Models;

using Draveza.ClassLib;

using Microsoft.AspNetCore.SignalR.Client;

using Newtonsoft.Json;

using POS.Helpers;

using static POS.Tests.ServerFixture;

namespace POS.Tests;

/// <summary>
/// One test a job, calling EndPoints in the order its view model does. They share one server, so
/// each takes its own free table.
/// </summary>
public class JobTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    private Guid UserId => server.User.Id;

    /// <summary>
    /// Looks the product up by title in the list loaded at login; First throws if the seed has no
    /// product with that title.
    /// </summary>
    private Guid Product(string title) => server.Products.First(x => x.Title == title).Id;

    /// <summary>
    /// A board with no LastOrderId has no open order on it, and the first such board is taken;
    /// First throws when every board of the user is held.
    /// </summary>
    private async Task<BoardModel> FreeBoard() => (await EndPoints.BoardGetByUserId(Lang, UserId)).First(x => x.LastOrderId == null);

    /// <summary>
    /// Reads the board again from the server and returns the order holding it, or null once the
    /// board is free; tests use it to see whether paying, voiding or moving an order released the
    /// table.
    /// </summary>
    private static async Task<Guid?> Holder(Guid boardId) => (await EndPoints.BoardGetById(Lang, boardId)).LastOrderId;

    /// <summary>
    /// As OrderViewModel does it: the order is opened on a free table, then takes its products.
    /// </summary>
    private async Task<OrderModel> TakeOrder(params string[] products)
    {
        // The order is created on the board before any product, because each product call needs
        // the order's Id.
        var order = await EndPoints.OrderAdd(Lang, UserId, (await FreeBoard()).Id);
        foreach (var title in products)
        {
            // Each call returns the whole updated order, so after the last one the order carries
            // every line and the running total.
            order = await EndPoints.OrderProductAdd(Lang, order.Id, Product(title));
        }
        return order;
    }

    /// <summary>
    /// Fetches the user's accounts fresh on every call, so Points and Addresses show what the
    /// server holds at that moment.
    /// </summary>
    private async Task<AccountModel> Account(string title) => (await EndPoints.AccountGetAll(Lang, UserId)).First(x => x.Title == title);

    private async Task NewPeriod()
    {
        // When the last period is still open, or none comes back at all, PeriodClose runs first,
        // because PeriodOpen answers Success 0 while a period is open.
        if ((await EndPoints.PeriodGetLastOpened(Lang, UserId))?.ClosedBy == null)
        {
            await EndPoints.PeriodClose(Lang, UserId);
        }
        Assert.Equal(1, (await EndPoints.PeriodOpen(Lang, UserId)).Success);
    }

    /// <summary>
    /// A SALE sent to the card terminal as OrderViewModel sends it; the first answer read.
    /// </summary>
    private async Task<string> Terminal(decimal amount)
    {
        using var socket = new ClientWebSocket();
        await socket.ConnectAsync(new Uri(server.Url.Replace("http", "ws") + "intersoft_integration"), default);
        // Amount goes as text with two decimals, so 10 is sent as 10.00.
        var request = JsonConvert.SerializeObject(new { Body = "SALE", AppId = "", Token = "", Terminal_id = "1", Client_id = "", Amount = amount.ToString("F2") });
        await socket.SendAsync(Encoding.UTF8.GetBytes(request), WebSocketMessageType.Text, true, default);
        var buffer = new byte[4096];
        // Only one receive is made into a 4096-byte buffer, and only result.Count bytes are
        // decoded, so the reply is the first answer, or its first 4096 bytes.
        var result = await socket.ReceiveAsync(buffer, default);
        return Encoding.UTF8.GetString(buffer, 0, result.Count);
    }

    [Fact]
    public async Task VersionCheckLetsThisVersionIn()
    {
        Assert.Equal(1, (await EndPoints.AuthenticationCheckAppVersion()).Success);
    }

    [Fact]
    public async Task LoginTakesTheCashierAndRefusesAWrongPassword()
    {
        var response = await EndPoints.UserLogin(Lang, "0511111111", "1234");
        // The login answer carries the user and their privileges as separate Data entries; the
        // cashier must belong to the seeded user's store and hold the OrderVoid right.
        Assert.Equal(server.User.StoreId, response.Data["User"].ToObject<UserModel>().Store.Id);
        Assert.True(response.Data["Privilege"].ToObject<UserPrivilegeModel>().OrderVoid);

        // A wrong password comes back as Success 0 with a message, not as an exception.
        var refused = await EndPoints.UserLogin(Lang, "0511111111", "0000");
        Assert.Equal((0, "Wrong user or password."), (refused.Success, refused.Message));
    }

    [Fact]
    public async Task BoardsAndPeriodOpenAndClose()
    {
        await NewPeriod();
        var period = await EndPoints.PeriodGetLastOpened(Lang, UserId);
        Assert.Null(period.ClosedBy);
        // A second open while a period is open is refused with Success 0.
        Assert.Equal(0, (await EndPoints.PeriodOpen(Lang, UserId)).Success);
        // After Distinct each category appears once, in the order Hall then Terrace.
        Assert.Equal(["Hall", "Terrace"], (await EndPoints.BoardGetByUserId(Lang, UserId)).Select(x => x.Category).Distinct());

        var closed = (await EndPoints.PeriodClose(Lang, UserId)).Data.ToObject<PeriodModel>();
        // Closing stamps the period with the closing user and a close date.
        Assert.Equal((period.Id, UserId), (closed.Id, closed.ClosedBy));
        Assert.NotNull(closed.CloseDate);
        // No period is open now, so a second close gives Success 0.
        Assert.Equal(0, (await EndPoints.PeriodClose(Lang, UserId)).Success);
    }

    [Fact]
    public async Task OrderTakenOnAFreeBoardHoldsIt()
    {
        var order = await TakeOrder("Burger", "Cola", "Burger Meal");
        // 60 is 20 for the Burger, 5 for the Cola and 35 for the Burger Meal; nothing is paid yet,
        // so Remaining equals Total.
        Assert.Equal((60m, 60m), (order.Total, order.Remaining));
        // Lines keep the order they were added in, each under the unit it was added with.
        Assert.Equal(["Burger Regular", "Cola Can", "Burger Meal"], order.OrderProducts.Select(x => x.ProductUnit.Title));
        Assert.Equal(order.Id, await Holder(order.BoardId.Value));

        // A held board refuses a second order, and the server's refusal reaches EndPoints as a
        // plain Exception.
        var refused = await Assert.ThrowsAsync<Exception>(() => EndPoints.OrderAdd(Lang, UserId, order.BoardId.Value));
        Assert.EndsWith("already has an order.", refused.Message);
    }

    [Fact]
    public async Task LineEditedThenDeleted()
    {
        var line = (await TakeOrder("Burger")).OrderProducts.Single();
        var bulk = await EndPoints.ProductGetBulkInfo(Lang, line.ProductUnit.ProductId);
        var large = bulk.ProductUnits.Single(x => x.Title == "Burger Large");
        // The cheese is taken from the product's bulk info so that its addition Id matches the
        // catalogue.
        var cheese = bulk.ProductAdditions.Single(x => x.ProductAddition.Addition.Title == "Cheese").ProductAddition;
        (line.ProductUnitId, line.Price, line.Qty, line.Note) = (large.Id, large.Price, 2, "No onion");
        // Price 99 is sent on purpose; the expected 56 below shows that the server prices the
        // cheese at 2 instead.
        line.OrderProductsAdditions.Add(new OrderProductsAdditionModel { Id = Guid.NewGuid(), OrderProductId = line.Id, ProductAdditionId = cheese.Id, Qty = 2, Price = 99 });

        line = (await EndPoints.OrderProductUpdate(Lang, line)).OrderProducts.Single();
        // 2 x 26 for the large size and 2 x 2 for the cheese at the catalogue's price.
        Assert.Equal(("Burger Large", 56m, "No onion"), (line.ProductUnit.Title, line.Total, line.Note));

        (line.Price, line.DiscountPer) = (30, 100);
        // With DiscountPer 100 the unit price counts for nothing, so the new price of 30 is
        // discounted away and only the two cheeses at 2 remain: 4.
        Assert.Equal(4m, (await EndPoints.OrderProductUpdate(Lang, line)).Total);

        var order = await EndPoints.OrderProductDelete(Lang, line.Id);
        // Deleting the only line leaves an order with no lines and a total of 0.
        Assert.Equal((0, 0m), (order.OrderProducts.Count, order.Total));
    }

    [Fact]
    public async Task CardAndCashPaymentsDownToZeroFreeTheBoard()
    {
        var order = await TakeOrder("Burger", "Fries");
        // The terminal turns down a zero amount, so its answer is not a success.
        Assert.False(MadaResponseHelper.Success(await Terminal(0)));
        Assert.True(MadaResponseHelper.Success(await Terminal(10)));
        // 27 for Burger and Fries, less 10 on the card, leaves 17, and the board stays held while
        // anything is owed.
        order = await EndPoints.OrderAddPayment(Lang, order.Id, 0, 10);
        Assert.Equal(17m, order.Remaining);
        Assert.Equal(order.Id, await Holder(order.BoardId.Value));

        // 50 in cash against 17 left: the change is not taken.
        order = await EndPoints.OrderAddPayment(Lang, order.Id, 50, 0);
        // Paid is 27, the total, not 10 + 50 = 60; Remaining reaches 0, which frees the board.
        Assert.Equal((0m, 27m), (order.Remaining, order.Paid));
        Assert.Null(await Holder(order.BoardId.Value));
    }

    [Fact]
    public async Task CashSettleAndJournalPaymentCloseTheirOrders()
    {
        // Settling with cash pays the Cola's 5 in full and frees its board.
        var settled = await EndPoints.OrderSettle(Lang, (await TakeOrder("Cola")).Id, true);
        Assert.Equal((0m, 5m), (settled.Remaining, settled.Paid));
        Assert.Null(await Holder(settled.BoardId.Value));

        var order = await TakeOrder("Chicken Wrap");
        var journal = (await EndPoints.JournalGetByUserId(Lang, UserId)).First(x => x.Title == "Visa");
        // The full 18 is paid on card before the journal entry of 18 is added, yet Paid ends at
        // 18, the Chicken Wrap's total.
        order = await EndPoints.OrderAddPayment(Lang, order.Id, 0, order.Remaining);
        order = await EndPoints.OrderAddJournalEntry(Lang, order.Id, journal.Id, 18);
        Assert.Equal((0m, 18m), (order.Remaining, order.Paid));
        Assert.Null(await Holder(order.BoardId.Value));
    }

    [Fact]
    public async Task CustomerSettlePutsWhatIsLeftOnTheAccount()
    {
        var order = await TakeOrder("Burger");
        // Without an address the order has no customer, so customer settle throws.
        await Assert.ThrowsAsync<Exception>(() => EndPoints.OrderCustomerSettle(Lang, order.Id));

        order = await EndPoints.OrderAddAddress(Lang, order.Id, (await Account("Sara Ali")).Addresses[0].Id);
        // All 20 left goes on the account, so Remaining is 0 and the board is freed.
        order = await EndPoints.OrderCustomerSettle(Lang, order.Id);
        Assert.Equal((0m, 20m), (order.Remaining, order.Paid));
        Assert.Null(await Holder(order.BoardId.Value));
    }

    [Fact]
    public async Task CouponDiscountAndPointsLowerWhatIsLeft()
    {
        var order = await TakeOrder("Burger", "Chicken Wrap");
        var refused = await Assert.ThrowsAsync<Exception>(() => EndPoints.OrderAddCoupon(Lang, order.Id, "NOPE"));
        Assert.Equal("Unknown coupon NOPE.", refused.Message);

        // Burger 20 plus Chicken Wrap 18 is 38, and the coupon takes 5 off, leaving 33.
        Assert.Equal(33m, (await EndPoints.OrderAddCoupon(Lang, order.Id, "WELCOME5")).Remaining);
        order = await EndPoints.OrderAddDiscountPer(Lang, order.Id, 10);
        // The 10 percent is taken on the 38, so Discount is 5 + 3.8 = 8.8 and Remaining is 38 -
        // 8.8 = 29.2.
        Assert.Equal((8.8m, 29.2m), (order.Discount, order.Remaining));

        // Omar's 100 points pay the 29.2 left, and the view model then settles.
        order = await EndPoints.OrderAddAddress(Lang, order.Id, (await Account("Omar Saleh")).Addresses[0].Id);
        Assert.Equal(0m, (await EndPoints.OrderCustomerPoint(Lang, order.Id)).Remaining);
        // The points cover the 29.2 left one for one, so the account's 100 points drop to 70.8.
        Assert.Equal(70.8m, (await Account("Omar Saleh")).Points);
        // Paying with points brings Remaining to 0, but the board stays held until OrderSettle
        // runs.
        Assert.Equal(order.Id, await Holder(order.BoardId.Value));
        await EndPoints.OrderSettle(Lang, order.Id, true);
        Assert.Null(await Holder(order.BoardId.Value));
    }

    [Fact]
    public async Task TablesChangedMergedAndSplit()
    {
        var order = await TakeOrder("Cola");
        var first = order.BoardId.Value;
        var to = await FreeBoard();
        order = await EndPoints.OrderChangeBoard(Lang, order.Id, to.Id);
        // Changing board moves the hold: the old board is free and the new one holds the order.
        Assert.Equal((to.Id, null, order.Id), (order.BoardId, await Holder(first), await Holder(to.Id)));

        var merged = await FreeBoard();
        await EndPoints.OrderMergeBoard(Lang, order.Id, merged.Id);
        // Merging adds a second board held by the same order.
        Assert.Equal(order.Id, await Holder(merged.Id));

        await EndPoints.OrderSplitBoard(Lang, order.Id);
        // Splitting releases the merged board, while the board the order moved to keeps it.
        Assert.Equal((null, order.Id), (await Holder(merged.Id), await Holder(to.Id)));
    }

    [Fact]
    public async Task CustomerAddedWithAnAddressAndDriversSetAndCleared()
    {
        var order = await TakeOrder("Fries");
        // A new account and address are made here, so these checks do not depend on the seeded
        // customers.
        var account = await EndPoints.AccountAdd(Lang, UserId, new AccountModel { Title = "Nora", Phone = "0500000001" });
        var address = await EndPoints.AddressAdd(Lang, new AddressModel { AccountId = account.Id, Description = "7 Palm Street" });
        order = await EndPoints.OrderAddAddress(Lang, order.Id, address.Id);
        // Giving the order an address turns it into a Delivery for that address's account.
        Assert.Equal((MainKind.Delivery, "Nora"), (order.Kind, order.Address.Account.Title));
        Assert.Equal("7 Palm Street", (await Account("Nora")).Addresses.Single().Description);

        var driver = (await EndPoints.DriverGetAll(Lang, UserId)).First();
        Assert.Equal(driver.Id, (await EndPoints.OrderAddDriver(Lang, order.Id, driver.Id)).DriverId);
        // Passing null clears the driver.
        Assert.Null((await EndPoints.OrderAddDriver(Lang, order.Id, null)).DriverId);
        // Clearing the address turns the order back to Local.
        Assert.Equal(MainKind.Local, (await EndPoints.OrderAddAddress(Lang, order.Id, null)).Kind);
    }

    [Fact]
    public async Task NotePrintAndVoid()
    {
        var order = await TakeOrder("Burger");
        // The note comes back trimmed.
        Assert.Equal("Ring twice", (await EndPoints.OrderAddNote(Lang, order.Id, " Ring twice ")).Note);
        // Printing returns the same order, which is matched by its Num.
        Assert.Equal(order.Num, (await EndPoints.OrderPrint(Lang, order.Id, true)).Num);

        Assert.Equal(1, (await EndPoints.OrderVoid(Lang, order.Id)).Success);
        Assert.Null(await Holder(order.BoardId.Value));
        // A voided order takes no more products.
        await Assert.ThrowsAsync<Exception>(() => EndPoints.OrderProductAdd(Lang, order.Id, Product("Cola")));
    }

    [Fact]
    public async Task HistoryListsTheUsersOrdersNewestFirst()
    {
        var order = await TakeOrder("Cola");
        // With the newest first, the order just taken heads the list.
        Assert.Equal(order.Num, (await EndPoints.OrderGetByUserId(Lang, UserId)).First().Num);
        // An unknown user id gives an empty list, not an error.
        Assert.Empty(await EndPoints.OrderGetByUserId(Lang, Guid.NewGuid()));
    }

    /// <summary>
    /// Places a web order as the shop's site would.
    /// </summary>
    private async Task<Guid> Place(string query)
    {
        using var http = new HttpClient();
        // The order is sent as query parameters on a POST with no body.
        var response = await http.PostAsync(server.Url + "online/place?" + query, null);
        // The new order's Id is read from the Data of the ResponseModel that the server returns.
        return JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync()).Data["Id"].ToObject<Guid>();
    }

    [Fact]
    public async Task OnlineOrderAnnouncedSubmittedPrintedClosedAndCancelled()
    {
        var announced = new TaskCompletionSource<string>();
        // The hub is joined for this store before the order is placed, so the announcement is not
        // sent before the handler is listening.
        await using var hub = new HubConnectionBuilder().WithUrl($"{server.Url}drarenoHub?StoreId={server.User.StoreId}").Build();
        // TrySetResult keeps the first id and ignores later messages instead of throwing.
        hub.On<string>("ReceiveMessage", id => announced.TrySetResult(id));
        await hub.StartAsync();

        var id = await Place("products=Burger,Cola&phone=0551234567");
        // WaitAsync fails the test if no announcement arrives within 10 seconds.
        Assert.Equal(id.ToString(), await announced.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        var online = (await EndPoints.OrderGetCurrentOnline(Lang, UserId)).Single(x => x.Id == id);
        // A new web order has Status 1, the address of the phone's account and a total of 25:
        // Burger 20 plus Cola 5.
        Assert.Equal((1, "12 Olaya Street", 25m), (online.Status, online.Address.Description, online.Total));

        // Submitting moves the order to Status 3.
        Assert.Equal(3, (await EndPoints.OrderSubmit(Lang, UserId, id)).Status);
        Assert.Equal(online.Num, (await EndPoints.OrderPrint(Lang, id)).Num);
        Assert.Equal(0m, (await EndPoints.OrderClose(Lang, id, (0, ""))).Remaining);

        var cancelled = await EndPoints.OrderCancel(Lang, await Place("products=Fries"));
        // Neither the closed order nor the cancelled one is listed as current any more.
        Assert.DoesNotContain(await EndPoints.OrderGetCurrentOnline(Lang, UserId), x => x.Id == id || x.Id == cancelled.Id);
    }

    [Fact]
    public async Task SummaryShowsTheCashAndCardTakenInThePeriod()
    {
        // A fresh period makes its Cash and Card sums count this order only.
        await NewPeriod();
        var order = await TakeOrder("Burger", "Cola");
        await EndPoints.OrderAddPayment(Lang, order.Id, 10, 0);
        // 40 on card against the 15 left counts as only 15, so the period shows 10 cash, 15 card
        // and 25 in all.
        await EndPoints.OrderAddPayment(Lang, order.Id, 0, 40);

        var period = await EndPoints.PeriodGetLastOpened(Lang, UserId);
        Assert.Equal((10m, 15m, 25m), (period.Cash, period.Card, period.Total));
    }
}
