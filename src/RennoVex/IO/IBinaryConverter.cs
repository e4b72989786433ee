using System;
using System.Diagnostics.CodeAnalysis;

namespace RennoVex.IO
{
    /// <summary>
    /// Presents an interface for methods that provide binary magnitude
    /// representations of objects.
    /// </summary>
    public interface IBinaryConverter<T>
    {
        /// <summary>
        /// Gets the number of bytes turned from each value.
        /// </summary>
        int BytesPerItem { get; }

        /// <summary>
        /// Converts a value into an array of bytes.
        /// </summary>
        /// <returns>Array containing the byte representation of parameter.</returns>
        byte[] GetBytes(T source);

        /// <summary>
        /// Converts count items of source, starting at startIndex, into one array. Each item takes
        /// BytesPerItem bytes, so 3 items at 4 bytes each fill 12 bytes.
        /// </summary>
        byte[] GetBytes(System.Collections.Generic.IList<T> source, int startIndex, int count);

        /// <summary>
        /// Converts an array into a series of values.
        /// </summary>
        T[] GetRange(byte[] source, int startIndex, int count);

        /// <summary>
        /// Converts a single binary value into a magnitude.
        /// </summary>
        T GetValue(byte[] source, int index);

        /// <summary>
        /// Sets a series of values using ranges of byte arrays.
        /// </summary>
        void SetRange(byte[] source, int sourceIndex, System.Collections.Generic.IList<T> destination, int destinationIndex, int count);
    }
}
