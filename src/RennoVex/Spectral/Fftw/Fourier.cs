/*
 * Computes discrete Fourier transforms and derived spectra by passing pinned managed buffers to
 * the FFTW library through Interop. Each transform copies its input into an interleaved
 * real/imaginary double array and pins it so native code can use its address. It then plans and
 * runs an in-place transform with the Estimate flag, copies the output into managed Complex
 * values, and releases the plan and the handle. Backward transforms are divided by n and forward
 * ones are not. PowerSpectrum and CrossSpectrum build on RealTransformForwards, and the factor
 * they receive sets whether the result is a spectrum (1/n²) or a density (dt/n).
 */
using System;
using System.Linq;
using Mathematics = RennoVex.Mathematics;

namespace RennoVex.Spectral.Fftw
{
    public static class Fourier
    {
        public static Mathematics.Complex[] ComplexTransformBackwards(Mathematics.Complex[] samples)
        {
            int n = samples.Length;
            double[] data = new double[2 * n];
            var result = new Mathematics.Complex[n];
            // Pinned so the garbage collector cannot move the array while FFTW holds its address;
            // the same address serves as both input and output.
            var gch = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
            for (int i = 0; i < n; i++)
            {
                data[2 * i] = samples[i].Real;
                data[2 * i + 1] = samples[i].Imaginary;
            };
            var plan = Interop.OneDimensionalComplexToComplex(n, gch.AddrOfPinnedObject(), gch.AddrOfPinnedObject(), FftwDirection.Backwards, FftwFlags.Estimate);
            Interop.Execute(plan);
            for (int i = 0; i < n; i++)
            {
                // FFTW's backward transform is unnormalised, so dividing by n makes a forward pass
                // followed by a backward pass return the original samples.
                result[i] = new Mathematics.Complex(data[2 * i] / n, data[2 * i + 1] / n);
            };
            // Plan and handle are released only after the results have been copied out of data.
            Interop.DestroyPlan(plan);
            Interop.Cleanup();
            gch.Free();
            return result;
        }

        public static Mathematics.Complex[] ComplexTransformForwards(Mathematics.Complex[] samples)
        {
            int n = samples.Length;
            double[] data = new double[2 * n];
            var result = new Mathematics.Complex[n];
            var gch = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
            for (int i = 0; i < n; i++)
            {
                data[2 * i] = samples[i].Real;
                data[2 * i + 1] = samples[i].Imaginary;
            };
            var plan = Interop.OneDimensionalComplexToComplex(n, gch.AddrOfPinnedObject(), gch.AddrOfPinnedObject(), FftwDirection.Forwards, FftwFlags.Estimate);
            Interop.Execute(plan);
            for (int i = 0; i < n; i++)
            {
                result[i] = new Mathematics.Complex(data[2 * i], data[2 * i + 1]);
            };
            Interop.DestroyPlan(plan);
            Interop.Cleanup();
            gch.Free();
            return result;
        }

        private static Mathematics.Complex[] CrossSpectrum(double[] signal1, double[] signal2, SpectrumType type, double factor)
        {
            // Both signals are cut to the shorter length, and a one-sided result keeps sampleCount
            // / 2 bins.
            int sampleCount = Math.Min(signal1.Length, signal2.Length);
            
            int spectrumCount = type == SpectrumType.OneSided ? sampleCount / 2 : sampleCount;
            Mathematics.Complex s1s2;

            Mathematics.Complex[] R1 = RealTransformForwards(signal1.Take(sampleCount).ToArray());
            Mathematics.Complex[] R2 = RealTransformForwards(signal2.Take(sampleCount).ToArray());
            Mathematics.Complex[] csd = new Mathematics.Complex[spectrumCount];

            if(type == SpectrumType.OneSided)
            {
                // Bin 0 is taken once, while the one-sided bins after it are doubled.
                csd[0] = R1[0] * R2[0] * factor;
                for(int i = 1; i < spectrumCount; i++)
                {
                    s1s2 = Mathematics.Complex.Conjugate(R1[i]) * R2[i];
                    csd[i] = new Mathematics.Complex(2.0 * factor * s1s2.Real, 2.0 * factor * s1s2.Imaginary);
                };
            }
            else
            {
                for(int i = 0; i < sampleCount; i++)
                {
                    s1s2 = Mathematics.Complex.Conjugate(R1[i]) * R2[i];
                    csd[i] = new Mathematics.Complex(s1s2.Real * factor, s1s2.Imaginary * factor);
                };
            };
            return csd;
        }

        public static Mathematics.Complex[] CrossSpectrum(double[] signal1, double[] signal2, SpectrumType type)
        {
            int sampleCount = Math.Min(signal1.Length, signal2.Length);
            // Example: 4 samples give a factor of 1/16.
            double factor = 1.0 / (sampleCount * sampleCount);
            return CrossSpectrum(signal1, signal2, type, factor);
        }

