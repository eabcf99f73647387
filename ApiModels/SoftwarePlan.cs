/*
 * Returns a fixed decimal literal for each of two plans on every read.
 */
namespace Api.Models
{
    public static class SoftwarePlan
    {
        public static decimal Gold => 200m;

        public static decimal Platinum => 300m;
    }
}
