namespace Noise.DataAcquisition
{
  /// <summary>
  /// Represents a socket maintaining data collected by a channel.
  /// </summary>
  /// <typeparam name="T">The type of the collected items.</typeparam>
  public interface IChannelDataSocket<T>
  {
    /// <summary>
    /// Gets the information about the collection channel.
    /// </summary>
    ChannelInfo ChannelInfo { get; }

    /// <summary>
    /// Gets the number of items stored in the socket.
    /// </summary>
    int Count { get; }

    /// <summary>
    /// Gets the most recent value of the collected data.
    /// </summary>
    T CurrentValue { get; }

    /// <summary>
    /// Gets the object that can be used to synchronise access to the data socket.
    /// </summary>
    object SyncRoot { get; }

    /// <summary>
    /// Retrieves and removes the next item from the socket.
    /// </summary>
    /// <returns>The removed item.</returns>
    T Dequeue();
    /// <summary>
    /// Adds an item to the end of the socket.
    /// </summary>
    /// <param name="item">The item to be added</param>
    void Enqueue(T item);
  }
}