        public static Mathematics.Complex[] CrossSpectralDensity(double[] signal1, double[] signal2, SpectrumType type, double dt, out double df)
        {
            int sampleCount = Math.Min(signal1.Length, signal2.Length);
            // Example: 1000 samples at dt = 0.001 s give factor 1e-6 and df = 1 Hz.
            double factor = dt / sampleCount;
            df = 1.0 / (sampleCount * dt);
            return CrossSpectrum(signal1, signal2, type, factor);
        }

        public static double[] PowerSpectralDensity(double[] samples, SpectrumType type, double dt, out double df)
        {
            df = 1.0 / (samples.Length * dt);
            return PowerSpectrum(samples, type, dt / samples.Length);
        }

        /// <summary>
        /// With factor 1/n², the two-sided bins sum to the mean square of the samples, by
        /// Parseval's relation for the unnormalised transform.
        /// </summary>
        public static double[] PowerSpectrum(double[] samples, SpectrumType type) { return PowerSpectrum(samples, type, 1.0 / (samples.Length * samples.Length)); }
        private static double[] PowerSpectrum(double[] samples, SpectrumType type, double factor)
        {
            int n = samples.Length;
            int m = type == SpectrumType.OneSided ? n / 2 : n;

            var r = RealTransformForwards(samples);
            var power = new double[m];
            double rp, rn; //positive and negative frequency value moduli 

            if (type == SpectrumType.OneSided)
            {
                rp = Mathematics.Complex.Abs(r[0]);
                power[0] = rp * rp * factor;
                // Each one-sided bin adds the power at +i and at n-i; example: n=8 gives m=4, and
                // bin 1 combines r[1] and r[7], while for even n the bin at n/2 falls outside
                // 0..m-1.
                for (int i = 1; i < m; i++)
                {
                    rp = Mathematics.Complex.Abs(r[i]);
                    rn = Mathematics.Complex.Abs(r[n-i]);
                    power[i] = (rp * rp + rn * rn) * factor;
                };
            }
            else
            {
                for(int i = 0; i < n; i++)
                {
                    rp = Mathematics.Complex.Abs(r[i]);
                    power[i] = rp * rp * factor;
                };
            };
            return power;
        }
        
        public static double[] RealTransformBackwards(Mathematics.Complex[] samples)
        {
            int n = samples.Length;
            // Only the first n/2 + 1 bins are read, the non-redundant half for a real output; the
            // rest of samples is ignored.
            int m = n / 2 + 1;
            // The real output lands in the first n entries of data, which are then divided by n.
            double[] data = new double[2 * n];
            double[] result = new double[n];
            var gch = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
            for (int i = 0; i < m; i++)
            {
                data[2 * i] = samples[i].Real;
                data[2 * i + 1] = samples[i].Imaginary;
            };
            var plan = Interop.OneDimensionalComplexToReal(n, gch.AddrOfPinnedObject(), gch.AddrOfPinnedObject(), FftwFlags.Estimate);
            Interop.Execute(plan);
            for (int i = 0; i < n; i++)
            {
                result[i] = data[i] / n;
            };
            Interop.DestroyPlan(plan);
            Interop.Cleanup();
            gch.Free();
            return result;
        }

        public static Mathematics.Complex[] RealTransformForwards(double[] samples)
        {
            int n = samples.Length;
            int m = n / 2;
            // An in-place real-to-complex transform needs n + 2 doubles, room for n/2 + 1 complex
            // outputs.
            double[] data = new double[n + 2];
            var result = new Mathematics.Complex[n];
            var gch = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
            Array.Copy(samples, data, n);
            var plan = Interop.OneDimensionalRealToComplex(n, gch.AddrOfPinnedObject(), gch.AddrOfPinnedObject(), FftwFlags.Estimate);
            Interop.Execute(plan);
            result[0] = new Mathematics.Complex(data[0], data[1]);
            Mathematics.Complex v;
            for (int i = 1; i < m; i++)
            {
                v = new Mathematics.Complex(data[2 * i], data[2 * i + 1]);
                result[i] = v;
                // FFTW returns only bins 0 to n/2, so the upper half is filled from the Hermitian
                // symmetry of a real input's spectrum, X[n-i] = conj(X[i]); example: n=4 takes
                // bins 0, 1 and 2 from data, and bin 3 is conj(bin 1).
                result[n - i] = Mathematics.Complex.Conjugate(v);
            };
            result[m] = new Mathematics.Complex(data[2 * m], data[2 * m + 1]);
            // For odd n the loop does not reach the bin after m; example: n=5 gives m=2, the loop
            // fills bins 1 and 4, and then bin 3 = conj(bin 2).
            if (n % 2 != 0) { result[m+1] = Mathematics.Complex.Conjugate(result[m]); };
            Interop.DestroyPlan(plan);
            Interop.Cleanup();
            gch.Free();
            return result;
        }
    }
}
