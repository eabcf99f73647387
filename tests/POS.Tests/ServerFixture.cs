using Api.Models;

using Draveza.ClassLib;

using Microsoft.AspNetCore.Builder;

using POS.Helpers;

namespace POS.Tests;

/// <summary>
/// The stand-in server on a free loopback port, with HttpHelper set up as App sets it up and the
/// seeded cashier signed in.
/// </summary>
public sealed class ServerFixture : IAsyncLifetime
{
    public const string Lang = "en";
    private WebApplication app;

    public string Url { get; private set; }
    public UserModel User { get; private set; }
    public List<ProductModel> Products { get; private set; }

    public async Task InitializeAsync()
    {
        app = ApiServer.Program.Build(["--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"]);
        await app.StartAsync();
        Url = app.Urls.First() + "/";
        HttpHelper.SetConfigration(Url + "api/", "Authentication/Login?Key=YOUR_API_KEY", "Admin", "YOUR_PASSWORD", "TEST.MACHINE", "POS/1.0");
        User = (await EndPoints.UserLogin(Lang, "0511111111", "1234")).Data["User"].ToObject<UserModel>();
        Products = await EndPoints.ProductGetByUserId(Lang, User.Id);
    }

    public async Task DisposeAsync() => await app.DisposeAsync();
}
