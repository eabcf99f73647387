/*
 * A journal that order amounts can be booked to, known by id and title.
 */
namespace Api.Models
{
    public class JournalModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
    }
}
