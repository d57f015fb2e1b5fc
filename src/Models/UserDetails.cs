/*
 * Carries a single user ID string and nothing else.
 */
namespace BillApp.Models
{
    public class UserDetails
    {
        public string UserID { get; set; }        
    }
}
