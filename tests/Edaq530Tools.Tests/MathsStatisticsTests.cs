/*
 * Checks the statistics helpers on small samples whose results can be worked out by hand. The
 * areas covered are linear fits, list extensions, accumulators, phase timing, data points,
 * intervals, histograms, heart-interval parameters and random generators. Each test builds its
 * input inline and compares it with the worked value in its comment, usually to 9 or 12 decimals.
 * The class shares the "Maths" collection with the other maths tests, so none of them runs
 * alongside it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml;
using RennoVex;
using RennoVex.Diagnostics;
using RennoVex.Mathematics;
using RennoVex.Mathematics.Arithmetics;
using RennoVex.Medical;
using RennoVex.SignalAnalysis;
using RennoVex.Stochastic;
using Xunit;

namespace Edaq530Tools.Tests
{
    // One collection: DoubleListExtensions keeps its NaN count and FFTW its planner in statics.
    [Collection("Maths")]
    public class MathsStatisticsTests
    {
        // Sxx = 5, Sxy = 11, Syy = 26: slope 11/5, intercept 4 - 2.2*1.5, R^2 = 121/130.
        [Fact]
        public void LinearFitGivesSlopeInterceptAndRSquare()
        {
            var fit = Statistics.GetLinearFit(new double[] { 0, 1, 2, 3 }, new double[] { 1, 3, 4, 8 });
            Assert.Equal(2.2, fit.Slope, 12);
            Assert.Equal(0.7, fit.Intercept, 12);
            // R^2 is Sxy^2 / (Sxx * Syy) = 121 / (5 * 26).
            Assert.Equal(121.0 / 130.0, fit.RSquare, 12);
        }

        // {2,4,4,4,5,5,7,9}: mean 5, squares 232, deviations 32.
        [Fact]
        public void DoubleListStatisticsOfAKnownSample()
        {
            double[] list = { 2, 4, 4, 4, 5, 5, 7, 9 };
            double min, max;
            // The extrema come back through the two out parameters in one pass.
            list.GetExtrema(out min, out max);
            Assert.Equal(new[] { 2.0, 9.0 }, new[] { min, max });
            Assert.Equal(5, list.GetMean());
            // With false the SD divides by n, giving sqrt(32/8) = 2; with true it divides by n - 1
            // = 7.
            Assert.Equal(2, list.GetSD(false), 12);
            Assert.Equal(Math.Sqrt(32.0 / 7.0), list.GetSD(true), 12);
            // The standard error is the sample SD divided by sqrt(8).
            Assert.Equal(Math.Sqrt(32.0 / 7.0 / 8.0), list.GetSE(), 12);
            // The RMS is sqrt(232/8) = sqrt(29).
            Assert.Equal(Math.Sqrt(29), list.GetRms(), 12);
            // The 0.5 quantile lies between the fourth and fifth sorted values, 4 and 5, so it is
            // 4.5; the 0.25 quantile is expected to be 4.
            Assert.Equal(4.5, list.Quantile(0.5));
            Assert.Equal(4, list.Quantile(0.25));
            // Decimate(2) keeps every second value, starting with the first.
            Assert.Equal(new double[] { 2, 4, 5, 7 }, list.Decimate(2));
            // Add and Subtract pair the values by index and stop at the shorter list: 2+1 and 4+4,
            // then 2-1 and 4-4.
            Assert.Equal(new double[] { 3, 8 }, list.Add(new double[] { 1, 4 }));
            Assert.Equal(new double[] { 1, 0 }, list.Subtract(new double[] { 1, 4 }));
            // The NaN is left out, so the mean of 1 and 3 is 2.
            Assert.Equal(2, new[] { 1, double.NaN, 3 }.GetMean());
        }

        // A constant list or signal lies at its minimum: it normalises to zeros.
        [Fact]
        public void NormalisingAConstantGivesZeros()
        {
            Assert.Equal(new double[] { 0, 0, 0 }, new double[] { 2, 2, 2 }.Normalise());
#pragma warning disable 618
            // Warning 618 is the obsolete-member warning; the older Signal type is still checked
            // next to ScaledSignal.
            Assert.Equal(new double[] { 0, 0 }, Signal.Normalise(new Signal(new ScaleByIncrement(2, 1.0), new double[] { 3, 3 })).YValues);
#pragma warning restore 618
            Assert.Equal(new double[] { 0, 0 }, ScaledSignal.Normalise(new ScaledSignal(new ScaleByIncrement(2, 1.0), new double[] { 3, 3 })).ToArray());
        }

        [Fact]
        public void StatisticsOfAnEmptyListOrAQuantileOutsideZeroToOneThrow()
        {
            // An empty list has no mean and no SD, and the fit refuses x and y lists of unequal
            // length.
            Assert.Throws<InvalidOperationException>(() => new double[0].GetMean());
            Assert.Throws<InvalidOperationException>(() => new double[0].GetSD(true));
            // A quantile of 1 is already refused, so the accepted range excludes its upper end.
            Assert.Throws<ArgumentException>(() => new double[] { 1, 2 }.Quantile(1));
            Assert.Throws<InvalidOperationException>(() => Statistics.GetLinearFit(new double[] { 1 }, new double[] { 1, 2 }));
        }

        // Doubles as above; complex {1+i, 3-i}: mean 2, |z - mean|^2 = 2 + 2, SD = sqrt(4/1).
        [Fact]
        public void AccumulatorsGiveMeanStandardDeviationAndError()
        {
            var doubles = new Accumulator<double>();
            foreach (double d in new double[] { 2, 4, 4, 4, 5, 5, 7, 9 })
                doubles.Add(d);
            Assert.Equal(5, doubles.Mean.Value);
            // This must give the same standard error as GetSE on the same eight values.
            Assert.Equal(Math.Sqrt(32.0 / 7.0 / 8.0), doubles.StandardError, 12);

            var complexes = new Accumulator<Complex>();
            complexes.Add(new Complex(1, 1));
            complexes.Add(new Complex(3, -1));
            // The mean of (1+i) and (3-i) is (4+0i)/2.
            Assert.Equal(2, complexes.Mean.Value.Real);
            Assert.Equal(0, complexes.Mean.Value.Imaginary);
            // For complexes each deviation counts by its squared modulus: |(1+i) - 2|^2 = 2 and
            // |(3-i) - 2|^2 = 2.
            Assert.Equal(2, complexes.StandardDeviation, 12);
        }

        // The integer mean is truncated (99999), yet the SD of {99999, 100000} is sqrt(0.5);
        // the squares exceed int.MaxValue, and 4e9 squared exceeds long.MaxValue.
        [Fact]
        public void IntegerAccumulatorsGiveTheStandardDeviationOfTheirValues()
        {
            var ints = new Accumulator<int>();
            ints.Add(99999);
            ints.Add(100000);
            // The deviations from the exact mean 99999.5 are 0.5 each, so (0.25 + 0.25) / (n - 1 =
            // 1) gives an SD of sqrt(0.5).
            Assert.Equal(Math.Sqrt(0.5), ints.StandardDeviation, 9);

            var longs = new Accumulator<long>();
            longs.Add(0);
            longs.Add(4000000000);
            // The mean is 2e9 and the deviations are ±2e9, with squares of 4e18 each; 8e18 / 1
            // gives an SD of 2e9 * sqrt(2) = 4e9 / sqrt(2), checked to 3 decimals.
            Assert.Equal(4e9 / Math.Sqrt(2), longs.StandardDeviation, 3);
        }

        // The phases' shares of a cycle add up to 100 %.
        [Fact]
        public void ExecutionCycleTimesItsPhases()
        {
            var cycle = new ExecutionCycle();
            cycle.Start("a");
            Thread.Sleep(20);
            // Starting phase b ends phase a, so a covers about the first 20 ms and b the last 10
            // ms.
            cycle.StartPhase("b");
            Thread.Sleep(10);
            cycle.Stop();

            Assert.Equal(100, cycle["a"].Share.Value + cycle["b"].Share.Value, 9);
            // Phase a slept 20 ms, and the 19 ms bound leaves room for timer rounding.
            Assert.True(DurationConverter.ConvertDuration(cycle["a"].Duration.Value, "ms") >= 19);
            // Stopwatch.Frequency ticks make one second, so the duration is given in Stopwatch
            // ticks and converts to 1000 ms.
            Assert.Equal(1000, DurationConverter.ConvertDuration(Stopwatch.Frequency, "ms"), 9);
            // The text report counts the cycles run so far, which is one here.
            Assert.Contains("on the basis of 1 observations", cycle.ToString());

            // A second cycle without "b": "b" takes no share of it.
            cycle.Start("a");
            cycle.Stop();
            Assert.Null(cycle["b"].Share);
            // The statistics of b's share still hold only its one observation from the first
            // cycle.
            Assert.Equal(1, cycle["b"].ShareStatistics.Count);
            Assert.Equal(100, cycle["a"].Share.Value, 9);
        }

        // {1, 3, 5}: mean 3, sample SD 2, standard error 2/sqrt(3).
        [Fact]
        public void DataPointAccumulatesMeanAndStandardError()
        {
            // The constructor counts y = 1 as the first value at x = 0.5.
            var point = new DataPoint(0.5, 1);
            point.Accumulate(3);
            // A Point is taken in when its x matches the data point's x.
            point.Accumulate(new Point<double>(0.5, 5));
            Assert.Equal(3, point.Y, 12);
            Assert.Equal(2 / Math.Sqrt(3), point.Error, 12);
            Assert.Equal(3, point.DataCount);
            // A point at another x is refused, and Assert.Throws requires the exception type to be
            // exactly Exception.
            Assert.Throws<Exception>(() => point.Accumulate(new Point<double>(1, 5)));
        }

        [Fact]
        public void PointsAndMappingsAreEqualByValueAndType()
        {
            Assert.True(new Point<double>(1, 2) == new Point<double>(1, 2));
            // A DataPoint with the same coordinates is not equal to a Point, so equality compares
            // the type as well as the values.
            Assert.False(new Point<double>(1, 2) == new DataPoint(1, 2));
            Assert.True(new Mapping<int, double>(1, 2) == new Mapping<int, double>(1, 2));
            Assert.True(new Mapping<int, double>(1, 2) != new Mapping<int, double>(1, 3));
        }

        /// <summary>
        /// Each end, 1 and 2, counts only when its flag is set; 3 lies outside whatever the flags
        /// are.
        /// </summary>
        [Theory]
        [InlineData(1.0, true, true, true)]
        [InlineData(1.0, false, true, false)]
        [InlineData(2.0, true, true, true)]
        [InlineData(2.0, true, false, false)]
        [InlineData(3.0, true, true, false)]
        public void IntervalIncludesItsEndsOnlyWhenClosed(double value, bool includeMinimum, bool includeMaximum, bool expected)
        {
            Assert.Equal(expected, new Interval(1, 2, includeMinimum, includeMaximum).Includes(value));
        }

        [Fact]
        public void IntervalFormatsAndRoundTripsThroughXml()
        {
            var interval = new Interval(1, 2, true, false) { Name = "span", Unit = "V" };
            // With the "(,3" format the closed minimum gets a square bracket and the open maximum
            // a round one, and each end carries the unit.
            Assert.Equal("[1 V, 2 V)", interval.ToString("(,3"));
            // The default format joins the ends with a dash and writes the unit once.
            Assert.Equal("1—2 V", interval.ToString());

            var copy = new Interval();
            // ToXml writes into the given document, FromXml fills an empty Interval from it, and
            // Equals compares the two by value.
            copy.FromXml(interval.ToXml(new XmlDocument()));
            Assert.True(interval.Equals(copy));
        }

        // {0,2,3,4,4,4,4,7}: SD = sqrt(28/7) = 2, bin width 3.5*2/8^(1/3) = 3.5:
        // [0, 3.5) holds 0, 2, 3; the last bin [3.5, 7] holds 4, 4, 4, 4 and the maximum 7.
        [Fact]
        public void HistogramCountsEveryValueUpToTheMaximum()
        {
            var histogram = new Histogram();
            histogram.Add(new double[] { 0, 2, 3, 4, 4, 4, 4, 7 });
            // False asks for raw counts; true asks for densities, as the next test shows.
            var bins = histogram.GetFrequencies(false);
            // Each bin's X is its lower edge.
            Assert.Equal(new[] { 0, 3.5 }, bins.Select(p => p.X));
            Assert.Equal(new double[] { 3, 5 }, bins.Select(p => p.Y));
        }

        // Later data below and above extend the bins by 3.5 each way.
        [Fact]
        public void HistogramExtendsDownAndUpForLaterData()
        {
            var histogram = new Histogram();
            histogram.Add(new double[] { 0, 2, 3, 4, 4, 4, 4, 7 });
            // The value -1 adds the bin [-3.5, 0) and 8 adds [7, 10.5); the existing width of 3.5
            // is kept.
            histogram.Add(new double[] { -1, 8 });
            var bins = histogram.GetFrequencies(false);
            Assert.Equal(new[] { -3.5, 0, 3.5, 7 }, bins.Select(p => p.X));
            Assert.Equal(new double[] { 1, 3, 5, 1 }, bins.Select(p => p.Y));
            // The density divides the count 5 by all 10 values times the width 3.5.
            Assert.Equal(5 / (10 * 3.5), histogram.GetFrequencies(true)[2].Y, 12);
        }

        // Peaks every 10 ms at 0, 80, 170, 258, 338, 419: intervals 0.80, 0.90, 0.88, 0.80, 0.81 s;
        // successive differences +0.10, -0.02, -0.08, +0.01 s. |d| > 50 ms twice in 4: pNN50 = 50 %.
        // STV = sum |d| / (sqrt(2) * 5 intervals) = 0.21 / (5 sqrt 2); RMSSD = sqrt(0.0169 / 4) = 0.065.
        [Fact]
        public void IntervalSequenceGivesPnn50AndShortTermVariability()
        {
            // The peaks are given as sample indices, and 0.01 is the time of one sample, so index
            // 80 is 0.80 s.
            var sequence = new IntervalSequence(new[] { 0, 80, 170, 258, 338, 419 }, 0.01);
            sequence.EvaluateParameters();
            // Six peaks give five intervals and four successive differences.
            Assert.Equal(4, sequence.SuccessiveDifferences.Length);
            Assert.Equal(50, sequence.Parameters.OfType<Pnn50>().Single().Value, 9);
            Assert.Equal(0.21 / (5 * Math.Sqrt(2)), sequence.Parameters.OfType<ShortTermVariability>().Single().Value, 9);
            // The squares are 0.01 + 0.0004 + 0.0064 + 0.0001 = 0.0169.
            Assert.Equal(0.065, sequence.Parameters.OfType<SuccessiveDifferenceRms>().Single().Value, 9);
            // The same differences in milliseconds.
            Assert.Equal(50, new Pnn50("ms").Evaluate(new double[] { 100, -20, -80, 10 }), 9);
        }

        // Exponent 2 on [1, 10]: c = 1/0.9, expected value c ln 10; the minimum found is 1, the maximum 10.
        [Fact]
        public void PowerLawMinimumAndMaximumFollowFromTheExpectedValue()
        {
            // The constant c makes x^-2 a density on [1, 10]: its integral there is 1 - 1/10 =
            // 0.9.
            double expected = Math.Log(10) / 0.9;
            Assert.Equal(expected, new PowerLawRandomGenerator(2, 1, 10).ExpectedValue, 12);
            // GetMinimum solves the expected value for the lower end, given the exponent, the
            // upper end and the mean; GetMaximum does the same for the upper end. Both are checked
            // to 3 decimals.
            Assert.Equal(1, PowerLawRandomGenerator.GetMinimum(2, 10, expected), 3);
            Assert.Equal(10, PowerLawRandomGenerator.GetMaximum(2, 1, expected), 3);
        }

        // The means of 100000 draws lie within 4 standard errors of 1/lambda and of the power law's expected value.
        [Fact]
        public void RandomGeneratorsDrawWithTheirExpectedValue()
        {
            var exponential = new ExponentialRandomGenerator(2, 1);
            // A rate of 2 gives a mean of 1/2; precision 2 compares the values after rounding them
            // to two decimals.
            Assert.Equal(0.5, exponential.GenerateSequence(100000).GetMean(), 2);
            var powerLaw = new PowerLawRandomGenerator(2, 1, 10, 1);
            // The bound of ±0.03 is the four standard errors named above.
            Assert.InRange(powerLaw.GenerateSequence(100000).GetMean() - powerLaw.ExpectedValue, -0.03, 0.03);
        }

        [Fact]
        public void RandomGeneratorsRefuseInvalidParameters()
        {
            // A rate of 0, an exponent of 0 and a minimum above the maximum are each refused.
            Assert.Throws<ArgumentException>(() => new ExponentialRandomGenerator(0));
            Assert.Throws<ArgumentException>(() => new PowerLawRandomGenerator(0, 1, 10));
            Assert.Throws<ArgumentException>(() => new PowerLawRandomGenerator(2, 10, 1));
        }
    }
}
