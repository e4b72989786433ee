using System;
using System.Collections.Generic;

namespace RennoVex
{
   /// <summary>
   /// Represents a circular buffer.
   /// </summary>
   /// <typeparam name="T">Type of buffer items.</typeparam>
   /// <remarks>
   /// When the buffer is full and new elements are added, the buffer overwrites the oldest
   /// entries.
   /// </remarks>
   public class RingBuffer<T>
   {
      #region Member variables.

      /// <summary>
      /// position is the slot of the newest item, or −1 when the buffer is empty. count never
      /// exceeds capacity.
      /// </summary>
      protected T[]  items;
      protected int  capacity;
      protected int  count;
      protected int  position;
      protected object syncRoot=new object();

      #endregion // Member variables.

      /// <summary>
      /// The default capacity of RingBuffer.
      /// </summary>
      public static int DefaultCapacity = 1024;

      /// <summary>
      /// Initializes a new instance of the <see cref="RingBuffer{T}"/> class.
      /// </summary>
      /// <param name="capacity">The capacity.</param>
      public RingBuffer(int capacity)
      {
         // Capacity must be at least 1. With 0, Add wraps to slot 0 of an empty array and throws.
         this.capacity = capacity;
         this.count = 0;
         // Starting at −1 makes the first Add write to slot 0.
         this.position = -1;
         this.items = new T[capacity];
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="RingBuffer{T}"/> class.
      /// </summary>
      public RingBuffer() : this(DefaultCapacity)
      {
      }

      /// <summary>
      /// Gets the capacity of the ring buffer.
      /// </summary>
      /// <value>The buffer capacity.</value>
      public int Capacity
      {
         get
         {
            return this.capacity;
         }

         set
         {
            Resize( value );
         }
      }

      /// <summary>
      /// Gets the current count of buffer elements.
      /// </summary>
      /// <value>The buffer elements count.</value>
      public int Count
      {
         get
         {
            return this.count;
         }
      }

      /// <summary>
      /// Gets an object that can be used to synchronize access to this <see cref="RingBuffer{T}"/>.
      /// </summary>
      public object SyncRoot
      {
         get
         {
            return this.syncRoot;
         }
      }

      /// <summary>
      /// Gets or sets the object at specified index.
      /// </summary>
      public T this[int index]
      {
         get 
         {
            // Index is logical: 0 is the oldest item. GetInternalIndex maps it to a slot.
            return this.items[GetInternalIndex(index)];
         }
         set
         {
            this.items[GetInternalIndex( index )]=value;
         }
      }

      /// <summary>
      /// Adds the specified item.
      /// </summary>
      /// <param name="item">The item.</param>
      public virtual void Add(T item)
      {
         // Example: with capacity 3, adding a, b, c, d leaves slots [d, b, c] with position 0 and
         // count 3; b is now the oldest.
         position++;
         if (position>=capacity)
             position=0;
         if (count<capacity)
           count++;
         this.items[position]=item;
      }

      /// <summary>
      /// Adds the range.
      /// </summary>
      /// <param name="range">The range.</param>
      public void AddRange(IList<T> range)
      {
         if (null==range)
          throw new ArgumentNullException("List to add is null.");
         if (range.Count==0)
          return;
         // Arrays take the block-copy path. Other lists are added one item at a time, which gives
         // the same order and overwrite behaviour.
         if (range is Array)
         {
          CopyRange(range as T[],0);
          return;
         }
         foreach(T item in range)
           Add(item);
      }

      /// <summary>
      /// Clears this instance.
      /// </summary>
      public virtual void Clear()
      {
        count=0;
        position=-1;
        this.items=new T[this.capacity];
      }

      /// <summary>
      /// Copies the range.
      /// </summary>
      /// <param name="source">The source.</param>
      /// <param name="sourceStart">The source start.</param>
      protected void CopyRange(T[] source,int sourceStart)
      {
        // sourceStart must be below source.Length; a negative start is clamped to 0.
        if (sourceStart>=source.Length)
        {
          Exception e=new ArgumentException("Invalid start index.");
          e.Data.Add("Start index",sourceStart);
          e.Data.Add("Source length",source.Length);
          throw e;
        }
        if (sourceStart<0)
          sourceStart=0;
        int itemsCount=source.Length-sourceStart;
        // Only the last capacity items can survive. Example: capacity 4 and 10 source items
        // restart the copy at index 6.
        if (itemsCount>this.capacity) //too many source items - recursvie call.
        {
          CopyRange( source, source.Length-this.capacity );
          return;
        }
        // Writing starts right after the newest item and wraps to slot 0 at the end of the array.
        int targetStart=position+1;
        if (targetStart>=this.capacity)
          targetStart=0;
        int targetFreeItems=this.capacity-targetStart;
        int itemsToCopyFirst=Math.Min(itemsCount,targetFreeItems);
        Array.Copy(source,sourceStart,this.items,targetStart,itemsToCopyFirst);
        this.position+=itemsToCopyFirst;
        this.count+=itemsToCopyFirst;
        if (this.position>=this.capacity)
         this.position%=this.capacity;
        if (this.count>this.capacity)
          this.count=this.capacity;
        itemsCount-=itemsToCopyFirst;
        // The remainder goes in a second pass starting at slot 0. Example: capacity 5, position 2
        // and 4 items fill slots 3 and 4, then 0 and 1, ending with position 1.
        if (itemsCount>0) // Second array copy operation.
        {
          CopyRange( source, sourceStart+itemsToCopyFirst );
        }
      }

      /// <summary>
      /// Gets the last points ordered from the oldest to the newest.
      /// </summary>
      /// <param name="length">The required length of the buffer.</param>
      /// <returns>T[] - Ordered array from the oldest to the newest point.</returns>
      /// <remarks>
      /// The returned array must contain required length of elements or less if buffer contains less elements.
      /// </remarks>
      public T[] GetLastPoints(int length)
      {
        // Returns the newest length items, oldest first, and never more than count.
        length = Math.Min(this.count,length);
        int index = Math.Max(0,this.count-length);
       return GetOrderedArray(index,length);
      }

      /// <summary>
      /// Gets array items ordered from the oldest to the newest.
      /// </summary>
      /// <param name="startIndex">The start index.</param>
      /// <param name="length">The length.</param>
      /// <returns>Ordered array.</returns>
      public T[] GetOrderedArray(int startIndex,int length)
      {
        // startIndex is clamped into [0, count − 1]; on an empty buffer it becomes 0.
        if (startIndex>=this.count)
          startIndex = this.count-1;
        if (startIndex<0)
          startIndex = 0;
        if (length<0)
          length = 0;
        // The result keeps the requested length. If fewer items exist from startIndex on, the
        // trailing slots stay default(T).
        T[] result=new T[length];
        length = Math.Min(this.count-startIndex,length); // only the items from startIndex on exist
        // While the buffer is not full, items sit in order from slot 0 and no wrap handling is
        // needed.
        if (count<capacity) //empty buffer space, no need to do reordering.
        {
          Array.Copy(this.items,startIndex,result,0,Math.Min(this.count,length));
        }
        else
        {
          int internalStartIndex = GetInternalIndex(startIndex);
          // When full, count equals capacity, so the first copy runs to the end of the array and
          // the second continues from slot 0.
          int firstCopyLength = Math.Min(length,this.count-internalStartIndex);
          int secondCopyLength = length-firstCopyLength;
          Array.Copy(this.items,internalStartIndex,result,0,firstCopyLength);
          if (secondCopyLength>0)
          {
            Array.Copy(this.items,0,result,firstCopyLength,secondCopyLength);
          }
        }
        return result;
      }

      /// <summary>
      /// Gets the internal index.
      /// </summary>
      /// <param name="index">The index.</param>
      /// <returns>Internal index.</returns>
      protected int GetInternalIndex(int index)
      {
         // When full, the oldest item sits at position + 1. Example: capacity 3 and position 0 map
         // logical index 0 to slot 1.
         if (count>=capacity)
          return (index+this.position+1)%this.capacity;
         return index; // index<count here
      }

      /// <summary>
      /// Resizes the specified new capacity.
      /// </summary>
      /// <param name="newCapacity">The new capacity.</param>
      protected void Resize(int newCapacity)
      {
         T[] tmpItems=null;
         double itemsCount=this.count;
         // Items are captured oldest-first before the array is replaced, then re-added below.
         if (itemsCount>0.0)
           tmpItems=GetOrderedArray(0,this.count);
         // Capacities below 1 are raised to 1.
         if (newCapacity<1)
           newCapacity=1;
         this.items=new T[newCapacity];
         this.position=-1;
         this.capacity=newCapacity;
         this.count=0;
         if (itemsCount<1.0)
          return;
         // If the new capacity is smaller than the item count, Add overwrites the oldest, so only
         // the newest newCapacity items remain.
         foreach(T item in tmpItems)
            Add(item);
      }
   }
}
