using System.Collections.Generic;
using RennoVex.Mathematics;

namespace RennoVex.Medical
{
    /// <summary>
    /// Represents the mean of successive differences in the analyzed interval sequence.
    /// </summary>
    public class SuccessiveDifferenceMean : SuccessiveDifferenceParameter
    {
        public SuccessiveDifferenceMean(string unit)
        {
            this.unit = unit;
            name = "Successive difference mean";
            value = double.NaN;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceParameter"/> class.
        /// </summary>
        public SuccessiveDifferenceMean()
            : this("s")
        {
        }

        #region Parameter evaluation

        /// <summary>
        /// When called through IntervalSequence or the two-argument overload, the input is already
        /// the successive differences. Passed raw intervals directly, it gives the interval mean.
        /// This type is not among the standard parameters.
        /// </summary>
        public override double Evaluate(IList<double> intervals)
        {
            value = intervals.GetMean();
            return value;
        }

        #endregion
    }
}
