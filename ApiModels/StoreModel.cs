/*
 * A store with its organization and an optional BerryPay flag.
 */
namespace Api.Models
{
    public class StoreModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public bool? BerryPay { get; set; }
        public OrganizationModel Organization { get; set; }
    }
}
