using System.Collections.Generic;
using RennoVex.Mathematics;

namespace RennoVex.Medical
{
    /// <summary>
    /// Abstract base class for parameters of sequences of intervals.
    /// </summary>
    public abstract class SequenceParameter
    {
        /// <summary>
        /// Each subclass constructor sets this to NaN, so Value reads NaN until Evaluate runs.
        /// </summary>
        protected double value;
        protected string name;
        protected string unit;

        /// <summary>
        /// Performs the evaluation of the parameter.
        /// </summary>
        /// <param name="intervals"></param>
        /// <returns></returns>
        public abstract double Evaluate(IList<double> intervals);

        /// <summary>
        /// Gets the last evaluated value of the parameter.
        /// </summary>
        public double Value
        {
            get { return value; }
        }

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets a collection of standard parameters.
        /// </summary>
        public static List<SequenceParameter> StandardParameters
        {
            get
            {
                // Each call creates a new list of new instances, so callers can alter it without
                // affecting one another. The order is kept: in IntervalSequence, the first
                // successive-difference entry derives the differences for those after it.
                return new List<SequenceParameter>(new SequenceParameter[] {
                    new IntervalMean(), new IntervalSD(), new IntervalRms(),
                    new SuccessiveDifferenceSD(),
                    new SuccessiveDifferenceRms(), new Pnn50(),
                    new ShortTermVariability(),
                    new LongTermVariability(), new Instability() });
            }
        }

        /// <summary>
        /// Gets the unit in which the parameter is evaluated.
        /// </summary>
        public string Unit
        {
            get { return unit; }
        }

        /// <summary>
        /// Returns a string that represents the current parameter, featuring name, value and unit.
        /// </summary>
        public string ToString(string format)
        {
            // The format string applies only to the value; name and unit are written as stored.
            return string.Format("{0}: {1} {2}", name, value.ToString(format), unit);
        }

        public string ToCsvString(string format, string separator)
        {
            // Produces "name [unit]", the separator, then the formatted value. IntervalMean with
            // value 0.8123, format "0.000" and a tab separator gives "Interval mean [s]", a tab,
            // then "0.812".
            return string.Format("{0} [{1}]{2}{3}", name, unit, separator, value.ToString(format));
        }
    }
    
    /// <summary>
    /// Represents the instability parameter, defined as the difference between the third and the first quartiles in the analyzed sequence of intervals.
    /// </summary>
    public class Instability : SequenceParameter
    {
        public Instability(string unit)
        {
            this.unit = unit;
            name = "Instability";
            value = double.NaN;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceParameter"/> class.
        /// </summary>
        public Instability() : this("s")
        {
        }

        #region Parameter evaluation

        /// <summary>
        /// Works on the raw intervals, not on successive differences.
        /// </summary>
        public override double Evaluate(IList<double> intervals)
        {
            // The upper quantile is evaluated before the lower one, and the result is their
            // difference.
            value = intervals.Quantile(0.75) - intervals.Quantile(0.25);
            return value;
        }

        #endregion
    }

    /// <summary>
    /// Represents the mean of a sequence of intervals.
    /// </summary>
    public class IntervalMean : SequenceParameter
    {
        public IntervalMean(string unit)
        {
            this.unit = unit;
            name = "Interval mean";
            value = double.NaN;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceParameter"/> class.
        /// </summary>
        public IntervalMean() : this("s")
        {
        }

        #region Parameter evaluation

        /// <summary>
        /// Stores and returns the same number, so Value matches the last return.
        /// </summary>
        public override double Evaluate(IList<double> intervals)
        {
            value = intervals.GetMean();
            return value;
        }

        #endregion
    }

    /// <summary>
    /// Represents the root mean square of a sequence of intervals.
    /// </summary>
    public class IntervalRms : SequenceParameter
    {
        public IntervalRms(string unit)
        {
            this.unit = unit;
            name = "Interval root mean square";
            value = double.NaN;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceParameter"/> class.
        /// </summary>
        public IntervalRms() : this("s")
        {
        }

        #region Parameter evaluation

        public override double Evaluate(IList<double> intervals)
        {
            value = intervals.GetRms();
            return value;
        }

        #endregion
    }

    /// <summary>
    /// Represents the standard deviation of a sequence of intervals.
    /// </summary>
    public class IntervalSD : SequenceParameter
    {
        public IntervalSD(string unit)
        {
            this.unit = unit;
            name = "Interval standard deviation";
            value = double.NaN;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceParameter"/> class.
        /// </summary>
        public IntervalSD() : this("s")
        {
        }

        #region Parameter evaluation

        public override double Evaluate(IList<double> intervals)
        {
            value = intervals.GetSD(true);
            return value;
        }

        #endregion
    }
}
