using System;
using System.Collections.Generic;

namespace RennoVex.SignalAnalysis
{
	/// <summary>
	/// Finds the peaks of a signal by the downward zero crossings of its derivative.
	/// </summary>
	public class PeakDetector : ISignalTransformation
	{
		protected double filterTime = 20.0;
		protected int sensitivity = 50;
		protected double preInterval = 0.02;
		protected double postInterval = 0.05;


		public ISignal Transform(ISignal original)
		{
			double dt = (original is ScaledSignal ?
							((original as ScaledSignal).XScale.Increment) :
							(original.X[1] - original.X[0]));

			List<int> peakIndices = FindPeaks(original.Y, dt, -1);

			UnevenSignal transformed = new UnevenSignal(peakIndices.Count);
			for (int i = 0; i < peakIndices.Count; i++)
			{
				transformed.Add(original.X[peakIndices[i]], original[peakIndices[i]]);
			}

			return transformed;
		}

		/// <summary>
		/// Finds the indices of the peaks in a signal.
		/// </summary>
		/// <param name="original">The y-values of the signal.</param>
		/// <param name="dt">Time between neighbouring samples.</param>
		/// <param name="maxT">Last time to analyse; a negative value means the whole signal.</param>
		public List<int> FindPeaks(IList<double> original, double dt, double maxT)
		{
			double minTimeBetweenPeaks = 2.0;
			// The minimum peak spacing of 2.0 time units, expressed in samples.
			int stepSizeBetweenPeaks = (int)(minTimeBetweenPeaks / dt);
			// A non-negative maxT extends by half the minimum spacing plus one sample. For
			// example, maxT 10 with dt 0.1 gives 111 samples, capped at the signal length.
			int length = (maxT < 0.0 ? original.Count : Math.Min(original.Count, (int)((maxT + minTimeBetweenPeaks / 2.0) / dt + 1.0)));
			double[] dArray = new double[original.Count];
			List<int> peakPositions = new List<int>(length);

			int filterLength, n, pieceLength;
			int lastPeakPosition;
			int peakCount = 0;
			double level, oldLevel;
			double filterMean = 0.0;

			original.CopyTo(dArray, 0);

			// Filtering the signal using moving average (filter time is given in ms)
			filterLength = (int)(filterTime / 1000.0 / dt + 0.5);
			// 20 ms at dt 0.001 gives 20 samples. The filter runs only for 1 to 99 samples. Its
			// window starts at i, which shifts features toward earlier indices; the max search at
			// the end compensates.
			if (filterLength > 0 && filterLength < 100)
			{
				for (int i = 0; i < length - filterLength; i++)
				{
					filterMean = 0.0;
					for (n = i; n < i + filterLength; n++)
						filterMean += original[n];
					dArray[i] = filterMean = filterMean / filterLength;
				}
			}

			// Two point derivative
			for (int i = 0; i < length - 1; i++)
			{
				// Forward difference done in place. Writing in ascending order reads dArray[i + 1]
				// before it is overwritten.
				dArray[i] = dArray[i + 1] - dArray[i];
			}
			// Requires at least two samples in range.
			dArray[length - 1] = dArray[length - 2];

			// Peaks are the downward zero crossings of the derivative
			pieceLength = Math.Max(1, (int)(0.1 / dt));
			lastPeakPosition = 0;
			oldLevel = 0.0;
			level = 0.0;
			for (n = 0; n < stepSizeBetweenPeaks && n < length; n++)
			{
				if (level > dArray[n])
					level = dArray[n];
			}
			// The threshold is the most negative slope in the window, scaled by (100 -
			// sensitivity) percent. With sensitivity 50, that is half of it.
			level = level * (100 - sensitivity) / 100.0;

			for (int i = 0; i < length - stepSizeBetweenPeaks / 2; i++)
			{
				// A peak is where the slope drops through the threshold from above, at least
				// max(1, 0.1 / dt) samples after the previous peak.
				if (oldLevel >= level && dArray[i] < level && (i - lastPeakPosition) > Math.Max(1.0, 0.1 / dt))
				{
					peakPositions.Add(i);
					peakCount++;
					lastPeakPosition = i;
				}
				oldLevel = dArray[i];

				// Every 0.1 time units, the threshold is recomputed from a window of half the
				// minimum spacing on each side.
				if (i % pieceLength == pieceLength - 1) // start analysing the next piece
				{
					n = i - stepSizeBetweenPeaks / 2;
					if (n < 0)
						n = 0;
					level = 0.0;
					for (; n < i + stepSizeBetweenPeaks / 2; n++)
					{
						if (level > dArray[n])
							level = dArray[n];
					}
					level = level * (100 - sensitivity) / 100.0;
				}
			}

			// Find the maximum of the original signal close to each peak position
			for (n = 0; n < peakCount; n++)
			{
				// The peak moves to the maximum of the unfiltered signal within preInterval before
				// and postInterval after the detected index.
				int startPosition = peakPositions[n] - (int)(preInterval / dt);
				if (startPosition < 0)
					startPosition = 0;
				int endPosition = peakPositions[n] + (int)(postInterval / dt);
				if (endPosition > length)
					endPosition = length;

				int maxPosition = startPosition;
				double peakMax = original[startPosition];
				for (int i = startPosition; i < endPosition; i++)
				{
					if (peakMax < original[i])
					{
						peakMax = original[i];
						maxPosition = i;
					}
				}
				peakPositions[n] = maxPosition;
			}

			return peakPositions;
		}

		//overloaded version
		public List<int> FindPeaks(IList<double> original, double dt) { return FindPeaks(original, dt, -1); }
	}
}
