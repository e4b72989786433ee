/*
 * Stores a signal sampled at arbitrary x positions as two parallel lists that every mutating
 * member changes together at the same index. As an IList<double> it exposes only the y-values:
 * lookup, enumeration, copying and indexing act on y. The single-value Add and Insert throw
 * because they carry no x, so the two-value overloads are the way to add points. Reciprocal and
 * SubtractMean return new signals with the same x-values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RennoVex.Mathematics;

namespace RennoVex.SignalAnalysis
{
    public class UnevenSignal : ISignal, IList<double>
    {
        /// <summary>
        /// These are public fields, so code that edits them directly must keep the counts equal,
        /// because Reciprocal and SubtractMean index y by the count of x.
        /// </summary>
        public List<double> x;
        public List<double> y;

        public UnevenSignal(IList<double> x, IList<double> y)
        {
            // Both inputs are copied into new lists and null gives an empty list; the two lengths
            // are not compared.
            this.x = x == null ? new List<double>() : new List<double>(x);
            this.y = y == null ? new List<double>() : new List<double>(y);
        }

        public UnevenSignal(int capacity)
        {
            x = new List<double>(capacity);
            y = new List<double>(capacity);
        }

        /// <summary>
        /// Return the live lists rather than copies, so edits made through them change this signal.
        /// </summary>
        public IList<double> X { get { return x; } }
        public IList<double> Y { get { return y; } }

        public ISignal Reciprocal()
        {
            var reciprocal = new UnevenSignal(x.Count);
            for (int i = 0; i < x.Count; i++)
            {
                reciprocal.Add(x[i], 1.0 / y[i]);
            };
            return reciprocal;
        }

        public ISignal SubtractMean()
        {
            var result = new UnevenSignal(x.Count);
            double mean = this.GetMean();
            for (int i = 0; i < x.Count; i++)
            {
                result.Add(x[i], y[i] - mean);
            };
            return result;
        }

        #region IList<double> Members

        public int IndexOf(double item) { return y.IndexOf(item); }
        public void Insert(int index, double item) { throw new InvalidOperationException("The use of this method is not allowed in this class."); }
        public void Insert(int index, double xItem, double yItem)
        {
            x.Insert(index, xItem);
            y.Insert(index, yItem);
        }

        public void RemoveAt(int index)
        {
            x.RemoveAt(index);
            y.RemoveAt(index);
        }
        
        #endregion

        #region ICollection<double> Members
        
        public void Add(double item) { throw new InvalidOperationException("The use of this method is not allowed in this class."); }
        public void Add(double xItem, double yItem)
        {
            x.Add(xItem);
            y.Add(yItem);
        }

        public void Clear()
        {
            x.Clear();
            y.Clear();
        }

        public bool Contains(double item) { return y.Contains(item); }
        public void CopyTo(double[] array, int arrayIndex) { y.CopyTo(array, arrayIndex); }
        public int Count { get { return y.Count; } }
        public bool IsReadOnly { get { return ((ICollection<double>)y).IsReadOnly; } }

        /// <summary>
        /// List.Remove drops the first match, at the same index IndexOf found, so the x at that
        /// index goes with it; example: x=[0,1,2], y=[5,7,5] minus 5 leaves x=[1,2], y=[7,5].
        /// </summary>
        public bool Remove(double item)
        {
            var index = y.IndexOf(item);
            if (index < 0) return false;
            if(y.Remove(item))
            {
                x.RemoveAt(index);
                return true;
            };
            return false;
        }

        #endregion

        #region IEnumerable<double> Members

        public IEnumerator<double> GetEnumerator() { return y.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return y.GetEnumerator(); }

        #endregion

        public double Mean { get { return DoubleListExtensions.GetMean(y); } }

        public double this[int index] { get { return y[index]; } set { y[index] = value; } }
    }
}
