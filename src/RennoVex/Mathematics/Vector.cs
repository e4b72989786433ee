using System;

namespace RennoVex.Mathematics
{
    /// <summary>
    /// One-dimensional vector.
    /// </summary>
    /// <remarks>The most basic math operations are implemented.</remarks>
    public class Vector
    {
        /// <summary>
        /// Backing storage. The non-cloning constructor and both implicit conversions share this
        /// array with the caller, so writes on either side show in both.
        /// </summary>
        protected double[] items;

        /// <summary>
        /// Initializes a new instance of the <see cref="Vector"/> class.
        /// Each value will be initialized to 0.
        /// </summary>
        /// <param name="length">The number of elements.</param>
        public Vector(int length)
        {
            items = new double[length];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Vector"/> class.
        /// Each value will be initialized to the given value.
        /// </summary>
        /// <param name="length">The number of elements.</param>
        /// <param name="value">The initialization value.</param>
        public Vector(int length, double value)
            : this(length)
        {
            // The chained constructor has already zero-filled the array, so this loop only writes
            // the fill value.
            for (int index = 0; index < length; index++) items[index] = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Vector"/> class.
        /// </summary>
        /// <param name="items">Components in the form of an array of double values.</param>
        /// <param name="clone">Determines wheter the new Vector should share the items with the argument or not.</param>
        protected Vector(double[] items, bool clone)
        {
            // Without cloning, the vector aliases the caller's array instead of copying it.
            if (!clone)
            {
                this.items = items;
            }
            else
            {
                // With cloning, the vector gets its own array of equal length, so later changes to
                // the argument do not reach it.
                this.items = new double[items.Length];
                for (int index = 0; index < items.Length; index++)
                    this.items[index] = items[index];
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets a value at the specified index.
        /// </summary>
        public double this[int index]
        {
            get { return this.items[index]; }
            set { this.items[index] = value; }
        }

        /// <summary>
        /// Gets the number of elements in the vector.
        /// </summary>
        public int Length
        {
            get { return items.Length; }
        }

        #endregion

        #region Static methods

        // Vectors adding.

        public static double[] Add(double[] vector1, double[] vector2)
        {
            // Lengths may differ, and the shorter length wins. Lengths 3 and 5 give a 3-element
            // result, and the last two elements of the longer input are ignored.
            int length = Math.Min(vector1.Length, vector2.Length);
            double[] vectorResult = new double[length];

            for (int index = 0; index < length; index++)
                vectorResult[index] = vector1[index] + vector2[index];
            return vectorResult;
        }

        public static Vector Add(Vector vector1, Vector vector2)
        {
            // The result array is freshly allocated by Add, so wrapping it without a copy shares
            // nothing with the operands.
            return new Vector(Vector.Add(vector1.items,
                vector2.items), false);
        }

        public static Vector Add(double[] vector1, Vector vector2)
        {
            return new Vector(Vector.Add(vector1,
                vector2.items), false);
        }

        public static Vector Add(Vector vector1, double[] vector2)
        {
            return new Vector(Vector.Add(vector1.items,
                vector2), false);
        }

        // Vector copying.

        /// <summary>
        /// Returns a copy of the current instance.
        /// </summary>
        public Vector Clone()
        {
            // Passes clone=true so that the copy and the original never share storage.
            return new Vector(this.items, true);
        }

        // Dot product calculation.

        public static double GetDotProduct(double[] vector1, double[] vector2)
        {
            // Unlike Add and Subtract, the dot product does not truncate. Lengths must match
            // exactly, and both lengths go into the exception's Data for diagnosis.
            if (vector1.Length != vector2.Length)
            {
                Exception e = new InvalidOperationException("The lengths of the " +
                        "two vectors do not match.");
                e.Data.Add("Length 1", vector1.Length);
                e.Data.Add("Length 2", vector2.Length);
                throw e;
            }
            int length = vector1.Length;
            // Two empty arrays yield 0.
            double result = 0;

            for (int index = 0; index < length; index++)
                result += (vector1[index] * vector2[index]);

            return result;
        }

        public static double GetDotProduct(Vector vector1, Vector vector2)
        {
            return Vector.GetDotProduct(vector1.items,
                vector2.items);
        }

        public static double GetDotProduct(double[] vector1, Vector vector2)
        {
            return Vector.GetDotProduct(vector1,
                vector2.items);
        }

        public static double GetDotProduct(Vector vector1, double[] vector2)
        {
            return Vector.GetDotProduct(vector1.items,
                vector2);
        }

        // Vector subtraction

        public static double[] Subtract(double[] vector1, double[] vector2)
        {
            // Truncates to the shorter length in the same way as Add.
            int length = Math.Min(vector1.Length, vector2.Length);
            double[] vectorResult = new double[length];

            for (int index = 0; index < length; index++)
                vectorResult[index] = vector1[index] - vector2[index];
            return vectorResult;
        }

        public static Vector Subtract(Vector vector1, Vector vector2)
        {
            return new Vector(Vector.Subtract(vector1.items,
                vector2.items), false);
        }

        public static Vector Subtract(double[] vector1, Vector vector2)
        {
            return new Vector(Vector.Subtract(vector1,
                vector2.items), false);
        }

        public static Vector Subtract(Vector vector1, double[] vector2)
        {
            return new Vector(Vector.Subtract(vector1.items,
                vector2), false);
        }

        #endregion

        #region Operator overloading

        public static implicit operator Vector(double[] array)
        {
            // Wraps the array without copying it, so the array and the new vector stay linked.
            return new Vector(array, false);
        }

        public static implicit operator double[](Vector vector)
        {
            // Returns the backing array itself, not a copy, so writes to it change the vector.
            return vector.items;
        }

        // Overloaded arithmetic operators.

        public static Vector operator +(Vector vector1, Vector vector2)
        {
            return new Vector(Vector.Add(vector1.items,
                vector2.items), false);
        }

        public static Vector operator +(double[] vector1, Vector vector2)
        {
            return new Vector(Vector.Add(vector1,
                vector2.items), false);
        }

        public static Vector operator +(Vector vector1, double[] vector2)
        {
            return new Vector(Vector.Add(vector1.items,
                vector2), false);
        }

        public static Vector operator -(Vector vector1, Vector vector2)
        {
            return new Vector(Vector.Subtract(vector1.items,
                vector2.items), false);
        }

        public static Vector operator -(double[] vector1, Vector vector2)
        {
            return new Vector(Vector.Subtract(vector1,
                vector2.items), false);
        }

        public static Vector operator -(Vector vector1, double[] vector2)
        {
            return new Vector(Vector.Subtract(vector1.items,
                vector2), false);
        }

        #endregion
    }
}
