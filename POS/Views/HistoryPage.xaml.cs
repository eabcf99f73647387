/*
 * The history page uses its injected view model as its binding source.
 */
using POS.ViewModels;

namespace POS.Views;

public partial class HistoryPage
{
    public HistoryPage(HistoryViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
