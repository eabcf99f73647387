// Stands in for the point-of-sale back end: the api/ routes the client's EndPoints call, the
// sign-in that HttpHelper makes, the online-order hub and the card terminal.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

using Api.Models;

using Microsoft.AspNetCore.SignalR;

namespace ApiServer;

public class Program
{
    private record Response(int Success, string Message, object Data);
    private record SignIn(string UserName, string Password);
    private record Login(string Uid, string Password);

    private static readonly JsonSerializerOptions json = new() { ReferenceHandler = ReferenceHandler.IgnoreCycles };

    public static void Main(string[] args) => Build(args).Run();

    // The client sends a null id as an empty value, which a Guid? parameter does not bind.
    private static Guid? Optional(string id) => Guid.TryParse(id, out var value) ? value : null;

    private static IResult Reply(int success, string message, object data) => Results.Text(JsonSerializer.Serialize(new Response(success, message, data), json), "application/json");

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Services.AddSingleton<Shop>();
        builder.Services.AddSignalR();
        var app = builder.Build();
        var shop = app.Services.GetRequiredService<Shop>();
        var settings = app.Configuration;
        var tokens = new ConcurrentDictionary<string, DateTime>();

        // One call at a time on the shop; a refusal answers with its message.
        IResult Do(Func<object> work)
        {
            lock (shop)
            {
                try
                {
                    return Reply(1, null, work());
                }
                catch (RefusedException ex)
                {
                    return Reply(0, ex.Message, null);
                }
            }
        }

        app.UseWebSockets();
        app.Map("/intersoft_integration", Terminal.Serve);
        app.MapHub<DrarenoHub>("/drarenoHub");

        // Every api/ call but the sign-in carries the token that the sign-in gave.
        app.UseWhen(c => c.Request.Path.StartsWithSegments("/api") && !c.Request.Path.StartsWithSegments("/api/Authentication/Login"), a => a.Use(async (c, next) =>
        {
            if (tokens.ContainsKey(c.Request.Headers.Authorization.ToString().Replace("Bearer ", "")))
            {
                await next();
                return;
            }
            c.Response.StatusCode = StatusCodes.Status401Unauthorized;
            await Reply(0, "Sign in first.", null).ExecuteAsync(c);
        }));

        var api = app.MapGroup("/api");
        api.MapPost("Authentication/Login", (string key, SignIn body) =>
        {
            if (key != settings["ApiKey"] || body.UserName != settings["UserName"] || body.Password != settings["Password"])
            {
                return Reply(0, "Wrong key, user or password.", null);
            }
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = DateTime.Now;
            return Reply(1, null, token);
        });
        // The version comes in the user agent, "POS/1.0"; below the setting, the answer carries
        // the installer's url.
        api.MapGet("Authentication/CheckAppVersion", (HttpRequest request) =>
        {
            var agent = request.Headers.UserAgent.ToString();
            if (!agent.StartsWith("POS/") || !Version.TryParse(agent[4..].Split(' ')[0], out var version))
            {
                return Reply(2, "This application is not known.", null);
            }
            return version < Version.Parse(settings["MinAppVersion"]) ? Reply(0, "A newer version is required.", new { url = settings["UpdateUrl"] }) : Reply(1, null, null);
        });
        api.MapPost("User/Login", (Login body) => Do(() => shop.Login(body.Uid, body.Password)));

        api.MapGet("Period/GetLastOpened", () => Do(() => shop.LastPeriod));
        api.MapPost("Period/Open", () => Do(shop.PeriodOpen));
        api.MapPost("Period/Close", (Guid userId) => Do(() => shop.PeriodClose(userId)));

        api.MapGet("Board/GetByUserId", () => Do(() => shop.Boards));
        api.MapGet("Board/GetById", (Guid id) => Do(() => shop.Board(id)));
        api.MapGet("Product/GetByUserId", () => Do(() => shop.Products));
        api.MapGet("Product/GetBulkInfo", (Guid productId) => Do(() => shop.Bulk(productId)));
        api.MapGet("Account/GetAll", () => Do(() => shop.Accounts));
        api.MapPost("Account/Add", (AccountModel account) => Do(() => shop.AccountAdd(account)));
        api.MapPost("Address/Add", (AddressModel address) => Do(() => shop.AddressAdd(address)));
        api.MapGet("Driver/GetAll", () => Do(() => shop.Drivers));
        api.MapGet("Journal/GetByUserId", () => Do(() => shop.Journals));

