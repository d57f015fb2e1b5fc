/*
 * Contract for refreshing and then reading network connectivity state.
 */
namespace BillApp.Data
{
    public interface INetworkConnection
    {
        bool IsConnected { get; }
        void CheckNetworkConnection();
    }
}
