/*
 * Two fixed kind strings, Local and Delivery, exposed as read-only properties.
 */
namespace Api.Models
{
    public static class MainKind
    {
        public static string Local => "Local";

        public static string Delivery => "Delivery";
    }
}
