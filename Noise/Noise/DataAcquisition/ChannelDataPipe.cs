using System;
using System.Collections.Generic;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Provides a single channel socket for multiple input streams.
    /// </summary>
    public class ChannelDataPipe : List<IChannelDataSocket<double>>, IChannelDataSocket<double>
    {
        /// <summary>
        /// Initialises an instance.
        /// </summary>
        public ChannelDataPipe() : base()
        {
            // Caches the list's own ICollection sync object, so anyone locking SyncRoot shares a
            // lock with code locking the pipe as a collection.
            this.syncRoot = (this as System.Collections.ICollection).SyncRoot;
        }

        protected object syncRoot;
        /// <summary>
        /// Provides the data socket with a synchronisation object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this.syncRoot;
            }
        }

        protected double currentValue;
        /// <summary>
        /// Holds the current value.
        /// </summary>
        public double CurrentValue
        {
            get
            {
                return this.currentValue;
            }
        }

        /// <summary>
        /// Gets the information of the first channel in the socket pipe.
        /// </summary>
        public ChannelInfo ChannelInfo
        {
            get
            {
                // With no sockets attached there is no first channel, so null is returned.
                if (Count < 1)
                {
                    return null;
                }
                return this[0].ChannelInfo;
            }
        }

        /// <summary>
        /// Through the interface, Count is the first socket's item count, not the number of
        /// sockets; List.Count still gives the socket count.
        /// </summary>
        int IChannelDataSocket<double>.Count
        {
            get
            {
                if (Count < 1)
                {
                    return 0;
                }
                return this[0].Count;
            }
        }

        /// <summary>
        /// Dequeuing is not supported by the pipe.
        /// </summary>
        public double Dequeue()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Pushes the item to the head of each socket nondirectionally.
        /// </summary>
        public void Enqueue(double item)
        {
            // Stored before forwarding, so the last value is kept even with no sockets attached.
            this.currentValue = item;
            foreach (IChannelDataSocket<double> socket in this)
            {
                // Each socket is locked on its own, so other threads can see the item in some
                // sockets before others.
                lock (socket.SyncRoot)
                {
                    socket.Enqueue(item);
                }
            }
        }
    }
}
