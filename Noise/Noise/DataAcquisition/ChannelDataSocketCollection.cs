using System;
using System.Collections.Generic;
using System.Linq;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Represents a collection of data sockets that can be managed synchronously.
    /// </summary>
    public class ChannelDataSocketCollection : List<IChannelDataSocket<double>>
    {
        /// <summary>
        /// Initialises an instance.
        /// </summary>
        public ChannelDataSocketCollection() : base()
        {
            this.syncRoot = (this as System.Collections.ICollection).SyncRoot;
        }

        protected object syncRoot;
        /// <summary>
        /// Provides the data socket collection with a synchronisation object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this.syncRoot;
            }
        }

        /// <summary>
        /// Pops the head element from each socket synchronously.
        /// </summary>
        public double[] Dequeue()
        {
            // Slot i of the result always comes from socket i.
            double[] arr = new double[this.Count];
            for (int i = 0; i < arr.Length; i++)
            {
                // Sockets are locked one at a time, so the row is not one atomic snapshot across
                // sockets. A ChannelDataPipe in this collection throws NotSupportedException here.
                lock (this[i].SyncRoot)
                {
                    arr[i] = this[i].Dequeue();
                }
            }
            return arr;
        }

        /// <summary>
        /// Gets the minimum data count from all data sockets.
        /// </summary>
        public int GetChannelDataCount()
        {
            // Counts are gathered under each socket's lock, and the minimum is taken after the
            // locks are released.
            List<int> counts = new List<int>();
            int dataCount = int.MaxValue;
            foreach (IChannelDataSocket<double> socket in this)
            {
                lock(socket.SyncRoot)
                {
                    counts.Add(socket.Count);
                }
            }
            // With no sockets, 0 is returned instead of int.MaxValue.
            if (counts.Count == 0)
            {
                return 0;
            }
            foreach (int count in counts)
            {
                if (count < dataCount)
                {
                    dataCount = count;
                }
            }
            // With counts 5, 3 and 8 this gives 3, the number of rows every socket can supply.
            return dataCount;
        }
    }
}