        api.MapGet("Order/GetById", (Guid id) => Do(() => shop.Order(id)));
        api.MapGet("Order/GetByUserId", (Guid userId) => Do(() => shop.Orders(userId).ToList()));
        api.MapGet("Order/GetCurrentOnline", () => Do(() => shop.CurrentOnline.ToList()));
        api.MapPost("Order/Add", (Guid userId, Guid boardId) => Do(() => shop.OrderAdd(userId, boardId)));
        api.MapPost("OrderProduct/Add", (Guid orderId, Guid productId) => Do(() => shop.OrderProductAdd(orderId, productId)));
        api.MapPost("OrderProduct/Update", (OrderProductModel line) => Do(() => shop.OrderProductUpdate(line)));
        api.MapPost("OrderProduct/Delete", (Guid id) => Do(() => shop.OrderProductDelete(id)));
        api.MapPost("OrderProduct/DeleteAll", (Guid orderId) => Do(() => shop.OrderProductDeleteAll(orderId)));
        api.MapPost("Order/Settle", (Guid id, bool cash) => Do(() => shop.OrderSettle(id, cash)));
        api.MapPost("Order/AddPayment", (Guid id, decimal cash, decimal card) => Do(() => shop.OrderAddPayment(id, cash, card)));
        api.MapPost("Order/AddJournalEntry", (Guid id, Guid journalId, decimal amount) => Do(() => shop.AddJournalEntry(id, journalId, amount)));
        api.MapPost("Order/CustomerSettle", (Guid id) => Do(() => shop.OrderCustomerSettle(id)));
        api.MapPost("Order/CustomerPoint", (Guid id) => Do(() => shop.OrderCustomerPoint(id)));
        api.MapPost("Order/AddCoupon", (Guid id, string code) => Do(() => shop.OrderAddCoupon(id, code)));
        api.MapPost("Order/AddDiscountPer", (Guid id, decimal per) => Do(() => shop.OrderAddDiscountPer(id, per)));
        api.MapPost("Order/ChangeBoard", (Guid id, Guid boardId) => Do(() => shop.OrderChangeBoard(id, boardId)));
        api.MapPost("Order/MergeBoard", (Guid id, Guid boardId) => Do(() => shop.OrderMergeBoard(id, boardId)));
        api.MapPost("Order/SplitBoard", (Guid id) => Do(() => shop.OrderSplitBoard(id)));
        api.MapPost("Order/AddAddress", (Guid id, string addressId) => Do(() => shop.AddAddress(id, Optional(addressId))));
        api.MapPost("Order/AddDriver", (Guid id, string driverId) => Do(() => shop.AddDriver(id, Optional(driverId))));
        api.MapPost("Order/AddNote", (Guid id, string note) => Do(() => shop.AddNote(id, note)));
        api.MapPost("Order/Print", (Guid id, bool kitchen) => Do(() => shop.Print(id, kitchen)));
        api.MapPost("Order/Void", (Guid id) => Do(() => shop.Void(id)));
        api.MapPost("Order/Submit", (Guid userId, Guid id) => Do(() => shop.Submit(userId, id)));
        api.MapPost("Order/Close", (Guid id, int code, string text) => Do(() => shop.Close(id, code, text)));
        api.MapPost("Order/Cancel", (Guid id) => Do(() => shop.Void(id)));

        // Stands in for the shop's web orders: places one and announces it to the store's hub group.
        app.MapPost("/online/place", async (string products, string phone, IHubContext<DrarenoHub> hub) =>
        {
            Order order = null;
            var reply = Do(() => order = shop.OnlinePlace(products.Split(','), phone));
            if (order != null)
            {
                await hub.Clients.Group(shop.Store.Id.ToString()).SendAsync("ReceiveMessage", order.Id.ToString());
            }
            return reply;
        });
        return app;
    }
}
