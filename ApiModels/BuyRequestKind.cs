/*
 * Gives the two buy request kinds as read-only strings matching their names.
 */
namespace Api.Models
{
    public static class BuyRequestKind
    {
        public static string Purchase => "Purchase";

        public static string Transfer => "Transfer";
    }
}
