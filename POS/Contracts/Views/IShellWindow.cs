/*
 * The main window as startup code uses it: its frame, plus show and close.
 */
using System.Windows.Controls;

namespace POS.Contracts.Views;

public interface IShellWindow
{
    Frame GetNavigationFrame();

    void ShowWindow();

    void CloseWindow();
}
