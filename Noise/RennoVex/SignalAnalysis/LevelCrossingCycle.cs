namespace RennoVex.SignalAnalysis
{
    /// <summary>Describes a single cycle of a given channel based on its level crossings.</summary>
    public class LevelCrossingCycle
    {
        /// <summary>Time of rising crossing.</summary>
        protected double upCrossing;
        /// <summary>Time of falling crossing.</summary>
        protected double downCrossing;
        /// <summary>Time of the next rising crossing. It is not being used in pulse-repetition-interval cycles.</summary>
        protected double nextUpCrossing;
        /// <summary>Initializes a new instance of LevelCrossingCycle with given up- and down-crossing times.</summary>
        /// <param name="upCrossing">Time of rising crossing.</param>
        /// <param name="downCrossing">Time of falling crossing.</param>
        /// <param name="nextUpCrossing">Time of the next rising crossing. Not being used in pulse-repetition-interval cycles.</param>
        public LevelCrossingCycle(double upCrossing, double downCrossing, double nextUpCrossing)
        {
            // NaN marks a crossing that is not known yet, so any derived length stays NaN until
            // both of its ends are set.
            this.upCrossing = upCrossing;
            // PulseWidth = down − up. For example, up 1.0 and down 1.2 give 0.2.
            this.downCrossing = downCrossing;
            // Period = next − up. For example, up 1.0 and next 1.5 give 0.5. In a
            // LevelCrossingCycleCollection this value is filled in when the following cycle is
            // added.
            this.nextUpCrossing = nextUpCrossing;
        }
        /// <summary>Initializes a new instance of LevelCrossingCycle with given up- and down-crossing times.</summary>
        /// <param name="upCrossing">Time of rising crossing.</param>
        /// <param name="downCrossing">Time of falling crossing.</param>
        public LevelCrossingCycle(double upCrossing, double downCrossing)
            : this(upCrossing, downCrossing, double.NaN) { }
        /// <summary>Initializes a new instance of LevelCrossingCycle with given up-crossing time.</summary>
        /// <param name="upCrossing">Time of rising crossing.</param>
        public LevelCrossingCycle(double upCrossing)
            : this(upCrossing, double.NaN, double.NaN) { }
        /// <summary>Initializes a new instance of LevelCrossingCycle with empty up- and down-crossing times.</summary>
        public LevelCrossingCycle() : this(double.NaN, double.NaN, double.NaN) { }
        /// <summary>Gets or sets time of rising crossing.</summary>
        public double UpCrossing { get { return this.upCrossing; } set { this.upCrossing = value; } }
        /// <summary>Gets or sets time of falling crossing.</summary>
        public double DownCrossing { get { return this.downCrossing; } set { this.downCrossing = value; } }
        /// <summary>Gets or sets time of the next rising crossing. It is not being used in pulse-repetition-interval cycles.</summary>
        public double NextUpCrossing { get { return this.nextUpCrossing; } set { this.nextUpCrossing = value; } }
        /// <summary>Gets the period of the cycle.</summary>
        public double Period { get { return nextUpCrossing - upCrossing; } }
        /// <summary>Gets the pulse width of the cycle.</summary>
        public double PulseWidth { get { return downCrossing - upCrossing; } }
    }
}
