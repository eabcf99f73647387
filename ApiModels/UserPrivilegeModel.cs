/*
 * Flags for which order actions a user may take: update, discount, points, void, gift and price
 * change. Login fills it.
 */
namespace Api.Models
{
    public class UserPrivilegeModel
    {
        public bool OrderUpdate { get; set; }
        public bool OrderDiscount { get; set; }
        public bool OrderPoint { get; set; }
        public bool OrderVoid { get; set; }
        public bool OrderGift { get; set; }
        public bool OrderChangePrice { get; set; }
    }
}
