/*
 * One addition on an order line, with its own quantity, price, cost and total, linked by id to
 * both.
 */
namespace Api.Models
{
    public class OrderProductsAdditionModel
    {
        public Guid Id { get; set; }
        public Guid OrderProductId { get; set; }
        public Guid ProductAdditionId { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal Cost { get; set; }
        public decimal Total { get; set; }
    }
}
