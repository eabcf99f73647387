/*
 * The launch page uses its injected view model as its binding source.
 */
using POS.ViewModels;

namespace POS.Views;

public partial class LaunchPage
{
    public LaunchPage(LaunchViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
