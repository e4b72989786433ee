namespace Noise.DataAcquisition
{
    /// <summary>
    /// Common port contract. SyncRoot gives callers one object to lock when a port is shared across
    /// threads.
    /// </summary>
    public interface IPort
    {
        /// <summary>
        /// Gets a <see cref="bool"/> indicating whether the port is open.
        /// </summary>
        bool IsOpen
        {
            get;
        }
        /// <summary>
        /// Gets an object for thread-based synchronisation.
        /// </summary>
        object SyncRoot
        {
            get;
        }

        /// <summary>
        /// Closes the current port.
        /// </summary>
        void Close();
        /// <summary>
        /// Initialises the port instance.
        /// </summary>
        void Initialise();
        /// <summary>
        /// Opens the port.
        /// </summary>
        void Open();
    }
}
