using System;

namespace RennoVex.Mathematics
{
	/// <summary>
	/// A linear algebraic matrix implementation that stores and manipulates rectangular data.
	/// </summary>
	public class Matrix
	{
		/// <summary>
		/// An error value in double numerical calculations.
		/// </summary>
		public static double Epsilon = Math.Pow(10, -10);

		/// <summary>
		/// The actual items within this matrix.
		/// </summary>
		protected double[][] items;

		/// <summary>
		/// Initialises an instance of the <see cref="Matrix"/> class with the specified size.
		/// <para>
		/// This constructor leaves all the matrix values at zero.
		/// </para>
		/// </summary>
		/// <param name="rowCount"></param>
		/// <param name="columnCount"></param>
		public Matrix(int rowCount, int columnCount) : this (rowCount, columnCount, 0, false)
		{
		}

		/// <summary>
		/// Initialises an instance of the <see cref="Matrix"/> class from the two-dimensional array of doubles.
		/// </summary>
		/// <param name="items">The items to build the matrix from.</param>
		public Matrix(double[,] items)
		{
			// The two-dimensional array is copied row by row into jagged storage, so later changes
			// to the source do not reach this matrix.
			this.items = new double[items.GetLength(0)][];

			int rc = items.GetLength(0);
			int cc = items.GetLength(1);
			for (int ii = 0; ii < rc; ii++)
			{
				this.items[ii] = new double[cc];
				for (int jj = 0; jj < cc; jj++)
					this.items[ii][jj] = items[ii, jj];
			}
		}

		/// <summary>
		/// Initialises an instance of the <see cref="Matrix"/> class with the specified size
		/// and the specified initialisation value.
		/// </summary>
		/// <param name="rowCount">The amount of rows of the matrix.</param>
		/// <param name="columnCount">The amount of columns of the matrix.</param>
		public Matrix(int rowCount, int columnCount, double value) : this(rowCount, columnCount, value, true)
		{
		}

		/// <summary>
		/// Initialises the matrix with the specified settings.
		/// </summary>
		/// <param name="rowCount">The amount of rows of the matrix.</param>
		/// <param name="columnCount">The amount of columns of the matrix.</param>
		/// <param name="value">The initialisation value.</param>
		/// <param name="initialise">Indicates whether the values should be initialised to the specified value.</param>
		protected Matrix(int rowCount, int columnCount, double value, bool initialise)
		{
			// New double arrays start at zero, so the two-argument constructor passes initialise
			// as false and skips the fill loop.
			this.items = new double[rowCount][];

			for (int ii = 0; ii < rowCount; ii++)
			{
				this.items[ii] = new double[columnCount];

				if(initialise)
					for (int jj = 0; jj < columnCount; jj++)
						this.items[ii][jj] = value;
			}
		}

		/// <summary>
		/// Initialises an instance of the <see cref="Matrix"/> class from the inner array of doubles.
		/// </summary>
		protected Matrix(double[][] items, bool clone)
		{
			// Every row must be non-null and as long as row 0; ColumnCount and the arithmetic rely
			// on this rectangular shape. An empty outer array passes these checks, but members
			// that read items[0] then throw.
			if (items == null)
				throw new NullReferenceException("Trying to construct a matrix from a null array.");

			for (int ii = 0; ii < items.Length; ii++)
			{
				if (items[ii] == null)
					throw new NullReferenceException("Trying to construct a matrix row from a null array.");
				if (items[ii].Length != items[0].Length)
				{
					Exception exception = new ArgumentException("Row length mismatch.");
					exception.Data.Add("First row length", items[0].Length);
					exception.Data.Add("Actual row", ii);
					exception.Data.Add("Actual row length", items[ii].Length);
					throw exception;
				}
			}

			// Without cloning, the matrix shares the caller's outer array and rows, so later
			// writes on either side show on both.
			if (!clone)
				this.items = items;
			else
			{
				this.items = new double[items.Length][];
				for (int ii = 0; ii < this.items.Length; ii++)
				{
					this.items[ii] = new double[items[0].Length];
					for (int jj = 0; jj < this.items[ii].Length; jj++)
						this.items[ii][jj] = items[ii][jj];
				}
			}
		}

