using System;
using System.Linq;
using RennoVex.Mathematics;
using RennoVex.Spectral;
using RennoVex.Spectral.Fftw;
using Xunit;

namespace Edaq530Tools.Tests
{
    // One collection: DoubleListExtensions keeps its NaN count and FFTW its planner in statics.
    [Collection("Maths")]
    public class MathsFourierTests
    {
        // 64 samples at dt = 1 ms of amplitude * sin (or cos) at bin k, i.e. k/64 ms^-1.
        static double[] Wave(double amplitude, int k, Func<double, double> f)
        {
            // k whole cycles fit the 64 samples, so the wave falls on bin k alone, without leakage
            // into its neighbours.
            return Enumerable.Range(0, 64).Select(i => amplitude * f(2 * Math.PI * k * i / 64.0)).ToArray();
        }

        // A sine of amplitude 3 at bin 5 carries the power 3^2/2 = 4.5 in bin 5 of the one-sided spectrum;
        // its density is 4.5 / df, df = 1 / (64 * 0.001 s).
        [Fact]
        public void PowerSpectrumPeaksAtTheSinesBin()
        {
            var power = Fourier.PowerSpectrum(Wave(3, 5, Math.Sin), SpectrumType.OneSided);
            // The one-sided spectrum of 64 samples has 64/2 = 32 bins.
            Assert.Equal(32, power.Length);
            Assert.Equal(5, Array.IndexOf(power, power.Max()));
            Assert.Equal(4.5, power[5], 9);
            // All the power lies in bin 5: the mean square of 3 sin is 9/2 = 4.5.
            Assert.Equal(4.5, power.Sum(), 9);

            double df;
            var density = Fourier.PowerSpectralDensity(Wave(3, 5, Math.Sin), SpectrumType.OneSided, 0.001, out df);
            // df = 1 / (64 * 0.001 s) = 15.625 Hz.
            Assert.Equal(15.625, df, 12);
            Assert.Equal(4.5 / 15.625, density[5], 9);
            // The two-sided spectrum splits the power: 2.25 in bin 5 and 2.25 in its mirror, 64 -
            // 5 = 59.
            Assert.Equal(4.5 / 2, Fourier.PowerSpectrum(Wave(3, 5, Math.Sin), SpectrumType.TwoSided)[64 - 5], 9);
        }

        // sin lags cos by 90 degrees: conj(-i 64/2 * 3) * (64/2 * 2) * 2/64^2 = i * 3 * 2 / 2 = 3i.
        [Fact]
        public void CrossSpectrumOfASineAndACosineIsImaginary()
        {
            var cross = Fourier.CrossSpectrum(Wave(3, 5, Math.Sin), Wave(2, 5, Math.Cos), SpectrumType.OneSided);
            Assert.Equal(0, cross[5].Real, 9);
            Assert.Equal(3, cross[5].Imaginary, 9);

            // A longer second signal is taken over the first one's 64 samples.
            var longer = Enumerable.Range(0, 80).Select(i => 2 * Math.Cos(2 * Math.PI * 5 * i / 64.0)).ToArray();
            Assert.Equal(3, Fourier.CrossSpectrum(Wave(3, 5, Math.Sin), longer, SpectrumType.OneSided)[5].Imaginary, 9);
        }

        /// <summary>
        /// An even and an odd length, since the real transforms treat the last bin differently for
        /// each.
        /// </summary>
        [Theory]
        [InlineData(8)]
        [InlineData(7)]
        public void TransformsForwardsThenBackwardsGiveTheSamples(int n)
        {
            var samples = Enumerable.Range(0, n).Select(i => (double)(i * i % 5) - 1.5).ToArray();
            var spectrum = Fourier.RealTransformForwards(samples);
            // The forward transform is not scaled: bin 0 is the plain sum of the samples.
            Assert.Equal(samples.Sum(), spectrum[0].Real, 9);
            var back = Fourier.RealTransformBackwards(spectrum);
            // Forward then backward complex transform must give back the spectrum itself, so the
            // pair scales by 1/n once.
            var complex = Fourier.ComplexTransformBackwards(Fourier.ComplexTransformForwards(spectrum));
            for (int i = 0; i < n; i++)
            {
                Assert.Equal(samples[i], back[i], 9);
                Assert.Equal(spectrum[i].Real, complex[i].Real, 9);
                Assert.Equal(spectrum[i].Imaginary, complex[i].Imaginary, 9);
            }
        }
    }
}
