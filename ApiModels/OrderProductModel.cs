/*
 * One product line of an order: the chosen unit, quantity, price, discount percent, note and
 * additions. OrderProductUpdate sends this whole object back to the server.
 */
namespace Api.Models
{
    public class OrderProductModel
    {
        public Guid Id { get; set; }
        public Guid OrderId { get; set; }
        public Guid ProductUnitId { get; set; }
        public ProductUnitModel ProductUnit { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal DiscountPer { get; set; }
        public string Note { get; set; }
        public decimal Total { get; set; }
        public List<OrderProductsAdditionModel> OrderProductsAdditions { get; set; } = [];
    }
}
