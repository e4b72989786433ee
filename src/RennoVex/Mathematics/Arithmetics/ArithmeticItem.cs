/*
 * Wraps a value of T so that +, −, ×, ÷ and squared magnitude work generically. Each operator
 * unwraps its operands and hands them to the per-type calculator held in a static field, then
 * wraps the result again through the implicit conversion from T. Each operation allocates a new
 * wrapper and leaves its operands unchanged; only the Value setter mutates an existing one.
 */
namespace RennoVex.Mathematics.Arithmetics
{
	public sealed class ArithmeticItem<T>
	{
		#region Declarations
			
		/// <summary>
		/// There is one calculator per closed type T, fetched once by the static constructor. A
		/// calculator registered with CalculatorHelper after that point is not picked up for this
		/// T.
		/// </summary>
		private static readonly ICalculator<T> calculator;
		private T value;
		#endregion
		#region Constructors
		
		// Static constructor
		static ArithmeticItem()
		{
			// For a T with no registered calculator GetCalculator throws, and the exception
			// surfaces as TypeInitializationException on the first use of ArithmeticItem<T>.
			calculator = CalculatorHelper.GetCalculator<T>();
		}
		#endregion
		
		#region Constructors
		public ArithmeticItem(T value)
		{
			this.value = value;
		}
		#endregion
		
		#region Properties
		public T Value {
			get {return value;}
			set {this.value = value;}
		}
		
		public double AbsoluteValueSquared {
			get { return calculator.AbsoluteValueSquared(value); }
		}
		
		public ArithmeticItem<T> Conjugate {
			get {return (ArithmeticItem<T>)calculator.Conjugate(value);}
		}
		
		// Indicates if a calculator is available for the supported type.
		public static bool HasCalculator {
			get { return CalculatorHelper.HasCalculator(typeof(T)); }
		}
		
		public static ArithmeticItem<T> Zero {
			get {return (ArithmeticItem<T>)calculator.Zero;}
		}
		#endregion
		
		#region Conversion operators
		public static implicit operator ArithmeticItem<T>(T value)
        {
            return new ArithmeticItem<T>(value);
        }
		
		public static implicit operator T(ArithmeticItem<T> item)
        {
            return item.value;
        }

        #endregion

        #region Arithmetic operators

        public static ArithmeticItem<T> operator+(ArithmeticItem<T> left, ArithmeticItem<T> right)
		{
			return (ArithmeticItem<T>)calculator.Add(left.value, right.value);
		}
		
		public static ArithmeticItem<T> operator-(ArithmeticItem<T> left, ArithmeticItem<T> right)
		{
			return (ArithmeticItem<T>)calculator.Subtract(left.value, right.value);
		}
		
		public static ArithmeticItem<T> operator*(ArithmeticItem<T> left, ArithmeticItem<T> right)
		{
			return (ArithmeticItem<T>)calculator.Multiply(left.value, right.value);
		}
		
		public static ArithmeticItem<T> operator*(ArithmeticItem<T> left, int right)
		{
			return (ArithmeticItem<T>)calculator.Multiply(left.value, right);
		}
		
		public static ArithmeticItem<T> operator*(int left, ArithmeticItem<T> right)
		{
			// The operands are swapped, so 3*x and x*3 reach the same calculator call.
			return (ArithmeticItem<T>)calculator.Multiply(right.value, left);
		}
		
		public static ArithmeticItem<T> operator/(ArithmeticItem<T> left, ArithmeticItem<T> right)
		{
			return (ArithmeticItem<T>)calculator.Divide(left.value, right.value);
		}
		
		public static ArithmeticItem<T> operator/(ArithmeticItem<T> left, int right)
		{
			// Division by an int is what the Accumulator's Mean uses to divide the sum by the
			// count.
			return (ArithmeticItem<T>)calculator.Divide(left.value, right);
		}
		#endregion
	}
}
