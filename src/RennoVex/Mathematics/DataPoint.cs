/*
 * Holds a fixed x and y mapping plus an accumulator of further y readings, and exposes their count
 * and standard error. Readings arrive either as bare y values or as mappings whose x must match
 * exactly. Equality adds the reading count and standard error to the base mapping comparison, so
 * two points match only when both are DataPoint instances with equal statistics.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RennoVex.Mathematics.Arithmetics;

namespace RennoVex.Mathematics
{
    public sealed class DataPoint : Mapping<double, double>
    {
        public DataPoint(double x, double y)
            : base(x, y)
        {
            this.accumulator = new Accumulator<double>();
        }

        public int DataCount
        {
            get
            {
                return this.accumulator.Count;
            }
        }

        public double Error
        {
            get
            {
                return this.accumulator.StandardError;
            }
        }

        public void Accumulate(double newY)
        {
            this.accumulator.Add(newY);
        }

        public void Accumulate(Mapping<double, double> mapping)
        {
            // The comparison is exact in floating point, so an x of 1.0 rejects 1.0000001; the
            // exception carries both values in its Data.
            if (mapping.X != this.x)
            {
                var exception = new Exception("X coordinate mismatch.");
                exception.Data.Add("Expected x coordinate", this.x);
                exception.Data.Add("Received x coordinate", mapping.X);

                throw exception;
            }

            this.Accumulate(mapping.Y);
        }

        public override bool Equals(Mapping<double, double> other)
        {
            // A mapping that is not a DataPoint becomes null here, and CompareStatistics then
            // returns false even when x and y agree.
            return base.Equals(other) &&
                   this.CompareStatistics(other as DataPoint);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ this.accumulator.GetHashCode();
        }

        private bool CompareStatistics(DataPoint other)
        {
            if (object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (this.accumulator.Count != other.accumulator.Count)
            {
                return false;
            }

            return this.accumulator.StandardError == other.accumulator.StandardError;
        }

        private Accumulator<double> accumulator;
    }
}
