/*
 * Stores a growable sequence of (x, y) points in two parallel double arrays, with count marking
 * how many leading slots are in use, and presents them as a list of Point<double> objects built on
 * demand. Add, Insert and the list members grow storage through EnsureCapacity, which sets
 * Capacity, and the Capacity setter is the one place that reallocates and copies. The SetItems
 * overloads instead adopt or build whole arrays and set count to their length. GetPointsInRange
 * and UpdateBounds scan only the first count slots, and the nested Enumerator walks the list
 * through its indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RennoVex.Controls
{
    public class SlimDataPointList : IDataPointList
    {
        #region Constructors

        public SlimDataPointList(int capacity)
        {
            this.count = 0;
            this.x = new double[capacity];
            this.y = new double[capacity];
        }

        static SlimDataPointList()
        {
            SlimDataPointList.DefaultCapacity = 100;
            SlimDataPointList.emptyArray = new double[0];
        }

        #endregion

        #region Fields

        public static int DefaultCapacity;

        /// <summary>
        /// Shared zero-length array that Capacity assigns to both x and y when the capacity is set
        /// to zero or less, so no new empty arrays are allocated.
        /// </summary>
        protected static double[] emptyArray;

        #endregion

        #region Protected Fields

        /// <summary>
        /// count is the number of valid points; slots from count up to the array length are spare
        /// storage, and RemoveAt and Clear zero the slots they free.
        /// </summary>
        protected int count = 0;
        /// <summary>
        /// x and y have the same length after each constructor, Capacity change and SetItems call,
        /// and Capacity reads y.Length as that shared length.
        /// </summary>
        protected double[] x = null;
        protected double[] y = null;

        #endregion

        #region Protected Fields

        /// <summary>
        /// Exposed through SyncRoot for callers to lock on; the methods in this class take no lock
        /// themselves.
        /// </summary>
        protected object syncRoot = new object();
        /// <summary>
        /// When true, GetPointsInRange treats x as non-decreasing and stops at the first point
        /// beyond the range.
        /// </summary>
        protected bool assumeXMonotonicity = true;

        #endregion

        #region Public Properties

        public bool AssumeXMonotonicity
        {
            get { return this.assumeXMonotonicity; }
            set { this.assumeXMonotonicity = value; }
        }

        public int Capacity
        {
            get { return this.y.Length; }
            set
            {
                if (value != y.Length)
                {
                    if (value > 0)
                    {
                        // Shrinking keeps the newest points: with count 10 and a new capacity of
                        // 4, startIndex is 6 and keptCount is 4, so entries 6 to 9 move to slots 0
                        // to 3 and count becomes 4. Growing keeps every point from index 0.
                        int startIndex = value < this.count ? this.count - value : 0;
                        int keptCount = Math.Min(this.count, value);
                        double[] x = new double[value];
                        double[] y = new double[value];
                        if (this.count > 0)
                        {
                            Array.Copy(this.x, startIndex, x, 0, keptCount);
                            Array.Copy(this.y, startIndex, y, 0, keptCount);
                        }
                        this.x = x;
                        this.y = y;
                        this.count = keptCount;
                    }
                    else
                    {
                        // A capacity of zero or less drops every point and shares the static empty
                        // array instead of allocating.
                        this.x = emptyArray;
                        this.y = emptyArray;
                        this.count = 0;
                    }
                }
            }
        }

        public object SyncRoot
        {
            get { return this.syncRoot; }
        }

        #endregion

        #region Public Methods

        public void Add(double x, double y)
        {
            // Grows only when every slot is used; EnsureCapacity doubles the length, so a long run
            // of Adds reallocates only occasionally.
            if (this.count == this.y.Length)
            {
                EnsureCapacity(this.count + 1);
            }

            this.x[this.count] = x;
            this.y[this.count] = y;
            this.count++;
        }

        /// <summary>
        /// Returns the points with x in [xMinimum, xMaximum] plus one neighbour on each side, so a
        /// line drawn through them reaches the range edges. For x = 0,1,2,3,4 and range 1.5 to 2.5,
        /// index 2 is the first hit and adds x = 1 before it; index 3 is above the range, so with
        /// AssumeXMonotonicity it adds x = 3 and returns [1, 2, 3]. When no point lies inside but
        /// one lies above, the two points around the gap are returned. Without the flag, points
        /// above the range are skipped and the scan runs to the end.
        /// </summary>
        public List<Point<double>> GetPointsInRange(double xMinimum, double xMaximum)
        {
            if (this.x == null)
                return null;
            if (this.y == null)
                return null;

            List<Point<double>> result = new List<Point<double>>();
            bool firstInRange = true;
            for (int i = 0; i < this.count; i++)
            {
                if (this.x[i] >= xMinimum)
                {
                    if (this.x[i] <= xMaximum)
                    {
                        if (firstInRange)
                        {
                            firstInRange = false;
                            if (i > 0)
                                result.Add(new Point<double>(this.x[i - 1], this.y[i - 1]));
                        }
                        result.Add(new Point<double>(this.x[i], this.y[i]));
                    }
                    else if (this.assumeXMonotonicity)
                    {
                        // firstInRange still being true here means no point fell inside the range,
                        // so the point before the gap is added to bracket it.
                        if (firstInRange && i > 0)
                            result.Add(new Point<double>(this.x[i - 1], this.y[i - 1]));
                        result.Add(new Point<double>(this.x[i], this.y[i]));
                        return result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adopts the caller's arrays as storage rather than copying them, so later writes to those
        /// arrays show up in the list; when the lengths differ, the longer one is replaced by a
        /// copy truncated to the shorter length. Null or empty input clears the list and keeps the
        /// current storage.
        /// </summary>
        public void SetItems(double[] x, double[] y)
        {
            if (x == null || y == null)
            {
                this.Clear();
                return;
            }
            if (x.Length == 0 || y.Length == 0)
            {
                this.Clear();
                return;
            }

            this.x = x;
            this.y = y;

            if (this.x.Length < this.y.Length)
            {
                this.y = new double[this.x.Length];
                Array.Copy(y, this.y, this.x.Length);
            }
            else if (this.x.Length > this.y.Length)
            {
                this.x = new double[this.y.Length];
                Array.Copy(x, this.x, this.y.Length);
            }

            // count equals the full array length, so the list has no spare slots and the next Add
            // reallocates through EnsureCapacity.
            this.count = this.y.Length;
        }

        /// <summary>
        /// Keeps y as given and builds evenly spaced x values: with x0 = 10 and dx = 0.5, x is 10,
        /// 10.5, 11 and so on.
        /// </summary>
        public void SetItems(double[] y, double x0, double dx)
        {
            if (y == null || y.Length == 0)
            {
                this.Clear();
                return;
            }

            this.y = y;
            this.count = this.y.Length;
            this.x = new double[this.count];
            for (int i = 0; i < this.count; i++)
            {
                this.x[i] = x0 + i * dx;
            }
        }

        public void SetItems(double[] y, double x0, double dx, int maxPoints)
        {
            if (y.Length <= maxPoints)
            {
                this.SetItems(y, x0, dx);
                return;
            }

            // step is the ratio rounded up: 1000 values with maxPoints 300 give ceil(3.33) = 4,
            // and the spacing passed on becomes dx * 4.
            long step = (long)Math.Ceiling((double)y.Length / (double)maxPoints);

            this.SetItems(RennoVex.Mathematics.DoubleListExtensions.Decimate(y, (int)step), x0, dx * step);
        }

        public bool UpdateBounds(out double xMinimum, out double xMaximum, out double yMinimum, out double yMaximum)
        {
            // An empty list reports NaN for all four bounds and returns false, so callers can tell
            // there is nothing to scale to.
            if (this.count < 1)
            {
                xMinimum = double.NaN;
                xMaximum = double.NaN;
                yMinimum = double.NaN;
                yMaximum = double.NaN;
                return false;
            }

            xMinimum = this.x[0];
            xMaximum = this.x[0];
            yMinimum = this.y[0];
            yMaximum = this.y[0];

            // Because both bounds start at the first point, a value below the minimum can never
            // also be above the maximum, so the else-if misses no update.
            for (int i = 0; i < this.count; i++)
            {
                if (this.x[i] < xMinimum)
                    xMinimum = this.x[i];
                else if (this.x[i] > xMaximum)
                    xMaximum = this.x[i];

                if (this.y[i] < yMinimum)
                    yMinimum = this.y[i];
                else if (this.y[i] > yMaximum)
                    yMaximum = this.y[i];
            }

            return true;
        }

        #endregion

        #region IDataPointList Members

        /// <summary>
        /// The list keeps no Point objects: each get builds a new one from the two arrays, and
        /// changes reach the list only through set, which copies X and Y back in.
        /// </summary>
        public Point<double> this[int index]
        {
            get
            {
                if (index >= this.count)
                    throw new ArgumentOutOfRangeException();

                return new Point<double>(this.x[index], this.y[index]);
            }
            set
            {
                if (index >= this.count)
                    throw new ArgumentOutOfRangeException();

                this.x[index] = value.X;
                this.y[index] = value.Y;
            }
        }

        #endregion

        #region IList<Point<double>> Members

        /// <summary>
        /// Finds the first index whose x and y both equal the item's, using exact double
        /// comparison: Array.IndexOf finds the next matching x within the used slots, and the loop
        /// resumes one past each match whose y differs. For x = 1,2,1 and y = 5,6,7, searching for
        /// (1,7) hits index 0, rejects it on y, then searches indices 1 to 2 and finds index 2.
        /// </summary>
        public int IndexOf(Point<double> item)
        {
            int result = Array.IndexOf(this.x, item.X, 0, this.count);

            while (result >= 0 && this.y[result] != item.Y)
                result = Array.IndexOf(this.x, item.X, result + 1, this.count - result - 1);
            if (result < 0)
                return -1;

            return result;
        }

        /// <summary>
        /// index may equal count, which appends; a smaller index first shifts entries index to
        /// count-1 one slot right after room has been made.
        /// </summary>
        public void Insert(int index, Point<double> item)
        {
            if (index > this.count)
            {
                throw new ArgumentOutOfRangeException("index", index, "Index must be less than or equal to count.");
            }

            if (this.count == this.y.Length)
                EnsureCapacity(this.count + 1);
            if (index < this.count)
            {
                Array.Copy(this.x, index, this.x, index + 1, this.count - index);
                Array.Copy(this.y, index, this.y, index + 1, this.count - index);
            }

            this.x[index] = item.X;
            this.y[index] = item.Y;
            this.count++;
        }

        public void RemoveAt(int index)
        {
            if (index >= this.count)
            {
                throw new ArgumentOutOfRangeException("index", index, "Index must be less than or equal to count.");
            }

            // count is reduced first so that count - index is the number of entries after the
            // removed one; the freed last slot is then zeroed.
            this.count--;
            if (index < this.count)
            {
                Array.Copy(this.x, index + 1, this.x, index, this.count - index);
                Array.Copy(this.y, index + 1, this.y, index, this.count - index);
            }

            this.x[this.count] = 0;
            this.y[this.count] = 0;
        }

        #endregion

        #region ICollection<Point<double>> Members

        public void Add(Point<double> item)
        {
            this.Add(item.X, item.Y);
        }

        /// <summary>
        /// Only the used slots are zeroed and the arrays keep their length, so the capacity is
        /// unchanged.
        /// </summary>
        public void Clear()
        {
            if (this.count > 0)
            {
                Array.Clear(this.x, 0, this.count);
                Array.Clear(this.y, 0, this.count);
                this.count = 0;
            }
        }

        /// <summary>
        /// Linear scan with exact equality on both coordinates, matching the test IndexOf uses.
        /// </summary>
        public bool Contains(Point<double> item)
        {
            if (ReferenceEquals(item, null))
                return false;

            for (int i = 0; i < this.count; i++)
            {
                if (this.x[i] == item.X && this.y[i] == item.Y)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Writes a new Point for each used slot starting at arrayIndex, so the target needs room
        /// for count entries from there.
        /// </summary>
        public void CopyTo(Point<double>[] array,int arrayIndex)
        {
            for (int i = 0; i < this.count; i++)
            {
                array[arrayIndex + i] = new Point<double>(x[i], y[i]);
            }
        }

        public int Count
        {
            get { return this.count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(Point<double> item)
        {
            int index = this.IndexOf(item);

            if (index >= 0)
            {
                this.RemoveAt(index);
                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerable<Point<double>> Members

        public IEnumerator<Point<double>> GetEnumerator()
        {
            return new Enumerator(this);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Doubles the length, starting at 4 from an empty array, and uses min directly when
        /// doubling is not enough; a full list of 100 grows to 200.
        /// </summary>
        private void EnsureCapacity(int min)
        {
            if (this.y.Length < min)
            {
                int length = this.y.Length == 0 ? 4 : this.y.Length * 2;
                if (length < min)
                    length = min;

                this.Capacity = length;
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Reads the list through its indexer; after the last item index is parked at count + 1,
        /// and the non-generic Current uses that value and 0 to detect positions after the end and
        /// before the start.
        /// </summary>
        [Serializable]
        public struct Enumerator : IEnumerator<Point<double>>, IDisposable, IEnumerator
        {
            internal Enumerator(SlimDataPointList list)
            {
                this.list = list;
                this.index = 0;
                this.current = null;
            }

            #region Fields

            private SlimDataPointList list;
            private int index;
            private Point<double> current;

            #endregion

            #region IEnumerator<Point<double>> Members

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                // The list's count is read on every call, so points added during the enumeration
                // are also visited.
                if (this.index < this.list.count)
                {
                    this.current = this.list[this.index];
                    this.index++;
                    return true;
                }

                return this.MoveNextRare();
            }

            public void Reset()
            {
                this.index = 0;
                this.current = null;
            }

            /// <summary>
            /// Unlike the non-generic Current, this returns null before the first MoveNext and
            /// after the end instead of throwing.
            /// </summary>
            public Point<double> Current
            {
                get { return this.current; }
            }

            private bool MoveNextRare()
            {
                this.index = this.list.count + 1;
                this.current = null;
                return false;
            }

            object IEnumerator.Current
            {
                get
                {
                    if (this.index == 0 || this.index == this.list.count + 1)
                    {
                        throw new InvalidOperationException();
                    }
                    return this.current;
                }
            }

            #endregion
        }

        #endregion
    }
}
