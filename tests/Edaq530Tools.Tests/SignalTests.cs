/*
 * Each test checks library results against values worked out by hand in its comment. Scales,
 * ScaledSignal, the older Signal and UnevenSignal types, MovingAverage and PeakDetector are
 * covered. Several results are first sent through ThroughXml, so the values checked are the ones
 * read back from XML.
 */
using System;
using System.Linq;
using System.Xml;
using RennoVex;
using RennoVex.SignalAnalysis;
using Xunit;

namespace Edaq530Tools.Tests
{
    public class SignalTests
    {
        /// <summary>
        /// Writes the original into a fresh XmlDocument and reads that element into the given copy.
        /// The copy is returned so an assertion can use it directly; tests give the copy different
        /// values first, so a match shows FromXml replaced them.
        /// </summary>
        static T ThroughXml<T>(IXmlConvertible original, T copy) where T : IXmlConvertible
        {
            copy.FromXml(original.ToXml(new XmlDocument()));
            return copy;
        }

        // 0..1 in 5 steps of 0.25; 1..100 in 3 logarithmic steps of x10; 2 + 0.5 k.
        [Fact]
        public void ScalesGiveLinearAndLogarithmicValuesAndKeepThemThroughXml()
        {
            var log = new ScaleByBounds(3, 1, 100, true) { Name = "f", Unit = "Hz" };
            // Five points spanning 0 to 1 inclusive give a step of (1 − 0)/(5 − 1) = 0.25.
            Assert.Equal(new[] { 0, 0.25, 0.5, 0.75, 1 }, new ScaleByBounds(5, 0, 1).Values);
            // Three logarithmic points from 1 to 100 have a ratio of (100/1)^(1/2) = 10. Rounding
            // removes floating error from the powers.
            Assert.Equal(new[] { 1.0, 10, 100 }, log.Values.Select(v => Math.Round(v, 9)));
            var used = new ScaleByIncrement(2, 1);
            Assert.Equal(new[] { 0.0, 1 }, used.Values);
            // The third argument starts the scale at 2, so three steps of 0.5 give 2, 2.5, 3 in
            // place of the copy's 0, 1.
            Assert.Equal(new[] { 2, 2.5, 3 }, ThroughXml(new ScaleByIncrement(3, 0.5, 2), used).Values);
            var copy = new ScaleByBounds(2, 0, 1);
            Assert.Equal(new[] { 0.0, 1 }, copy.Values);
            ThroughXml(log, copy);
            Assert.Equal(log.Values, copy.Values);
            // The logarithmic flag comes back from XML along with the name and unit; bool.ToString
            // writes it as "True".
            Assert.Equal("f Hz True", copy.Name + " " + copy.Unit + " " + copy.IsLogarithmic);
            // Clone keeps name and unit for both scale kinds, by bounds and by increment.
            var clone = log.Clone();
            Assert.Equal("f Hz", clone.Name + " " + clone.Unit);
            clone = new ScaleByIncrement(3, 0.5) { Name = "t", Unit = "s" }.Clone();
            Assert.Equal("t s", clone.Name + " " + clone.Unit);
        }

        [Fact]
        public void ScaleFromXmlRejectsOtherElementsAndUnreadableValues()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Scale><Count>x</Count><StartValue>0</StartValue></Scale>");
            var scale = new ScaleByIncrement(4, 1);
            // An element not named Scale throws ArgumentException.
            Assert.Throws<ArgumentException>(() => scale.FromXml(doc.CreateElement("Signal")));
            // The Count text "x" cannot be read, and after this call the scale has a count of 0
            // and a NaN start value.
            scale.FromXml(doc.DocumentElement);
            Assert.Equal(0, scale.Count);
            Assert.True(double.IsNaN(scale.StartValue));
        }

