using System;
using System.Collections.Generic;

namespace RennoVex.Mathematics
{
	/// <summary>
	/// A class that defines a set of simple but useful statistical tools as extension methods to double-valued lists.
	/// </summary>
	public static class DoubleListExtensions
	{
		// MEMBERS //////////////////////////////////////////////////////////////

		/// <summary>
		/// Gets or sets the value indicating whether mathematically invalid “not a number” values should be skipped during 
		/// statistical calculations (true) or the result should be set to NaN (false).
		/// </summary>
		public static bool SkipNaN = true;

		/// <summary>
		/// Gets or sets the number of elements in the associated set that were not “not a number” (NaN) in the last
		/// executed statistical functions. 
		/// <remarks>
		/// <para>
		/// Make sure you check this value directly after calling the statistical functions that are associated 
		/// with this property, an operation of any other kind will likely overwrite the value.
		/// </para>
		/// <para>
		/// The value is set to <code>0</code> if all values are NaN.
		/// </para>
		/// </remarks>
		/// </summary>
		private static int notNaNCount;

		// METHODS //////////////////////////////////////////////////////////////

		/// <summary>
		/// Adds the specified list to the associated list.
		/// <para>The operation proceeds over all items of the shorter array.</para>
		/// </summary>
		/// <param name="list">The associated first list.</param>
		/// <param name="other">The second list</param>
		/// <returns>The element-wise sum of the two lists.</returns>
		public static double[] Add(this IList<double> list, IList<double> other)
		{
			// If either list is null, reading Count throws NullReferenceException.
			int smaller = Math.Min(list.Count, other.Count);

			double[] results = new double[smaller];

			for (int ii = 0; ii < results.Length; ii++)
				results[ii] = list[ii] + other[ii];

			return results;
		}

		/// <summary>
		/// Decimates the list by sequentially applying the specified decimation factor
		/// (eg. 2 if the list is to be halved in size).
		/// </summary>
		/// <param name="list">The list to decimate.</param>
		/// <param name="decimation">The decimation factor.</param>
		/// <returns>The decimated array.</returns>
		public static double[] Decimate(this IList<double> list, int decimation)
		{
			// Integer division drops the tail. For example, 10 items with factor 3 give 3 items,
			// taken from indices 0, 3 and 6, and item 9 is lost. A factor of zero throws
			// DivideByZeroException.
			double[] result = new double[list.Count / decimation];

			for (int ii = 0; ii < result.Length; ii++)
				result[ii] = list[ii * decimation];

			return result;
		}

		/// <summary>
		/// Gets the minimum and maximum values stored in the list.
		/// <para>
		/// This method does not take into account mathematically invalid “not a number” values.
		/// </para>
		/// </summary>
		/// <param name="list">The list to analyse.</param>
		/// <param name="min">The minimum value in the collection (returned).</param>
		/// <param name="max">The maximum value in the collection (returned).</param>
		/// <exception cref="NullReferenceException">Thrown if <paramref name="list"/> is a null reference.</exception>
		public static void GetExtrema(this IList<double> list, out double min, out double max)
		{
			double el;

			// The seeds start at opposite ends of the range, so the first real number replaces
			// both. On an empty or all-NaN list the outputs stay at these seeds, with min above
			// max.
			min = double.MaxValue;
			max = double.MinValue;

			for (int ii = 0; ii < list.Count; ii++)
			{
				el = list[ii];

				// Every comparison with NaN is false, so NaN never replaces min or max. This is
				// how NaN is left out here, whatever the value of SkipNaN.
				if (el < min)
					min = el;

				if (el > max)
					max = el;
			}
		}

