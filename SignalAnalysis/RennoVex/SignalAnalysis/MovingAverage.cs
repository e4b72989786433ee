using System;
using System.Collections.Generic;

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Identifies the unit in which <see cref="MovingAverage.Width"/> was specified.
    /// </summary>
    public enum WidthUnit
    {
        /// <summary>
        /// The width was specified in the absolute unit
        /// </summary>
        Absolute,
        /// <summary>
        /// The width was specified in indices.
        /// </summary>
        Indices,
    }

    /// <summary>
    /// Implements a moving average filter.
    /// </summary>
    public class MovingAverage : IFilter
    {
        /// <summary>
        /// A <see cref="System.Double"/> indicating the actual width specified.
        /// </summary>
        protected double width;
        /// <summary>
        /// A <see cref="WidthUnit"/> indicating the unit in which <see cref="MovingAverage.width"/> was specified.
        /// </summary>
        protected WidthUnit widthUnit;

        /// <summary>
        /// Initialises a new instance of the <see cref="MovingAverage"/> class.
        /// </summary>
        /// <param name="width">A <see cref="System.Double"/> value specifying the width.</param>
        /// <param name="widthUnit">A <see cref="WidthUnit"/> value indicating the unit in which <paramref name="width"/> is
        /// specified.</param>
        public MovingAverage(double width, WidthUnit widthUnit)
        {
            // Neither the width nor the unit is validated here or in the setters.
            this.width = width;
            this.widthUnit = widthUnit;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MovingAverage"/> class.
        /// </summary>
        /// <param name="width">A <see cref="System.Int32"/> value specifying the width in absolute unit.</param>
        public MovingAverage(double width) : this(width, WidthUnit.Absolute) { }

        /// <summary>
        /// Initialises a new instance of the <see cref="MovingAverage"/> class.
        /// </summary>
        public MovingAverage() : this(1.0, WidthUnit.Absolute) { }

        /// <summary>
        /// Gets or sets a <see cref="System.Double"/> indicating the width of the filter.
        /// </summary>
        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="WidthUnit"/> value indicating the unit in which <see cref="Width"/> is
        /// specified.
        /// </summary>
        public WidthUnit WidthUnit
        {
            get
            {
                return this.widthUnit;
            }
            set
            {
                this.widthUnit = value;
            }
        }

        // Performs a filter on an original signal.
        /// <summary>
        /// Filters the <paramref name="original"/> with the desired filter.
        /// </summary>
        /// <param name="original">The signal to be filtered.</param>
        /// <returns>The filtered signal.</returns>
        public Signal Filter(Signal original)
        {
            // The output gets a cloned scale and its own array of the same length, so the original
            // signal is never modified.
            Signal processed = new Signal(original.XScale.Clone(), new double[original.YValues.Count]);
            // Half-width of the window in indices, so each window spans 2 * realWidth + 1 points.
            // For an absolute width, rounding is away from zero: width 0.25 with increment 0.1
            // gives 2.5, then 3, so the window is 7 points. An index width is truncated, so 2.7
            // becomes 2. A width of 0 leaves each point as is.
            int realWidth = this.widthUnit == WidthUnit.Absolute ? (int)Math.Round(this.width / original.XScale.Increment, MidpointRounding.AwayFromZero) : (int)this.width;
            for ( int i = 0; i < processed.YValues.Count; i++ )
            {
                // Always reads from the original values, never from processed, so earlier averages
                // do not feed later ones. Each point re-sums its whole window, so the cost grows
                // with length times width.
                processed[i] = this.GetLocalAverage(original.YValues, i, realWidth);
            }
            return processed;
        }

        /// <summary>
        /// Gets the local average of an <see cref="IList{T}"/>(T = System.Double) collection.
        /// </summary>
        /// <param name="list">An <see cref="IList{T}"/> collection to retrieve points from.</param>
        /// <param name="index">The point were the local average should be calculated.</param>
        /// <param name="widthInIndices">The filter width in indices.</param>
        /// <returns></returns>
        protected double GetLocalAverage(IList<double> list, int index, int widthInIndices)
        {
            int startIndex = index - widthInIndices;
            int endIndex = index + widthInIndices;
            int points = 0;
            double value = 0;

            // Windows are clipped at both ends, so edge points average fewer samples. With width
            // 3, index 0 averages indices 0 to 3, which is 4 points.
            if ( startIndex < 0 )
            {
                startIndex = 0;
            }
            if ( endIndex >= list.Count )
            {
                endIndex = list.Count - 1;
            }

            for ( int i = startIndex; i <= endIndex; i++ )
            {
                value += list[i];
                points++;
            }
            return value / points;
        }
    }
}
