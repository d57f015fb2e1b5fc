/*
 * Builds a SOAP envelope from an operation name and an ordered list of name/value pairs. It posts
 * the envelope with one shared HttpClient and reads back the element named after the operation
 * plus "Result". Each public method only fixes the operation name and the names and order of its
 * parameters. Call does all of the XML and HTTP work, so a new operation needs just one more
 * wrapper like these.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace BillApp
{
    /// <summary>
    /// SOAP 1.1 client of the billing service at Constants.SoapUrl, read at each call. Every call
    /// posts the operation named like the method less "Async" and hands back the text of its
    /// result element; any failure gives null.
    /// </summary>
    public class SoapService : ISoapService
    {
        /// <summary>
        /// SOAP 1.1 envelope namespace; the soap prefix declared on the envelope is bound to it.
        /// </summary>
        static readonly XNamespace Envelope = "http://schemas.xmlsoap.org/soap/envelope/";
        /// <summary>
        /// Namespace of the operation element, its parameter elements, the SOAPAction header and
        /// the Result element looked up in the reply, so changing it moves all four together.
        /// </summary>
        static readonly XNamespace Tempuri = "http://tempuri.org/";
        /// <summary>
        /// Static, so every SoapService instance and every call share one client and its pooled
        /// connections.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        public Task<string> SayHelloAsync(string userName)
        {
            return Call("SayHello", ("userName", userName));
        }

        public Task<string> ProcessAsync(string ProcessType, string UserID, string UserPass, string MobileNo, string EmailID, string OldUserPass)
        {
            return Call("Process", ("ProcessType", ProcessType), ("UserID", UserID), ("UserPass", UserPass), ("MobileNo", MobileNo), ("EmailID", EmailID), ("OldUserPass", OldUserPass));
        }

        public Task<string> ProcessAccountAsync(string ProcessType, string UserID, string AccountName, string AccountNumber)
        {
            return Call("ProcessAccount", ("ProcessType", ProcessType), ("UserID", UserID), ("AccountName", AccountName), ("AccountNumber", AccountNumber));
        }

        public Task<string> GetUserDetailsAsync(string ProcessType, string UserID, string BillingMonth, string AccountName, string AccountNumber, string IsDeleted)
        {
            return Call("GetUserDetails", ("ProcessType", ProcessType), ("UserID", UserID), ("BillingMonth", BillingMonth), ("AccountName", AccountName), ("AccountNumber", AccountNumber), ("IsDeleted", IsDeleted));
        }

        public Task<string> SendSMSAsync(string ProcessType, string UserID, string UserPass, string MobileNo)
        {
            return Call("SendSMS", ("ProcessType", ProcessType), ("UserID", UserID), ("UserPass", UserPass), ("MobileNo", MobileNo));
        }

        public Task<string> ProcessComplaintAsync(string ComplaintCd, string UserID, string AccountName, string AccountNumber, string MobileNo, string Complaint)
        {
            return Call("ProcessComplaint", ("ComplaintCd", ComplaintCd), ("UserID", UserID), ("AccountName", AccountName), ("AccountNumber", AccountNumber), ("MobileNo", MobileNo), ("Complaint", Complaint));
        }

        public Task<string> ProcessComplaintWithTypesAsync(string ComplaintDesc, string UserID, string AccountName, string AccountNumber, string MobileNo, string Complaint)
        {
            return Call("ProcessComplaintWithTypes", ("ComplaintDesc", ComplaintDesc), ("UserID", UserID), ("AccountName", AccountName), ("AccountNumber", AccountNumber), ("MobileNo", MobileNo), ("Complaint", Complaint));
        }

        public Task<string> ProcessFeedBackAsync(string ProcessType, string UserID, string ModuleName, string FeedBack)
        {
            return Call("ProcessFeedBack", ("ProcessType", ProcessType), ("UserID", UserID), ("ModuleName", ModuleName), ("FeedBack", FeedBack));
        }

        public Task<string> FetchHolidayMsgAsync(string Msg)
        {
            return Call("FetchHolidayMsg", ("Msg", Msg));
        }

        public Task<string> GetAppVersionAsync(string Version, string Platform)
        {
            return Call("GetAppVersion", ("Version", Version), ("Platform", Platform));
        }

        /// <summary>
        /// Parameters become child elements in the order given; a null Value yields an empty
        /// element rather than an error.
        /// </summary>
        async Task<string> Call(string operation, params (string Name, string Value)[] parameters)
        {
            try
            {
                var body = new XElement(Tempuri + operation, parameters.Select(p => new XElement(Tempuri + p.Name, p.Value)));
                // Declaring the soap prefix makes the envelope serialize as soap:Envelope and
                // soap:Body, while the body keeps tempuri as its default namespace.
                var envelope = new XElement(Envelope + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Envelope), new XElement(Envelope + "Body", body));
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.SoapUrl)
                {
                    Content = new StringContent(envelope.ToString(), Encoding.UTF8, "text/xml")
                };
                request.Headers.Add("SOAPAction", "\"" + Tempuri + operation + "\"");
                using (var response = await client.SendAsync(request))
                {
                    if (!response.IsSuccessStatusCode)
                        return null;
                    var reply = XDocument.Parse(await response.Content.ReadAsStringAsync());
                    // Descendants searches at any depth, so the Result element is found inside the
                    // Response wrapper; Value returns its text unescaped, which is how the JSON
                    // payloads come back as plain strings.
                    return reply.Descendants(Tempuri + operation + "Result").FirstOrDefault()?.Value;
                }
            }
            catch (Exception)
            {
                // Network errors, malformed reply XML and a bad Constants.SoapUrl all end here, so
                // callers cannot tell them apart from a reply that has no Result element.
                return null;
            }
        }
    }
}
