/*
 * Links an addition to a product, optionally under one product option.
 */
namespace Api.Models
{
    public class ProductAdditionModel
    {
        public Guid Id { get; set; }
        public Guid? ProductOptionId { get; set; }
        public AdditionModel Addition { get; set; }
    }
}
