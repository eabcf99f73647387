/*
 * One saved address, linked back by id to the account that owns it.
 */
namespace Api.Models
{
    public class AddressModel
    {
        public Guid Id { get; set; }
        public Guid AccountId { get; set; }
        public AccountModel Account { get; set; }
        public string Description { get; set; }
    }
}
