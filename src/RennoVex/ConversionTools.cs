/*
 * Packs doubles and complex numbers into byte arrays and reads them back, eight bytes per double
 * in BitConverter's machine byte order. A complex value is stored as real part then imaginary
 * part, sixteen bytes each, and a matrix is its rows laid end to end with no length header, so
 * readers must be given the row and column counts. The readers take as many whole values as fit
 * and ignore leftover bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RennoVex.Mathematics;

namespace RennoVex
{
    public static class ConversionTools
    {
        public static byte[] GetBytes(IList<double> list)
        {
            byte[] buffer = new byte[8 * list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                byte[] bytes = BitConverter.GetBytes(list[i]);
                for (int j = 0; j < bytes.Length; j++)
                {
                    // Element i takes bytes 8i to 8i+7; e.g. two doubles fill a 16-byte buffer
                    // with the second starting at offset 8.
                    buffer[i * bytes.Length + j] = bytes[j];
                }
            }
            return buffer;
        }

        public static byte[] GetBytes(IList<Complex> list)
        {
            // Interleaves the parts so element i becomes doubles 2i and 2i+1, then reuses the
            // double packer.
            double[] doubles = new double[2 * list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                doubles[2 * i] = list[i].Real;
                doubles[2 * i + 1] = list[i].Imaginary;
            }
            return GetBytes(doubles);
        }

        public static byte[] GetBytes(Complex[][] matrix)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < matrix.Length; i++)
            {
                // Rows may differ in length; nothing records where one row ends.
                bytes.AddRange(GetBytes(matrix[i]));
            }
            return bytes.ToArray();
        }

        public static Complex[] GetComplexArray(byte[] bytes, int offset, int length)
        {
            // length / 16 truncates: 40 bytes give two values and the last 8 bytes are ignored.
            Complex[] cs = new Complex[length / 16];
            for (int i = 0; i < cs.Length; i++)
            {
                cs[i] = new Complex(
                    BitConverter.ToDouble(bytes, offset + i * 16),
                    BitConverter.ToDouble(bytes, offset + i * 16 + 8));
            }
            return cs;
        }

        public static Complex[] GetComplexArray(byte[] bytes)
        {
            return GetComplexArray(bytes, 0, bytes.Length);
        }

        public static Complex[][] GetComplexMatrix(byte[] bytes, int rows, int columns)
        {
            Complex[][] cs = new Complex[rows][];
            // Each row occupies columns × 16 bytes read at increasing offsets; e.g. 2 rows of 3
            // columns read 48-byte blocks at offsets 0 and 48.
            int offset = 0, count = columns * 16;
            for (int i = 0; i < rows; i++)
            {
                cs[i] = GetComplexArray(bytes, offset, count);
                offset += count;
            }
            return cs;
        }

        public static double[] GetDoubleArray(byte[] bytes, int offset, int length)
        {
            double[] ds = new double[length / 8];
            for (int i = 0; i < ds.Length; i++)
            {
                ds[i] = BitConverter.ToDouble(bytes, offset + i * 8);
            }
            return ds;
        }

        public static double[] GetDoubleArray(byte[] bytes)
        {
            return GetDoubleArray(bytes, 0, bytes.Length);
        }

        public static List<double> GetDoubleList(byte[] bytes)
        {
            List<double> ds = new List<double>();
            // Stops once fewer than 8 bytes remain, so a trailing partial value is dropped.
            for (int i = 0; i <= bytes.Length - 8; i += 8)
            {
                ds.Add(BitConverter.ToDouble(bytes, i));
            }
            return ds;
        }
    }
}
