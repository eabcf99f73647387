/*
 * The online orders page uses its injected view model as its binding source.
 */
using POS.ViewModels;

namespace POS.Views;

public partial class OnlinePage
{
    public OnlinePage(OnlineViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
