using POS.ViewModels;

namespace POS.Views;

public partial class OrderPage
{
    /// <summary>
    /// The container supplies the view model, which becomes the binding source.
    /// </summary>
    public OrderPage(OrderViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
