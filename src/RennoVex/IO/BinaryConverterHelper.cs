/*
 * Converts values of six numeric types to and from raw bytes. A static registry maps each element
 * type to a singleton converter, which callers fetch through GetBinaryConverter<T> and then use
 * for its byte count, single-value and range methods. Every converter lays items out back to back,
 * each taking BytesPerItem bytes, and relies on BitConverter, so byte order follows the machine's
 * endianness. The range writers return null for a null list or a range running past its end, while
 * the readers leave bounds checks to BitConverter and the indexers, which throw.
 */
using System;
using System.Collections.Generic;
using RennoVex.Mathematics;

namespace RennoVex.IO
{
	public static class BinaryConverterHelper
	{
		#region Fields
		
		/// <summary>
		/// Values are typed as object because each converter implements a different closed
		/// IBinaryConverter&lt;T&gt;. Only SetBinaryConverter&lt;T&gt; adds entries, so the key
		/// type and the converter's item type stay matched.
		/// </summary>
		private static readonly Dictionary<Type, object> binaryConverters;
		#endregion
		#region Constructors
		
		/// <summary>
		/// Registers the built-in singletons once, before the class is first used; the capacity of
		/// 6 matches the six entries.
		/// </summary>
		static BinaryConverterHelper() {
			binaryConverters = new Dictionary<Type, object>(6);
			
			binaryConverters[typeof(short)] = Int16BinaryConverter.Instance;
			binaryConverters[typeof(int)] = Int32BinaryConverter.Instance;
			binaryConverters[typeof(long)] = Int64BinaryConverter.Instance;
			binaryConverters[typeof(float)] = SingleBinaryConverter.Instance;			// 32-bit float type.
			binaryConverters[typeof(double)] = DoubleBinaryConverter.Instance;			// 64-bit float type.
			binaryConverters[typeof(Complex)] = ComplexBinaryConverter.Instance;		// Complex with double real and imaginary parts.
		}
		#endregion
		#region Methods
		
		public static IBinaryConverter<T> GetBinaryConverter<T>()
		{
			Type type = typeof(T);
			
			// An unregistered type fails with InvalidOperationException, and the Type is attached
			// under the "Type" key of the exception's Data for handlers to inspect.
			if (!binaryConverters.ContainsKey(type)) {
				throw new InvalidOperationException(string.Format("Type {0} is not supported.", type.FullName)) {
					Data = {{"Type", type}}
				};
			}
			
			// The as-cast finds the converter stored for this exact T, because every entry is
			// keyed by the type its converter handles.
			return binaryConverters[type] as IBinaryConverter<T>;
		}
		
		public static void SetBinaryConverter<T>(IBinaryConverter<T> binaryConverter)
		{
			// Adds a converter for a new type or replaces a built-in one, and every later
			// GetBinaryConverter<T> call returns the replacement.
			binaryConverters[typeof(T)] = binaryConverter;
		}
		#endregion
	}
	
	/// <summary>
	/// Packs each Complex as its real part followed by its imaginary part, each an 8-byte double,
	/// for 16 bytes per item.
	/// </summary>
	public sealed class ComplexBinaryConverter: IBinaryConverter<Complex> {
		
		#region Constants
		
		private const int bytesPerItem = 2*sizeof(double);
		private const int bytesPerDouble = sizeof(double);
		#endregion
		#region Singleton
		private static ComplexBinaryConverter instance = new ComplexBinaryConverter();
		
		private ComplexBinaryConverter() {}
		#endregion
		#region IBinaryDataConverter Members
		public int BytesPerItem {
			get {return bytesPerItem;}
		}
		
		public static ComplexBinaryConverter Instance {
			get { return instance; }
		}
		
		public byte[] GetBytes(Complex source) {
			byte[] destination = new byte[bytesPerItem];
			// The real part fills bytes 0 to 7 of the result and the imaginary part fills bytes 8
			// to 15.
			Array.Copy(BitConverter.GetBytes(source.Real), 0, destination, 0, bytesPerDouble);
			Array.Copy(BitConverter.GetBytes(source.Imaginary), 0, destination, bytesPerDouble, bytesPerDouble);
			return destination;
		}
		
