using System;
using System.Collections.Generic;
using System.Linq;
using RennoVex.Mathematics;

namespace RennoVex.Medical
{
    /// <summary>
    /// Base abstract class for parameters based on a derived sequence of successive differences.
    /// </summary>
    public abstract class SuccessiveDifferenceParameter : SequenceParameter
    {
        /// <summary>
        /// Evaluation of the parameter based directly on the sequence of intervals.
        /// </summary>
        /// <param name="intervals"></param>
        /// <returns></returns>
        public double Evaluate(IList<double> intervals, out double[] successiveDifferences)
        {
            // At least two intervals are needed for a single difference. Otherwise the result is
            // NaN and the output array is null.
            if (intervals == null || intervals.Count < 2)
            {
                successiveDifferences = null;
                value = double.NaN;
                return value;
            }
            successiveDifferences = new double[intervals.Count - 1];
            for (int index = 1; index < intervals.Count; index++)
            {
                // Each difference is the later interval minus the earlier one. Intervals 0.8, 0.9,
                // 0.85 give 0.1 and -0.05.
                successiveDifferences[index - 1] = intervals[index] - intervals[index - 1];
            }
            // Dispatches to the subclass's single-argument Evaluate, which sets value.
            return Evaluate(successiveDifferences);
        }
    }
}
