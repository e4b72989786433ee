namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Stores information about a given waveform's cycle.
    /// </summary>
    public class LevelCrossingCycle
    {
        protected LevelCrossing start;
        protected LevelCrossing end;
        /// <summary>
        /// The crossing that starts the following cycle. Append never sets it, so only the
        /// constructor or the property supplies it.
        /// </summary>
        protected LevelCrossing next;

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelCrossingCycle"/> class.
        /// </summary>
        /// <param name="upCrossing"></param>
        /// <param name="downCrossing"></param>
        public LevelCrossingCycle(LevelCrossing upCrossing,
            LevelCrossing downCrossing, LevelCrossing nextUpCrossing)
        {
            this.start = upCrossing;
            this.end = downCrossing;
            this.next = nextUpCrossing;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelCrossingCycle"/> class.
        /// </summary>
        /// <param name="upCrossing"></param>
        /// <param name="downCrossing"></param>
        public LevelCrossingCycle(LevelCrossing upCrossing,
            LevelCrossing downCrossing)
            : this(upCrossing, downCrossing, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelCrossingCycle"/> class.
        /// </summary>
        /// <param name="upCrossing"></param>
        public LevelCrossingCycle(LevelCrossing upCrossing)
            : this(upCrossing, null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelCrossingCycle"/> class.
        /// </summary>
        public LevelCrossingCycle()
            : this(null, null, null)
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets the outcome of the upwards level crossing.
        /// </summary>
        public LevelCrossing Start
        {
            get { return start; }
            set { this.start = value; }
        }

        /// <summary>
        /// Gets or sets the outcome of the downwards level crossing.
        /// </summary>
        public LevelCrossing End
        {
            get { return end; }
            set { this.end = value; }
        }

        public LevelCrossing Next
        {
            get { return next; }
            set { next = value; }
        }

        /// <summary>
        /// Gets period of the current cycle.
        /// </summary>
        public double Period
        {
            get
            {
                // NaN until next is assigned.
                if (next == null) return double.NaN;
                // start must be non-null here. Start at 1.2 with next at 2.0 gives a period of
                // 0.8.
                return this.next.X - this.start.X;
            }
        }

        /// <summary>
        /// Gets pulse width of the current cycle.
        /// </summary>
        public double PulseWidth
        {
            get
            {
                // NaN until end is assigned.
                if (end == null) return double.NaN;
                // start must be non-null here. Start at 1.2 with end at 1.5 gives a pulse width of
                // 0.3.
                return this.end.X - this.start.X;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills start first, then end. Returns false when the crossing is rejected or the cycle
        /// already has both.
        /// </summary>
        public bool Append(LevelCrossing levelCrossing)
        {
            // The first crossing may have either direction and fixes which direction end must
            // have.
            if (start == null)
            {
                start = levelCrossing;
                // Clearing end and next keeps PulseWidth and Period at NaN until the cycle is
                // filled again.
                end = null;
                next = null;
                return true;
            }
            else if (end == null)
            {
                // end must have the opposite direction to start; a crossing in the same direction
                // is rejected and leaves the cycle unchanged.
                if (start.Direction == LevelCrossingDirection.Down)
                {
                    if (levelCrossing.Direction == LevelCrossingDirection.Up)
                    {
                        end = levelCrossing;
                        next = null;
                        return true;
                    }
                    // Not allowed when updating!
                    return false; // discard input value as it leads to instability
                }
                else if (start.Direction == LevelCrossingDirection.Up)
                {
                    if (levelCrossing.Direction == LevelCrossingDirection.Down)
                    {
                        end = levelCrossing;
                        next = null;
                        return true;
                    }
                    // Not allowed when updating!
                    return false; // discard input value as it leads to instability
                }
                // Reached only when start's direction is neither Up nor Down.
                return false;
            }
            // start and end are both set; further crossings are rejected and need a new cycle.
            return false;
        }

        #endregion

    }
}