		/// <summary>
		/// Initialises an instance of the <see cref="Matrix"/> class from the inner array of doubles.
		/// </summary>
		public Matrix(double[][] items) : this(items, true)
		{
		}

		/// <summary>
		/// Gets the amount of columns in this matrix.
		/// </summary>
		public int ColumnCount
		{
			// Reads row 0 only, relying on every row having the same length.
			get { return items[0].Length; }
		}

		/// <summary>
		/// Gets the inversion of this matrix.
		/// </summary>
		/// <exception cref="InvalidOperationException">Thrown whenever a non-square or singular matrix is inverted.</exception>
		public Matrix Inverse
		{
			get
			{
				// Only square matrices get this far. Inverting A means solving A·X = I, so X comes
				// back from the right half of [A | I] after reduction.
				if (items.Length != items[0].Length)
				{
					Exception exception = new InvalidOperationException("Non-square matrices have no inverse.");
					exception.Data.Add("Rows", items.Length);
					exception.Data.Add("Columns", items[0].Length);
					throw exception;
				}

				return Solve(this.items, CreateIdentityArray(items.Length));
			}
		}

		/// <summary>
		/// Gets the amount of rows in this matrix.
		/// </summary>
		public int RowCount
		{
			get { return items.Length; }
		}

		/// <summary>
		/// Gets the row at the specified index.
		/// </summary>
		/// <param name="index">The index of the row.</param>
		public double[] this[int index]
		{
			// Returns the stored row itself, so writing into it changes the matrix; GetRow returns
			// a copy instead.
			get { return items[index]; }
		}

		/// <summary>
		/// Gets or sets the element at the specified row and column.
		/// </summary>
		/// <param name="rowIndex">The index of the row.</param>
		/// <param name="columnIndex">The index of the column.</param>
		public double this[int rowIndex, int columnIndex]
		{
			get { return items[rowIndex][columnIndex]; }
			set { items[rowIndex][columnIndex] = value; }
		}

		/// <summary>
		/// Gets the transpose of the associated matrix.
		/// </summary>
		public Matrix Transpose
		{
			get
			{
				// A rows×columns matrix becomes columns×rows, for example 2×3 into 3×2.
				Matrix result = new Matrix(items[0].Length, items.Length);

				for (int ii = 0; ii < items[0].Length; ii++)
					for (int jj = 0; jj < items.Length; jj++)
						result.items[ii][jj] = items[jj][ii];

				return result;
			}
		}

		/// <summary>
		/// Adds up the elements of the given two matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix.</param>
		/// <param name="matrix2">The second matrix.</param>
		/// <returns>The elementwise sum of both arrays.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static double[][] Add(double[][] matrix1, double[][] matrix2)
		{
			Exception exception;
			int rows, columns;

			if (CheckAdditiveCompatibility(matrix1, matrix2, out rows, out columns, out exception))
			{
				double[][] result = new double[rows][];

				for (int ii = 0; ii < rows; ii++)
				{
					result[ii] = new double[columns];
					for (int jj = 0; jj < columns; jj++)
						result[ii][jj] = matrix1[ii][jj] + matrix2[ii][jj];
				}

				return result;
			}
			else
				throw exception;
		}

		/// <summary>
		/// Adds up the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix.</param>
		/// <param name="matrix2">The second matrix.</param>
		/// <returns>The sum of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix Add(Matrix matrix1, Matrix matrix2)
		{
			// The result of Add is a new array that nothing else references, so it is wrapped
			// without a second copy; the same holds for the other wrappers that pass false.
			return new Matrix(Add(matrix1.items, matrix2.items), false);
		}

		/// <summary>
		/// Adds up the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix, cast to an anonymous layer that provides easy access to row processing performed by the second matrix.</param>
		/// <param name="matrix2">The second matrix.</param>
		/// <returns>The sum of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix Add(double[][] matrix1, Matrix matrix2)
		{
			return new Matrix(Add(matrix1, matrix2.items), false);
		}

