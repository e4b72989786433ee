namespace RennoVex.Mathematics
{
	/// <summary>
	/// A bin of a <see cref="Histogram"/>: the values from its minimum up to its minimum plus its width.
	/// </summary>
	public class Bin
	{
		// MEMBERS //////////////////////////////////////////////////////////////

		/// <summary>
		/// The smallest value of the bin.
		/// </summary>
		protected double min;

		/// <summary>
		/// The width of the bin.
		/// </summary>
		protected double width;

		/// <summary>
		/// The number of values counted in the bin.
		/// </summary>
		protected int count;

		// METHODS //////////////////////////////////////////////////////////////

		/// <summary>
		/// Constructs an empty bin.
		/// </summary>
		public Bin(double min, double width)
		{
			this.min = min;
			this.width = width;
		}

		/// <summary>
		/// Gets the smallest value of the bin.
		/// </summary>
		public double Min
		{
			get { return min; }
		}

		/// <summary>
		/// Gets the number of values counted in the bin.
		/// </summary>
		public int Count
		{
			get { return count; }
		}

		/// <summary>
		/// Counts one more value in the bin.
		/// </summary>
		public static Bin operator ++(Bin bin)
		{
			// Changes the bin in place and returns the same object, so the assignment that x++
			// performs stores the same instance back, and the count lands in the bin held by the
			// list.
			bin.count++;
			return bin;
		}
	}
}
