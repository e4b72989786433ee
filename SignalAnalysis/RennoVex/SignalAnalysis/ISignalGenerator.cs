/*
 * Declares a double-valued function of time, and a generator contract exposing a time scale and
 * producing a Signal.
 */
namespace RennoVex.SignalAnalysis
{
    public delegate double TimeDependentFunction(double time);

    public interface ISignalGenerator
    {
        IScale TimeScale
        {
            get;
        }
        Signal Generate();
    }
}
