using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoVex.Mathematics
{
    /// <summary>
    /// Static class for computing descriptive statistics and linear regressions.
    /// </summary>
    public static class Statistics
    {
        /// <summary>
        /// Determines whether the calculation methods should ignore NaN values.
        /// </summary>
        public static bool SkipNaN = true;

        // The number of valid values in the last available array on which
        // a standard statistic computation was performed.
        private static int notNaNCount;

        #region Methods

        /// <summary>
        /// Finds the minimum and maximum values in an array of doubles.
        /// </summary>
        /// <param name="list">The collection of values.</param>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        [Obsolete("Use DoubleListExtensions instead.")]
        public static void GetExtrema(IList<double> list, out double min,
            out double max)
        {
            // An empty list leaves min = double.MaxValue and max = double.MinValue. NaN entries
            // never update either, because comparisons with NaN are false, and SkipNaN is not
            // consulted.
            min = double.MaxValue;
            max = double.MinValue;
            double val;
            for (int index = 0; index < list.Count; index++)
            {
                val = list[index];
                if (val < min) min = val;
                if (val > max) max = val;
            }
        }

        /// <summary>
        /// Obtains the mean value of a list of doubles.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>Mean.</returns>
        [Obsolete("Use DoubleListExtensions instead.")]
        public static double GetMean(IList<double> list)
        {
            if (list == null)
                throw new NullReferenceException("Mean cannot be calculated: " +
                    "the list is a null reference.");
            if (list.Count <= 0) throw new InvalidOperationException("Mean " +
                "cannot be calculated: the list is empty.");
            int count = 0;
            double sum = 0;
            double temp;
            foreach (double element in list)
            {
                temp = element;
                // When SkipNaN is false, a single NaN turns the whole sum into NaN.
                if (!SkipNaN || !double.IsNaN(temp))
                {
                    sum += temp;
                    count++;
                }
            }
            // This static count is shared by all callers. GetSE reads it right after GetSD, so
            // nothing may run between those two steps.
            notNaNCount = count;
            // If every entry is NaN and skipped, the result is NaN, not an exception.
            if (count == 0) return double.NaN;
            return sum / count;
        }

        /// <summary>
        /// Returns the root mean square value of the Array.
        /// </summary>
        /// <param name="list">An Array interface.</param>
        /// <returns>RootMeanSquare value.</returns>
        [Obsolete("Use DoubleListExtensions instead.")]
        public static double GetRms(IList<double> list)
        {
            if (list == null)
                throw new NullReferenceException("Root mean square cannot be " +
                    "calculated: the list is a null reference.");
            if (list.Count <= 0) throw new InvalidOperationException("Root " +
                "mean square cannot be calculated: the list is empty.");
            double sum = 0;
            int count = 0;
            double temp;
            foreach (double element in list)
            {
                temp = element;
                if (!SkipNaN || !double.IsNaN(temp))
                {
                    sum += temp * temp;
                    count++;
                }
            }
            // Unlike GetMean and GetSD, this method leaves notNaNCount unchanged.
            if (count == 0) return double.NaN;
            return Math.Sqrt(sum / count);
        }

        /// <summary>
        /// Returns the standard deviation of an IList of doubles.
        /// </summary>
        /// <param name="list">An Array interface.</param>
        /// <param name="isSample">True: sample data. False: population data.</param>
        /// <returns>The standard deviation.</returns>
        [Obsolete("Use DoubleListExtensions instead.")]
        public static double GetSD(IList<double> list, bool isSample)
        {
            if (list == null)
                throw new NullReferenceException("Standard deviation cannot be " +
                    "calculated: the list is a null reference.");
            if (list.Count <= 0) throw new InvalidOperationException("Standard" +
                " deviation cannot be calculated: the list is empty.");
            // GetMean applies the same SkipNaN filter, so the mean and the deviations use the same
            // subset of values.
            double mean = GetMean(list);
            double sum = 0;
            int count = 0;
            double temp, difference;
            foreach (double element in list)
            {
                temp = element;
                if (!SkipNaN || !double.IsNaN(temp))
                {
                    difference = temp - mean;
                    sum += difference * difference;
                    count++;
                }
            }
            notNaNCount = count;
            // Example: [1, 3] has mean 2 and squared sum 2. The sample result is √(2/1) ≈ 1.414
            // and the population result is √(2/2) = 1. A single sample value gives ndf 0 and
            // returns NaN.
            int ndf = isSample ? count - 1 : count;
            if (ndf == 0) return double.NaN;
            return Math.Sqrt(sum / ndf);
        }

        /// <summary>
        /// Obtains the standard error of a list of doubles.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>Standard error.</returns>
        [Obsolete("Use DoubleListExtensions instead.")]
        public static double GetSE(IList<double> list)
        {
            if (list == null)
                throw new NullReferenceException("Cannot obtain standard error: " +
                    "the list is a null reference.");
            if (list.Count <= 0) throw new InvalidOperationException("Cannot " +
                "obtain standard error: the list is empty.");
            // GetSD must run first because it sets notNaNCount, which the next line reads.
            double sd = GetSD(list, true);
            int count = (SkipNaN) ? notNaNCount : list.Count;
            if (count == 0) return double.NaN;
            return sd / Math.Sqrt(count);
        }

        /// <summary>
        /// Performs a linear best fit according to the Least Mean Squares method.
        /// </summary>
        /// <param name="xValues">x values.</param>
        /// <param name="yValues">y values.</param>
        /// <returns></returns>
        public static LinearFitResults GetLinearFit(IList<double> xValues, 
            IList<double> yValues)
        {
            // SkipNaN is not consulted here, so any NaN spreads into every result. An empty input
            // gives 0/0 = NaN averages.
            if (xValues == null || yValues == null)
            throw new NullReferenceException("The fit cannot be performed: at " +
                "least one of the sequences is a null reference.");
            if (xValues.Count != yValues.Count)
                throw new InvalidOperationException("The fit cannot be performed:" +
                    " the numbers of points in the sequences differ.");

            double Sxy = 0;
            double Sx = 0;
            double Sy = 0;
            double Sxx = 0;
            double Syy = 0;
            double xAvg, yAvg, x, y;
            int count = xValues.Count;
            LinearFitResults fitResults = new LinearFitResults();

            for (int index = 0; index < count; index++)
            {
                Sx += xValues[index];
                Sy += yValues[index];
            }

            xAvg = Sx / count;
            yAvg = Sy / count;

            // Sx and Sy are reused. Because Σx = n·x̄, Σ(xy − x̄ȳ) equals Σ(x−x̄)(y−ȳ) and Σ(x² −
            // x̄²) equals Σ(x−x̄)², so the slope is covariance over variance.
            Sx = 0;
            Sy = 0;

            for (int index = 0; index < count; index++)
            {
                x = xValues[index];
                y = yValues[index];
                Sx += (x * y) - (xAvg * yAvg);
                Sy += (x * x) - (xAvg * xAvg);
                Sxy += (x - xAvg) * (y - yAvg);
                Sxx += (x - xAvg) * (x - xAvg);
                Syy += (y - yAvg) * (y - yAvg);
            }

            // Example: points (0,1), (1,3), (2,5) give Sx = 4 and Sy = 2, so slope 2, intercept 1
            // and RSquare 16/16 = 1. If all x are equal, Sy is 0 and the slope is infinite or NaN.
            fitResults.Slope = Sx / Sy;
            fitResults.RSquare = Sxy * Sxy / (Sxx * Syy);
            fitResults.Intercept = yAvg - (fitResults.Slope * xAvg);

            return fitResults;
        }

        #endregion
    }
}
