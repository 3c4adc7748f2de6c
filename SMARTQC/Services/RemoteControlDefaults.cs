/*
 * Holds the default base address of the remote control server.
 */
namespace SMARTQC.Services
{
    internal static class RemoteControlDefaults
    {
        internal const string ServerBaseUrl = "http://203.0.113.10:8001";
    }
}