        // a = 1 3 5, b = 3 1 7 (b is also 1 2 4): mean of a and b = 2 2 6; (a - 1) / 4 = 0 0.5 1.
        [Fact]
        public void ScaledSignalComputesAndKeepsItsValuesThroughXml()
        {
            var scale = new ScaleByIncrement(3, 0.5);
            var a = new ScaledSignal(scale, new double[] { 1, 3, 5 });
            // Element by element: (1 + 3)/2 = 2, (3 + 1)/2 = 2, (5 + 7)/2 = 6.
            Assert.Equal(new double[] { 2, 2, 6 }, ScaledSignal.Average(new[] { a, new ScaledSignal(scale, new double[] { 3, 1, 7 }) }).ToArray());
            Assert.Equal(new[] { 0, 0.5, 1 }, ScaledSignal.Normalise(a).ToArray());
            // The mean of 1, 3, 5 is 3. The cast is needed because SubtractMean's declared return
            // type is not ScaledSignal.
            Assert.Equal(new double[] { -2, 0, 2 }, ((ScaledSignal) a.SubtractMean()).ToArray());
            // A number minus a signal works element by element: 2 − 1, 2 − 3, 2 − 5.
            Assert.Equal(new double[] { 1, -1, -3 }, (2 - a).ToArray());
            // 4/1, 4/2, 4/4.
            Assert.Equal(new double[] { 4, 2, 1 }, (4 / new ScaledSignal(scale, new double[] { 1, 2, 4 })).ToArray());
            var copy = ThroughXml(a, new ScaledSignal());
            Assert.Equal(a.ToArray(), copy.ToArray());
            // The X values 0, 0.5, 1 come back from the scale that is read from XML.
            Assert.Equal(new[] { 0, 0.5, 1 }, copy.X);
            // Averaging an empty list throws rather than returning an empty signal.
            Assert.Throws<InvalidOperationException>(() => ScaledSignal.Average(new ScaledSignal[0]));
        }

        [Fact]
        public void ScaledSignalIsWritableAndTakesValuesAfterClear()
        {
            var s = new ScaledSignal(new ScaleByIncrement(2, 1.0), new double[] { 5, 6 });
            Assert.False(s.IsReadOnly);
            s.Clear();
            s.Add(7);
            Assert.Equal(new[] { 7.0 }, s.ToArray());
            // After Clear and one Add, X holds a single point starting at 0.
            Assert.Equal(new[] { 0.0 }, s.X);
        }

        // Values from sequences that are not counted collections; a signal made without a scale takes values.
        [Fact]
        public void ScaledSignalTakesSequencesAndValuesWithoutAGivenScale()
        {
            var s = new ScaledSignal(new ScaleByIncrement(1, 0.5), new double[] { 1 });
            // Select results are passed, not arrays, so these calls take plain sequences. Range(2,
            // 2) yields 2 and 3; the insert puts 0 at the front.
            s.AddRange(Enumerable.Range(2, 2).Select(i => (double) i));
            s.InsertRange(0, Enumerable.Range(0, 1).Select(i => (double) i));
            Assert.Equal(new double[] { 0, 1, 2, 3 }, s.ToArray());
            // X grows with the values, keeping the 0.5 step over all four points.
            Assert.Equal(new[] { 0, 0.5, 1, 1.5 }, s.X);
            // With no scale given, X still starts at 0 once a value is added.
            var unscaled = new ScaledSignal();
            unscaled.Add(4);
            Assert.Equal(new[] { 4.0 }, unscaled.ToArray());
            Assert.Equal(new[] { 0.0 }, unscaled.X);
        }

#pragma warning disable 618
        // Signal: mean of 1 3 5 and 3 1 7 = 2 2 6, normalised 0 0 1. UnevenSignal: 1/y and y - mean(y).
        [Fact]
        public void SignalAndUnevenSignalCompute()
        {
            // Warning 618 is turned off around this test because it uses members marked obsolete.
            var scale = new ScaleByIncrement(3, 1.0);
            var average = Signal.Average(new[] { new Signal(scale, new double[] { 1, 3, 5 }), new Signal(scale, new double[] { 3, 1, 7 }) });
            Assert.Equal(new double[] { 2, 2, 6 }, average.YValues);
            // Normalising 2, 2, 6 with min 2 and max 6 gives (y − 2)/4.
            Assert.Equal(new double[] { 0, 0, 1 }, Signal.Normalise(ThroughXml(average, new Signal())).YValues);
            var uneven = new UnevenSignal(new double[] { 0, 1, 3 }, new double[] { 1, 2, 4 });
            Assert.Equal(new[] { 1, 0.5, 0.25 }, uneven.Reciprocal().Y);
            Assert.Equal(new[] { 0, 1, 3.0 }, uneven.SubtractMean().X);
            // The mean of 1, 2, 4 is 7/3, so y − mean is −4/3, −1/3, 5/3. Tripling and rounding
            // makes the comparison exact.
            Assert.Equal(new double[] { -4, -1, 5 }, uneven.SubtractMean().Y.Select(y => Math.Round(3 * y, 9)));
        }
#pragma warning restore 618

