using System.Collections.Generic;

namespace RennoVex.Medical
{
    /// <summary>
    /// Represents the percentage of successive differences which are longer than 50 ms
    /// in the analyzed interval sequence.
    /// </summary>
    public class Pnn50 : SuccessiveDifferenceParameter
    {
        /// <summary>
        /// Only the exact string "ms" selects milliseconds; any other value, "s" included, is
        /// treated as seconds.
        /// </summary>
        protected string intervalUnit;

        /// <summary>
        /// Initializes a new instance of the <see cref="Pnn50"/> class for intervals in the given unit (s or ms).
        /// </summary>
        public Pnn50(string intervalUnit)
            : base()
        {
            this.intervalUnit = intervalUnit;
            unit = "%";
            name = "PNN50 (percentage of successive differences longer than 50 ms)";
            value = double.NaN;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pnn50"/> class for intervals in seconds.
        /// </summary>
        public Pnn50()
            : this("s")
        {
        }

        #region Parameter evaluation

        public override double Evaluate(IList<double> intervals)
        {
            // The 50 ms limit is 50 in "ms" and 0.05 in seconds. Abs lets differences of either
            // sign count.
            double thr = (intervalUnit == "ms") ? 50 : 0.05;
            double sum = 0;
            for (int index = 0; index < intervals.Count; index++)
            {
                if (System.Math.Abs(intervals[index]) > thr) sum++;
            }
            // Example: [0.02, −0.06, 0.07, 0.01] in seconds gives 2/4·100 = 50. An empty list
            // gives 0/0 = NaN.
            value = sum / intervals.Count * 100;
            return value;
        }

        #endregion
    }
}
