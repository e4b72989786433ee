using System;
using System.Collections.Generic;
using RennoVex;

namespace Noise.DataAcquisition
{
    public class LevelCrossingCycleCollection : RingBuffer<LevelCrossingCycle>
    {

        #region Instance Fields
        /// <summary>
        /// This is set by Add and by a successful Append. This class never clears it; readers reset
        /// it through the setter.
        /// </summary>
        protected volatile bool updated;
        /// <summary>
        /// There is no setter, so only Up crossings ever open a new cycle.
        /// </summary>
        protected LevelCrossingDirection startDirection = LevelCrossingDirection.Up;
        #endregion
        
        #region Constructors
        public LevelCrossingCycleCollection(int capacity)
            : base(capacity) { }
        public LevelCrossingCycleCollection()
            : base(RingBuffer<LevelCrossingCycle>.DefaultCapacity) { }
        #endregion

        #region Properties
        public LevelCrossingDirection StartDirection
        {
            get
            {
                return startDirection;
            }
        }
        public bool Updated
        {
            get
            {
                return updated;
            }
            set
            {
                updated = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Add a <c>LevelCrossingCycle</c> and link the previous cycle to its start.
        /// </summary>
        /// <param name="item"><c>LevelCrossingCycle</c></param>
        public override void Add(LevelCrossingCycle item)
        {
            base.Add(item);
            if (Count > 1)
            {
                // After base.Add, Count - 2 is the previous cycle, whose Next is linked to the new
                // cycle's start crossing.
                this[Count - 2].Next = item.Start;
            }
            updated = true;
        }
        /// <summary>
        /// Given a <c>double startX</c>, returns the up- and down-crossing data
        /// for events which occur after <c>startX</c>.
        /// </summary>
        /// <param name="startX"><c>double</c>-precision floating-point value, specifying
        /// the time, in seconds, when events which occur after will be considered.</param>
        /// <param name="upX"></param>
        /// <param name="upY"></param>
        /// <param name="downX"></param>
        /// <param name="downY"></param>
        public void GetCrossings(double startX,
            out double[] upX, out double[] upY,
            out double[] downX, out double[] downY)
        {
            // If no cycle starts at or after startX, startIndex stays at count and both result
            // counts become zero.
            int startIndex = count;
            if (count < 1)
            {
                upX = new double[0];
                upY = new double[0];
                downX = new double[0];
                downY = new double[0];
                return;
            }
            for (int i = 0; i < count; ++i)
            {
                // This takes the first cycle whose start is at or after startX, which relies on
                // cycles being stored in time order.
                if (this[i].Start.X >= startX)
                {
                    startIndex = i;
                    break;
                }
            }
            // Each cycle contributes at most one up and one down crossing. For example, 5 cycles
            // from startIndex whose last cycle starts Up with no End give 5 ups and 4 downs.
            int countOfPossibleUp = count - startIndex;
            int countOfPossibleDown = countOfPossibleUp;
            // account for an unterminated fall, if the last crossing detected
            // is a fall which has not been achieved (e.g. capturing stopped
            // midway through a cycle,) we must ensure that the number of
            // possible down edges is revised
            LevelCrossingCycle last = this[(count-1)];
            // Only the last cycle is adjusted. Earlier cycles with no End still count and produce
            // NaN entries below.
            if (last.End == null)
            {
                if (last.Start == null)
                {
                    // in this case, somehow we've taken a non-cycle pushed
                    // it onto the buffer, and have neither any level 
                    // crossing information. I imagine this would never happen,
                    // but let's take no chances.
                    countOfPossibleUp--;
                    countOfPossibleDown--;
                }
                else if (last.Start.Direction == LevelCrossingDirection.Up)
                {
                    // if last cycle contains an unterminated fall, as described
                    // above, then decrement the number of possible down edges
                    countOfPossibleDown--;
                }
                else if (last.Start.Direction == LevelCrossingDirection.Down)
                {
                    // likewise, an unterminated rise reduces the number
                    // of possible up edges
                    countOfPossibleUp--;
                }
            }
            // The decrements above can take a zero count to -1, so both counts are clamped before
            // allocating.
            if (countOfPossibleUp < 0)
            {
                countOfPossibleUp = 0;
            }
            if (countOfPossibleDown < 0)
            {
                countOfPossibleDown = 0;
            }
            upX = new double[countOfPossibleUp];
            upY = new double[countOfPossibleUp];
            downX = new double[countOfPossibleDown];
            downY = new double[countOfPossibleDown];
            int minCount = Math.Min(countOfPossibleUp, countOfPossibleDown);
            int maxCount = Math.Max(countOfPossibleUp, countOfPossibleDown);
            // For the first minCount cycles, both crossings come from Start and End, with the side
            // chosen by the start direction.
            for (int i = 0; i < minCount; ++i)
            {
                LevelCrossingCycle current = this[(i + startIndex)];
                if (current.Start.Direction == LevelCrossingDirection.Up)
                {
                    upX[i] = current.Start.X;
                    upY[i] = current.Start.Y;
                    // a cycle whose fall never came (the detector changed) has no down crossing
                    downX[i] = current.End == null ? double.NaN : current.End.X;
                    downY[i] = current.End == null ? double.NaN : current.End.Y;
                }
                else
                {
                    upX[i] = current.End == null ? double.NaN : current.End.X;
                    upY[i] = current.End == null ? double.NaN : current.End.Y;
                    downX[i] = current.Start.X;
                    downY[i] = current.Start.Y;
                }
            }
            // The counts differ by at most one, so this fills only the last, unterminated cycle
            // from its start crossing.
            for (int i = minCount; i < maxCount; ++i)
            {
                LevelCrossingCycle current = this[(i + startIndex)];
                if (current.Start.Direction == LevelCrossingDirection.Up)
                {
                    upX[i] = current.Start.X;
                    upY[i] = current.Start.Y;
                }
                else
                {
                    downX[i] = current.Start.X;
                    downY[i] = current.Start.Y;
                }
            }
        }
        /// <summary>
        /// Append a level-crossing to the <c>LevelCrossingCycleCollection</c>.
        /// </summary>
        /// <param name="levelCrossing"><c>LevelCrossing</c></param>
        public void Append(LevelCrossing levelCrossing)
        {
            // This first tries to extend the last cycle. If that cycle rejects the crossing, a new
            // cycle opens only for the start direction; any other crossing is dropped without
            // setting updated.
            if (this.Count > 0)
            {
                if (!this[this.Count-1].Append(levelCrossing))
                {
                    if (levelCrossing.Direction == startDirection)
                    {
                        Add(new LevelCrossingCycle(levelCrossing));
                    }
                }
                else
                {
                    updated = true;
                    return;
                }
                
            }
            else
            {
                // A leading crossing in the wrong direction is discarded, so the collection always
                // begins with a start-direction cycle.
                if (levelCrossing.Direction == startDirection)
                {
                    Add(new LevelCrossingCycle(levelCrossing));
                }
            }
        }
        /// <summary>
        /// Append a set of ordered <c>LevelCrossingCycle</c> to the
        /// <c>LevelCrossingCycleCollection</c> based on supplied collection.
        /// </summary>
        /// <param name="collection"><c>IEnumerable</c> collection of
        /// <c>LevelCrossingCycle</c></param>
        public void AddRange(IEnumerable<LevelCrossingCycle> collection)
        {
            foreach (LevelCrossingCycle levelCrossingCycle in collection)
            {
                // This goes through Add so that each cycle is linked to the next and the updated
                // flag is set.
                this.Add(levelCrossingCycle);
            }
        }
        #endregion
    }
}
