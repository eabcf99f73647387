/*
 * Wraps a journal entry with a selection flag that notifies bindings whenever it is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Api.Models;

namespace POS.ViewModels

{
    public class CustomJournalEntry : ObservableObject
    {
        public JournalEntryModel JournalEntry { get; set; }
        private bool isSelected { get; set; }
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                // Raised on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
