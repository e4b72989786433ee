/*
 * Models a sum of sines for curve fitting, storing each sine as three consecutive parameters:
 * amplitude, frequency and phase. The value at x is the sum of a·sin(2πfx+p) over all triples.
 * GetResiduals subtracts that model from observed y, and GetJacobian gives the partial derivatives
 * a fitting routine needs, both evaluated at the current Parameters.
 */
using System;
using System.Collections.Generic;
using RennoVex.Mathematics;

namespace RennoVex.SignalAnalysis
{
    public class SineFitFunction : IFitFunction
    {
        protected double[] parameters;

        public SineFitFunction(IList<Sine> sines)
        {
            // Example: two sines give the six-entry array [a0, f0, p0, a1, f1, p1].
            parameters = new double[sines.Count * 3];
            for(int i = 0; i < sines.Count; i++)
            {
                int index = i * 3;
                parameters[index] = sines[i].Amplitude;
                parameters[index+1] = sines[i].Frequency;
                parameters[index+2] = sines[i].Phase;
            }
        }

        #region IFitFunction Members

        public double[] Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                // The array is taken by reference without a length check; integer division by 3 in
                // the loops ignores trailing entries that do not form a full triple.
                parameters = value;
            }
        }

        /// <summary>
        /// Gets the partial derivatives of the sum of sines at each x (rows) with respect to each amplitude, frequency and phase (columns).
        /// </summary>
        public double[][] GetJacobian(double[] x, double[] y)
        {
            double a, f, p, w;
            var jacobian = new double[x.Length][];
            // y is not used; each row depends only on its x and the current parameters.
            for (int j = 0; j < x.Length; j++)
            {
                jacobian[j] = new double[parameters.Length];
                for (int i = 0; i < parameters.Length / 3; i++)
                {
                    var index = 3 * i;
                    a = parameters[index];
                    f = parameters[index + 1];
                    p = parameters[index + 2];
                    // w is the sine's argument; example: a=2, f=1, p=0, x=0.25 gives w=π/2, so the
                    // row gets 1 for amplitude and about 0 for frequency and phase.
                    w = 2.0*Math.PI*f*x[j]+p;
                    jacobian[j][index] = Math.Sin(w);
                    jacobian[j][index + 1] = 2.0*Math.PI*x[j]*a*Math.Cos(w);
                    jacobian[j][index + 2] = a*Math.Cos(w);
                }
            }
            return jacobian;
        }
        
        public double[] GetResiduals(double[] x, double[] y)
        {
            var residuals = new double[x.Length];
            var ym = GetValues(x);
            // y needs at least as many entries as x; example: model value 2 and observation 2.5
            // give residual 0.5.
            for (int i = 0; i < ym.Length; i++) residuals[i] = y[i] - ym[i];
            return residuals;
        }

        public double GetValue(double x)
        {
            double a, f, p;
            double value = 0.0;
            for (int i = 0; i < parameters.Length / 3; i++)
            {
                var index = 3 * i;
                a = parameters[index];
                f = parameters[index + 1];
                p = parameters[index + 2];
                value += a*Math.Sin(2.0*Math.PI*f*x+p);
            }
            return value;
        }

        public double[] GetValues(double[] x)
        {
            double a, f, p, xi;
            var values = new double[x.Length];
            // Loops over sines on the outside and points on the inside, adding into the
            // zero-initialised array, so each entry equals GetValue at that point.
            for (int i = 0; i < parameters.Length / 3; i++)
            {
                var index = 3 * i;
                a = parameters[index];
                f = parameters[index + 1];
                p = parameters[index + 2];
                for (int j = 0; j < x.Length; j++)
                {
                    xi = x[j];
                    values[j] += a*Math.Sin(2.0*Math.PI*f*xi+p);
                }
            }
            return values;
        }

        #endregion IFitFunction Members
    }
}
