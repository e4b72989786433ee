/*
 * A pair of value-type coordinates, read-only to outside code, with value equality. Equality
 * requires the same runtime type as well as equal coordinates, so a subclass such as DataPoint
 * never equals a plain Point with the same x and y, and subclasses can tighten the check by
 * overriding Equals(Point<T>).
 */
using System;

namespace RennoVex
{
    public class Point<T> : IEquatable<Point<T>>
        where T : struct, IEquatable<T>
    {
        /// <summary>
        /// Protected so subclasses can change them; DataPoint rewrites y as it averages.
        /// </summary>
        protected T x, y;

        public Point(T x, T y)
        {
            this.x = x;
            this.y = y;
        }

        public T X
        {
            get
            {
                return x;
            }
        }

        public T Y
        {
            get
            {
                return y;
            }
        }

        public override bool Equals(object obj)
        {
            // Goes through the virtual overload so subclass rules apply.
            return obj is Point<T> ? Equals((Point<T>)obj) : false;
        }

        public virtual bool Equals(Point<T> other)
        {
            if (ReferenceEquals(other, null)) return false;
            // Exact type match keeps equality symmetric between a base point and a subclass.
            if (GetType() != other.GetType()) return false;
            return (x.Equals(other.x) && (y.Equals(other.y)));
        }

        public override int GetHashCode()
        {
            // XOR of the coordinate hashes, so points with equal coordinates always hash alike.
            return x.GetHashCode() ^ y.GetHashCode();
        }

        public static bool operator ==(Point<T> left, Point<T> right)
        {
            // Settles nulls before calling Equals: two nulls are equal, a null left side differs
            // from any instance, and a null right side is caught inside Equals.
            if (ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left, null)) return false;

            return left.Equals(right);
        }

        public static bool operator !=(Point<T> left, Point<T> right)
        {
            return !(left == right);
        }
    }
}
