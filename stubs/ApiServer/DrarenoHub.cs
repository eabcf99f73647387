// Stands in for the back end's online-order hub.
using Microsoft.AspNetCore.SignalR;

namespace ApiServer;

/// <summary>
/// Each connection joins the group of the store named by its StoreId query value; a placed online
/// order is announced to that group.
/// </summary>
public class DrarenoHub : Hub
{
    public override async Task OnConnectedAsync()
    {
        await Groups.AddToGroupAsync(Context.ConnectionId, Context.GetHttpContext().Request.Query["StoreId"].ToString());
        await base.OnConnectedAsync();
    }
}
