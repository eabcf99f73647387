/*
 * The organization a store belongs to, carrying only its subscription.
 */
namespace Api.Models
{
    public class OrganizationModel
    {
        public SubscriptionModel Subscription { get; set; }
    }
}
