/*
 * A board with its category and, when there is one, its last order's id.
 */
namespace Api.Models
{
    public class BoardModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Category { get; set; }
        public Guid? LastOrderId { get; set; }
    }
}
