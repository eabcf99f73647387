/*
 * Names the two account kinds as get-only strings equal to their property names.
 */
namespace Api.Models
{
    public static class AccountKind
    {
        public static string Customer => "Customer";

        public static string Supplier => "Supplier";
    }
}
