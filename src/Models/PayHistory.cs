/*
 * Internal record of one payment: month, billed and paid amounts, status, tracking ID and creation
 * time, all strings.
 */
namespace BillApp.Models
{
    class PayHistory
    {
        public string MonthYear { get; set; }
        public string ActualBillAmount { get; set; }
        public string PaidAmount { get; set; }
        public string OrderStatus { get; set; }
        public string TrackingID { get; set; }
        public string CreatedOn { get; set; }
    }
}
