/*
 * An amount booked against one journal, as the API sends it.
 */
namespace Api.Models
{
    public class JournalEntryModel
    {
        public JournalModel Journal { get; set; }
        public decimal Amount { get; set; }
    }
}
