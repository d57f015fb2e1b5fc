/*
 * Holds the address of the SOAP billing web service.
 */
namespace BillApp
{
    public static class Constants
    {
        public static string SoapUrl = "https://www.billing-provider.example/billingservice/BillingService.asmx";
    }
}
