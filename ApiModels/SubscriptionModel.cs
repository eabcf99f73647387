/*
 * The subscription's limit on how many devices may be used.
 */
namespace Api.Models
{
    public class SubscriptionModel
    {
        public int MaxDeviceCount { get; set; }
    }
}
