/*
 * A driver as the API lists it: just an id and a title.
 */
namespace Api.Models
{
    public class DriverModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
    }
}
