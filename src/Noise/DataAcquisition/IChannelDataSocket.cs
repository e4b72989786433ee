using System.Collections.Concurrent;

namespace Noise.DataAcquisition
{
    public interface IChannelDataSocket<T>
    {
        /// <summary>
        /// Number of items in the socket.
        /// </summary>
        int Count { get; }
        ChannelInfo ChannelInfo { get; }
        T CurrentValue { get; }

        /// <summary>
        /// Dequeue and Enqueue act on the items counted by Count. Hold SyncRoot so that a Count
        /// check and the following Dequeue stay together.
        /// </summary>
        T Dequeue();
        void Enqueue(T item);

        /// <summary>
        /// An object that may be used for thread synchronisation.
        /// </summary>
        object SyncRoot { get; }
    }
}