		public byte[] GetBytes(IList<Complex> source, int startIndex, int count)
		{
        	if (source == null) {
				return null;
			}
			
			// A range that runs past the end yields null rather than an exception: with 5 items,
			// startIndex 3 and count 3 would need index 5, so null is returned.
			if (startIndex + count > source.Count) {
				return null;
			}
			
			// Item i lands at byte i*16, with its imaginary part at i*16+8, so the item at
			// position 2 of the output occupies bytes 32 to 47. The output always starts at byte
			// 0, whatever startIndex is.
			byte[] destination = new byte[count*bytesPerItem];
			byte[] bytes;
			
			for (int i = 0; i < count; ++i) {
				bytes = BitConverter.GetBytes((source[startIndex + i]).Real);
				Array.Copy(bytes, 0, destination, i*bytesPerItem, bytesPerDouble);
				bytes = BitConverter.GetBytes((source[startIndex + i]).Imaginary);
				Array.Copy(bytes, 0, destination, i*bytesPerItem + bytesPerDouble, bytesPerDouble);
			}
			
			return destination;
		}
		
		/// <summary>
		/// Here startIndex is a byte offset into source, while count is a number of items, so
		/// reading 3 values from offset 16 consumes bytes 16 to 63.
		/// </summary>
		public Complex[] GetRange(byte[] source, int startIndex, int count)
		{
			Complex[] destination = new Complex[count];
			int index;
			
			for(int i = 0; i < count; ++i) {
				index = startIndex + i*bytesPerItem;
				destination[i] = new Complex(BitConverter.ToDouble(source, index),
				                             BitConverter.ToDouble(source, index + bytesPerDouble));
			}
			return destination;
		}
		
		/// <summary>
		/// index is also a byte offset, not an item number; the second item of a packed array
		/// starts at byte 16.
		/// </summary>
		public Complex GetValue(byte[] source, int index)
		{
			return new Complex(BitConverter.ToDouble(source, index),
			                   BitConverter.ToDouble(source, index + bytesPerDouble));
		}
		
