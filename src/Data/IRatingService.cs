/*
 * Contract for showing a store page, by id, with an optional store flag.
 */
namespace BillApp.Data
{
    public interface IRatingService
    {
        void ShowStore(string id = "",bool IsAmazon = false);
    }
}
