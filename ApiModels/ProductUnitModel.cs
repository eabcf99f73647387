/*
 * One sellable unit of a product, with its own title and price.
 */
namespace Api.Models
{
    public class ProductUnitModel
    {
        public Guid Id { get; set; }
        public Guid ProductId { get; set; }
        public string Title { get; set; }
        public decimal Price { get; set; }
    }
}
