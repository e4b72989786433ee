namespace RennoVex.Core
{
    /// <summary>Represents a strongly typed variable capacity collection that 
    /// sequences its elements as a circular ring.</summary>
    /// <typeparam name="T">The type of elements in the collection.</typeparam>
    public class RingBuffer<T>
    {
        /// <summary>Default capacity of instances.</summary>
        public static int DefaultCapacity = 1024;

        /// <summary>
        /// Position is the slot of the most recently added item, or -1 when empty. Count never
        /// exceeds capacity.
        /// </summary>
        protected T[] items;
        protected int capacity;
        protected int count;
        protected int position;
        protected object syncRoot = new object();

        /// <summary>Initializes a new instance of RingBuffer class.</summary>
        /// <param name="capacity">Finite capacity of the buffer instance.</param>
        public RingBuffer(int capacity)
        {
            this.capacity = capacity;
            this.count = 0;
            this.position = -1;
            this.items = new T[capacity];
        }
        /// <summary>Initializes a new instance of RingBuffer class,
        /// using the default capacity.</summary>
        public RingBuffer() : this(RingBuffer<T>.DefaultCapacity) { }
        /// <summary>Gets or sets the total number of elements the internal data structure can hold without resizing.</summary>
        public int Capacity
        {
            get { return this.capacity; }
            set { this.Resize(value); }
        }
        /// <summary>Gets the number of elements contained in the collection.</summary>
        public int Count { get { return this.count; } }
        /// <summary>Gets an object which can be used to synchronize access to the collection.</summary>
        public object SyncRoot { get { return this.syncRoot; } }
        /// <summary>Gets and sets the element at the specified index.</summary>
        /// <param name="index">Index of the element regardless of internal index mapping.</param>
        /// <returns>The element in the outward chosen position.</returns>
        public T this[int index]
        {
            get { return this.items[this.GetInternalIndex(index)]; }
            set { this.items[this.GetInternalIndex(index)] = value; }
        }
        /// <summary>Adds an element to the collection on next available circular position.</summary>
        /// <param name="item">Object to add to the collection.</param>
        public virtual void Add(T item)
        {
            // Once the buffer is full, each add overwrites the oldest item. For example, adding a,
            // b, c, d at capacity 3 leaves slots d, b, c with position 0.
            this.position++;
            if (this.position >= this.capacity) this.position = 0;
            if (this.count < this.capacity) this.count++;
            this.items[this.position] = item;
        }
        /// <summary>Removes all elements of the collection.</summary>
        public void Clear()
        {
            // Capacity is kept. A new array replaces the old one, so its references are dropped.
            this.count = 0;
            this.position = -1;
            this.items = new T[this.capacity];
        }
        /// <summary>Gets an ordered copy of elements in specific internal range.</summary>
        /// <param name="startIndex">The initial index in outward index.</param>
        /// <param name="length">The length of the array over outward indexing.</param>
        /// <returns>The array of extracted elements.</returns>
        public T[] GetOrderedArray(int startIndex, int length)
        {
            // The start is clamped into 0..count-1 and the length to at least 1. Slots beyond
            // count stay default, so an empty buffer yields one default element.
            if (startIndex >= this.count)
                startIndex = this.count - 1;
            if (startIndex < 0)
                startIndex = 0;
            if (length < 1)
                length = 1;
            T[] orderedArray = new T[length];
            for (int i = 0; i < length && startIndex + i < this.count; i++)
                orderedArray[i] = this[startIndex + i];
            return orderedArray;
        }

        /// <summary>
        /// Until full, items sit at 0..count-1 in order. Once full, the oldest sits at position +
        /// 1. With capacity 3 and position 0, outward index 0 maps to slot 1 and index 2 to slot 0.
        /// The index is not checked against count.
        /// </summary>
        protected int GetInternalIndex(int index)
        {
            if (this.count >= this.capacity)
                return (index + this.position + 1) % this.capacity;
            else return index;
        }
        /// <summary>
        /// Items are extracted before the array is replaced. Re-adding them in order means
        /// shrinking keeps the newest ones: five items into capacity 3 keep the last three.
        /// Capacity below 1 becomes 1.
        /// </summary>
        protected void Resize(int newCapacity)
        {
            T[] extractedArray = null;
            double extractedLength = this.count;
            if (extractedLength > 0.0)
                extractedArray = this.GetOrderedArray(0, this.count);
            if (newCapacity < 1) newCapacity = 1;
            this.items = new T[newCapacity];
            this.position = -1;
            this.capacity = newCapacity;
            this.count = 0;
            if (extractedLength < 1.0)
                return;
            foreach (T item in extractedArray)
                this.Add(item);
        }
    }
}
