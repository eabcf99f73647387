/*
 * An order with its board, store, optional address and driver, note and product lines. Most order
 * calls in EndPoints answer with this whole model, so the total, discount, paid and remaining
 * amounts come back fresh after each change.
 */
namespace Api.Models
{
    public class OrderModel
    {
        public Guid Id { get; set; }
        public string Num { get; set; }
        public string Kind { get; set; }
        public int Status { get; set; }
        public Guid? BoardId { get; set; }
        public BoardModel Board { get; set; }
        public StoreModel Store { get; set; }
        public Guid? AddressId { get; set; }
        public AddressModel Address { get; set; }
        public Guid? DriverId { get; set; }
        public string Note { get; set; }
        public List<OrderProductModel> OrderProducts { get; set; } = [];
        public decimal Total { get; set; }
        public decimal Discount { get; set; }
        public decimal Paid { get; set; }
        public decimal Remaining { get; set; }
    }
}
