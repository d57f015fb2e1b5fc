/*
 * Asynchronous service calls for user accounts, billing accounts, SMS, complaints, feedback,
 * holiday messages and app version checks. Every call returns its response as one string, leaving
 * parsing to callers.
 */
using System.Threading.Tasks;

namespace BillApp
{
    public interface ISoapService
    {
        Task<string> SayHelloAsync(string userName);

        #region SELTATIAAppWeb
        /// <summary>
        /// ProcessType selects the user operation; OldUserPass accompanies UserPass.
        /// </summary>
        Task<string> ProcessAsync(string ProcessType, string UserID, string UserPass, string MobileNo, string EmailID, string OldUserPass);

        Task<string> ProcessAccountAsync(string ProcessType, string UserID, string AccountName, string AccountNumber);

        Task<string> GetUserDetailsAsync(string ProcessType, string UserID, string BillingMonth, string AccountName, string AccountNumber, string IsDeleted);

        Task<string> SendSMSAsync(string ProcessType, string UserID, string UserPass, string MobileNo);

        /// <summary>
        /// Takes a complaint code, while the next method takes a complaint description instead.
        /// </summary>
        Task<string> ProcessComplaintAsync(string ComplaintCd, string UserID, string AccountName, string AccountNumber, string MobileNo, string Complaint);

        Task<string> ProcessComplaintWithTypesAsync(string ComplaintDesc, string UserID, string AccountName, string AccountNumber, string MobileNo, string Complaint);

        Task<string> ProcessFeedBackAsync(string ProcessType, string UserID, string ModuleName, string FeedBack);

        Task<string> FetchHolidayMsgAsync(string Msg);

        /// <summary>
        /// Sends the version together with the platform name.
        /// </summary>
        Task<string> GetAppVersionAsync(string Version, string Platform);
        
        #endregion
    }
}
