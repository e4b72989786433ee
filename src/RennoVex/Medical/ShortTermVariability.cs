using System;
using System.Collections.Generic;
using System.Linq;
using RennoVex.Mathematics;

namespace RennoVex.Medical
{
    /// <summary>
    /// Represents the short term variability.
    /// </summary>
    public class ShortTermVariability : SuccessiveDifferenceParameter
    {
        public ShortTermVariability(string unit)
        {
            this.unit = unit;
            name = "Short-term variability";
            value = double.NaN;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceParameter"/> class.
        /// </summary>
        public ShortTermVariability()
            : this("s")
        {
        }

        #region Parameter evaluation

        public override double Evaluate(IList<double> intervals)
        {
            // The divisor is √2·(Count + 1), not √2·Count. Example: [0.01, −0.03] gives
            // 0.04/(1.414·3) ≈ 0.00943. An empty list gives 0, not NaN.
            value = intervals.Sum(d => Math.Abs(d)) / (Math.Sqrt(2) * (intervals.Count + 1));
            return value;
        }

        #endregion
    }
}
