/*
 * Supplies per-type arithmetic for ArithmeticItem<T>. A static registry maps int, long, double and
 * Complex to singleton calculators, each providing zero, add, subtract, multiply, divide,
 * conjugate and squared magnitude for its type. Other types, including short and float, which do
 * have binary converters, get no calculator unless one is registered through SetCalculator<T>
 * before ArithmeticItem<T> is first used for that type.
 */
using System;
using System.Collections.Generic;

namespace RennoVex.Mathematics.Arithmetics
{
	public static class CalculatorHelper
	{
		#region Fields
		
		/// <summary>
		/// Values are typed as object because each calculator implements a different closed
		/// ICalculator&lt;T&gt;. SetCalculator&lt;T&gt; keeps the key and the calculator's type
		/// matched.
		/// </summary>
		private static readonly Dictionary<Type, object> calculators;
		#endregion
		#region Constructors
		
		static CalculatorHelper() {
			calculators = new Dictionary<Type, object>(4);
			calculators[typeof(int)] = Int32Calculator.Instance;
			calculators[typeof(long)] = Int64Calculator.Instance;
			calculators[typeof(double)] = DoubleCalculator.Instance;
			calculators[typeof(Complex)] = ComplexCalculator.Instance;			
		}
		#endregion
		#region Methods
		
		public static ICalculator<T> GetCalculator<T>() {
			Type type = typeof(T);
			
			if (!calculators.ContainsKey(type)) {
				// A missing type throws InvalidOperationException with the Type under
				// Data["Type"], the same contract as the binary converter lookup.
				throw new InvalidOperationException(string.Format("Type {0} is not supported.", type.FullName)) {
					Data = {{"Type", type}}
				};
			}
			
			return calculators[type] as ICalculator<T>;
		}
		
		/// <summary>
		/// Lets callers probe support by Type without catching the exception that GetCalculator
		/// throws.
		/// </summary>
		public static bool HasCalculator(Type type) {
			return calculators.ContainsKey(type);
		}
		
		public static void SetCalculator<T>(ICalculator<T> calculator) {
			calculators[typeof(T)] = calculator;
		}
		#endregion
	}
	
	public sealed class ComplexCalculator: ICalculator<Complex>
	{
		#region Singleton
		
		public static readonly ComplexCalculator Instance = new ComplexCalculator();
		
		private ComplexCalculator() {}
		
		#endregion
		#region Arithmetic Members
		
		public Complex Zero {
			get { return Complex.Zero; }
		}
		
		public double AbsoluteValueSquared(Complex a) {
			// The squared magnitude is obtained by squaring the result of Complex.Abs.
			double abs = Complex.Abs(a);
			return abs*abs;
		}
		
		public Complex Add(Complex a, Complex b) {
			return a + b;
		}
		
		public Complex Conjugate(Complex a) {
			return Complex.Conjugate(a);
		}
		
		public Complex Subtract(Complex a, Complex b) {
			return a - b;
		}
		
		public Complex Multiply(Complex a, Complex b) {
			return a*b;
		}
		
		public Complex Multiply(Complex a, int b) {
			// Scales both parts by the integer, so (1.5+2i)·3 gives 4.5+6i.
			return new Complex(a.Real*b, a.Imaginary*b);
		}
		
		public Complex Divide(Complex a, Complex b) {
			return a/b;
		}
		
		public Complex Divide(Complex a, int b) {
			return new Complex(a.Real/b, a.Imaginary/b);
		}
		#endregion
	}
	
	public sealed class DoubleCalculator: ICalculator<double>
	{
		#region Fields
		private static double zero = 0.0;
		#endregion
		#region Singleton
		
		public static readonly DoubleCalculator Instance = new DoubleCalculator();
		
		private DoubleCalculator() {}
		
		#endregion
		#region Arithmetic Members
		
		public double Zero {
			get { return zero; }
		}
		
		public double AbsoluteValueSquared(double a) {
			return a*a;
		}
		
		public double Add(double a, double b) {
			return a + b;
		}
		
		/// <summary>
		/// A real number is its own conjugate, so the value is returned unchanged.
		/// </summary>
		public double Conjugate(double a) {
			return a;
		}
		
		public double Subtract(double a, double b) {
			return a - b;
		}
		
		public double Multiply(double a, double b) {
			return a*b;
		}
		
		public double Multiply(double a, int b) {
			return a*b;
		}
		
		public double Divide(double a, double b) {
			return a/b;
		}
		
		public double Divide(double a, int b) {
			return a/b;
		}
		#endregion
	}
	
	public sealed class Int32Calculator: ICalculator<int>
	{
		#region Fields
		
		private static int zero = 0;
		#endregion
		#region Singleton
		public static Int32Calculator Instance = new Int32Calculator();
		
		private Int32Calculator() {}
		
		#endregion
		#region Arithmetic Members
		
		public int Zero {
			get { return zero; }
		}
		
		public double AbsoluteValueSquared(int a) {
			// Widening to double before multiplying avoids int overflow: 100000 squared gives 1e10
			// instead of a wrapped int.
			return (double)a*a;
		}
		
		public int Add(int a, int b) {
			return a + b;
		}
		
		public int Conjugate(int a) {
			return a;
		}
		
		public int Subtract(int a, int b) {
			return a - b;
		}
		
		public int Multiply(int a, int b) {
			return a*b;
		}

		public int Divide(int a, int b) {
			// Integer division truncates toward zero, so an int mean of 1 and 2 comes out as 3/2 =
			// 1. Both operands are int, so this one method also serves division by a count.
			return a/b;
		}
		#endregion
	}
	
	public sealed class Int64Calculator: ICalculator<long>
	{
		#region Fields
		
		private static long zero = 0;
		#endregion
		#region Singleton
		
		public static readonly Int64Calculator Instance = new Int64Calculator();
		
		private Int64Calculator() {}
		
		#endregion
		#region Arithmetic Members
		
		public long Zero {
			get { return zero; }
		}
		
		public double AbsoluteValueSquared(long a) {
			// Uses the same widening as the 32-bit case, so the product is formed in double rather
			// than in long.
			return (double)a*a;
		}
		
		public long Add(long a, long b) {
			return a + b;
		}
		
		public long Conjugate(long a) {
			return a;
		}
		
		public long Subtract(long a, long b) {
			return a - b;
		}
		
		public long Multiply(long a, long b) {
			return a*b;
		}
		
		public long Multiply(long a, int b) {
			return a*b;
		}

		public long Divide(long a, long b) {
			return a/b;
		}
		
		public long Divide(long a, int b) {
			// Integer division truncates toward zero, so −7/2 gives −3.
			return a/b;
		}
		#endregion
	}
}