		/// <summary>
		/// Adds up the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix.</param>
		/// <param name="matrix2">The second matrix, cast to an anonymous layer that provides easy access to row processing performed by the first matrix.</param>
		/// <returns>The sum of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix Add(Matrix matrix1, double[][] matrix2)
		{
			return new Matrix(Add(matrix1.items, matrix2), false);
		}

		/// <summary>
		/// Checks if the given square matrices are additively compatible and provides the outputs.
		/// </summary>
		/// <param name="matrix1">The first matrix.</param>
		/// <param name="matrix2">The second matrix.</param>
		/// <param name="rows">The amount of rows in the matrices.</param>
		/// <param name="columns">The amount of columns in the matrices.</param>
		/// <returns>True if that is the case, false otherwise.</returns>
		protected static bool CheckAdditiveCompatibility(double[][] matrix1, double[][] matrix2, out int rows, out int columns, out Exception exception)
		{
			int rows1 = matrix1.Length;
			int rows2 = matrix2.Length;
			// Only row 0 lengths are compared; the rectangular invariant makes that enough for
			// instances built through the checking constructor.
			int columns1 = matrix1[0].Length;
			int columns2 = matrix2[0].Length;
			bool result = (rows1 == rows2) && (columns1 == columns2);

			if (result)
			{
				rows = rows1;
				columns = columns1;
				exception = null;
			}
			else
			{
				// These -1 values are never used as sizes, since every caller throws the returned
				// exception when the result is false.
				rows = -1;
				columns = -1;
				exception = new InvalidOperationException("The dimensions of the matrix operands in addition or subtraction do not match.");
				exception.Data.Add("Rows of matrix1", matrix1.Length);
				exception.Data.Add("Rows of matrix2", matrix2.Length);
				exception.Data.Add("Columns of matrix1", matrix1[0].Length);
				exception.Data.Add("Columns of matrix2", matrix2[0].Length);
			}

			return result;
		}

		/// <summary>
		/// Clones the associated matrix.
		/// </summary>
		public Matrix Clone()
		{
			return new Matrix(items, true);
		}

		/// <summary>
		/// Creates an array that blends two Gauss-Jordan-friendly arrays into a single, new array for operation.
		/// </summary>
		/// <returns>The constructed, synthetic array. It has left.Length rows and left.Length + right.Length columns.</returns>
		protected static double[][] CreateAugmentedArray(double[][] left, double[][] right)
		{
			// Returns null when the row counts differ, because the two blocks must share rows.
			if (left.Length != right.Length)
				return null;

			double[][] result = new double[left.Length][];

			// For example, a 3×3 left block and a 3×3 identity give 3 rows of 6 columns, with the
			// right block starting at column 3.
			int columns = left[0].Length + right[0].Length;

			for (int ii = 0; ii < result.Length; ii++)
			{
				result[ii] = new double[columns];
				for (int jj = 0; jj < left[0].Length; jj++)
					result[ii][jj] = left[ii][jj];
				for (int jj = 0; jj < right[0].Length; jj++)
					result[ii][left[0].Length + jj] = right[ii][jj];
			}

			return result;
		}

		/// <summary>
		/// Creates a column vector (which is simply a Matrix-type friend one-column array in this class) off the given vector value array.
		/// </summary>
		/// <param name="vector">The vector value array.</param>
		/// <returns>A new column vector composed of the given array values.</returns>
		public static Matrix CreateColumnVector(double[] vector)
		{
			Matrix result = new Matrix(vector.Length, 1);

			for (int ii = 0; ii < vector.Length; ii++)
				result[ii][0] = vector[ii];

			return result;
		}

