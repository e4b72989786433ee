/*
 * Smooths a signal by replacing each point with the mean of the points within a half-width on
 * either side, with the window clipped at both ends. Transform builds a result of the same kind as
 * the input. It converts an absolute width to a count of indices using the sample spacing, then
 * averages index by index.
 */
using System;
using System.Collections.Generic;

namespace RennoVex.SignalAnalysis
{
	/// <summary>
	/// Represents a sliding window for moving average calculation
	/// and the corresponding transformation on signals.
	/// </summary>
	public class MovingAverage : ISignalTransformation
	{
		//--------------------------------------------------------------------
		#region Fields

		protected double width;
		/// <summary>
		/// Absolute means width is in x units; any other unit takes width as a whole number of
		/// indices, truncated.
		/// </summary>
		protected WidthUnit widthUnit;

		#endregion


		//--------------------------------------------------------------------
		#region Construction

		public MovingAverage(double width, WidthUnit widthUnit)
		{
			this.width = width;
			this.widthUnit = widthUnit;
		}

		public MovingAverage(double width)
			: this(width, WidthUnit.Absolute) { }

		public MovingAverage()
			: this(1.0, WidthUnit.Absolute) { }

		#endregion


		//--------------------------------------------------------------------
		#region Properties

		public double Width
		{
			get { return width; }
			set { width = value; }
		}

		public WidthUnit WidthUnit
		{
			get { return widthUnit; }
			set { widthUnit = value; }
		}

		#endregion


		//--------------------------------------------------------------------
		#region ISignalTransformation

		public ISignal Transform(ISignal original)
		{
			ISignal transformed = null;
			
			double dx = double.NaN;
			if (original is ScaledSignal)
			{
				transformed = new ScaledSignal((original as ScaledSignal).XScale.Clone());
				dx = (original as ScaledSignal).XScale.Increment;
			}
			else if (original is UnevenSignal)
			{
				transformed = new UnevenSignal(original.X, original.Y);
				// Only the spacing of the first two points of an uneven signal is used.
				dx = original.X[1] - original.X[0];
			}

			// Example: width 0.5 with spacing 0.1 gives a half-width of 5 indices, so each full
			// window spans 11 points.
			int localWidth = widthUnit == WidthUnit.Absolute ? (int) Math.Round(width / dx, MidpointRounding.AwayFromZero) : (int) width;
			for (int i = 0; i < original.Count; i++)
			{
				transformed[i] = GetLocalAverage(original, i, localWidth);
			}

			return transformed;
		}

		protected double GetLocalAverage(IList<double> list, int index, int widthInIndices)
		{
			// At index 0 with half-width 2 the window is indices 0 to 2, so points near the edges
			// average fewer values; a half-width of 0 returns the point itself.
			int firstIndex = index - widthInIndices;
			int secondIndex = index + widthInIndices;
			int pointCount = 0;
			double sum = 0.0;

			if (firstIndex < 0)
				firstIndex = 0;
			if (secondIndex >= list.Count)
				secondIndex = list.Count - 1;

			for (int i = firstIndex; i <= secondIndex; i++)
			{
				sum += list[i];
				pointCount++;
			}

			return sum / pointCount;
		}

		#endregion
	}
}
