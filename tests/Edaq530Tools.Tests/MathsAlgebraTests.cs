/*
 * Tests the Matrix and Vector algebra, the Gauss-Newton sine fitter and the secant equation
 * solver. The matrix tests check solving with a pivot swap, inversion, transposition, sums and
 * products, and that mismatched shapes or a singular system throw. The fitter iterates in the
 * background, so its tests poll with a timeout, either on Parameters or on the worker's
 * completion, rather than waiting on a call.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using RennoVex.Mathematics;
using RennoVex.SignalAnalysis;
using Xunit;

namespace Edaq530Tools.Tests
{
    [Collection("Maths")]
    public class MathsAlgebraTests
    {
        // A = [[0,2,1],[1,1,0],[2,0,3]] (det -8) needs a row swap for its first pivot;
        // A x = (5, 2, 11) has the solution x = (1, 1, 3).
        [Fact]
        public void MatrixSolvesInvertsMultipliesAddsAndTransposes()
        {
            var a = new Matrix(new double[,] { { 0, 2, 1 }, { 1, 1, 0 }, { 2, 0, 3 } });
            var x = Matrix.Solve(a, Matrix.CreateColumnVector(new double[] { 5, 2, 11 }));
            // Rounding to 12 places absorbs the floating error left by elimination, so the
            // comparison can be exact.
            Assert.Equal(new[] { 1.0, 1.0, 3.0 }, Array.ConvertAll(x.GetColumn(0), v => Math.Round(v, 12)));

            // Each entry of A times its inverse must match the identity to 12 decimal places.
            var identity = a * a.Inverse;
            for (int ii = 0; ii < 3; ii++)
                for (int jj = 0; jj < 3; jj++)
                    Assert.Equal(ii == jj ? 1 : 0, identity[ii, jj], 12);

            var b = new Matrix(new double[,] { { 1, 2, 3 }, { 4, 5, 6 } });
            // b is 2x3, so its transpose is 3x2, and row 2 of the transpose is column 2 of b: (3,
            // 6).
            Assert.Equal(new double[] { 3, 6 }, b.Transpose.GetRow(2));
            Assert.Equal(new double[] { 2, 4, 6 }, (b + b).GetRow(0));
            // b times its transpose is [[14, 32], [32, 77]]: 1+4+9 = 14 and 4+10+18 = 32.
            Assert.Equal(new double[] { 14, 32 }, (b * b.Transpose).GetColumn(0));

            Vector u = new double[] { 1, 2, 3 };
            Assert.Equal(32, Vector.GetDotProduct(u, new double[] { 4, 5, 6 }));
            Assert.Equal(new double[] { 5, 7, 9 }, (double[])(u + new double[] { 4, 5, 6 }));
        }

        [Fact]
        public void MatrixRefusesMismatchedDimensions()
        {
            var b = new Matrix(new double[,] { { 1, 2, 3 }, { 4, 5, 6 } });
            // A 2x3 times a 2x3 throws ArgumentException, while a sum of unequal shapes and the
            // inverse of a non-square matrix throw InvalidOperationException.
            Assert.Throws<ArgumentException>(() => b * b);
            Assert.Throws<InvalidOperationException>(() => b + b.Transpose);
            Assert.Throws<InvalidOperationException>(() => b.Inverse);
            Assert.Throws<InvalidOperationException>(() => Vector.GetDotProduct(new double[] { 1 }, new double[] { 1, 2 }));
        }

        // [[1,2],[2,4]] has rank 1: the system has no unique solution.
        [Fact]
        public void MatrixRefusesASingularSystem()
        {
            var a = new Matrix(new double[,] { { 1, 2 }, { 2, 4 } });
            // The right side (3, 6) is consistent, the second row being twice the first, so the
            // system has infinitely many solutions and is still refused.
            Assert.Throws<InvalidOperationException>(() => Matrix.Solve(a, Matrix.CreateColumnVector(new double[] { 3, 6 })));
        }

        // 100 samples over 1 s of 2 sin(2 pi 5 t + 0.5) + sin(2 pi 12 t + 1), fitted from guesses near them.
        [Fact]
        public void GaussNewtonFitsTheAmplitudesFrequenciesAndPhasesOfSines()
        {
            var t = new double[100];
            for (int ii = 0; ii < t.Length; ii++)
                t[ii] = ii * 0.01;
            var y = new SineFitFunction(new[] { new Sine(5, 2, 0.5), new Sine(12, 1, 1) }).GetValues(t);

            var function = new SineFitFunction(new[] { new Sine(4.9, 1.8, 0.3), new Sine(12.1, 0.9, 0.8) });
            new GaussNewtonFitter(function, t, y).StartIteration();
            // The fitter works in the background: wait until it has come near and stopped.
            double[] seen = null;
            var watch = Stopwatch.StartNew();
            // The first pass always sleeps because seen is null; after that the loop ends once the
            // RMS residual is at most 0.01 and Parameters did not change over a 50 ms poll, or
            // after 10 s.
            while (watch.ElapsedMilliseconds < 10000 && (seen == null || function.GetResiduals(t, y).GetRms() > 0.01 || !seen.SequenceEqual(function.Parameters)))
            {
                seen = (double[])function.Parameters.Clone();
                Thread.Sleep(50);
            }

            // Sine(5, 2, 0.5) is expected as 2, 5, 0.5, so Parameters holds each sine's terms in a
            // different order from the Sine arguments.
            var expected = new[] { 2, 5, 0.5, 1, 12, 1 };
            for (int ii = 0; ii < expected.Length; ii++)
                Assert.Equal(expected[ii], function.Parameters[ii], 1e-3);
        }

        // The fitter with its worker's end in view.
        class WatchedFitter : GaussNewtonFitter
        {
            public bool? Cancelled;
            /// <summary>
            /// Cancelled stays null until the inherited worker finishes and then takes its
            /// completion's Cancelled flag.
            /// </summary>
            public WatchedFitter(IFitFunction function, double[] x, double[] y) : base(function, x, y) =>
                worker.RunWorkerCompleted += (sender, e) => Cancelled = e.Cancelled;
        }

        // Noisy samples never bring the residual sum below the error limit, so StopIteration is the only way to end the fit.
        [Fact]
        public void GaussNewtonStopsWhenAskedAndReportsCancellation()
        {
            var random = new Random(1);
            var t = Enumerable.Range(0, 200).Select(ii => ii * 0.01).ToArray();
            // Seed 1 makes the noise repeatable; each sample is shifted by a value in -0.5 to 0.5.
            var y = new SineFitFunction(new[] { new Sine(1, 2, 0.3), new Sine(3, 0.5, 1) }).GetValues(t).Select(v => v + random.NextDouble() - 0.5).ToArray();
            var fitter = new WatchedFitter(new SineFitFunction(new[] { new Sine(1.1, 1.8, 0.2), new Sine(2.9, 0.6, 0.8) }), t, y);
            fitter.StartIteration();
            Thread.Sleep(200);
            fitter.StopIteration();
            var watch = Stopwatch.StartNew();
            while (fitter.Cancelled == null && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);
            // A Cancelled still null after 5 s makes this assertion fail too.
            Assert.True(fitter.Cancelled);
        }

        // x^2 - 2 = 0 from 1 and 2: sqrt 2.
        [Fact]
        public void SecantSolvesAnEquationForTheChosenParameter()
        {
            // p[0] is the unknown and p[1] holds 2; from guesses 1 and 2 the first secant step
            // gives 2 - 2·1/3 ≈ 1.333.
            NumericEquationSolver.LeftSide square = p => p[0] * p[0] - p[1];
            Assert.Equal(Math.Sqrt(2), NumericEquationSolver.SolveBySecant(square, new double[] { 0, 2 }, 0, 1, 2), 6);
        }
    }
}
