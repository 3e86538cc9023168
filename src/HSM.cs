/*
 * Network progress signals and a thread-safe blocking queue of (signal, number, text) tuples,
 * where Add packs the three values into one tuple.
 */
namespace HSM
{
    public enum Signal
    {
        INTERNET_JOINED,
        INTERNET_READY,
        INTERNET_CONNECTED
    }

    public class SynchronizedEventQueue : System.Collections.Concurrent.BlockingCollection<(Signal, int, string)>
    {
        public void Add(Signal signal, int value, string text)
        {
            Add((signal, value, text));
        }
    }
}
