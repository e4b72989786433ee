/*
 * A data point whose y is the running mean of repeated measurements at one x, with an error
 * estimate kept up to date from a running mean square. Accumulate folds each new y into the mean
 * and mean square and recomputes the error as the standard deviation divided by the square root of
 * count minus one. Equality adds the error to the type and coordinate check inherited from Point.
 */
using System;

namespace RennoVex
{
    public class DataPoint : Point<double>
    {
        protected double error;

        /// <summary>
        /// Running mean of squared y values, so the deviation is sqrt(meanSquare - y²) without
        /// storing samples.
        /// </summary>
        protected double meanSquare;

        protected int dataCount;

        public DataPoint(double x, double y, double error) : base(x, y)
        {
            this.error = error;
            // -1 marks a point built with a given error but no count; Accumulate treats it as one
            // measurement.
            this.dataCount = -1;
            meanSquare = y * y;
        }

        public DataPoint(double x, double y) : this(x, y, double.NaN)
        {
            this.dataCount = 1;
        }

        public int DataCount
        {
            get
            {
                return dataCount;
            }
        }

        public double Error
        {
            get
            {
                return error;
            }
        }

        public void Accumulate(double newY)
        {
            if (dataCount == -1)
            {
                dataCount = 1;
            }

            // Weighted update of both means. E.g. a point at y 2 (count 1, mean square 4) given 4
            // becomes y 3 and mean square 10; with count 2 the deviation is sqrt(10 - 9) = 1 and
            // the error 1 / sqrt(1) = 1.
            y = (dataCount * y + newY) / (dataCount + 1);
            meanSquare = (dataCount * meanSquare + newY * newY) / (dataCount + 1);

            dataCount++;
            if (dataCount < 2)
            {
                error = double.NaN;
                return;
            }

            double deviation = Math.Sqrt(meanSquare - y * y);
            error = deviation / Math.Sqrt(dataCount - 1);
        }

        public void Accumulate(Point<double> point)
        {
            // X values must match exactly; the exception carries both values in Data for
            // ExceptionReporter to list.
            if (point.X != x)
            {
                throw new Exception("X coordinate mismatch.")
                {
                    Data =
                    {
                        { "Expected x coordinate", x },
                        { "Received x coordinate", point.X },
                    }
                };
            }
            Accumulate(point.Y);
        }

        public override bool Equals(Point<double> other)
        {
            // Also requires equal errors, with NaN matching NaN; dataCount and meanSquare are not
            // compared.
            return base.Equals(other) && CompareError(other as DataPoint);
        }

        public override int GetHashCode()
        {
            // Mixes in the error so points that differ only in error tend to hash apart.
            return base.GetHashCode() ^ error.GetHashCode();
        }

        protected bool CompareError(DataPoint other)
        {
            if (ReferenceEquals(other, null)) return false;

            if (double.IsNaN(this.error))
            {
                return double.IsNaN(other.error);
            }
            return error == other.error;
        }
    }
}
