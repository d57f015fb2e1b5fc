/*
 * One link and its description, filled from server JSON in UsefulLinks.
 */
namespace BillApp.Models
{
    public class Urls
    {
        public string Url { get; set; }
        public string UrlDesp { get; set; }
    }
}
