/*
 * Moves the shell's frame between pages by key, after Initialize hands it the frame.
 */
using System.Windows.Controls;

namespace POS.Contracts.Services;

public interface INavigationService
{
    void Initialize(Frame shellFrame);

    void NavigateTo(string pageKey, object parameter = null, bool clearNavigation = false);

    void GoBack();
}
