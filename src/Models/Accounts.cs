/*
 * Holds one account's nickname, consumer number, customer name and address as strings.
 */
namespace BillApp.Models
{
    public class Accounts
    {
        public string NickName { get; set; }
        public string ConsumerNumber { get; set; }
        public string CustAddress { get; set; }
        public string CustName { get; set; }               
    }
}
