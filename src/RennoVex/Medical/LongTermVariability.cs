/*
 * Scores how far each pair of neighbouring intervals strays from twice the mean, sums the absolute
 * deviations and scales the sum; the result is stored in the inherited value field and returned.
 */
using System;
using System.Collections.Generic;
using RennoVex.Mathematics;

namespace RennoVex.Medical
{
    /// <summary>
    /// Represents the long-term variability.
    /// </summary>
    public class LongTermVariability : SequenceParameter
    {
        public LongTermVariability(string unit)
        {
            this.unit = unit;
            name = "Long-term variability";
            value = double.NaN;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceParameter"/> class.
        /// </summary>
        public LongTermVariability()
            : this("s")
        {
        }

        public override double Evaluate(IList<double> intervals)
        {
            int length = intervals.Count;
            double sum = 0;
            double avg = intervals.GetMean();
            for (int index = 1; index < length; index++)
            {
                sum += Math.Abs(intervals[index] + intervals[index - 1] - 2 * avg);
            }
            // The divisor is sqrt(2) times the interval count, not the pair count; intervals 1, 2,
            // 3 (mean 2) give deviations 1 and 1, so 2 / (1.414 * 3) ≈ 0.471.
            value = sum / (Math.Sqrt(2) * length);
            return value;
        }
    }
}
