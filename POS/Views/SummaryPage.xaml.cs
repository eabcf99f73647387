/*
 * The summary page uses its injected view model as its binding source.
 */
using System.Windows;

using POS.ViewModels;

namespace POS.Views;

public partial class SummaryPage
{
    public SummaryPage(SummaryViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
