/*
 * An option of a product with a maximum count, a quantity and its own additions, each carrying a
 * checked flag.
 */
namespace Api.Models
{
    public class CustomProductOptionModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public int MaxCount { get; set; }
        public decimal Qty { get; set; }
        public List<CheckedProductAdditionModel> ProductAdditions { get; set; } = [];
    }
}
