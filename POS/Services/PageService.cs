/*
 * Turns a navigation key into a page: the key must be a view model's full name listed in the
 * table, and the page type it maps to is then resolved from the service provider, so each page
 * gets its constructor dependencies.
 */
using System.Windows.Controls;

using POS.Contracts.Services;
using POS.ViewModels;
using POS.Views;

namespace POS.Services;

/// <summary>
/// Maps each view model's full name to its page; the page itself comes from the container.
/// </summary>
public class PageService : IPageService
{
    private readonly Dictionary<string, Type> pages = new()
    {
        [typeof(LaunchViewModel).FullName] = typeof(LaunchPage),
        [typeof(UserViewModel).FullName] = typeof(UserPage),
        [typeof(BoardViewModel).FullName] = typeof(BoardPage),
        [typeof(OrderViewModel).FullName] = typeof(OrderPage),
        [typeof(HistoryViewModel).FullName] = typeof(HistoryPage),
        [typeof(OnlineViewModel).FullName] = typeof(OnlinePage),
        [typeof(SummaryViewModel).FullName] = typeof(SummaryPage),
    };
    private readonly IServiceProvider serviceProvider;

    public PageService(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    /// <summary>
    /// An unlisted key throws KeyNotFoundException from the dictionary lookup.
    /// </summary>
    public Page GetPage(string key) => serviceProvider.GetService(pages[key]) as Page;
}