        // half-width 1 sample, so 0 0 3 0 0 -> means of 0 0 | 0 0 3 | 0 3 0 | 3 0 0 | 0 0 = 0 1 1 1 0.
        [Fact]
        public void MovingAverageSmoothsScaledAndUnevenSignals()
        {
            var y = new double[] { 0, 0, 3, 0, 0 };
            var average = new MovingAverage(1.0);
            Assert.Equal(new double[] { 0, 1, 1, 1, 0 }, average.Transform(new ScaledSignal(new ScaleByIncrement(5, 1.0), y)).ToArray());
            // These are the same Y values as for the evenly spaced signal, even though X jumps
            // from 2 to 4. The point at x = 4 still averages in the 3 at x = 2, so the window
            // counts samples, not X distance.
            var uneven = average.Transform(new UnevenSignal(new double[] { 0, 1, 2, 4, 5 }, y));
            Assert.Equal(new double[] { 0, 1, 2, 4, 5 }, uneven.X);
            Assert.Equal(new double[] { 0, 1, 1, 1, 0 }, uneven.Y);
        }

        // sin(2 pi 0.4 t) over 10 s has 4 maxima (t = 0.625, 3.125, 5.625, 8.125 s), 2.5 s apart.
        [Fact]
        public void PeakDetectorFindsTheFourPeaksOfASine()
        {
            // 1000 samples 0.01 s apart cover 10 s, four periods of the 0.4 Hz sine.
            var scale = new ScaleByIncrement(1000, 0.01);
            var sine = new ScaledSignal(scale, scale.Values.Select(t => Math.Sin(2 * Math.PI * 0.4 * t)).ToArray());
            var detector = new PeakDetector();
            var peaks = detector.Transform(sine);
            Assert.Equal(4, peaks.Count);
            Assert.All(Enumerable.Range(1, 3), k => Assert.Equal(2.5, peaks.X[k] - peaks.X[k - 1], 9));
            // The two-argument FindPeaks gives the same peaks as the three-argument one given 20.
            Assert.Equal(detector.FindPeaks(sine, 0.01), detector.FindPeaks(sine, 0.01, 20));
        }

        // sin(2 pi 0.1 t) sampled at 5 Hz for 100 s: 10 peaks, 10 s apart. sin(2 pi 2 t) for 1.5 s: the last
        // second is not searched (half the 2 s window), so one peak, by the first maximum (t = 0.125 s).
        [Fact]
        public void PeakDetectorTakesSlowlySampledAndShortSignals()
        {
            // 500 samples 0.2 s apart cover 100 s, ten periods of 10 s.
            var scale = new ScaleByIncrement(500, 0.2);
            var peaks = new PeakDetector().Transform(new ScaledSignal(scale, scale.Values.Select(t => Math.Sin(2 * Math.PI * 0.1 * t)).ToArray()));
            Assert.Equal(10, peaks.Count);
            Assert.All(Enumerable.Range(1, 9), k => Assert.Equal(10, peaks.X[k] - peaks.X[k - 1], 9));
            scale = new ScaleByIncrement(150, 0.01);
            peaks = new PeakDetector().Transform(new ScaledSignal(scale, scale.Values.Select(t => Math.Sin(2 * Math.PI * 2 * t)).ToArray()));
            // Assert.Single fails on any count but one. Precision 1 allows the peak time to differ
            // from 0.125 by up to 0.05.
            Assert.Equal(0.125, Assert.Single(peaks.X), 1);
        }
    }
}
