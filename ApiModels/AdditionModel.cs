/*
 * An extra item with its selling price and its cost.
 */
namespace Api.Models
{
    public class AdditionModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public decimal Price { get; set; }
        public decimal Cost { get; set; }
    }
}
