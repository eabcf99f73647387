/*
 * The user returned by login, with the store it works in.
 */
namespace Api.Models
{
    public class UserModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public Guid StoreId { get; set; }
        public StoreModel Store { get; set; }
    }
}
