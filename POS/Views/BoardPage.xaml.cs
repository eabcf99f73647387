/*
 * The board page uses its injected view model as its binding source.
 */
using System.Windows;

using POS.ViewModels;

namespace POS.Views;

public partial class BoardPage
{
    public BoardPage(BoardViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
