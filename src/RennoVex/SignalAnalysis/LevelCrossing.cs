namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Contains information about a level crossing, such as outcome, timing, and
    /// amplitude.
    /// </summary>
    public class LevelCrossing : Point<double>
    {
        /// <summary>
        /// Set only by the constructor; there is no setter.
        /// </summary>
        protected LevelCrossingDirection direction;

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelCrossing"/> class.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public LevelCrossing(double x, double y, LevelCrossingDirection direction)
            : base(x, y)
        {
            // LevelCrossingCycle.Append compares directions to decide whether a crossing can close
            // a cycle.
            this.direction = direction;
        }

        /// <summary>
        /// Gets the direction in which the level crossing occured.
        /// </summary>
        public LevelCrossingDirection Direction
        {
            get { return direction; }
        }
    }
}
