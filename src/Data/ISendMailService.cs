/*
 * Contract for opening an email draft with subject, body and recipient lists.
 */
namespace BillApp.Data
{
    public interface ISendMailService
    {
        void ShowDraft(string subject, string body, string[] to, string[] cc,string[] bcc);
    }
}
