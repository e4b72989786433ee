namespace RennoVex.SignalAnalysis {
    /// <summary>
    /// The function form a generator evaluates at each time point of its scale.
    /// </summary>
    public delegate double TimeDependentFunction(double time);

    /// <summary>
    /// Classes implementing this interface will generate a discrete signal
    /// following a scale and a function which both they provide.
    /// </summary>
    public interface ISignalGenerator {
        IScale TimeScale { get; }
        
        ISignal Generate();
    }
}
