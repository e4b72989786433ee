using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Represents a common data logger.
    /// </summary>
    public class DataLogger
    {
        protected string path;
        protected System.Windows.Forms.Timer timer;
        protected IChannelDataSocket<double[]> data;

        protected volatile bool recordTime;
        protected double? time;

        protected string numberFormat = "f3";
        protected string separator = "\t";

        /// <summary>
        /// Creates an instance by specifying the log file path and output.
        /// </summary>
        /// <param name="path">The log file path.</param>
        /// <param name="data">The data or pipe to collect.</param>
        public DataLogger(string path, IChannelDataSocket<double[]> data)
        {
            this.path = path;
            this.data = data;
            // A Windows Forms timer ticks on the UI thread and needs a running message loop. It
            // starts disabled, with a 1000 ms interval.
            this.timer = new System.Windows.Forms.Timer();
            this.timer.Interval = 1000;
            this.timer.Tick += (sender, e) => { TextLog(); };
        }

        /// <summary>
        /// Creates an instance by specifying the output.
        /// </summary>
        /// <param name="data">The data or pipe to collect.</param>
        public DataLogger(IChannelDataSocket<double[]> data) : this(null, data) { }

        /// <summary>
        /// Gets or sets number format for records.
        /// </summary>
        public string NumberFormat
        {
            get
            {
                return this.numberFormat;
            }
            set
            {
                this.numberFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets the path of the log file.
        /// </summary>
        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }

        /// <summary>
        /// Gets or sets the item separator for the log file.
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
        /// Gets the timer which controls logging frequency.
        /// </summary>
        public System.Windows.Forms.Timer Timer
        {
            get
            {
                return this.timer;
            }
        }

        /// <summary>
        /// Gets the data source of this logger.
        /// </summary>
        public IChannelDataSocket<double[]> Data
        {
            get
            {
                return this.data;
            }
        }

        protected LogType logType = LogType.Text;
        /// <summary>
        /// Gets or sets the log type.
        /// </summary>
        public LogType LogType
        {
            get
            {
                return this.logType;
            }
            set
            {
                this.logType = value;
                LogType type = this.logType;

                int interval = this.timer.Interval;
                bool enabled = this.timer.Enabled;
                // The timer is replaced, not reconfigured. Interval and enabled state carry over,
                // but code holding the object returned by Timer keeps the disposed one and must
                // read the property again. The tick handler is TextLog for every log type.
                this.timer.Dispose();
                this.timer = new System.Windows.Forms.Timer();
                this.timer.Interval = interval;
                this.timer.Tick += (sender, e) => { TextLog(); };
                this.timer.Enabled = enabled;
            }
        }

        /// <summary>
        /// Gets or sets whether to use clock times in the log.
        /// </summary>
        public bool RecordTime
        {
            get
            {
                return this.recordTime;
            }
            set
            {
                this.recordTime = value;
            }
        }

        protected double? startTime = null;
        /// <summary>
        /// Gets or sets the clock time.
        /// </summary>
        public double? StartTime
        {
            get
            {
                return this.startTime;
            }
            set
            {
                this.startTime = value;
                // Setting a start time restarts the clock from it at once.
                ResetTime();
            }
        }

        protected double? timeIncrement = null;
        /// <summary>
        /// Gets or sets the time increment for each log.
        /// </summary>
        public double? TimeIncrement
        {
            get
            {
                return this.timeIncrement;
            }
            set
            {
                this.timeIncrement = value;
            }
        }

        /// <summary>
        /// Gets current time of the clock.
        /// </summary>
        public double? Time
        {
            get
            {
                return this.time;
            }
        }

        /// <summary>
        /// Activates a save file dialog for the location of the log file.
        /// </summary>
        public void BrowsePath()
        {
            using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.path = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Resets the clock time to the start time.
        /// </summary>
        public void ResetTime()
        {
            // If StartTime is null, the clock becomes null.
            time = startTime;
        }

        protected volatile bool isReady = true;
        protected void TextLog()
        {
            if (!isReady)
            {
                return;
            }

            // Without a path nothing is written, and queued data stays in the socket.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Blocks re-entry until the finally block clears the flag, which happens even when
            // writing throws.
            isReady = false;

            System.IO.StreamWriter writer = null;
            double[] dataCell;
            bool nextDataExists = true;
            try
            {
                if (data.Count > 0)
                {
                    // Opens in append mode, so successive ticks and runs all extend the same file.
                    writer = new System.IO.StreamWriter(path, true);

                    while (nextDataExists)
                    {
                        // data must also implement ICollection; otherwise the cast yields null and
                        // the lock throws. Count is re-read under the same lock, so the loop also
                        // drains rows that arrive while it runs.
                        lock ((data as System.Collections.ICollection).SyncRoot)
                        {
                            dataCell = data.Dequeue();
                            nextDataExists = data.Count > 0;
                        }

                        if (recordTime)
                        {
                            // With RecordTime on, StartTime and TimeIncrement must both have
                            // values, or Value throws. Start 0 with increment 0.5 gives 0.000,
                            // 0.500, 1.000.
                            writer.Write(time.Value.ToString(numberFormat) + separator);
                            time += timeIncrement.Value;
                        }

                        // Each cell needs at least one value. Values use the current culture's
                        // decimal separator.
                        writer.Write(dataCell[0].ToString(numberFormat));
                        for (int i = 1; i < dataCell.Length; i++)
                        {
                            writer.Write(separator + dataCell[i].ToString(numberFormat));
                        }

                        writer.WriteLine();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
                isReady = true;
            }
        }
    }
}