		/// <summary>
		/// Gets the arithmetic mean of all elements of the specified collection.
		/// <para>
		/// If the <see cref="DoubleListExtensions.SkipNaN"/> property is <code>true</code>, skips values that
		/// are “not a numbers”.
		/// </para>
		/// </summary>
		/// <returns>The arithmetic mean of the elements of the collection.</returns>
		/// <exception cref="NullReferenceException">Thrown if <paramref name="list"/> is a null reference.</exception>
		/// <exception cref="InvalidOperationException">Thrown if <paramref name="list"/> empty.</exception>
		public static double GetMean(this IList<double> list)
		{
			if (list == null)
				throw new NullReferenceException("Mean cannot be calculated: the list is a null reference.");
			if (list.Count <= 0)
				throw new InvalidOperationException("Mean cannot be calculated: the list is empty.");

			int count = 0;
			double sum = 0;

			double element;
			foreach (double item in list)
			{
				element = item;
				// When SkipNaN is false, a NaN is added to sum and counted, so the mean becomes
				// NaN.
				if (SkipNaN && double.IsNaN(element))
					continue;
				sum += element;
				count++;
			}

			// This is set before the zero check so that callers can read the non-NaN count
			// straight away. Zero means every element was NaN and was skipped.
			notNaNCount = count;

			if (count == 0)
				return double.NaN;
			else
				return sum / count;
		}

		/// <summary>
		/// Copies a range of elements to a newly created array.
		/// </summary>
		/// <param name="list">The source list of elements.</param>
		/// <param name="startIndex">The index at which to start copying the elements.</param>
		/// <param name="count">The number of elements to copy.</param>
		/// <returns>The array where the copied elements are stored.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if the start index or the element count are out of the array bounds.</exception>
		public static double[] GetRange(this IList<double> list, int startIndex, int count)
		{
			double[] result = new double[count];

			for (int ii = 0; ii < count; ii++)
				result[ii] = list[startIndex + ii];

			return result;
		}

		/// <summary>
		/// Gets the root mean square of all elements of the specified collection.
		/// <para>
		/// If the <see cref="DoubleListExtensions.SkipNaN"/> property is <code>true</code>, skips values that are “not a numbers”.
		/// </para>
		/// </summary>
		/// <returns>The root mean square of the elements of the collection.</returns>
		/// <exception cref="NullReferenceException">Thrown if <paramref name="list"/> is a null reference.</exception>
		/// <exception cref="InvalidOperationException">Thrown if <paramref name="list"/> is empty.</exception>
		public static double GetRms(this IList<double> list)
		{
			if (list == null)
				throw new NullReferenceException("Root mean square cannot be calculated: the list is a null reference.");
			if (list.Count <= 0)
				throw new InvalidOperationException("Root mean square cannot be calculated: the list is empty.");

			double sumOfSquares = 0;
			int count = 0;
			
			double element;
			// Unlike GetMean and GetSD, this loop does not write notNaNCount.
			foreach (double item in list)
			{
				element = item;

				if (SkipNaN && double.IsNaN(element))
					continue;

				sumOfSquares += element * element;
				count++;
			}

			if (count == 0)
				return double.NaN;
			else
				return Math.Sqrt(sumOfSquares / count);
		}

		/// <summary>
		/// Gets the standard deviation of all elements of the specified collection.
		/// <para>
		/// If the <see cref="DoubleListExtensions.SkipNaN"/> property is <code>true</code>, skips values that are “not a numbers”.
		/// </para>
		/// </summary>
		/// <param name="list">The associated list to analyse.</param>
		/// <param name="isSample">Determines whether the associated list represents an entire population (false) or a sample of a population (true).</param>
		/// <returns>The standard deviation of the elements of the collection.</returns>
		/// <exception cref="System.NullReferenceException">Thrown if the collection is a null reference.</exception>
		/// <exception cref="System.InvalidOperationException">Thrown if the collection is empty.</exception>
		public static double GetSD(this IList<double> list, bool isSample)
		{
			if (list == null)
				throw new NullReferenceException("Standard deviation cannot be calculated: the list is a null reference.");
			if (list.Count <= 0)
				throw new InvalidOperationException("Standard deviation cannot be calculated: the list is empty.");

			double difference;
			// The mean follows the same SkipNaN rule, so both passes exclude the same elements.
			// GetMean also writes notNaNCount, and the value is written again below with the same
			// count.
			double mean = list.GetMean();

			double squareSum = 0;

			int count = 0;
			foreach (double item in list)
			{
				double element = item;

				if (SkipNaN && double.IsNaN(element))
					continue;

				difference = element - mean;
				squareSum += difference * difference;
				count++;
			}

			notNaNCount = count;

			// A sample divides by n - 1, so a single non-NaN value gives a denominator of 0 and a
			// NaN result. For example, {2, 4, 6} has mean 4 and squareSum 8, giving a sample SD of
			// 2 and a population SD of about 1.633.
			int denominator = isSample ? count - 1 : count;
			if (denominator == 0)
				return double.NaN;
			else
				return Math.Sqrt(squareSum / denominator);
		}

