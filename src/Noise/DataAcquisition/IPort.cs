/*
 * Contract for a port that is initialised, opened and closed, and that exposes an object for
 * synchronisation.
 */
namespace Noise.DataAcquisition
{
    public interface IPort
    {
        bool IsOpen { get; }
        object SyncRoot { get; }

        void Close();
        void Initialise();
        void Open();
    }
}
