/*
 * One month's bill entry with consumption, bill amount and last receipt details, all stored as
 * strings.
 */
namespace BillApp.Models
{
    public class BillHistory
    {
        public string MonthYear { get; set; }
        public string Consumption { get; set; }
        public string BillAmount { get; set; }
        public string LastReceiptAmount { get; set; }
        public string LastReceiptDate { get; set; }
    }    
}
