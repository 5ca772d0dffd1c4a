/*
 * Tries to open a TCP connection to ip and port and returns true when that fails, so true means
 * not reachable.
 */
using System.Net.Sockets;

namespace Elvitra.Diss
{
    /// <summary>
    /// 远程端口监控
    /// </summary>
    internal static class PortScanner
    {
        /// <summary>
        /// 扫描IP和端口是否在线
        /// </summary>
        /// <param name="ip">IP</param>
        /// <param name="port">端口</param>
        /// <returns>不在线返回真，否则就是假</returns>
        public static bool Scan(string ip, int port)
        {
            bool ret = false;
            TcpClient tc = new TcpClient();
            // These timeouts cover send and receive, not Connect, so an unreachable host waits for
            // the system's connect timeout; any exception, such as a host name that can't be
            // resolved, also gives true.
            tc.SendTimeout = tc.ReceiveTimeout = 2000;
            try
            {
                tc.Connect(ip, port);
                if (tc.Connected)
                {

                }
            }
            catch
            {
                ret = true;
            }
            finally
            {
                tc.Close();
                tc = null;
            }
            return ret;
        }
    }
}
