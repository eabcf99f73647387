using System.Windows.Controls;
using System.Windows.Input;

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

    /// <summary>
    /// A journal row, or its amount box, taking the focus selects it; the selection outlives the focus.
    /// </summary>
    private void JournalGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => ((ListBoxItem)sender).IsSelected = true;
}
