using System;
using System.Collections.Generic;

namespace RennoVex.Mathematics
{
	/// <summary>
	/// A class that implements a histogram of arbitrarily spanned data.
	/// </summary>
	public class Histogram
	{
		// MEMBERS //////////////////////////////////////////////////////////////

		/// <summary>
		/// The minimum value currently represented by the histogram.
		/// </summary>
		protected double min;

		/// <summary>
		/// The maximum value currently represented by the histogram.
		/// </summary>
		protected double max;

		/// <summary>
		/// The width of a histogram bin.
		/// </summary>
		protected double binWidth;

		/// <summary>
		/// The collection of bin associated with this histogram.
		/// </summary>
		protected List<Bin> bins;

		/// <summary>
		/// The total count of numbers added to this histogram.
		/// </summary>
		protected int count;

		// METHODS //////////////////////////////////////////////////////////////

		/// <summary>
		/// Constructs an empty instance of the <see cref="Histogram"/> class.
		/// </summary>
		public Histogram()
		{
		}

		/// <summary>
		/// Adds the specified set of data to the histogram.
		/// </summary>
		/// <param name="data">The list of doubles to add.</param>
		public void Add(IList<double> data)
		{
			if (data.Count <= 0)
				return;

			double dataMin, dataMax;
			data.GetExtrema(out dataMin, out dataMax);

			if (bins == null)
			{
				min = dataMin;
				// The width is 3.5·s/n^(1/3), using the sample SD of the first batch only. Later
				// batches reuse it. For example, s = 2 and n = 8 give a width of 3.5.
				binWidth = 3.5 * data.GetSD(true) / Math.Pow(data.Count, (1d / 3d));

				// A batch whose values are all equal, or all NaN, leaves bins null. The next Add
				// then takes this branch again and sets a new min and width.
				if (min >= dataMax)
					return;

				bins = new List<Bin>();
				// Bins are added until one reaches dataMax, and max is rounded up to a whole
				// number of bins. For example, min 0, dataMax 10 and width 3.5 give bins at 0, 3.5
				// and 7, with max 10.5.
				for (double nextMin = min; nextMin < dataMax; nextMin += binWidth)
					bins.Add(new Bin(nextMin, binWidth));
				max = min + (bins.Count) * binWidth;
			}
			else
			{
				// The range is extended before counting, so every value in the batch falls inside
				// it.
				if (dataMin < min)
					ExtendDown(dataMin);
				if (dataMax > max)
					ExtendUp(dataMax);
			}

			int index;
			double value;
			foreach (double item in data)
			{
				value = item;
				index = GetIndex(value);

				// Values with a negative index, such as NaN, are skipped and are not added to
				// count, so count holds only values that were placed in a bin.
				if (index < 0)
					continue;

				count++;
				bins[index]++;
			}
		}

		/// <summary>
		/// Gets the frequencies obtained for all bins as a collection of 2D points stored
		/// successively in an array.
		/// <para>
		/// The resulting point collection is null if no data has been added to this histogram object.
		/// </para>
		/// </summary>
		/// <param name="isRelative">Indicates whether the returned points should hold relative (true) or absolute (false) values along the y-axis.</param>
		/// <remarks>The bin minimum is stored in the x-value.</remarks>
		public Point<double>[] GetFrequencies(bool isRelative)
		{
			if (bins == null)
				return null;

			Point<double>[] returnValue = new Point<double>[bins.Count];

			for (int ii = 0; ii < bins.Count; ii++)
				returnValue[ii] = new Point<double>(bins[ii].Min, isRelative ? bins[ii].Count / (count * binWidth) : bins[ii].Count);
			return returnValue;
		}

		/// <summary>
		/// Resets this histogram.
		/// </summary>
		public void Reset()
		{
			// Min, max and binWidth are kept, but because bins is null the next Add sets them
			// again.
			bins = null;
			count = 0;
		}

		/// <summary>
		/// Adds new bins towards lesser values of independent variable, until the specified value would be included.
		/// </summary>
		/// <param name="valueToInclude">The smallest value to include after this method call.</param>
		protected void ExtendDown(double valueToInclude)
		{
			// Without this guard, a width of zero or less would loop forever.
			if (binWidth <= 0)
				return;
			while (valueToInclude < min)
			{
				// Inserting at index 0 keeps the bins in ascending order, so index 0 is always the
				// bin that starts at min.
				bins.Insert(0, new Bin(min - binWidth, binWidth));
				min -= binWidth;
			}
		}

		/// <summary>
		/// Adds new bins towards greater values of independent variable, until the specified value would be included.
		/// </summary>
		/// <param name="valueToInclude">The greatest value to include after this method call.</param>
		protected void ExtendUp(double valueToInclude)
		{
			if (binWidth <= 0)
				return;
			while (valueToInclude > max)
			{
				bins.Add(new Bin(max, binWidth));
				max += binWidth;
			}
		}

		/// <summary>
		/// Determines the index of the bin to which the specified value belongs.
		/// </summary>
		/// <param name="d">The value to get bin index for.</param>
		/// <returns>
		/// A non-negative value indicating the bin index on successful detrmination.
		/// <para>
		/// A negative value indicates an error. Precisely:
		/// </para>
		/// <list type="Bullet">
		///		<item>
		///			<description>-1 indicates that the specified value falls outside this histogram extents (below minimum);</description>
		///		</item>
		///		<item>
		///			<description>-2 indicates that the specified value falls outside this histogram extents (above maximum);</description>
		///		</item>
		///		<item>
		///			<description>-3 indicates that the bins have not been added yet or 0 binwidth requested;</description>
		///		</item>
		///		<item>
		///			<description>-4 indicates that the specified value is mathematically invalid “not a number” (NaN).</description>
		///		</item>
		/// </list>
		/// </returns>
		protected int GetIndex(double d)
		{
			if (d < min)
				return -1;

			if (d > max)
				return -2;

			if (binWidth == 0)
				return -3;

			// NaN passes every comparison above, since they are all false for NaN, so it is caught
			// only here.
			if (double.IsNaN(d))
				return -4;

			// A value equal to max gives bins.Count and is clamped into the last bin, so the top
			// edge is inclusive. For example, min 0, width 3.5 and d 10.5 give 3, which is clamped
			// to 2.
			return Math.Min((int)Math.Floor((d - min) / binWidth), bins.Count - 1);
		}
	}
}
