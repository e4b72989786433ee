using System;

namespace RennoVex.Mathematics
{
	/// <summary>
	/// A complex number with double precision real and imaginary parts.
	/// </summary>
	public struct Complex
	{
		// MEMBERS //////////////////////////////////////////////////////////////

		/// <summary>
		/// The real part.
		/// </summary>
		private readonly double re;

		/// <summary>
		/// The imaginary part.
		/// </summary>
		private readonly double im;

		/// <summary>
		/// The complex zero.
		/// </summary>
		public static readonly Complex Zero = new Complex(0.0, 0.0);

		// METHODS //////////////////////////////////////////////////////////////

		/// <summary>
		/// Constructs a complex number from its real and imaginary parts.
		/// </summary>
		public Complex(double re, double im)
		{
			this.re = re;
			this.im = im;
		}

		/// <summary>
		/// Gets the real part.
		/// </summary>
		public double Real
		{
			get { return re; }
		}

		/// <summary>
		/// Gets the imaginary part.
		/// </summary>
		public double Imaginary
		{
			get { return im; }
		}

		/// <summary>
		/// Gets the absolute value.
		/// </summary>
		public double Magnitude
		{
			get { return Abs(this); }
		}

		/// <summary>
		/// Gets the absolute value of a complex number.
		/// </summary>
		public static double Abs(Complex c)
		{
			// The squares are summed directly, so a part larger than about 1.3e154 overflows to
			// infinity even when the magnitude itself would fit in a double.
			return Math.Sqrt(c.re * c.re + c.im * c.im);
		}

		/// <summary>
		/// Gets the complex conjugate of a complex number.
		/// </summary>
		public static Complex Conjugate(Complex c)
		{
			return new Complex(c.re, -c.im);
		}

		public static Complex operator +(Complex a, Complex b)
		{
			return new Complex(a.re + b.re, a.im + b.im);
		}

		public static Complex operator -(Complex a, Complex b)
		{
			return new Complex(a.re - b.re, a.im - b.im);
		}

		public static Complex operator *(Complex a, Complex b)
		{
			// (a + bi)(c + di) = (ac - bd) + (ad + bc)i. For example, (1 + 2i)(3 + 4i) = -5 + 10i.
			return new Complex(a.re * b.re - a.im * b.im, a.re * b.im + a.im * b.re);
		}

		public static Complex operator *(Complex a, double b)
		{
			return new Complex(a.re * b, a.im * b);
		}

		public static Complex operator /(Complex a, Complex b)
		{
			// d is the squared magnitude of b. Dividing by a zero b gives infinities or NaN rather
			// than an exception. For example, (1 + 2i)/(3 + 4i) gives d = 25 and a result of 0.44
			// + 0.08i.
			double d = b.re * b.re + b.im * b.im;
			return new Complex((a.re * b.re + a.im * b.im) / d, (a.im * b.re - a.re * b.im) / d);
		}
	}
}
