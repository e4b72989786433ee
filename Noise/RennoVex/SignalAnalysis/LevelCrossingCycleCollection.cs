namespace RennoVex.SignalAnalysis
{
    /// <summary>Represents a strongly typed variable capacity collection that 
    /// sequences its elements as a circular ring, specialized in complete 
    /// level crossing cycles.</summary>
    public class LevelCrossingCycleCollection : RennoVex.Core.RingBuffer<LevelCrossingCycle>
    {
        /// <summary>Initializes a new instance of LevelCrossingCycleCollection class.</summary>
        /// <param name="capacity">Finite capacity of the buffer instance.</param>
        public LevelCrossingCycleCollection(int capacity) : base(capacity) { }
        /// <summary>Initializes a new instance of LevelCrossingCycleCollection class,
        /// using the default capacity.</summary>
        public LevelCrossingCycleCollection() : base(16) { }

        /// <summary>Adds an element to the collection on next available circular position 
        /// and closes the last cycle recorded, if any.</summary>
        /// <param name="item">Object to add to the collection.</param>
        public override void Add(LevelCrossingCycle item)
        {
            // The base Add must come first, so that Count already includes item and Count − 2
            // refers to the position before it.
            base.Add(item);
            // The first cycle has no predecessor and keeps its own NextUpCrossing. Later cycles
            // change the previously stored object in place, and a NaN UpCrossing makes that
            // cycle's Period NaN.
            if (this.Count > 1)
                this[this.Count - 2].NextUpCrossing = item.UpCrossing;
        }
        /// <summary>Adds the elements of the specified collection to the end of the LevelCrossingCycleCollection.</summary>
        /// <param name="collection">The collection whose elements should be added to the end of the LevelCrossingCycleCollection. 
        /// The collection itself cannot be null.</param>
        public void AddRange(System.Collections.Generic.IEnumerable<LevelCrossingCycle> collection)
        {
            // Each element goes through Add, so every cycle closes the one before it. A null
            // collection throws NullReferenceException from the foreach.
            foreach (LevelCrossingCycle item in collection)
                this.Add(item);
        }
    }
}
