/*
 * A customer account as the API sends it, with its points and saved addresses.
 */
namespace Api.Models
{
    public class AccountModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Phone { get; set; }
        public decimal Points { get; set; }
        public List<AddressModel> Addresses { get; set; } = [];
    }
}