		/// <summary>
		/// Creates a square diagonal matrix with the specified diagonal values.
		/// </summary>
		/// <param name="diagonalValues">The values to place on the diagonal.</param>
		/// <returns></returns>
		public static Matrix CreateDiagonal(double[] diagonalValues)
		{
			int dimension = diagonalValues.Length;
			Matrix result = new Matrix(dimension, dimension, 0);

			for (int ii = 0; ii < dimension; ii++)
				result.items[ii][ii] = diagonalValues[ii];

			return result;
		}

		/// <summary>
		/// Creates an identity matrix of the specified dimension.
		/// </summary>
		/// <param name="dimension">The dimension of the matrix. Null will be returned if the dimension is less than one.</param>
		/// <returns></returns>
		protected static double[][] CreateIdentityArray(int dimension)
		{
			if (dimension < 1)
				return null;

			double[][] result = new double[dimension][];

			for (int ii = 0; ii < dimension; ii++)
			{
				result[ii] = new double[dimension];
				result[ii][ii] = 1;
			}

			return result;
		}

		/// <summary>
		/// Creates an identity matrix of the specified dimension.
		/// </summary>
		/// <param name="dimension">The dimension of the matrix. Null will be returned if the dimension is less than one.</param>
		/// <returns></returns>
		public static Matrix CreateIdentityMatrix(int dimension)
		{
			if (dimension < 1)
				return null;

			// New rows are already zero, so only the diagonal has to be set.
			Matrix result = new Matrix(dimension, dimension);

			for (int ii = 0; ii < dimension; ii++)
			{
				result[ii][ii] = 1;
			}

			return result;
		}

		/// <summary>
		/// Creates a random matrix of the specified dimensions.
		/// </summary>
		/// <param name="rowCount">The amount of rows.</param>
		/// <param name="columnCount">The amount of columns.</param>
		/// <returns>A new Matrix object.</returns>
		public static Matrix CreateRandom(int rowCount, int columnCount)
		{
			// Each call creates its own Random instance, and every entry comes from NextDouble,
			// which lies in [0, 1).
			Matrix result = new Matrix(rowCount, columnCount);
			Random random = new Random();

			for (int ii = 0; ii < rowCount; ii++)
				for (int jj = 0; jj < columnCount; jj++)
					result.items[ii][jj] = random.NextDouble();

			return result;
		}

		/// <summary>
		/// Performs the Gauss-Jordan transform on the specified augmented matrix.
		/// </summary>
		/// <param name="augmentedArray">The bidirectionally augmented matrix.</param>
		protected static bool GaussJordan(ref double[][] augmentedArray)
		{
			int rows = augmentedArray.Length;
			int columns = augmentedArray[0].Length;
			int greatest;
			double factor;

			for (int ii = 0; ii < rows; ii++)
			{
				// Partial pivoting picks the row with the largest magnitude in column ii at or
				// below row ii. This keeps the elimination factors at or below one in magnitude,
				// which limits rounding growth.
				greatest = ii;
				for (int jj = ii + 1; jj < rows; jj++)
					if (Math.Abs(augmentedArray[jj][ii]) > Math.Abs(augmentedArray[greatest][ii]))
						greatest = jj;

				// The swap exchanges row references, not values. The augmented rows are fresh
				// copies, so the caller's arrays keep their order.
				SwapRows(ref augmentedArray, ii, greatest);
				// A pivot whose magnitude is below Epsilon means no unique solution, so
				// elimination stops and the caller reports the matrix as singular. The test is
				// absolute: a regular matrix with all entries around 1e-11 is rejected too.
				if (Math.Abs(augmentedArray[ii][ii]) < Epsilon)
					return false;

				for (int jj = ii + 1; jj < rows; jj++)
				{
					factor = augmentedArray[jj][ii] / augmentedArray[ii][ii];

					// Columns left of ii are already zero in every row below ii, so the update
					// starts at ii.
					for (int kk = ii; kk < columns; kk++)
						augmentedArray[jj][kk] -= augmentedArray[ii][kk] * factor;
				}
			}

			// Back substitution runs from the last row up, so each row above is reduced against
			// rows that already have zeros to the right of their pivot.
			for (int ii = rows - 1; ii > -1; ii--)
			{
				factor = augmentedArray[ii][ii];
				for (int jj = 0; jj < ii; jj++)
					for (int kk = columns - 1; kk > ii - 1; kk--)
						augmentedArray[jj][kk] -= augmentedArray[ii][kk] * augmentedArray[jj][ii] / factor;

				// After the upward pass, row ii holds only its pivot in the left block. Columns
				// ii+1 to rows-1 were cleared when the later rows were processed, so only the
				// pivot and the right block need dividing.
				augmentedArray[ii][ii] /= factor;
				// The right block is taken to start at column rows, which assumes the left block
				// is square.
				for (int jj = rows; jj < columns; jj++)
					augmentedArray[ii][jj] /= factor;
			}

			return true;
		}

