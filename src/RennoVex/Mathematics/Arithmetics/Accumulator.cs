/*
 * Keeps a running count, sum and sum of squared magnitudes of the added items. From these it
 * derives the mean, sample standard deviation and standard error without storing the items, and
 * Reset returns it to the empty state.
 */
using System;

namespace RennoVex.Mathematics.Arithmetics
{
	public class Accumulator<T>
	{
		#region Fields
		
		protected ArithmeticItem<T> sum;
		protected double squaredSum;
		protected int count;
		#endregion
		#region Constructors
		
		public Accumulator()
		{
			Reset();
		}
		#endregion
		#region Properties
		
		public ArithmeticItem<T> Sum {
			get {return sum;}
		}
		
		public ArithmeticItem<T> Mean {
			// With no items, a double mean is 0.0/0, which is NaN, while for int or long the
			// integer division by zero throws.
			get {return sum/count;}
		}
		
		public double StandardDeviation {
			get {
				if (count >= 2) {
					// Computes (squaredSum − |sum|²/count)/(count − 1). For items 1, 2 and 3 this
					// is (14 − 36/3)/2 = 1, so the deviation is 1 and the standard error is 1/√3 ≈
					// 0.577.
					return Math.Sqrt((squaredSum - sum.AbsoluteValueSquared/count)/(count-1));
				}
				else {
					return double.NaN;
				}
			}
		}
		
		public double StandardError {
			get {
				if (count >= 2) {
					return StandardDeviation / Math.Sqrt(count);
				}
				else {
					return double.NaN;
				}
			}
		}
		
		public int Count {
			get {return count;}
		}
		#endregion
		#region Methods
		
		public void Add(T item) {
			ArithmeticItem<T> wrappedItem = (ArithmeticItem<T>)item;
			sum += wrappedItem;
			squaredSum += wrappedItem.AbsoluteValueSquared;
			++count;
		}
		
		public override int GetHashCode()
		{
			return sum.Value.GetHashCode() ^ squaredSum.GetHashCode() ^ count.GetHashCode();
		}
		
		public void Reset() {
			sum = ArithmeticItem<T>.Zero;
			squaredSum = 0;
			count = 0;
		}
		#endregion
	}
}
