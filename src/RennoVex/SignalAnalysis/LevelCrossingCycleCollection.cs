using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Represents a collection of waveform cycles.
    /// </summary>
    public class LevelCrossingCycleCollection : RingBuffer<LevelCrossingCycle>
    {
        /// <summary>
        /// Set by Add and by Append. Nothing in this class clears it, so a consumer resets it
        /// through Updated after reading.
        /// </summary>
        protected volatile bool updated;
        protected LevelCrossingDirection startDirection = LevelCrossingDirection.Up;

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelCrossingCycleCollection"/> class.
        /// </summary>
        /// <param name="capacity">Maximum allowed cycles.</param>
        public LevelCrossingCycleCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelCrossingCycleCollection"/> class.
        /// </summary>
        public LevelCrossingCycleCollection()
            : this(DefaultCapacity)
        {
        }

        #region Properties

        /// <summary>
        /// Gets the direction of the first transition cycle has to contain in order
        /// to be considered a valid cycle.
        /// </summary>
        public LevelCrossingDirection StartDirection
        {
            get { return startDirection; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the collection has been updated.
        /// </summary>
        public bool Updated
        {
            get { return updated; }
            set { updated = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the specified item in case there is enough space in the collection.
        /// Otherwise, overwriting occurs, starting with the oldest item in the buffer.
        /// </summary>
        /// <param name="item"></param>
        public override void Add(LevelCrossingCycle item)
        {
            // When the buffer is full, the base class overwrites the oldest cycle. Count - 2 still
            // addresses the cycle that was newest before this call.
            base.Add(item);
            if (this.Count > 1)
            {
                // Links the previous cycle to the start crossing of the new one. A single cycle
                // has no predecessor to link.
                this[Count - 2].Next = item.Start;
            }
            updated = true;
        }

        /// <summary>
        /// Adds the elements of the specified collection to the end of the buffer, overwriting the older elements if not enough space otherwise.
        /// </summary>
        /// <param name="collection"></param>
        public void AddRange(IEnumerable<LevelCrossingCycle> collection)
        {
            foreach (LevelCrossingCycle element in collection)
                this.Add(element);
        }

        /// <summary>
        /// Appends a new <see cref="LevelCrossing"/> to the latest cycle. Creates a new
        /// <see cref="LevelCrossingCycle"/> if the given <see cref="LevelCrossing"/> starts
        /// a new cycle.
        /// </summary>
        /// <param name="levelCrossing">The <see cref="LevelCrossing"/> to be written at the end.</param>
        public void Append(LevelCrossing levelCrossing)
        {
            // This method is only allowed if the collection is not updated from a thread other than
            // the calling one!
            if (Count > 0)
            {
                // Returns false when the crossing does not fit into the latest cycle. A new cycle
                // is started only by a crossing in StartDirection; any other crossing is dropped.
                if (!this[Count - 1].Append(levelCrossing))
                {
                    if (levelCrossing.Direction == startDirection)
                    {
                        this.Add(new LevelCrossingCycle(levelCrossing));
                    }
                }
                else
                {
                    // Add sets the flag itself; this branch covers the case where the crossing was
                    // merged into an existing cycle.
                    updated = true;
                }
            }
            else if (levelCrossing.Direction == startDirection)
            {
                // While the collection is empty, crossings against StartDirection are discarded,
                // so every stored cycle begins in StartDirection.
                this.Add(new LevelCrossingCycle(levelCrossing));
            }
        }

        /// <summary>
        /// Retrieves the sequences of the level-crossing points from the collection.
        /// </summary>
        /// <param name="startX">Starting instant. Level-crossing occurring before this instant are discarded.</param>
        /// <param name="upX"></param>
        /// <param name="upY"></param>
        /// <param name="downX"></param>
        /// <param name="downY"></param>
        public void GetCrossings(double startX, out double[] upX,
            out double[] upY, out double[] downX, out double[] downY)
        {
            // With no cycles, all four outputs share one zero-length array.
            if (count < 1)
            {
                double[] empty = new double[0];
                upX = empty;
                upY = empty;
                downX = empty;
                downY = empty;
                return;
            }

            // If no cycle starts at or after startX, index stays at count and every output array
            // is empty.
            int index = count;
            // Find the starting index
            for (int i = 0; i < count; i++)
            {
                // The first cycle starting at or after startX sets the first output slot. All
                // later cycles in the buffer follow it.
                if (this[i].Start.X >= startX)
                {
                    index = i;
                    break;
                }
            }

            int countUp = count - index;
            int countDown = countUp;

            // Take the last cycle and check up to which index do we need this or that timing.
            LevelCrossingCycle lastCycle = this[count - 1];
            // An open last cycle contributes only its start crossing, so the array for the other
            // direction is one shorter. For example, with three cycles from index and an open last
            // cycle starting Up, countUp is 3 and countDown is 2.
            if (lastCycle.End == null)
            {
                if (lastCycle.Start == null)
                {
                    // A cycle with no start crossing is left out of both arrays.
                    countUp--;
                    countDown--;
                }
                else
                {
                    if (lastCycle.Start.Direction == LevelCrossingDirection.Up)
                    {
                        countDown--;
                    }
                    else if (lastCycle.Start.Direction == LevelCrossingDirection.Down)
                    {
                        countUp--;
                    }
                    // The situation of two identical last crossings is disallowed by design.
                }
            }

            // To avoid ArgumentExceptions in the extreme situation of incomplete waveforms.
            if (countUp < 0) countUp = 0;
            // Clamping keeps the array sizes non-negative when a single empty cycle lies at or
            // after startX.
            if (countDown < 0) countDown = 0;

            upX = new double[countUp];
            upY = new double[countUp];
            downX = new double[countDown];
            downY = new double[countDown];

            // Slots below overlap come from cycles holding both crossings. Only the open last
            // cycle can fill the slot between overlap and maximum.
            int overlap = Math.Min(countUp, countDown);
            int maximum = Math.Max(countUp, countDown);

            // First overlap.
            for (int i = 0; i < overlap; i++)
            {
                lastCycle = this[i + index];
                // The direction of the start crossing decides which array receives Start and which
                // receives End. Slot i always pairs the crossings of one cycle.
                if (lastCycle.Start.Direction == LevelCrossingDirection.Up)
                {
                    upX[i] = lastCycle.Start.X;
                    upY[i] = lastCycle.Start.Y;
                    downX[i] = lastCycle.End.X;
                    downY[i] = lastCycle.End.Y;
                }
                else
                {
                    upX[i] = lastCycle.End.X;
                    upY[i] = lastCycle.End.Y;
                    downX[i] = lastCycle.Start.X;
                    downY[i] = lastCycle.Start.Y;
                }
            }

            // Then the rest.
            for (int i = overlap; i < maximum; i++)
            {
                // Only the open last cycle reaches this loop, and its Start goes into the longer
                // array.
                lastCycle = this[i + index];
                if (lastCycle.Start.Direction == LevelCrossingDirection.Up)
                {
                    upX[i] = lastCycle.Start.X;
                    upY[i] = lastCycle.Start.Y;
                }
                else
                {
                    downX[i] = lastCycle.Start.X;
                    downY[i] = lastCycle.Start.Y;
                }
            }
        }

        #endregion
    }
}