		/// <summary>
		/// Decodes count items starting at byte sourceIndex and overwrites list slots from
		/// destinationIndex onward. The list must already hold those slots, because only its
		/// indexer is used.
		/// </summary>
		public void SetRange(byte[] source, int sourceIndex, IList<Complex> destination, int destinationIndex, int count) {
			for (int i = 0; i < count; ++i) {
				destination[destinationIndex + i] = 
					new Complex(BitConverter.ToDouble(source, sourceIndex + i*bytesPerItem),
					            BitConverter.ToDouble(source, sourceIndex + i*bytesPerItem + bytesPerDouble));
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Handles doubles, each stored as its 8-byte BitConverter image, one after another.
	/// </summary>
	public sealed class DoubleBinaryConverter: IBinaryConverter<double> {
		#region Constants
		
		private const int bytesPerItem = sizeof(double);
		#endregion
		#region Singleton
		
		private static DoubleBinaryConverter instance = new DoubleBinaryConverter();
		
		private DoubleBinaryConverter() {}
		#endregion
		
		#region IBinaryDataConverter Members
		public int BytesPerItem {
			get {return bytesPerItem;}
		}
		
		public static DoubleBinaryConverter Instance {
			get { return instance; }
		}
		
		public byte[] GetBytes(double source) {
			return BitConverter.GetBytes(source);
        }
		
		public byte[] GetBytes(IList<double> source, int startIndex, int count)
		{
        	if (source == null) {
				return null;
			}
			
			if (startIndex + count > source.Count) {
				return null;
			}
			
			// With count 4 the buffer is 32 bytes, and value i starts at byte 8*i.
			byte[] destination = new byte[count*bytesPerItem];
			byte[] bytes;
			
			for (int i = 0; i < count; ++i) {
				bytes = BitConverter.GetBytes(source[startIndex + i]);
				Array.Copy(bytes, 0, destination, i*bytesPerItem, bytesPerItem);				
			}
			
			return destination;
		}
		
		/// <summary>
		/// startIndex counts bytes, so reading 2 values from offset 8 uses bytes 8 to 23.
		/// BitConverter throws if fewer than 8 bytes remain at any read.
		/// </summary>
		public double[] GetRange(byte[] source, int startIndex, int count)
		{
			double[] destination = new double[count];
			
			for(int i = 0; i < count; ++i)
				destination[i] = BitConverter.ToDouble(source, startIndex + i*bytesPerItem);
			
			return destination;
		}
		
		public double GetValue(byte[] source, int index) {
			return BitConverter.ToDouble(source, index);
		}
		
		/// <summary>
		/// Follows the same convention as the complex SetRange: a byte offset into source and an
		/// item index into destination.
		/// </summary>
		public void SetRange(byte[] source, int sourceIndex, IList<double> destination, int destinationIndex, int count) {
			for (int i = 0; i < count; ++i) {
				destination[destinationIndex + i] = BitConverter.ToDouble(source, sourceIndex + i*bytesPerItem);
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Handles shorts, 2 bytes per value, in the same back-to-back layout.
	/// </summary>
	public sealed class Int16BinaryConverter: IBinaryConverter<short> {
		#region Constants
		
		private const int bytesPerItem = sizeof(short);
		#endregion
        #region Singleton
        
        private static Int16BinaryConverter instance = new Int16BinaryConverter();
		
		private Int16BinaryConverter() {}
        #endregion
        
        #region IBinaryDataConverter Members
        public int BytesPerItem {
			get {return bytesPerItem;}
		}
		
		public static Int16BinaryConverter Instance {
			get { return instance; }
		}
		
		public byte[] GetBytes(short source) {
			return BitConverter.GetBytes(source);
        }
		
		public byte[] GetBytes(IList<short> source, int startIndex, int count)
		{
        	if (source == null) {
				return null;
			}
			
			if (startIndex + count > source.Count) {
				return null;
			}
			
			// With count 3 the buffer is 6 bytes long, with values at offsets 0, 2 and 4.
			byte[] destination = new byte[count*bytesPerItem];
			byte[] bytes;
			
			for (int i = 0; i < count; ++i) {
				bytes = BitConverter.GetBytes(source[startIndex + i]);
				Array.Copy(bytes, 0, destination, i*bytesPerItem, bytesPerItem);				
			}
			
			return destination;
		}
		
		public short[] GetRange(byte[] source, int startIndex, int count)
		{
			short[] destination = new short[count];
			
			// Value i is read from byte startIndex + 2*i, so an odd startIndex reads pairs that
			// straddle the values written by GetBytes.
			for(int i = 0; i < count; ++i)
				destination[i] = BitConverter.ToInt16(source, startIndex + i*bytesPerItem);
			
			return destination;
		}
		
		public short GetValue(byte[] source, int index) {
			return BitConverter.ToInt16(source, index);
		}
		
		public void SetRange(byte[] source, int sourceIndex, IList<short> destination, int destinationIndex, int count) {
			for (int i = 0; i < count; ++i) {
				destination[destinationIndex + i] = BitConverter.ToInt16(source, sourceIndex + i*bytesPerItem);				
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Handles ints, 4 bytes per value.
	/// </summary>
	public sealed class Int32BinaryConverter: IBinaryConverter<int> {
		#region Constants
		
		private const int bytesPerItem = sizeof(int);
		#endregion
        #region Singleton
        
        private static Int32BinaryConverter instance = new Int32BinaryConverter();
		
		private Int32BinaryConverter() {}
        #endregion
        
        #region IBinaryDataConverter Members
        public int BytesPerItem {
			get {return bytesPerItem;}
		}
		
		public static Int32BinaryConverter Instance {
			get { return instance; }
		}
		
		public byte[] GetBytes(int source) {
			return BitConverter.GetBytes(source);
        }
		
		public byte[] GetBytes(IList<int> source, int startIndex, int count)
		{
        	if (source == null) {
				return null;
			}
			
			if (startIndex + count > source.Count) {
				return null;
			}
			
			// For startIndex 1 and count 2 over a 3-item list, items 1 and 2 go to bytes 0 to 3
			// and 4 to 7 of the result.
			byte[] destination = new byte[count*bytesPerItem];
			byte[] bytes;
			
			for (int i = 0; i < count; ++i) {
				bytes = BitConverter.GetBytes(source[startIndex + i]);
				Array.Copy(bytes, 0, destination, i*bytesPerItem, bytesPerItem);				
			}
			
			return destination;
		}
		
		public int[] GetRange(byte[] source, int startIndex, int count)
		{
			int[] destination = new int[count];
			
			// Reading 2 values from byte offset 4 uses bytes 4 to 11.
			for(int i = 0; i < count; ++i)
				destination[i] = BitConverter.ToInt32(source, startIndex + i*bytesPerItem);
			
			return destination;
		}
		
		public int GetValue(byte[] source, int index) {
			return BitConverter.ToInt32(source, index);
		}
		
		public void SetRange(byte[] source, int sourceIndex, IList<int> destination, int destinationIndex, int count) {
			for (int i = 0; i < count; ++i) {
				destination[destinationIndex + i] = BitConverter.ToInt32(source, sourceIndex + i*bytesPerItem);				
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Handles longs, 8 bytes per value; the layout matches the double converter but is decoded as
	/// integers.
	/// </summary>
	public sealed class Int64BinaryConverter: IBinaryConverter<long> {
		#region Constants
		
		private const int bytesPerItem = sizeof(long);
		#endregion
        #region Singleton
        
        private static Int64BinaryConverter instance = new Int64BinaryConverter();
		
		private Int64BinaryConverter() {}
        #endregion
        
        #region IBinaryDataConverter Members
        public int BytesPerItem {
			get {return bytesPerItem;}
		}
		
		public static Int64BinaryConverter Instance {
			get { return instance; }
		}
		
		public byte[] GetBytes(long source) {
			return BitConverter.GetBytes(source);
        }
		
		public byte[] GetBytes(IList<long> source, int startIndex, int count)
		{
        	if (source == null) {
				return null;
			}
			
			if (startIndex + count > source.Count) {
				return null;
			}
			
			// With count 2 the buffer is 16 bytes, with values at offsets 0 and 8.
			byte[] destination = new byte[count*bytesPerItem];
			byte[] bytes;
			
			for (int i = 0; i < count; ++i) {
				bytes = BitConverter.GetBytes(source[startIndex + i]);
				Array.Copy(bytes, 0, destination, i*bytesPerItem, bytesPerItem);				
			}
			
			return destination;
		}
		
		public long[] GetRange(byte[] source, int startIndex, int count)
		{
			long[] destination = new long[count];
			
			for(int i = 0; i < count; ++i)
				destination[i] = BitConverter.ToInt64(source, startIndex + i*bytesPerItem);
			
			return destination;
		}
		
		public long GetValue(byte[] source, int index) {
			return BitConverter.ToInt64(source, index);
		}
		
		public void SetRange(byte[] source, int sourceIndex, IList<long> destination, int destinationIndex, int count) {
			for (int i = 0; i < count; ++i) {
				destination[destinationIndex + i] = BitConverter.ToInt64(source, sourceIndex + i*bytesPerItem);				
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Handles floats, 4 bytes per value in single-precision form.
	/// </summary>
	public sealed class SingleBinaryConverter: IBinaryConverter<float> {
		#region Constants
		
		private const int bytesPerItem = sizeof(float);
		#endregion
		#region Singleton
		
		private static SingleBinaryConverter instance = new SingleBinaryConverter();
		
		private SingleBinaryConverter() {}
		#endregion
		
		#region IBinaryDataConverter Members
		public int BytesPerItem {
			get {return bytesPerItem;}
		}
		
		public static SingleBinaryConverter Instance {
			get { return instance; }
		}
		
		public byte[] GetBytes(float source) {
			return BitConverter.GetBytes(source);
        }
		
		public byte[] GetBytes(IList<float> source, int startIndex, int count)
		{
        	if (source == null) {
				return null;
			}
			
			if (startIndex + count > source.Count) {
				return null;
			}
			
			byte[] destination = new byte[count*bytesPerItem];
			byte[] bytes;
			
			for (int i = 0; i < count; ++i) {
				bytes = BitConverter.GetBytes(source[startIndex + i]);
				Array.Copy(bytes, 0, destination, i*bytesPerItem, bytesPerItem);				
			}
			
			return destination;
		}
		
		public float[] GetRange(byte[] source, int startIndex, int count)
		{
			float[] destination = new float[count];
			
			// Value i comes from byte startIndex + 4*i, so count 3 from offset 0 reads bytes 0 to
			// 11.
			for(int i = 0; i < count; ++i)
				destination[i] = BitConverter.ToSingle(source, startIndex + i*bytesPerItem);
			
			return destination;
		}
		
		public float GetValue(byte[] source, int index) {
			return BitConverter.ToSingle(source, index);
		}
		
		public void SetRange(byte[] source, int sourceIndex, IList<float> destination, int destinationIndex, int count) {
			for (int i = 0; i < count; ++i) {
				destination[destinationIndex + i] = BitConverter.ToSingle(source, sourceIndex + i*bytesPerItem);
			}
		}
		#endregion
	}
}
