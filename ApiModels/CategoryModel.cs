/*
 * A product category, known only by its id and title.
 */
namespace Api.Models
{
    public class CategoryModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
    }
}