		/// <summary>
		/// Gets the standard error (SE) of the associated list of doubles.
		/// <para>
		/// If the <see cref="DoubleListExtensions.SkipNaN"/> property is <code>true</code>, skips values that
		/// are “not a numbers”.
		/// </para>
		/// </summary>
		/// <returns>The standard error of the associated list of doubles</returns>
		/// <exception cref="System.NullReferenceException">Thrown if the collection is a null reference.</exception>
		/// <exception cref="System.InvalidOperationException">Thrown if the collection is empty.</exception>
		public static double GetSE(this IList<double> list)
		{
			if (list == null)
				throw new NullReferenceException("Cannot obtain standard error: the list is a null reference.");
			if (list.Count <= 0)
				throw new InvalidOperationException("Cannot obtain standard error: the list is empty.");

			// The count below depends on GetSD having just written notNaNCount. Any other
			// statistical call placed between these lines would change it.
			double sd = GetSD(list, true);
			// For example, an SD of 2 over 4 values gives an SE of 1.
			int count = SkipNaN ? notNaNCount : list.Count;
			if (count == 0)
				return double.NaN;
			else
				return sd / Math.Sqrt(count);
		}

		/// <summary>
		/// Gets the sum of the values in the list.
		/// <para>
		/// This method takes into account mathematically invalid “not a number” values.
		/// </para>
		/// </summary>
		/// <param name="list">The list to add up the values of.</param>
		/// <returns>The sum of the elements of the list.</returns>
		/// <exception cref="NullReferenceException">Thrown if <paramref name="list"/> is a null reference.</exception>
		public static double GetSum(this IList<double> list)
		{
			// One NaN makes the whole sum NaN. An empty list gives 0.
			double result = 0;

			for (int ii = 0; ii < list.Count; ii++)
				result += list[ii];

			return result;
		}

		/// <summary>
		/// Multiplies all the items of the associated list by the given multiplier
		/// </summary>
		/// <param name="list">The associated list.</param>
		/// <param name="multiplier">The multiplier to apply.</param>
		/// <returns>An array with the multiplied values.</returns>
		public static double[] MultiplyBy(this IList<double> list, double multiplier)
		{
			double[] result = new double[list.Count];

			for (int ii = 0; ii < list.Count; ii++)
				result[ii] = list[ii] * multiplier;

			return result;
		}

		/// <summary>
		/// Normalises all the values within the associated list to fit within a zero-based axis.
		/// </summary>
		/// <param name="list">The associated list.</param>
		/// <returns>The normalised array.</returns>
		public static double[] Normalise(this IList<double> list)
		{
			double max = double.MinValue, min = double.MaxValue;
			double multiplier;
			double[] newList = new double[list.Count];

			for (int ii = 0; ii < list.Count; ii++)
			{
				if (list[ii] < min)
					min = list[ii];
				if (list[ii] > max)
					max = list[ii];
			}

			// A constant list, where max equals min, gets multiplier 0, so every output is 0
			// instead of the result of dividing by zero. An empty list also gets 0. For example,
			// {2, 4, 6} becomes {0, 0.5, 1}. NaN elements stay NaN.
			multiplier = max > min ? 1 / (max - min) : 0;

			for (int ii = 0; ii < list.Count; ii++)
				newList[ii] = (list[ii] - min) * multiplier;

			return newList;
		}

