/*
 * Draws exponentially distributed numbers with rate lambda by inverse-transform sampling of a
 * uniform generator. Each value is -ln(1-U)/lambda, with the factor kept as minusMean = -1/lambda,
 * so the expected value is 1/lambda. A negative seed selects an unseeded generator; any other seed
 * repeats the sequence.
 */
using System;

namespace RennoVex.Stochastic
{
    public class ExponentialRandomGenerator : IRandomGenerator
    {
        protected System.Random uniform;
        protected double minusMean;
        protected double lambda = 1;
        protected double limit = 0.0000000001;

        public ExponentialRandomGenerator(double lambda, int seed)
        {
            Lambda = lambda;
            if(seed < 0)
            {
                uniform = new Random();
            }
            else
            {
                uniform = new Random(seed);
            };
        }

        public ExponentialRandomGenerator(double lambda) : this(lambda, -1) { }

        public double Lambda { get { return lambda; } protected set
        {
            // Zero and negative rates are rejected, which keeps minusMean finite.
            if(value <= 0)
            {
                var ex = new ArgumentException("The lambda parameter must be positive.");
                ex.Data.Add("Lambda", value);
                throw ex;
            };
            lambda = value;
            minusMean = -1.0 / lambda;
        } }

        //IRandomGenerator interface
        public double ExpectedValue { get { return -minusMean; } }

        public double Next()
        {
            double x = uniform.NextDouble();
            // Redraws while 1-x is below 1e-10, which caps any value at about 23/lambda; example:
            // lambda=2 and x=0.5 give 0.5·ln 2 ≈ 0.347.
            while(1.0 - x < limit)
            {
                x = uniform.NextDouble();
            };
            return minusMean * Math.Log(1.0 - x);
        }

        public double[] GenerateSequence(int count)
        {
            double[] output = new double[count];
            for(int i = 0; i < count; i++)
            {
                output[i] = Next();
            };
            return output;
        }

        public double ProbabilityDensity(double x) { return x < 0.0 ? 0.0 : lambda*Math.Exp(-lambda*x); }
    }
}
