/*
 * Reports whether a ping to the given host succeeds within the timeout in milliseconds, 3000 by
 * default.
 */
using System.Net.NetworkInformation;

namespace Telranix.Core
{
    public class InternetHelper
    {
        public static bool IsConnectedToInternet(string hostNameOrAddress = "ftp.downloads.example", int timeout = 3000)
        {
            bool returnValue = false;
            Ping ping = new Ping();
            try
            {
                PingReply pingreply = ping.Send(hostNameOrAddress, timeout);
                if (pingreply != null && pingreply.Status == IPStatus.Success) return true;
            }
            catch
            {
            }
            // Reached on a failed status, a null reply or any exception from Ping.
            return returnValue;
        }
    }
}
