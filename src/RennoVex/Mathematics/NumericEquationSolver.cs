using System;

namespace RennoVex.Mathematics
{
	/// <summary>
	/// A class that implements a numerical equation solver.
	/// </summary>
	public static class NumericEquationSolver
	{
		/// <summary>
		/// Gets or sets the preferred precision with which to evaluate the result.
		/// </summary>
		public static double Precision = 0.0001;

		/// <summary>
		/// Gets or sets the maximum number of secant iterations.
		/// </summary>
		public static int MaximumIterations = 1000000000;

		/// <summary>
		/// A delegate defining the signature of methods that describe the left side of the equation being solved.
		/// </summary>
		/// <param name="parameters">The different parameters the left side expects.</param>
		/// <returns>The numeric value of the left side that should be equal to zero.</returns>
		public delegate double LeftSide(double[] parameters);

		/// <summary>
		/// Solves an equation on a zero-crossing scheme, given an array of parameters.
		/// </summary>
		/// <param name="leftSide">The left side of an equation whose zero-crossing value is needed.</param>
		/// <param name="parameters">The array of function parameters.</param>
		/// <param name="variableIndex">Teh index of parameter to postpone the crossing on.</param>
		/// <param name="initialGuess0">The initial guess of the solution. (Zero-valued segment minimum.)</param>
		/// <param name="initialGuess1">The initiasl guess of the solution. (Zero-valued segment maximum.)</param>
		/// <returns>The approximate evaluation of the variable for which the leftSide delegate's evaluation yielded zero.</returns>
		public static double SolveBySecant(LeftSide leftSide, double[] parameters, int variableIndex, double initialGuess0, double initialGuess1)
		{
			double result = double.NaN;
			double guess1 = initialGuess1;
			double guess0 = initialGuess0;
			double f1, f0;
			int iteration = 0;

			bool repeat = true;
			while (repeat)
			{
				// This writes into the caller's array, which still holds the last evaluated guess
				// on return.
				parameters[variableIndex] = guess0;
				f0 = leftSide(parameters);

				parameters[variableIndex] = guess1;
				f1 = leftSide(parameters);

				// Secant step through (guess0, f0) and (guess1, f1). For f(x) = x - 2 with guesses
				// 0 and 4, this gives 4 - 2 * (4 - 0) / (2 - (-2)) = 2. If f0 equals f1, the
				// result is infinite or NaN, and a NaN result ends the loop below.
				result = guess1 - (f1 * (guess1 - guess0)) / (f1 - f0);

				// The loop always runs at least once. The check comes before the increment, so it
				// allows up to MaximumIterations + 1 passes.
				repeat = iteration < MaximumIterations
					  && Math.Abs(result - guess1) > Precision;

				iteration++;
				guess0 = guess1;
				guess1 = result;
			}

			return result;
		}
	}
}
