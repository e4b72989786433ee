using System.Collections.Generic;
using RennoVex.Mathematics;

namespace RennoVex.Medical
{
    /// <summary>
    /// Represents the standard deviation of successive differences in the analyzed interval sequence.
    /// </summary>
    public class SuccessiveDifferenceSD : SuccessiveDifferenceParameter
    {
        public SuccessiveDifferenceSD(string unit)
        {
            this.unit = unit;
            name = "Successive difference standard deviation";
            value = double.NaN;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceParameter"/> class.
        /// </summary>
        public SuccessiveDifferenceSD()
            : this("s")
        {
        }

        #region Parameter evaluation

        /// <summary>
        /// The input is expected to be the successive differences, as supplied by the base overload
        /// or IntervalSequence. The result is their standard deviation.
        /// </summary>
        public override double Evaluate(IList<double> intervals)
        {
            value = intervals.GetSD(true);
            return value;
        }

        #endregion
    }
}
