using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;

using POS.Contracts.Services;
using POS.Contracts.ViewModels;

namespace POS.Services;

/// <summary>
/// Navigates the shell frame. Once a page is shown, the view model left is told first, then the
/// new one gets the parameter.
/// </summary>
public class NavigationService : INavigationService
{
    private readonly IPageService pageService;
    private Frame frame;
    private INavigationAware leaving;
    private bool clearNavigation;

    public NavigationService(IPageService pageService)
    {
        this.pageService = pageService;
    }

    public void Initialize(Frame shellFrame)
    {
        frame = shellFrame;
        frame.Navigating += (s, e) => leaving = frame.GetDataContext() as INavigationAware;
        frame.Navigated += OnNavigated;
    }

    public void NavigateTo(string pageKey, object parameter = null, bool clearNavigation = false)
    {
        this.clearNavigation = clearNavigation;
        var page = pageService.GetPage(pageKey);
        // A frame stops inherited properties, so each page follows the shared FlowDirection itself.
        page.SetBinding(FrameworkElement.FlowDirectionProperty, new Binding(nameof(App.Helper.FlowDirection)) { Source = App.Helper });
        frame.Navigate(page, parameter);
    }

    public void GoBack()
    {
        if (frame.CanGoBack)
        {
            clearNavigation = false;
            frame.GoBack();
        }
    }

    private void OnNavigated(object sender, NavigationEventArgs e)
    {
        if (clearNavigation)
        {
            frame.CleanNavigation();
        }
        leaving?.OnNavigatedFrom();
        (frame.GetDataContext() as INavigationAware)?.OnNavigatedTo(e.ExtraData);
    }
}