		/// <summary>
		/// Computes and returns the quantile of the associated sample at the specified parameter value.
		/// </summary>
		/// <param name="list">The associated list.</param>
		/// <param name="parameter">
		/// The value at which to compute the quantile (between 0 and 1). For example, the median is the 0.5 quantile.
		/// </param>
		/// <returns>The quantile of the associated list at the specified parameter value.</returns>
		/// <exception cref="NullReferenceException">Thrown if <paramref name="list"/> is a null reference.</exception>
		/// <exception cref="ArgumentException">Thrown if the specified list is empty or the parameter is outside the 0—1 interval.</exception>
		public static double Quantile(this IList<double> list, double parameter)
		{
			if (list == null)
				throw new NullReferenceException("Quantile cannot be calculated: 'list' is a null reference.");

			int count = list.Count;
			if (count <= 0)
				throw new ArgumentException("Quantile cannot be calculated: 'list' is an empty list.");
			// Both bounds are exclusive, so 0 and 1 are rejected.
			if (parameter <= 0 || parameter >= 1)
				throw new ArgumentException("Quantile parameter should be between 0 and 1 (exclusive), whereas the current value is " + parameter.ToString() + ".");

			double result = 0;
			// The product is rounded away from zero. For n = 5 and p = 0.5, 2.5 becomes 3, giving
			// the single middle element at index 2.
			double x = Math.Round(parameter * count, MidpointRounding.AwayFromZero);
			// Exact equality is used here, so the two-sided case applies only when p·n is an
			// integer in double arithmetic. For example, n = 4 and p = 0.5 averages sorted items 1
			// and 2. Because p < 1, index + 1 stays within the list.
			bool twosided = x == parameter * count;
			int index = (int)x - 1;
			// The sorting is done on a copy, so the caller's order is kept. NaN values sort before
			// all numbers and count toward n.
			List<double> localList = new List<double>(list);

			// A p·n below 0.5 rounds to 0, which gives index -1. The index is therefore clamped to
			// the smallest element.
			if (index < 0)
				index = 0;

			localList.Sort();

			if (twosided)
				result = (localList[index] + localList[index + 1]) / 2;
			else
				result = localList[index];

			return result;
		}

		/// <summary>
		/// Subtracts the specified list from the associated list.
		/// <para>The operation proceeds over all items of the shorter array.</para>
		/// </summary>
		/// <param name="list">The associated first list.</param>
		/// <param name="other">The second, subtracted list.</param>
		/// <returns>The element-wise difference of the two lists.</returns>
		public static double[] Subtract(this IList<double> list, IList<double> other)
		{
			int smaller = Math.Min(list.Count, other.Count);

			double[] results = new double[smaller];

			for (int ii = 0; ii < results.Length; ii++)
				results[ii] = list[ii] - other[ii];

			return results;
		}

		/// <summary>
		/// Formats all the list items using the supplied numeric format.
		/// </summary>
		/// <param name="list">The list to string-represent.</param>
		/// <param name="format">The format to apply.</param>
		/// <returns>The string representation of the associated list.</returns>
		public static string ToString(this IList<double> list, string format)
		{
			// Tab is the default separator. These extensions bind only because IList has no
			// instance ToString that takes a string.
			return list.ToString(format, "\t");
		}

		/// <summary>
		/// Formats all the list items using the supplied numeric format and separator.
		/// </summary>
		/// <param name="list">The list to string-represent.</param>
		/// <param name="format">The format to apply.</param>
		/// <param name="separator">The separator to use.</param>
		/// <returns>The string representation of the associated list.</returns>
		public static string ToString(this IList<double> list, string format, string separator)
		{
			string result = string.Empty;

			if (list.Count < 1)
				return result;

			// The first item is written without a separator and every later item gets one in
			// front, so there is no trailing separator. Formatting uses the current culture.
			result += list[0].ToString(format);

			for (int ii = 1; ii < list.Count; ii++)
				result += separator + list[ii].ToString(format);

			return result;
		}
	}
}
