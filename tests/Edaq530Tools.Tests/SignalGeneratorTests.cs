using System;
using System.Linq;
using RennoVex.SignalAnalysis;
using Xunit;

namespace Edaq530Tools.Tests
{
    public class SignalGeneratorTests
    {
        // chirp of f = 0 1 2 3 Hz every 0.25 s steps its phase by 2 pi f dt = 0, pi/2, pi: phases 0 0 pi/2 3pi/2, so 2 sin = 0 0 2 -2;
        // 2t + 1 on t = 0 .25 .5 .75 is 1 1.5 2 2.5; 10000 uniform values in [0, 1) have a mean within 0.01 of 0.5 (its s.d. is 0.003).
        [Fact]
        public void GeneratorsGiveKnownSignals()
        {
            var time = new ScaleByIncrement(4, 0.25);
            var chirp = new ChirpGenerator(time, new ScaleByIncrement(4, 1.0), 2.0, 0).Generate();
            // Rounded, since the summed phases land near, not exactly on, pi/2 and 3pi/2.
            Assert.Equal(new double[] { 0, 0, 2, -2 }, chirp.Select(y => Math.Round(y, 9)));
            // The signal's X are the time scale's values.
            Assert.Equal(new[] { 0, 0.25, 0.5, 0.75 }, chirp.X);
            Assert.Equal(new[] { 1, 1.5, 2, 2.5 }, new FunctionGenerator(t => 2 * t + 1, time).Generate());
            var noise = new UniformNoiseGenerator(new ScaleByIncrement(10000, 0.001), 7).Generate();
            // The upper bound just under 1 keeps the interval half-open.
            Assert.All(noise, y => Assert.InRange(y, 0, 0.9999999999));
            Assert.InRange(noise.Mean, 0.49, 0.51);
        }

        // One frequency, 1 Hz, sampled every 0.01 s: y(t) = sin(2 pi t + phase), so y(t)^2 + y(t + 0.25)^2 = sin^2 + cos^2 = 1;
        // the sum of 1, 2 and 3 Hz repeats every 1 s (100 samples).
        [Fact]
        public void PeriodicRandomNoiseKeepsOnePhasePerFrequency()
        {
            var time = new ScaleByIncrement(200, 0.01);
            var one = new PeriodicRandomNoiseGenerator(time, new ScaleByIncrement(1, 1.0, 1.0), 3).Generate();
            // 25 samples is 0.25 s, a quarter period; t stops at 174 so t + 25 stays within the
            // 200 samples.
            Assert.All(Enumerable.Range(0, 175), t => Assert.Equal(1, one[t] * one[t] + one[t + 25] * one[t + 25], 9));
            var three = new PeriodicRandomNoiseGenerator(time, new ScaleByIncrement(3, 1.0, 1.0), 3).Generate();
            // t stops at 99 so t + 100 stays within the 200 samples.
            Assert.All(Enumerable.Range(0, 100), t => Assert.Equal(three[t], three[t + 100], 9));
        }

        [Fact]
        public void GeneratorsRefuseAMissingScaleOrFunction()
        {
            var time = new ScaleByIncrement(4, 1.0);
            Assert.Throws<InvalidOperationException>(() => new UniformNoiseGenerator(null).Generate());
            Assert.Throws<InvalidOperationException>(() => new PeriodicRandomNoiseGenerator(time, null).Generate());
            // A null function surfaces as NullReferenceException, not as InvalidOperationException
            // like a null scale.
            Assert.Throws<NullReferenceException>(() => new FunctionGenerator(null, time).Generate());
        }
    }
}
