/*
 * Lists eight invoice kinds as get-only strings, each equal to its property name.
 */
namespace Api.Models
{
    public static class InvoiceKind
    {
        /// <summary>
        /// Purchase and Transfer return the same strings as the matching BuyRequestKind members.
        /// </summary>
        public static string Purchase => "Purchase";

        public static string Transfer => "Transfer";

        public static string Inventory => "Inventory";
        public static string Compromise => "Compromise";
        public static string Consumption => "Consumption";
        public static string Corrupted => "Corrupted";
        public static string Refund => "Refund";
        public static string Production => "Production";
    }
}
