using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace MideTec.ComplexManager
{
    /// <summary>
    /// Производит отправку ping запросов на ip адрес
    /// </summary>
    internal class IcmpEcho
    {
        /// <summary>
        /// Выполняет отправку ping запроса на ip адрес
        /// </summary>
        /// <param name="ip">ip адрес устройства</param>
        /// <param name="timeout">таймаут ответа</param>
        /// <returns>true - доступен, false - нет</returns>
        public bool Send(string ip, int timeout)
        {
            var ipAddress = IPAddress.Parse(ip);
            return Send(ipAddress, timeout);
        }

        /// <summary>
        /// Выполняет отправку ping запроса на ip адрес
        /// </summary>
        /// <param name="ip">ip адрес устройства</param>
        /// <param name="timeout">таймаут ответа</param>
        /// <returns>true - доступен, false - нет</returns>
        public bool Send(IPAddress ip, int timeout)
        {
            // Races the ping against an independent sleep of the same length, so the call returns
            // after roughly the timeout even if Ping.Send overruns it.
            var ping = new Ping();
            
            PingReply pingReply = null;
            var echoReceivedTicks = long.MaxValue;
            var pingTask = Task.Factory.StartNew(() =>
            {
                pingReply = ping.Send(ip, timeout);
                ping.Dispose();
                echoReceivedTicks = DateTime.Now.Ticks;
            });
            // Each task stamps the time it finished; MaxValue means not finished yet, so whichever
            // stamp is smaller names the winner.
            var timeoutElapsedTicks = long.MaxValue;
            var timeoutTask = Task.Factory.StartNew(() =>
            {
                Thread.Sleep(timeout);
                timeoutElapsedTicks = DateTime.Now.Ticks;
            });
            Task.WaitAny(pingTask, timeoutTask);
            // The timeout finished first, or the ping failed (no route to the host), so the host is
            // treated as unreachable even if a reply arrives later.
            if (pingTask.IsFaulted || timeoutElapsedTicks < echoReceivedTicks)
            {
                return false;
            }

            // Reached only when the ping task finished first, so pingReply has been assigned.
            if (pingReply.Status == IPStatus.Success)
            {
                return true;
            }
            return false;
        }
    }
}