		/// <summary>
		/// Gets the specified column.
		/// </summary>
		/// <param name="index">The index of the column to access.</param>
		/// <returns>The values of the column.</returns>
		public double[] GetColumn(int index)
		{
			int rc = items.Length;
			double[] result = new double[rc];

			for (int ii = 0; ii < rc; ii++)
				result[ii] = items[ii][index];

			return result;
		}

		/// <summary>
		/// Gets the specified row.
		/// </summary>
		/// <param name="rowIndex">The index of the row to access.</param>
		/// <returns>The values of the row.</returns>
		public double[] GetRow(int rowIndex)
		{
			int count = items[rowIndex].Length;
			double[] result = new double[count];

			for (int ii = 0; ii < count; ii++)
				result[ii] = items[rowIndex][ii];

			return result;
		}

		/// <summary>
		/// Multiplies both given arrays, as the Maths would say.
		/// </summary>
		/// <param name="matrix1">The first matrix (will be the left operand).</param>
		/// <param name="matrix2">The second matrix (will be the right operand).</param>
		/// <exception cref="ArgumentException">Thrown if the column count of the first does not equal the row count of the second matrix.</exception>
		public static double[][] Multiply(double[][] matrix1, double[][] matrix2)
		{
			Exception exception;

			// The inner dimensions must agree: a 2×3 left operand times a 3×4 right operand gives
			// a 2×4 result.
			if (matrix1[0].Length != matrix2.Length)
			{
				exception = new ArgumentException("Column count of operand 1 must equal row count of operand 2 in matrix product.");
				exception.Data.Add("Column count of operand 1", matrix1[0].Length);
				exception.Data.Add("Row count of operand 2", matrix2.Length);
				throw exception;
			}

			int rows = matrix1.Length;
			int columns = matrix2[0].Length;
			double[][] result = new double[rows][];
			double sum;

			for (int ii = 0; ii < rows; ii++)
			{
				result[ii] = new double[columns];
				for (int jj = 0; jj < columns; jj++)
				{
					sum = 0;

					// Each entry is the dot product of row ii of matrix1 with column jj of
					// matrix2.
					for (int kk = 0; kk < matrix1[0].Length; kk++)
						sum += matrix1[ii][kk] * matrix2[kk][jj];

					result[ii][jj] = sum;
				}
			}

			return result;
		}

		/// <summary>
		/// Multiplies the provided matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix (will be the left operand).</param>
		/// <param name="matrix2">The second matrix (will be the right operand).</param>
		/// <returns>The product of the arguments.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the column count of the first argument does not equal the row count of the second argument.</exception>
		public static Matrix Multiply(Matrix matrix1, Matrix matrix2)
		{
			return new Matrix(Multiply(matrix1.items, matrix2.items), false);
		}

		/// <summary>
		/// Multiplies the provided matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix (will be the left operand). Makes available low level layer so it can be handled by the second argument as such.</param>
		/// <param name="matrix2">The second matrix (will be the right operand).</param>
		/// <returns>The product of the arguments.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the column count of the first argument does not equal the row count of the second argument.</exception>
		public static Matrix Multiply(double[][] matrix1, Matrix matrix2)
		{
			return new Matrix(Multiply(matrix1, matrix2.items), false);
		}

