using System;

namespace RennoVex.Mathematics
{
	/// <summary>
	/// A class holding the results of a linear fit on a two-dimensional graph.
	/// <para>
	/// The linear equation is: <code>Y = <see cref="LinearFitResults.intercept"/> + <see cref="LinearFitResults.slope"/> * X</code>.
	/// </para>
	/// </summary>
	public class LinearFitResults
	{
		/// <summary>
		/// The parameter b in the linear fit equation: <code>Y = a + b * X</code>.
		/// </summary>
		protected double slope;

		/// <summary>
		/// The parameter a in the linear fit equation: <code>Y = a + b * X</code>.
		/// </summary>
		protected double intercept;

		/// <summary>
		/// The squared correlation coefficient (R squared) of this linear fit.
		/// </summary>
		protected double rSquare;

		/// <summary>
		/// Initialises an instance of the <see cref="LinearFitResults"/> class with the
		/// specified values of fit results.
		/// </summary>
		/// <param name="intercept">The intercept result value of the fit.</param>
		/// <param name="slope">the slope result value of the fit.</param>
		/// <param name="rSquare">The squared correlation coefficient result value of the fit.</param>
		public LinearFitResults(double intercept, double slope, double rSquare)
		{
			// All three arguments are doubles, so swapping intercept and slope at a call site
			// still compiles.
			this.intercept = intercept;
			this.slope = slope;
			this.rSquare = rSquare;
		}

		/// <summary>
		/// Initialises an instance of the <see cref="LinearFitResults"/> class with the whole fit data set
		/// to double.NaN value.
		/// </summary>
		public LinearFitResults() : this(double.NaN, double.NaN, double.NaN)
		{
		}

		/// <summary>
		/// Gets or sets the intercept of this linear fit.
		/// </summary>
		public double Intercept
		{
			get { return this.intercept; }
			set { this.intercept = value; }
		}

		/// <summary>
		/// Gets or sets the slope of this linear fit.
		/// </summary>
		public double Slope
		{
			get { return this.slope; }
			set { this.slope = value; }
		}

		/// <summary>
		/// Gets or sets the squared correlation coefficient (R squared) of this linear fit.
		/// </summary>
		public double RSquare
		{
			get { return this.rSquare; }
			set { this.rSquare = value; }
		}

		/// <summary>
		/// Returns a <see cref="string"/> value describing this <see cref="LinearFitResults"/> object.
		/// </summary>
		/// <param name="format">The parameterless array specifying the output format in given fields.</param>
		/// <returns>A <see cref="string"/> value describing this object.</returns>
		public string ToString(params string[] format)
		{
			// A missing or null array entry falls back to "g2", which keeps two significant
			// digits. For example, ToString("f3") applies f3 to the intercept only.
			string interceptFormat = (format != null && format.Length > 0) ? format[0] : "g2";
			string slopeFormat = (format != null && format.Length > 1) ? format[1] : "g2";
			string correlationFormat = (format != null && format.Length > 2) ? format[2] : "g2";

			// Numeric formatting uses the current culture, so the decimal separator depends on the
			// locale.
			string result = "Intercept: " + this.intercept.ToString(interceptFormat) + Environment.NewLine;
			result += "Slope: " + this.slope.ToString(slopeFormat);
			result += Environment.NewLine;
			result += "Squared correlation coefficient (R^2): " + this.rSquare.ToString(correlationFormat);

			return result;
		}

		/// <summary>
		/// Returns a <see cref="string"/> value describing this <see cref="LinearFitResults"/> object.
		/// </summary>
		public override string ToString()
		{
			// Three string arguments bind to the params overload, so this call does not recurse
			// into this override.
			return ToString("g2", "g2", "g2");
		}
	}
}
