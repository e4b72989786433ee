using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RennoVex.Medical
{
    /// <summary>
    /// Represents a sequence of consecutive intervals with given extrema, with the possibility of further analysis.
    /// </summary>
    public class IntervalSequence
    {
        protected double[] peaks;
        protected double[] intervals;
        protected double[] successiveDifferences;
        protected List<SequenceParameter> parameters;
        protected string description;
        protected string unit;
        protected IntervalMapping mapping;

        #region Object construction

        /// <summary>
        /// Order matters: GetIntervals reads the peaks that GetPeaks has just produced. Null input
        /// or fewer than two peaks leaves intervals null.
        /// </summary>
        public IntervalSequence(IList<int> peakIndices, double dt)
        {
            GetPeaks(peakIndices, dt);
            GetIntervals();
            // StandardParameters builds a new list of new objects on each call, so this sequence
            // owns its parameters.
            parameters = SequenceParameter.StandardParameters;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets an arbitrary description text.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Gets the extrema array on which the current sequence of intervals was based (read-only).
        /// </summary>
        public double[] Peaks
        {
            get { return this.peaks; }
        }

        /// <summary>
        /// Gets the resultant interval array (read-only).
        /// </summary>
        public double[] Intervals
        {
            get { return this.intervals; }
        }

        /// <summary>
        /// Gets or sets the way the interval sequence is obtained from the extrema.
        /// </summary>
        public IntervalMapping Mapping
        {
            get { return this.mapping; }
            set
            {
                this.mapping = value;
                // Every assignment rebuilds the intervals from the current peaks. The mapping also
                // decides which peak each interval is written against in SaveAsCsv.
                GetIntervals();
            }
        }

        /// <summary>
        /// Gets the array of the successive differences of the current sequence of intervals (read-only).
        /// </summary>
        /// <remarks>Initially, the array contains null. It will be assigned a value
        /// after invoking the method <see cref="EvaluateParameters"/>, which will
        /// perform the evaluation of all the specified parameters, including the
        /// successive difference parameters.</remarks>
        public double[] SuccessiveDifferences
        {
            get { return this.successiveDifferences; }
        }

        /// <summary>
        /// Gets or sets the collection of the computed parameters.
        /// </summary>
        public List<SequenceParameter> Parameters
        {
            get { return this.parameters; }
        }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        public string Unit
        {
            get { return this.unit; }
            set { this.unit = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Performs evaluation of the parameters currently contained in the parameter collection.
        /// </summary>
        public void EvaluateParameters()
        {
            if (parameters == null) return;
            // This reset makes the first successive-difference parameter rebuild the differences
            // from the current intervals instead of reusing a stale array.
            successiveDifferences = null;
            foreach (SequenceParameter parameter in parameters)
            {
                if (parameter is SuccessiveDifferenceParameter)
                {
                    // Only the first such parameter derives the differences; later ones reuse
                    // them. With fewer than two intervals the array stays null, each one retries,
                    // and each gets NaN.
                    if (successiveDifferences == null)
                    {
                        (parameter as SuccessiveDifferenceParameter).Evaluate(intervals, out successiveDifferences);
                    }
                    else
                    {
                        parameter.Evaluate(successiveDifferences);
                    }
                }
                else
                {
                    parameter.Evaluate(intervals);
                }
            }
        }

        /// <summary>
        /// Saves the current sequence and the parameters previously evaluated.
        /// </summary>
        /// <param name="path">The path to a file where the sequence will be saved.</param>
        /// <param name="separator">The separating string in the CSV file (usually a tabulator).</param>
        /// <param name="format">The output format.</param>
        public void SaveAsCsv(string path, string separator, string format)
        {
            // All checks run before the file is opened, so a failed check leaves any existing file
            // untouched. The writer overwrites rather than appends.
            if (peaks == null) throw new NullReferenceException("The array " +
                "containing the peaks is null.");
            if (intervals == null) throw new NullReferenceException("The array " +
                "containing the intervals is null.");
            if (peaks.Length < 2) throw new InvalidOperationException("Not " +
                "enough peaks.");
            if (intervals.Length < 1) throw new InvalidOperationException("" +
                "The array containing the intervals is empty.");
            string line = string.Format("[Settings]{0}Description{1}{2}{0}" +
                "[Intervals]{0}Peak location [{3}]{1}Interval [{3}]",
                Environment.NewLine, separator, description, unit);
            // With ToNext, each interval is listed against the peak that ends it. For peaks 0.0,
            // 0.8, 1.6 the rows are 0.8 and 1.6 rather than 0.0 and 0.8.
            int mappingOffset = (mapping == IntervalMapping.ToNext) ? 1 : 0;
            System.IO.StreamWriter writer = new System.IO.StreamWriter(path,
                false, Encoding.UTF8);
            try
            {
                writer.WriteLine(line);
                for (int index = 0; index < intervals.Length; index++)
                {
                    // index + 1 stays in range because intervals has exactly one element fewer
                    // than peaks.
                    line = string.Format("{0}{1}{2}", (peaks[index + mappingOffset]).ToString(format),
                        separator, (intervals[index]).ToString(format));
                    writer.WriteLine(line);
                }
                if (parameters != null)
                {
                    line = string.Format("[Parameters]");
                    writer.WriteLine(line);
                    foreach (SequenceParameter parameter in parameters)
                    {
                        // Writes each parameter's last evaluated value, which is NaN if
                        // EvaluateParameters has not run.
                        writer.WriteLine(parameter.ToCsvString(format, separator));
                    }
                }

            }
            finally
            {
                // Disposing in finally flushes and closes the file even when a write throws.
                if (writer != null) writer.Dispose();
            }
        }

        /// <summary>
        /// Generates the interval array from the current extrema.
        /// </summary>
        protected void GetIntervals()
        {
            if (peaks == null || peaks.Length < 2)
            {
                intervals = null;
                return;
            }
            // Peaks 0.0, 0.8, 1.7 give intervals 0.8 and 0.9.
            intervals = new double[peaks.Length - 1];
            for (int index = 0; index < intervals.Length; index++)
            {
                intervals[index] = peaks[index + 1] - peaks[index];
            }
        }

        /// <summary>
        /// Converts an array of peak indices to an array of time events.
        /// </summary>
        /// <param name="peakIndices">An array of select peak indices.</param>
        /// <param name="dt">The sampling period.</param>
        protected void GetPeaks(IList<int> peakIndices, double dt)
        {
            // A null input leaves peaks null, which GetIntervals then turns into null intervals.
            if (peakIndices == null) { peaks = null; return; }
            peaks = new double[peakIndices.Count];
            for (int index = 0; index < peaks.Length; index++)
                peaks[index] = peakIndices[index] * dt;
        }

        #endregion
    }
}