		/// <summary>
		/// Multiplies the provided matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix (will be the left operand).</param>
		/// <param name="matrix2">The second matrix (will be the right operand). Makes available low level layer so it can be handled by the first argument as such.</param>
		/// <returns>The product of the arguments.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the column count of the first argument does not equal the row count of the second argument.</exception>
		public static Matrix Multiply(Matrix matrix1, double[][] matrix2)
		{
			return new Matrix(Multiply(matrix1.items, matrix2), false);
		}

		/// <summary>
		/// Multiplies the associated matrix by the specified factor, which may greater or smaller than one.
		/// </summary>
		/// <param name="factor">The multiplication factor.</param>
		public Matrix Scale(double factor)
		{
			double[][] result = new double[items.Length][];

			for (int ii = 0; ii < result.Length; ii++)
			{
				result[ii] = new double[items[0].Length];
				for (int jj = 0; jj < result[ii].Length; jj++)
					result[ii][jj] = factor * items[ii][jj];
			}

			// The product array is new, so it is wrapped without a copy and this matrix stays
			// unchanged.
			return new Matrix(result, false);
		}

		/// <summary>
		/// Solves the system of linear equations represented by the left-side matrix, and the right-side array of values, using Gauss-Jordan elimination.
		/// </summary>
		/// <param name="left">The left-side matrix.</param>
		/// <param name="right">The right-side vector.</param>
		/// <returns></returns>
		protected static Matrix Solve(double[][] left, double[][] right)
		{
			// Sizes the result from left's rows and right's columns. The solution is then read
			// from the augmented columns that start after left's columns.
			double[][] augmentedArray = CreateAugmentedArray(left, right);
			Matrix result = new Matrix(left.Length, right[0].Length);
			int leftColumns = left[0].Length;
			// A singular or badly conditioned left side is reported as an exception, not as a
			// partial result.
			if (!GaussJordan(ref augmentedArray))
				throw new InvalidOperationException("The matrix is singular: the system has no unique solution.");

			for (int ii = 0; ii < result.RowCount; ii++)
				for (int jj = 0; jj < result.ColumnCount; jj++)
					result.items[ii][jj] = augmentedArray[ii][leftColumns + jj];

			return result;
		}

		/// <summary>
		/// Solves the system of linear equations represented by the left-side matrix, and the right-side array of values, using Gauss-Jordan elimination.
		/// </summary>
		/// <param name="leftSide">The left-side matrix.</param>
		/// <param name="rightSide">The right-side vector.</param>
		/// <returns></returns>
		public static Matrix Solve(Matrix leftSide, Matrix rightSide)
		{
			return Solve(leftSide.items, rightSide.items);
		}

		/// <summary>
		/// Squares the associated matrix, meaning a (not necessarily symmetrical) product of the transpose and the matrix itself is found.
		/// </summary>
		public Matrix Square()
		{
			// The result is rows×rows, and entry (i, k) is the dot product of rows i and k. For
			// example, a 2×3 matrix gives a 2×2 result.
			int rows = items.Length;
			int columns = items[0].Length;
			double[][] result = new double[rows][];

			for (int ii = 0; ii < rows; ii++)
			{
				result[ii] = new double[rows];
				result[ii][ii] = 0;
				for (int jj = 0; jj < columns; jj++)
					result[ii][ii] += items[ii][jj] * items[ii][jj];

				// The result is symmetric, so only entries left of the diagonal are computed and
				// then mirrored. Row kk already exists because kk < ii was allocated in an earlier
				// pass.
				for (int kk = 0; kk < ii; kk++)
				{
					result[ii][kk] = 0;
					for (int jj = 0; jj < columns; jj++)
						result[ii][kk] += items[ii][jj] * items[kk][jj];
					result[kk][ii] = result[ii][kk];
				}
			}

			return new Matrix(result, false);
		}

