/*
 * Hands a shared event queue to WiFi, starts the network, then prints each queued event, blocking
 * while the queue is empty.
 */
using Microsoft.SPOT;

namespace WIFI
{
    public class Program
    {
        public static void Main()
        {
            var queue = new HSM.SynchronizedEventQueue();
            new WiFi(queue);
            WiFi.Start_WIFI_Network();
            foreach (var e in queue.GetConsumingEnumerable())
                Debug.Print(e.ToString());
        }
    }
}
