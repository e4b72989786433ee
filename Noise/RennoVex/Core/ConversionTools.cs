namespace RennoVex.Core
{
    /// <summary>Provides binary conversion methods from and to double and Complex collections.</summary>
    public static class ConversionTools
    {
        /// <summary>Converts a double list into a plain binary array.</summary>
        /// <param name="list">List of double values to convert into an array of plain bytes</param>
        /// <returns>Binary array of the doubles sequence.</returns>
        public static byte[] GetBytes(System.Collections.Generic.IList<double> list)
        {
            // Writes eight bytes per double in BitConverter's native byte order, with element i at
            // offset 8 * i. Three values give 24 bytes, and an empty list gives an empty array.
            byte[] bytes = new byte[8 * list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                byte[] valueBytes = System.BitConverter.GetBytes(list[i]);
                for (int j = 0; j < valueBytes.Length; j++)
                    bytes[i * valueBytes.Length + j] = valueBytes[j];
            }
            return bytes;
        }
        /// <summary>Converts a complex number list into a plain binary array.</summary>
        /// <param name="list">List of complex values to convert into an array of plain bytes</param>
        /// <returns>Binary array of the complex numbers sequence.</returns>
        public static byte[] GetBytes(System.Collections.Generic.IList<Mathematics.Complex> list)
        {
            // Each complex value becomes Re then Im, 16 bytes per element, so two values give 32
            // bytes.
            double[] doubles = new double[2 * list.Count];
            for (int j = 0; j < list.Count; j++)
            {
                doubles[2 * j] = list[j].Re;
                doubles[2 * j + 1] = list[j].Im;
            }
            return ConversionTools.GetBytes(doubles);
        }
        /// <summary>Converts a complex number matrix into a plain binary array.</summary>
        /// <param name="matrix">Complex numbers to convert into an array of plain bytes.</param>
        /// <returns>Binary array of the complex numbers matrix.</returns>
        public static byte[] GetBytes(Mathematics.Complex[][] matrix)
        {
            // Rows are concatenated with no sizes stored, so the reader must know rows and
            // columns. GetComplexMatrix assumes every row has the same length.
            System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
            for (int i = 0; i < matrix.Length; i++)
                bytes.AddRange(ConversionTools.GetBytes(matrix[i]));
            return bytes.ToArray();
        }
        /// <summary>Converts a section of a binary array into a Complex number array.</summary>
        /// <param name="bytes">Byte array to convert into an array of double values.</param>
        /// <param name="offset">Byte array beginning index.</param>
        /// <param name="length">Byte array length for conversion.</param>
        /// <returns>Array of the binary array section.</returns>
        public static Mathematics.Complex[] GetComplexArray(byte[] bytes, int offset, int length)
        {
            // length / 16 truncates, so a 40-byte section yields two values and its last 8 bytes
            // are ignored. The bytes read must lie inside the array or BitConverter throws.
            Mathematics.Complex[] cs = new Mathematics.Complex[length / 16];
            for (int i = 0; i < cs.Length; i++)
                cs[i] = new Mathematics.Complex(
                    System.BitConverter.ToDouble(bytes, offset + i * 16),
                    System.BitConverter.ToDouble(bytes, offset + i * 16 + 8));
            return cs;
        }
        /// <summary>Converts a binary array into a Complex number array.</summary>
        /// <param name="bytes">Byte array to convert into an array of double values.</param>
        /// <returns>Array of the binary array base elements.</returns>
        public static Mathematics.Complex[] GetComplexArray(byte[] bytes) { return ConversionTools.GetComplexArray(bytes, 0, bytes.Length); }
        /// <summary>Converts a twice divisible length binary array into a two-dimensional Complex number array.</summary>
        /// <param name="bytes">Byte array to convert into a two-dimensional array of Complex number values.</param>
        /// <param name="rows">Rows quantity for output matrix.</param>
        /// <param name="columns">Columns quantity for output matrix.</param>
        /// <returns>Matrix of the binary array elements.</returns>
        public static Mathematics.Complex[][] GetComplexMatrix(byte[] bytes, int rows, int columns)
        {
            Mathematics.Complex[][] cs = new Mathematics.Complex[rows][];
            int offset = 0;
            // Each row consumes columns * 16 bytes. With 3 columns, row 1 starts at byte 48, so
            // bytes must hold at least rows * columns * 16.
            int count = columns * 16;
            for (int i = 0; i < rows; i++)
            {
                cs[i] = ConversionTools.GetComplexArray(bytes, offset, count);
                offset += count;
            }
            return cs;
        }
        /// <summary>Converts a section of a binary array into a double array.</summary>
        /// <param name="bytes">Byte array to convert into an array of double values.</param>
        /// <param name="offset">Byte array beginning index.</param>
        /// <param name="length">Byte array length for conversion.</param>
        /// <returns>Double array of the binary array.</returns>
        public static double[] GetDoubleArray(byte[] bytes, int offset, int length)
        {
            // length / 8 truncates; trailing bytes that do not fill a double are ignored.
            double[] d = new double[length / 8];
            for (int i = 0; i < d.Length; i++)
                d[i] = System.BitConverter.ToDouble(bytes, offset + i * 8);
            return d;
        }
        /// <summary>Converts a binary array into a double array.</summary>
        /// <param name="bytes">Byte array to convert into an array of double values.</param>
        /// <returns>Double array of the binary array.</returns>
        public static double[] GetDoubleArray(byte[] bytes) { return ConversionTools.GetDoubleArray(bytes, 0, bytes.Length); }
        /// <summary>Converts a binary array into a double list.</summary>
        /// <param name="bytes">Byte array to convert into a list of double values.</param>
        /// <returns>Double list of the binary array.</returns>
        public static System.Collections.Generic.List<double> GetDoubleList(byte[] bytes)
        {
            System.Collections.Generic.List<double> list = new System.Collections.Generic.List<double>();
            // Stops at the last full 8-byte group, so an array shorter than 8 bytes yields an
            // empty list.
            for (int i = 0; i <= bytes.Length - 8; i += 8)
                list.Add(System.BitConverter.ToDouble(bytes, i));
            return list;
        }
    }
}
