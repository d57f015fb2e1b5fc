/*
 * Wraps an ISoapService handed in at construction and exposes each remote operation as a task of
 * string. Every method forwards its arguments unchanged and returns the service's task. If the
 * service call itself throws before a task exists, the method instead returns a completed task
 * holding null. Pages await these results and treat a null or empty string as a server connection
 * failure.
 */
using System;
using System.Threading.Tasks;

namespace BillApp
{
    public class TodoItemManager
    {
        /// <summary>
        /// Set once by the constructor and never replaced.
        /// </summary>
        ISoapService soapService;

        public TodoItemManager(ISoapService service)
        {
            // A null service makes every call throw a NullReferenceException inside its try block,
            // so each method would then return a null result.
            soapService = service;
        }

        public Task<string> SayHelloAsync(string userName)
        {
            // The catch sees only exceptions thrown synchronously by the call; a fault inside the
            // returned task reaches the awaiting caller.
            try
            {
                return soapService.SayHelloAsync(userName);
            }
            catch (Exception)
            {
                // The awaiting caller gets a null string, as for a failed call.
                return Task.FromResult<string>(null);
            }
        }
        /// <summary>
        /// ProcessType is passed through to choose the operation; all six strings go through as
        /// given.
        /// </summary>
        public Task<string> ProcessAsync(string ProcessType, string UserID, string UserPass, string MobileNo, string EmailID, string OldUserPass)
        {
            try
            {
                return soapService.ProcessAsync(ProcessType, UserID, UserPass, MobileNo, EmailID, OldUserPass);
            }
            catch (Exception)
            {
                return Task.FromResult<string>(null);
            }
        }
        /// <summary>
        /// AddAccount passes ProcessType "A" to add an account and "D" to delete one, with the nick
        /// name and consumer number trimmed.
        /// </summary>
        public Task<string> ProcessAccountAsync(string ProcessType, string UserID, string AccountName, string AccountNumber)
        {
            try
            {
                return soapService.ProcessAccountAsync(ProcessType, UserID, AccountName, AccountNumber);
            }
            catch (Exception)
            {
                return Task.FromResult<string>(null);
            }
        }
        /// <summary>
        /// AddAccount lists a user's accounts with ProcessType "UA", an empty month, name and
        /// number, and IsDeleted "0".
        /// </summary>
        public Task<string> GetUserDetailsAsync(string ProcessType, string UserID, string BillingMonth, string AccountName, string AccountNumber, string IsDeleted)
        {
            try
            {
                return soapService.GetUserDetailsAsync (ProcessType, UserID, BillingMonth, AccountName, AccountNumber, IsDeleted);
            }
            catch (Exception)
            {
                return Task.FromResult<string>(null);
            }
        }
        public Task<string> SendSMSAsync(string ProcessType, string UserID, string UserPass, string MobileNo)
        {
            try
            {
                return soapService.SendSMSAsync(ProcessType, UserID, UserPass, MobileNo);
            }
            catch (Exception)
            {
                return Task.FromResult<string>(null);
            }
        }
        public Task<string> ProcessComplaintAsync(string ComplaintCd, string UserID, string AccountName, string AccountNumber, string MobileNo, string Complaint)
        {
            try
            {
                return soapService.ProcessComplaintAsync(ComplaintCd, UserID, AccountName, AccountNumber, MobileNo, Complaint);
            }
            catch (Exception)
            {
                return Task.FromResult<string>(null);
            }
        }
        /// <summary>
        /// Differs from ProcessComplaintAsync only in sending a complaint description where that
        /// method sends a complaint code; both forward to the matching service call.
        /// </summary>
        public Task<string> ProcessComplaintWithTypesAsync(string ComplaintDesc, string UserID, string AccountName, string AccountNumber, string MobileNo, string Complaint)
        {
            try
            {
                return soapService.ProcessComplaintWithTypesAsync(ComplaintDesc, UserID, AccountName, AccountNumber, MobileNo, Complaint);
            }
            catch (Exception)
            {
                return Task.FromResult<string>(null);
            }
        }
        public Task<string> ProcessFeedBackAsync(string ProcessType, string UserID, string ModuleName, string FeedBack)
        {
            try
            {
                return soapService.ProcessFeedBackAsync(ProcessType, UserID, ModuleName, FeedBack);
            }
            catch (Exception)
            {
                return Task.FromResult<string>(null);
            }
        }
        public Task<string> FetchHolidayMsgAsync(string Msg)
        {
            try
            {
                return soapService.FetchHolidayMsgAsync(Msg);
            }
            catch (Exception)
            {
                return Task.FromResult<string>(null);
            }
        }
        public Task<string> GetAppVersionAsync(string Version, string Platform)
        {
            try
            {
                return soapService.GetAppVersionAsync(Version, Platform);
            }
            catch (Exception)
            {
                return Task.FromResult<string>(null);
            }
        }
    }
}
