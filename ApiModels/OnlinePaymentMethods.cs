/*
 * Holds the COD and Visa payment method strings, each matching its property name.
 */
namespace Api.Models
{
    public static class OnlinePaymentMethods
    {
        public static string COD => "COD";

        public static string Visa => "Visa";
    }
}
