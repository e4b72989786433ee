using System.Xml.Serialization;
using System.Text;
using System.Threading;
using RennoVex.Core;
using System.IO;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Represents a FIFO ring buffer for continuous data acquisition.
    /// </summary>
    public class DataBuffer
    {
        protected ChannelDataSocketCollection channels;
        /// <summary>
        /// Gets the channel sockets for data transfer.
        /// </summary>
        public ChannelDataSocketCollection Channels { get { return this.channels; } }

        protected Timer timer;
        protected volatile bool stopped;
        protected int dueTime = Timeout.Infinite;
        protected int interval = 100;
        protected RingBuffer<double[]> buffer;

        /// <summary>
        /// Public and mutable. Measurement uses it as its default and as the fallback when
        /// DataBufferSize is unreadable.
        /// </summary>
        public static int DefaultCapacity = 65536;

        /// <summary>
        /// Initialises an instance and specifies buffer capacity.
        /// </summary>
        /// <param name="capacity">The buffer capacity.</param>
        public DataBuffer(int capacity)
        {
            this.channels = new ChannelDataSocketCollection();
            this.buffer = new RingBuffer<double[]>(capacity);
            // Created with an infinite due time, so no callback runs until Start is called.
            this.timer = new Timer(UpdateBuffer, null, Timeout.Infinite, this.interval);
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        public DataBuffer() : this(DefaultCapacity) { }

        /// <summary>
        /// Gets the number of elements contained in the buffer.
        /// </summary>
        public int Count
        {
            get
            {
                int count;
                lock (this.buffer.SyncRoot)
                {
                    count = this.buffer.Count;
                }

                return count;
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of elements that can be contained in the buffer.
        /// </summary>
        public int Capacity
        {
            get
            {
                int capacity;
                lock(this.buffer.SyncRoot)
                {
                    capacity = this.buffer.Capacity;
                }

                return capacity;
            }
            set
            {
                lock (this.buffer.SyncRoot)
                {
                    this.buffer.Capacity = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the data updating interval.
        /// </summary>
        public int Interval
        {
            get
            {
                return this.interval;
            }
            set
            {
                this.interval = value;
                // Reusing dueTime keeps a stopped buffer stopped: while dueTime is Infinite, only
                // the period changes.
                this.timer.Change(this.dueTime, this.interval);
            }
        }

        protected string separator = "\t";
        /// <summary>
        /// Gets or sets the item separator for saving or exporting files.
        /// </summary>
        public string Separator
        {
            get
            {
                return this.separator;
            }
            set
            {
                this.separator = value;
            }
        }

        /// <summary>
        /// Removes all the elements in the ring buffer.
        /// </summary>
        public void Clear()
        {
            lock (this.buffer.SyncRoot)
            {
                this.buffer.Clear();
            }
        }

        /// <summary>
        /// Saves all elements to a plain TEXT file.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <param name="header">Optional string for the table header.</param>
        /// <param name="format">Optional format for the numbers.</param>
        /// <param name="dt">The time increment between two sequential data.</param>
        public void Save(string path, string header, string format, double dt)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "f3";
            }

            double[] dataCell;
            string item;

            // The lock is held for the whole file write, so UpdateBuffer waits until saving ends.
            // An empty buffer writes nothing and leaves any existing file untouched.
            lock (this.buffer.SyncRoot)
            {
                int count = this.buffer.Count;
                if (count > 0)
                {
                    using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8, count))
                    {
                        if (!string.IsNullOrEmpty(header))
                        {
                            writer.WriteLine(header);
                        }

                        for (int i = 0; i < count; i++)
                        {
                            dataCell = this.buffer[i];
                            // The first column is the elapsed time worked out from the row index:
                            // dt 0.01 at row 250 gives 2.500 with "f3". Numbers use the current
                            // culture.
                            item = (i * dt).ToString(format) + this.separator;
                            for (int j = 0; j < dataCell.Length; j++)
                            {
                                item += dataCell[j].ToString(format);
                                if (j < dataCell.Length - 1)
                                {
                                    item += this.separator;
                                }
                            }

                            writer.WriteLine(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the buffering.
        /// </summary>
        public void Start()
        {
            this.stopped = false;
            // A due time of 0 runs the first callback at once, then once every interval
            // milliseconds.
            this.dueTime = 0;
            this.timer.Change(this.dueTime, this.interval);
        }

        /// <summary>
        /// Starts the buffering.
        /// </summary>
        /// <param name="interval">The updating interval.</param>
        public void Start(int interval)
        {
            // Set before Start so that Start's Change call uses the new period.
            this.interval = interval;
            Start();
        }

        /// <summary>
        /// Stops the buffering.
        /// </summary>
        public void Stop()
        {
            this.stopped = true;
            this.dueTime = Timeout.Infinite;
            this.timer.Change(this.dueTime, this.interval);
        }

        protected volatile bool isReady = true;

        /// <summary>
        /// Runs on a thread-pool thread. Callbacks can overlap when one takes longer than the
        /// interval; the locks keep their transfers from interleaving.
        /// </summary>
        protected void UpdateBuffer(object state)
        {
            if (!isReady)
            {
                return;
            }

            if (this.stopped)
            {
                return;
            }

            double[] dataCell = null;
            lock (this.channels.SyncRoot)
            {
                // The count is taken once, so data arriving during the loop waits for the next
                // tick.
                int dataCount = this.channels.GetChannelDataCount();
                for (int i = 0; i < dataCount; i++)
                {
                    dataCell = this.channels.Dequeue();
                    if (dataCell != null)
                    {
                        // Lock order is channels, then buffer. Any other code that takes both must
                        // use the same order to avoid deadlock.
                        lock(this.buffer.SyncRoot)
                        {
                            this.buffer.Add(dataCell);
                        }
                    }
                }
            }
        }
    }
}
