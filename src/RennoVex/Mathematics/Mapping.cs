/*
 * An immutable pair of value-type X and Y with value equality. Two mappings are equal only if
 * their runtime types match and both components are equal. Fields that subclasses add are not
 * compared, so two LevelCrossings with the same X and Y but different directions are equal.
 */
using System;

namespace RennoVex.Mathematics
{
    public class Mapping<T, U>
        where T : struct, IEquatable<T>
        where U : struct, IEquatable<U>
    {
        #region Instance Fields
        protected T x;
        protected U y;
        #endregion

        #region Constructors
        public Mapping(T x, U y)
        {
            this.x = x;
            this.y = y;
        }
        #endregion

        #region Instance Properties
        public T X
        {
            get
            {
                return x;
            }
        }
        public U Y
        {
            get
            {
                return y;
            }
        }
        #endregion

        #region Operator Overloads
        public override bool Equals(object obj)
        {
            // The is test is false for null or any unrelated type, so the cast that follows cannot
            // fail.
            return obj is Mapping<T, U> && Equals((Mapping<T, U>)obj);
        }
        public virtual bool Equals(Mapping<T, U> other)
        {
            if (System.Object.ReferenceEquals(other, null))
            {
                return false;
            }
            // An exact type match is required, so a base Mapping never equals a derived instance
            // with the same coordinates.
            if (GetType() != other.GetType())
            {
                return false;
            }
            return (x.Equals(other.x) && y.Equals(other.y));
        }
        public override int GetHashCode()
        {
            // Equal mappings always produce equal hashes.
            return x.GetHashCode() ^ y.GetHashCode();
        }
        public static bool operator ==(Mapping<T, U> left, Mapping<T, U> right)
        {
            // Also covers both operands being null, which counts as equal.
            if (System.Object.ReferenceEquals(left, right))
            {
                return true;
            }
            // A null left with a non-null right is unequal; checking first avoids calling Equals
            // on null.
            if (System.Object.ReferenceEquals(left, null))
            {
                return false;
            }
            return left.Equals(right);
        }
        public static bool operator !=(Mapping<T, U> left, Mapping<T, U> right)
        {
            return !(left == right);
        }
        #endregion
    }
}