		/// <summary>
		/// Subtracts the specified matrix from another, given matrix.
		/// </summary>
		/// <param name="matrix1">The first matrix (the subtractor).</param>
		/// <param name="matrix2">The second matrix (the subtractee).</param>
		/// <returns>The elementwise difference of the matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static double[][] Subtract(double[][] matrix1, double[][] matrix2)
		{
			Exception exception;
			int rows, columns;

			if (CheckAdditiveCompatibility(matrix1, matrix2, out rows, out columns, out exception))
			{
				double[][] result = new double[rows][];

				for (int ii = 0; ii < rows; ii++)
				{
					result[ii] = new double[columns];
					for (int jj = 0; jj < columns; jj++)
						result[ii][jj] = matrix1[ii][jj] - matrix2[ii][jj];
				}

				return result;
			}
			else
				throw exception;
		}

		/// <summary>
		/// Stubtracts the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix.</param>
		/// <param name="matrix2">The second matrix.</param>
		/// <returns>The difference of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix Subtract(Matrix matrix1, Matrix matrix2)
		{
			return new Matrix(Subtract(matrix1.items, matrix2.items), false);
		}

		/// <summary>
		/// Subtracts the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix, cast to an anonymous layer that provides easy access to row processing performed by the second matrix.</param>
		/// <param name="matrix2">The second matrix.</param>
		/// <returns>The difference of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix Subtract(double[][] matrix1, Matrix matrix2)
		{
			return new Matrix(Subtract(matrix1, matrix2.items), false);
		}

		/// <summary>
		/// Subtracts the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix.</param>
		/// <param name="matrix2">The second matrix, cast to an anonymous layer that provides easy access to row processing performed by the first matrix.</param>
		/// <returns>The difference of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix Subtract(Matrix matrix1, double[][] matrix2)
		{
			return new Matrix(Subtract(matrix1.items, matrix2), false);
		}

		/// <summary>
		/// Swaps two rows of the given matrix.
		/// </summary>
		/// <param name="matrix">The matrix to swap the rows in.</param>
		/// <param name="row1">Index of the first row.</param>
		/// <param name="row2">Index of the second row.</param>
		protected static void SwapRows(ref double[][] matrix, int row1, int row2)
		{
			// Only the references are exchanged, so a swap costs the same whatever the row length.
			double[] temp = matrix[row1];
			matrix[row1] = matrix[row2];
			matrix[row2] = temp;
		}

		/// <summary>
		/// Returns a textual representation of the associated matrix.
		/// </summary>
		/// <param name="format">The format to be used in the array.</param>
		/// <returns>a textual representation of the matrix, using the supplied format and simple formatting.</returns>
		public string ToString(string format)
		{
			string result = string.Empty;
			// Columns are separated by tabs and rows by new lines, with no trailing new line after
			// the last row.
			for (int ii = 0; ii < items.Length; ii++)
			{
				for (int jj = 0; jj < items[0].Length; jj++)
				{
					if (jj > 0)
						result += "\t";
					result += items[ii][jj].ToString(format);
				}
				if (ii < items.Length - 1)
					result += Environment.NewLine;
			}
			return result;
		}

		/// <summary>
		/// Returns a textual representation of the associated matrix.
		/// The "f2" format will be used.
		/// </summary>
		/// <returns>a textual representation of the matrix, using the supplied format and simple formatting.</returns>
		public override string ToString()
		{
			return ToString("f2");
		}

		/// <summary>
		/// Casts the given array implicitly into an anonymous matrix.
		/// </summary>
		/// <param name="array">The array to cast.</param>
		/// <returns>An anonymous matrix instance.</returns>
		public static implicit operator Matrix(double[][] array)
		{
			// The matrix wraps the caller's array without copying, so both see the same values.
			// Rows are still checked for null and equal length.
			return new Matrix(array, false);
		}

		/// <summary>
		/// Casts the given matrix into a anonymous matrix implicitly.
		/// </summary>
		/// <param name="matrix">The matrix to cast.</param>
		/// <returns>An anonymous matrix instance.</returns>
		public static implicit operator double[][] (Matrix matrix)
		{
			// Hands out the internal array itself; changes made through it change this matrix.
			return matrix.items;
		}

