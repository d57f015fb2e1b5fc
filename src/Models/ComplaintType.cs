/*
 * Holds one complaint entry as a single string property.
 */
namespace BillApp.Models
{
    public class ComplaintType
    {
        public string Complaint { get; set; }
    }
}
