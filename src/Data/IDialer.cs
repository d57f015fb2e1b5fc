/*
 * Contract for dialing a phone number, returning a bool result.
 */
namespace BillApp.Data
{
    public interface IDialer
    {
        bool Dial(string number);
    }
}
