/*
 * Categories of network reachability: unknown, none, Wi-Fi or mobile data.
 */
namespace ValroBex.Core.Networking
{
    public enum ConnectionType
    {
        Unknown,
        NotReacheable,
        Wifi,
        Mobilenet
    }
}
