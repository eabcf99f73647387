/*
 * Lets a view model react to its page being entered or left.
 */
namespace POS.Contracts.ViewModels;

public interface INavigationAware
{
    void OnNavigatedTo(object parameter);

    void OnNavigatedFrom();
}
