namespace Api.Models
{
    /// <summary>
    /// A work period with its open and close times, who closed it, and its cash, card and total
    /// amounts.
    /// </summary>
    public class PeriodModel
    {
        public Guid Id { get; set; }
        public DateTime OpenDate { get; set; }
        public DateTime? CloseDate { get; set; }
        public Guid? ClosedBy { get; set; }
        public decimal Cash { get; set; }
        public decimal Card { get; set; }
        public decimal Total { get; set; }
    }
}
