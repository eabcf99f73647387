/*
 * Pairs a product addition with a flag saying whether it is chosen.
 */
namespace Api.Models
{
    public class CheckedProductAdditionModel
    {
        public ProductAdditionModel ProductAddition { get; set; }
        public bool Checked { get; set; }
    }
}
