/*
 * Pairs a product addition with a quantity that notifies bindings on each set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Api.Models;

namespace POS.ViewModels
{
    public class CustomProductAddition : ObservableObject
    {
        public ProductAdditionModel ProductAddition { get; set; }
        private decimal qty { get; set; }
        public decimal Qty
        {
            get => qty;
            set
            {
                qty = value;
                // Fires even when the new quantity equals the old one.
                OnPropertyChanged(nameof(Qty));
            }
        }
    }
}
