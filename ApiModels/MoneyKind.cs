/*
 * Provides the payment and receipt kind strings, each equal to its property name.
 */
namespace Api.Models
{
    public static class MoneyKind
    {
        public static string Payment => "Payment";

        public static string Receipt => "Receipt";
    }
}
