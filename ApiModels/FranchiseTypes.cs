/*
 * Exposes two franchise type strings, each returning text identical to its property name.
 */
namespace Api.Models
{
    public static class FranchiseTypes
    {
        public static string FOCUS => "FOCUS";

        public static string KFC => "KFC";
    }
}
