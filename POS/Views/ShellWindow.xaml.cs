/*
 * The main MahApps window implementing IShellWindow. It exposes shellFrame for navigation, wraps
 * Show and Close, and binds to its injected view model.
 */
using System.Windows.Controls;
using POS.Contracts.Views;
using POS.ViewModels;

namespace POS.Views;

public partial class ShellWindow : MahApps.Metro.Controls.MetroWindow, IShellWindow
{
    public ShellWindow(ShellViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }

    public Frame GetNavigationFrame()
        => shellFrame;

    public void ShowWindow()
        => Show();

    public void CloseWindow()
        => Close();
}
