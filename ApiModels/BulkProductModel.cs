/*
 * A product's units, checkable additions and options, which ProductGetBulkInfo fetches together in
 * one call.
 */
namespace Api.Models
{
    public class BulkProductModel
    {
        public List<ProductUnitModel> ProductUnits { get; set; } = [];
        public List<CheckedProductAdditionModel> ProductAdditions { get; set; } = [];
        public List<CustomProductOptionModel> ProductOptions { get; set; } = [];
    }
}
