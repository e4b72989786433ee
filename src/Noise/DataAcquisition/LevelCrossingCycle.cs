/*
 * Holds the crossings of one signal cycle. Start is the crossing that opens it, End is the
 * crossing in the opposite direction, and Next is the Start of the following cycle, which
 * LevelCrossingCycleCollection.Add fills in. Period and PulseWidth are X (time) differences and
 * return NaN until the needed crossing exists. Append builds a cycle one crossing at a time and
 * returns false once the cycle is complete or the crossing has the wrong direction; the collection
 * takes that as the signal to open a new cycle.
 */
namespace Noise.DataAcquisition
{
    public class LevelCrossingCycle
    {
        #region Fields
        protected LevelCrossing start;
        protected LevelCrossing end;
        protected LevelCrossing next;
        #endregion

        #region Constructors
        /// <summary>
        /// Despite the parameter names, Append also accepts a cycle that starts with a Down
        /// crossing.
        /// </summary>
        public LevelCrossingCycle(LevelCrossing upCrossing, LevelCrossing downCrossing, LevelCrossing nextUpCrossing)
        {
            this.start = upCrossing;
            this.end = downCrossing;
            this.next = nextUpCrossing;
        }
        public LevelCrossingCycle(LevelCrossing upCrossing, LevelCrossing downCrossing)
            : this(upCrossing, downCrossing, null) { }
        public LevelCrossingCycle(LevelCrossing upCrossing)
            : this(upCrossing, null, null) { }
        public LevelCrossingCycle()
            : this(null, null, null) { }
        #endregion

        #region Instance Properties
        public LevelCrossing Start
        {
            get
            {
                return start;
            }
            set
            {
                this.start = value;
            }
        }
        public LevelCrossing End
        {
            get
            {
                return end;
            }
            set
            {
                this.end = value;
            }
        }
        public LevelCrossing Next
        {
            get
            {
                return next;
            }
            set
            {
                this.next = value;
            }
        }
        public double Period
        {
            get
            {
                // Start must be non-null whenever Next is set, since the difference reads start.X.
                if (next == null)
                {
                    return double.NaN;
                }
                else
                {
                    // Example: Start at X 1.0 and Next at X 1.5 give a period of 0.5.
                    return next.X - this.start.X;
                }
            }
        }
        public double PulseWidth
        {
            get
            {
                if (end == null)
                {
                    return double.NaN;
                }
                else
                {
                    // Example: Start at X 1.0 and End at X 1.2 give a pulse width of 0.2.
                    return end.X - this.start.X;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true when the crossing was stored. An empty cycle takes any crossing, an open
        /// cycle takes only the opposite direction to Start, and a complete cycle takes nothing.
        /// </summary>
        public bool Append(LevelCrossing levelCrossing)
        {
            if(this.start == null)
            {
                this.start = levelCrossing;
                // Clears End and Next so that a cycle that lost its Start never pairs the new
                // Start with older crossings.
                this.end = null;
                this.next = null;
                return true;
            }
            else if (this.end == null)
            {
                // A cycle opened by a Down crossing is closed by an Up crossing.
                if(this.start.Direction == LevelCrossingDirection.Down)
                {
                    if (levelCrossing.Direction == LevelCrossingDirection.Up)
                    {
                        this.end = levelCrossing;
                        this.next = null;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (this.start.Direction == LevelCrossingDirection.Up)
                {
                    if (levelCrossing.Direction == LevelCrossingDirection.Down)
                    {
                        this.end = levelCrossing;
                        this.next = null;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // A Start whose direction is neither Up nor Down can never be completed.
                    return false;
                }
            }
            else
            {
                // Once End is set, Append refuses everything; Next is filled only through the
                // property.
                return false;
            }
        }
        #endregion
    }
}
