namespace Noise.DataAcquisition
{
    /// <summary>
    /// Provides an interface for asynchronous serial data collecting.
    /// </summary>
    public interface ISerialDataCollector
    {
        /// <summary>
        /// Gets the name of the data collector.
        /// </summary>
        string Name
        {
            get;
        }
        /// <summary>
        /// Gets the <see cref="ISerialPort"/> instance that the <see cref="ISerialDataCollector"/>
        /// interacts with.
        /// </summary>
        ISerialPort Port
        {
            // Only a getter is exposed, so the port cannot be replaced through this interface.
            get;
        }

    }
}
