using System;
using RennoVex.Mathematics;

namespace RennoVex.Stochastic
{
    /// <summary>
    /// Draws values with density c / x^exponent on the range (minimum, maximum), by inverting the
    /// cumulative distribution.
    /// </summary>
    public class PowerLawRandomGenerator : IRandomGenerator
    {
        protected double exponent;
        protected double minimum;
        protected double maximum;
        protected double a, b;
        protected double c;

        protected Random uniform;
        protected bool exponentOne;

        /// <summary>
        /// A negative seed gives a time-seeded Random. The minimum should be above zero, since its
        /// logarithm or power is taken.
        /// </summary>
        public PowerLawRandomGenerator(double exponent, double minimum, double maximum, int seed)
        {
            if(exponent <= 0.0)
            {
                var ex = new ArgumentException("The exponent cannot be zero or negative.");
                ex.Data.Add("Exponent", exponent);
                throw ex;
            };
            if(maximum <= minimum)
            {
                var ex = new ArgumentException("The maximum cannot be less than or equal to the minimum.");
                ex.Data.Add("Minimum", minimum);
                ex.Data.Add("Maximum", maximum);
                throw ex;
            };
            this.exponent = exponent;
            this.minimum = minimum;
            this.maximum = maximum;
            uniform = seed < 0 ? new Random() : new Random(seed);

            // Exponent 1 is the one case where the integral of x^-k is log x, so a and b then hold
            // logarithms instead of powers.
            exponentOne = this.exponent == 1.0;
            if (!exponentOne)
            {
                a = Math.Pow(minimum, 1.0 - exponent);
                b = Math.Pow(maximum, 1.0 - exponent);
                // c makes the density integrate to 1. For exponent 2 on 1..2: a = 1, b = 0.5, c =
                // -1 / -0.5 = 2, and the integral of 2/x² over 1..2 is 2 × (1 - 0.5) = 1.
                c = (1.0 - exponent) / (b - a);
            }
            else
            {
                a = Math.Log(minimum);
                b = Math.Log(maximum);
                c = 1.0 / (b - a);
            }
        }

        public PowerLawRandomGenerator(double exponent, double minimum, double maximum) : this(exponent, minimum, maximum, -1) {}

        public double ExpectedValue { get
        {
            // This is the mean, the integral of x·c·x^-k. b·maximum equals maximum^(2-k), so the
            // last branch is c/(2-k)·(max^(2-k) - min^(2-k)). Exponent 2 needs a logarithm
            // instead.
            if(exponentOne) { return c * (maximum - minimum); }
            else if(exponent == 2.0) { return c * (Math.Log(maximum) - Math.Log(minimum)); }
            else return c / (2.0 - exponent) * (b * maximum - a * minimum);
        } }

        public double Next()
        {
            // NextDouble lies in [0, 1), so u = 0 gives the minimum exactly.
            double u = uniform.NextDouble();
            // Solves (x^(1-k) - a) / (b - a) = u. For exponent 2 on 1..2 with u = 0.5: (0.5 × -0.5
            // + 1)^-1 ≈ 1.333.
            if(!exponentOne) { return Math.Pow(u * (b - a) + a, 1.0 / (1.0 - exponent)); }
            else { return Math.Pow(maximum, u) / Math.Pow(minimum, u - 1.0); }
        }

        public double[] GenerateSequence(int count)
        {
            double[] seq = new double[count];
            for(int i = 0; i < count; i++) { seq[i] = Next(); }
            return seq;
        }

        public double ProbabilityDensity(double x)
        {
            // x equal to minimum or maximum also gives 0.
            return !(minimum < x && maximum > x) ? 0.0 : c / Math.Pow(x, exponent);
        }

        //Static methods
        /// <summary>
        /// Gets the expected value for a power law random generator.
        /// </summary>
        /// <param name="k">The exponent of the distribution.</param>
        /// <param name="min">Minimum possible value.</param>
        /// <param name="max">Maximum possible value.</param>
        public static double GetExpectedValue(double k, double min, double max)
        {
            // These repeat the constructor's a, b and c, so the two must change together.
            double a, b, c;
            
            if (k == 1.0)
            {
                a = Math.Log(min);
                b = Math.Log(max);
                c = 1.0 / (b - a);
                return c * (max - min);
            }
            else
            {
                a = Math.Pow(min, 1.0 - k);
                b = Math.Pow(max, 1.0 - k);
                c = (1.0 - k) / (b - a);
                
                if (k == 2.0) { return c * (Math.Log(max) - Math.Log(min)); }
                else
                {
                    return c / (2.0 - k) * (b * max - a * min);
                };
            }
        }

        /// <summary>
        /// Gets, via numeric solution by the secant method, the minimum value compatible with a given distribution exponent, maximum value and expected value.
        /// </summary>
        /// <param name="exponent">The exponent of the distribution.</param>
        /// <param name="maximum">The specified maximum value. Must be equal or higher than <paramref name="expectedValue"/>.</param>
        /// <param name="expectedValue">The expected value.</param>
        public static double GetMinimum(double exponent, double maximum, double expectedValue)
        {
            // The slots follow the order read by GetExpectedValueDifference: exponent, minimum,
            // maximum, expected value.
            var args = new double[]
            {
                exponent,
                0.0,
                maximum,
                expectedValue
            };
            // Index 1 marks the minimum slot as the unknown.
            return NumericEquationSolver.SolveBySecant(GetExpectedValueDifference, args, 1, 0.001, expectedValue);
        }

        /// <summary>
        /// Gets, via numeric solution by the secant method, the maximum value compatible with a given distribution exponent, minimum value and expected value.
        /// </summary>
        /// <param name="exponent">The exponent of the distribution.</param>
        /// <param name="minimum">The specified minimum value. Must be equal or lower than <paramref name="expectedValue"/>.</param>
        /// <param name="expectedValue">The expected value.</param>
        public static double GetMaximum(double exponent, double minimum, double expectedValue)
        {
            var args = new double[]
            {
                exponent,
                minimum,
                0.0,
                expectedValue
            };
            // Index 2 marks the maximum slot as the unknown. The two values bracket it from just
            // above the minimum to four times the mean above it.
            return NumericEquationSolver.SolveBySecant(GetExpectedValueDifference, args, 2, minimum + 0.001, minimum + 4.0 * expectedValue);
        }

        /// <summary>
        /// This is zero where the bounds in parameters give exactly the wanted expected value.
        /// </summary>
        private static double GetExpectedValueDifference(double[] parameters)
        {
            var k = parameters[0];
            var min = parameters[1];
            var max = parameters[2];
            var ev = parameters[3];

            return GetExpectedValue(k, min, max) - ev;
        }
    }
}