		/// <summary>
		/// Returns the product of the given matrices.
		/// </summary>
		/// <param name="matrix1">The left side (first factor) matrix.</param>
		/// <param name="matrix2">The right side (second factor) matrix.</param>
		/// <returns></returns>
		/// <exception cref="ArgumentException">Thrown whenever the matrices are mathematically incompatible, meaning that the column count of the left side is not equal to the row count of the right side.</exception>
		public static Matrix operator *(Matrix matrix1, Matrix matrix2)
		{
			return new Matrix(Multiply(matrix1.items, matrix2.items), false);
		}

		/// <summary>
		/// Returns the result of multiplying the given matrix by a factor.
		/// </summary>
		/// <param name="factor">The multiplication factor.</param>
		/// <param name="matrix">The matrix to multiply.</param>
		/// <returns></returns>
		public static Matrix operator *(double factor, Matrix matrix)
		{
			// Builds a fresh array, so the operand matrix is left unchanged.
			double[][] result = new double[matrix.RowCount][];

			for (int ii = 0; ii < result.Length; ii++)
			{
				result[ii] = new double[matrix.ColumnCount];
				for (int jj = 0; jj < result[ii].Length; jj++)
					result[ii][jj] = factor * matrix[ii, jj];
			}

			return new Matrix(result, false);
		}

		/// <summary>
		/// Returns the result of multiplying the given matrix by a factor.
		/// </summary>
		/// <param name="matrix">The matrix to multiply.</param>
		/// <param name="factor">The multiplication factor.</param>
		/// <returns></returns>
		public static Matrix operator *(Matrix matrix, double factor)
		{
			// Scalar multiplication commutes, so both operand orders share one implementation.
			return factor * matrix;
		}

		/// <summary>
		/// Adds up the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix.</param>
		/// <param name="matrix2">The second matrix.</param>
		/// <returns>The sum of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix operator +(Matrix matrix1, Matrix matrix2)
		{
			return new Matrix(Add(matrix1.items, matrix2.items), false);
		}

		/// <summary>
		/// Adds up the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix, cast to an anonymous layer that provides easy access to row processing performed by the second matrix.</param>
		/// <param name="matrix2">The second matrix, proper, class-type type.</param>
		/// <returns>The sum of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix operator +(double[][] matrix1, Matrix matrix2)
		{
			return new Matrix(Add(matrix1, matrix2.items), false);
		}

		/// <summary>
		/// Adds up the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix.</param>
		/// <param name="matrix2">The second matrix, cast to an anonymous layer that provides easy access to row processing performed by the first matrix.</param>
		/// <returns>The sum of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix operator +(Matrix matrix1, double[][] matrix2)
		{
			return new Matrix(Add(matrix1.items, matrix2), false);
		}

		/// <summary>
		/// Stubtracts the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix.</param>
		/// <param name="matrix2">The second matrix.</param>
		/// <returns>The difference of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix operator -(Matrix matrix1, Matrix matrix2)
		{
			return new Matrix(Subtract(matrix1.items, matrix2.items), false);
		}

		/// <summary>
		/// Subtracts the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix, cast to an anonymous layer that provides easy access to row processing performed by the first matrix.</param>
		/// <param name="matrix2">The second matrix, in its proper, class-type type.</param>
		/// <returns>The difference of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix operator -(double[][] matrix1, Matrix matrix2)
		{
			return new Matrix(Subtract(matrix1, matrix2.items), false);
		}

		/// <summary>
		/// Subtracts the corresponding elements of the two given matrices.
		/// </summary>
		/// <param name="matrix1">The first matrix.</param>
		/// <param name="matrix2">The second matrix, cast to an anonymous layer that provides easy access to row processing performed by the first matrix.</param>
		/// <returns>The difference of the two matrices.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the dimensions of the two matrices are not the same.</exception>
		public static Matrix operator -(Matrix matrix1, double[][] matrix2)
		{
			return new Matrix(Subtract(matrix1.items, matrix2), false);
		}
	}
}
