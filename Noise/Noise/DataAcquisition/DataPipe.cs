using System;
using System.Collections.Generic;
using System.Linq;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Represents a pipeline for data distribution.
    /// </summary>
    public class DataPipe : List<Queue<double[]>>
    {
        /// <summary>
        /// May be null, in which case Convert passes voltages through.
        /// </summary>
        protected Sensor[] sensors;

        /// <summary>
        /// Creates a pipeline by specifying data queues and sensors.
        /// </summary>
        public DataPipe(IEnumerable<Queue<double[]>> queues, Sensor[] sensors) : base(queues)
        {
            this.sensors = sensors;
        }

        /// <summary>
        /// Creates a pipeline by specifying channel sensors.
        /// </summary>
        public DataPipe(Sensor[] sensors)
        {
            this.sensors = sensors;
        }

        /// <summary>
        /// Creates a pipeline without any sensor.
        /// </summary>
        public DataPipe() : this(null) { }

        /// <summary>
        /// Volatile, so a toggle from another thread reaches EnqueueAll without a lock.
        /// </summary>
        protected volatile bool conversionActive;
        /// <summary>
        /// Gets if the measurements are scaled to sensor values.
        /// </summary>
        public bool ConversionActive
        {
            get
            {
                return conversionActive;
            }

            set
            {
                this.conversionActive = value;
            }
        }

        /// <summary>
        /// Gets or sets the sensors for each channel.
        /// </summary>
        public Sensor[] Sensors
        {
            get
            {
                return this.sensors;
            }

            set
            {
                this.sensors = value;
            }
        }

        /// <summary>
        /// Clears all queues.
        /// </summary>
        public void ClearAll()
        {
            foreach (Queue<double[]> queue in this)
            {
                // Same lock object EnqueueAll uses; consumers must lock it too.
                lock ((queue as System.Collections.ICollection).SyncRoot)
                {
                    queue.Clear();
                }
            }
        }

        /// <summary>
        /// Converts voltages according to sensors.
        /// </summary>
        /// <param name="voltages">The measured voltages.</param>
        /// <returns>Sensor values converted from measured voltages.</returns>
        public double[] Convert(double[] voltages)
        {
            if (sensors == null)
            {
                // Returns the caller's array itself, not a copy.
                return voltages;
            }

            // With fewer sensors than voltages, nothing is converted. Extra sensors are ignored:
            // with 3 sensors and 2 voltages both are converted, but with 2 sensors and 3 voltages
            // the input comes back unchanged.
            if (sensors.Length< voltages.Length)
            {
                return voltages;
            }

            double[] arr = new double[voltages.Length];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = sensors[i].GetValue(voltages[i]);
            }

            return arr;
        }

        /// <summary>
        /// Push an item at the tail of each queue.
        /// </summary>
        /// <param name="item">The value being pushed.</param>
        public void EnqueueAll(double[] item)
        {
            // Conversion runs once, and every queue gets the same array reference, so one consumer
            // changing it changes what the others dequeue.
            double[] cell = conversionActive ? Convert(item) : item;
            foreach (Queue<double[]> queue in this)
            {
                lock ((queue as System.Collections.ICollection).SyncRoot)
                {
                    queue.Enqueue(cell);
                }
            }
        }
    }
}
