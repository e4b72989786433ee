using System.Collections.Generic;
using RennoVex.Mathematics;

namespace RennoVex.Medical
{
    /// <summary>
    /// Represents the root mean square of successive differences in the analyzed interval sequence.
    /// </summary>
    public class SuccessiveDifferenceRms : SuccessiveDifferenceParameter
    {
        public SuccessiveDifferenceRms(string unit)
        {
            this.unit = unit;
            name = "Successive difference root mean square";
            value = double.NaN;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceParameter"/> class.
        /// </summary>
        public SuccessiveDifferenceRms()
            : this("s")
        {
        }

        #region Parameter evaluation

        /// <summary>
        /// The input is expected to be the successive differences, as supplied by the base overload
        /// or IntervalSequence. This returns their root mean square.
        /// </summary>
        public override double Evaluate(IList<double> intervals)
        {
            value = intervals.GetRms();
            return value;
        }

        #endregion
    }
}
