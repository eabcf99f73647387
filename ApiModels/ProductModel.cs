/*
 * A product within one category, with a flag marking it as a combo.
 */
namespace Api.Models
{
    public class ProductModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public Guid CategoryId { get; set; }
        public CategoryModel Category { get; set; }
        public bool Combo { get; set; }
    }
}
