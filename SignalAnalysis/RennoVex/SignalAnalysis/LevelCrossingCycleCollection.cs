using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Implements the <see cref="LevelCrossing"/> ring buffer.
    /// </summary>
    public class LevelCrossingCycleCollection : Core.RingBuffer<LevelCrossingCycle>
    {
        /// <summary>
        /// The event occurs when the collection is updated.
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// A <see cref="LevelCrossingDirection"/> representing the starting <see cref="LevelCrossingDirection"/>
        /// associated with the collection.
        /// </summary>
        protected LevelCrossingDirection startDirection = LevelCrossingDirection.Up;

        /// <summary>
        /// Initialises a new instance of <see cref="LevelCrossingCycleCollection"/> class.
        /// </summary>
        /// <param name="capacity">The total size of the collection.</param>
        public LevelCrossingCycleCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initialises a new instance of <see cref="LevelCrossingCycleCollection"/> class.
        /// </summary>
        public LevelCrossingCycleCollection(): base(LevelCrossingCycleCollection.DefaultCapacity) { }

        /// <summary>
        /// Gets the <see cref="LevelCrossingDirection"/> representing the starting <see cref="LevelCrossingDirection"/>
        /// associated with the collection.
        /// </summary>
        public LevelCrossingDirection StartDirection
        {
            get
            {
                return this.startDirection;
            }
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item">The object to be added.</param>
        public override void Add(LevelCrossingCycle item)
        {
            this.Add(item, true);
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item">The object to be added.</param>
        /// <param name="raiseUpdated">A <see cref="System.Boolean"/> indicating whether <see cref="LevelCrossingCycleCollection.Updated"/> should
        /// be raised.</param>
        public void Add(LevelCrossingCycle item, bool raiseUpdated)
        {
            // The base add runs first, so Count already includes the new item and Count - 2 is the
            // cycle that was last before it.
            base.Add(item);

            // A lone cycle has no predecessor to link to.
            if ( this.Count > 1 )
            {
                // This chains the previous cycle's Next to the start of the new one, so each cycle
                // knows where its successor begins.
                this[this.Count - 2].Next = item.Start;
            }

            if ( raiseUpdated )
            {
                this.OnUpdated(new EventArgs());
            }
        }

        /// <summary>
        /// Adds the items of a collection to the collection.
        /// </summary>
        /// <param name="collection">A collection to be added.</param>
        public void AddRange(IEnumerable<LevelCrossingCycle> collection)
        {
            foreach ( LevelCrossingCycle lcc in collection )
            {
                // Per-item events are suppressed so the whole range raises Updated once, below.
                this.Add(lcc, false);
            }
            // This is raised even when the range was empty.
            this.OnUpdated(new EventArgs());
        }

        /// <summary>
        /// Appends the specified <see cref="LevelCrossing"/> to the collection.
        /// </summary>
        /// <param name="levelCrossing">The <see cref="LevelCrossing"/> to be appended to the collection.</param>
        public void Append(LevelCrossing levelCrossing)
        {
            if ( this.Count > 0 )
            {
                // The crossing is offered to the newest cycle first; a new cycle is opened only
                // when that cycle does not take it.
                if ( !this[this.Count - 1].Append(levelCrossing) )
                {
                    // New cycles only ever begin with a crossing in startDirection; crossings in
                    // the other direction that the last cycle rejects are dropped.
                    if ( levelCrossing.Direction == this.startDirection )
                    {
                        this.Add(new LevelCrossingCycle(levelCrossing));
                    }
                }
                else
                {
                    // This path bypasses Add, so Updated is raised here instead.
                    this.OnUpdated(new EventArgs());
                }
            }
            else
            {
                // While the collection is empty, crossings against startDirection are discarded
                // until one in startDirection arrives.
                if ( levelCrossing.Direction == this.startDirection )
                {
                    this.Add(new LevelCrossingCycle(levelCrossing));
                }
            }
        }

        /// <summary>
        /// Retrieves the coordinates of the <see cref="LevelCrossing"/> contained within the collection.
        /// </summary>
        /// <param name="startX">A <see cref="System.Double"/> representing the x-coordinate to start reading level
        /// crossings from.</param>
        /// <param name="upX">The x-coordinates of the 'up' level crossings.</param>
        /// <param name="upY">The y-coordinates of the 'up' level crossings.</param>
        /// <param name="downX">The x-coordinates of the 'down' level crossings.</param>
        /// <param name="downY">The y-coordinates of the 'down' level crossings.</param>
        public void GetCrossings(double startX, out double[] upX, out double[] upY, out double[] downX, out double[] downY)
        {
            double[] emptyVector;
            // If no cycle starts at or after startX, startIndex stays at count and both lengths
            // start at zero.
            int startIndex = this.count;
            if ( this.count < 1 )
            {
                emptyVector = new double[0];
                upX = emptyVector;
                upY = emptyVector;
                downX = emptyVector;
                downY = emptyVector;
                return;
            }
            // This takes the first cycle starting at or after startX and every cycle after it, so
            // the cut is only by position if starts increase.
            for ( int i = 0; i < this.count; i++ )
            {
                if ( this[i].Start.X >= startX )
                {
                    startIndex = i;
                    break;
                }
            }
            // Each cycle contributes one up and one down crossing, less the one missing from an
            // unfinished last cycle.
            int upLength = this.count - startIndex;
            int downLength = upLength;
            // Only the last cycle is checked for a missing End.
            LevelCrossingCycle last = this[this.count - 1];
            if ( last.End == null )
            {
                if ( last.Start == null )
                {
                    // Last cycle is null, omit it.
                    upLength--;
                    downLength--;
                }
                else if ( last.Start.Direction == LevelCrossingDirection.Up )
                {
                    // Last cycle started with a 'Up' level crossing, which has no matching 'Down' level crossing.
                    // 'Omit' said crossing.
                    downLength--;
                }
                else if ( last.Start.Direction == LevelCrossingDirection.Down )
                {
                    // Last cycle started with a 'Down' level crossing, which has no matching 'Up' level crossing.
                    // 'Omit' said crossing.
                    upLength--;
                }
            }

            // With no cycles after startX, the decrement above can drive a length to -1.
            if ( upLength < 0 )
            {
                upLength = 0;
            }

            if ( downLength < 0 )
            {
                downLength = 0;
            }

            upX = new double[upLength];
            upY = new double[upLength];
            downX = new double[downLength];
            downY = new double[downLength];

            // The first pairCount cycles are complete. At most one trailing cycle, the unfinished
            // last one, has only its Start.
            int pairCount = Math.Min(upLength, downLength);
            int extras = Math.Max(upLength, downLength);

            for ( int i = 0; i < pairCount; i++ )
            {
                last = this[i + startIndex];
                // A cycle that starts Down gets its up crossing from End.
                if ( last.Start.Direction == LevelCrossingDirection.Up )
                {
                    upX[i] = last.Start.X;
                    upY[i] = last.Start.Y;
                    downX[i] = last.End.X;
                    downY[i] = last.End.Y;
                }
                else
                {
                    upX[i] = last.End.X;
                    upY[i] = last.End.Y;
                    downX[i] = last.Start.X;
                    downY[i] = last.Start.Y;
                }
            }

            // Example: three cycles from startIndex, the last starting Up with no End, gives
            // upLength 3 and downLength 2; pairs fill index 0 and 1, and this loop writes only
            // upX[2].
            for ( int i = pairCount; i < extras; i++ )
            {
                last = this[i + startIndex];
                if ( last.Start.Direction == LevelCrossingDirection.Up )
                {
                    upX[i] = last.Start.X;
                    upY[i] = last.Start.Y;
                }
                else
                {
                    downX[i] = last.Start.X;
                    downY[i] = last.Start.Y;
                }
            }
        }

        /// <summary>
        /// Method invoked when <see cref="LevelCrossingCycleCollection.Updated"/> is raised.
        /// </summary>
        /// <param name="e">An <see cref="System.EventArgs"/> object containing event data.</param>
        protected virtual void OnUpdated(EventArgs e)
        {
            // Safe thread programming.
            // http://www.codeproject.com/cs/design/csevents-2.asp

            EventHandler ehandler = this.Updated;
            // The handler was copied to a local first, so an unsubscribe on another thread cannot
            // null it between this check and the loop.
            if ( ehandler != null )
            {
                // Each handler is invoked separately so one whose target needs marshalling does
                // not force the others onto its thread.
                foreach ( Delegate dlg in ehandler.GetInvocationList() )
                {
                    ISynchronizeInvoke synchInv = dlg.Target as ISynchronizeInvoke;
                    object[] args = { this, e };
                    if ( ( synchInv != null ) && synchInv.InvokeRequired )
                    {
                        // This is asynchronous; the handler runs later on the target's thread and
                        // this method does not wait for it.
                        synchInv.BeginInvoke(dlg, args);
                    }
                    else
                    {
                        // This runs synchronously on the calling thread; DynamicInvoke wraps
                        // handler exceptions in TargetInvocationException.
                        dlg.DynamicInvoke(args);
                    }
                }
            }
        }
    }
}
