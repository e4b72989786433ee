/*
 * Checks the RennoVex byte conversions: doubles and complexes are written to bytes and read back,
 * both directly and through Base64, and the generic converters read ranges of bytes. It also
 * checks that asking for a converter of an unsupported type throws.
 */
using System;
using RennoVex;
using RennoVex.IO;
using RennoVex.Mathematics;
using Xunit;

namespace Edaq530Tools.Tests
{
    [Collection("Maths")]
    public class MathsBinaryTests
    {
        // 1.0 is 00 00 00 00 00 00 F0 3F (little-endian IEEE 754): Base64 "AAAAAAAA8D8=".
        [Fact]
        public void DoublesAndComplexesRoundTripThroughBytesAndBase64()
        {
            string text = Convert.ToBase64String(ConversionTools.GetBytes(new[] { 1.0, -2.5 }));
            Assert.StartsWith("AAAAAAAA8D8", text);
            Assert.Equal(new[] { 1.0, -2.5 }, ConversionTools.GetDoubleList(Convert.FromBase64String(text)));

            var complexes = new[] { new Complex(1, -2), new Complex(3.5, 4) };
            var converter = BinaryConverterHelper.GetBinaryConverter<Complex>();
            byte[] bytes = converter.GetBytes(complexes, 0, 2);
            Assert.Equal(ConversionTools.GetBytes(complexes), bytes);
            // Each complex takes 16 bytes, so offset 16 starts the second complex, whose imaginary
            // part is 4.
            Assert.Equal(4, converter.GetRange(bytes, 16, 1)[0].Imaginary);
            Assert.Equal(-2, ConversionTools.GetComplexArray(bytes)[0].Imaginary);

            var shorts = BinaryConverterHelper.GetBinaryConverter<short>();
            // Read little-endian, bytes 2, 1 give 1*256 + 2 = 258, and 255, 255 is -1 in two's
            // complement.
            Assert.Equal(new short[] { 258, -1 }, shorts.GetRange(new byte[] { 2, 1, 255, 255 }, 0, 2));
        }

        [Fact]
        public void BinaryConverterOfAnUnsupportedTypeThrows()
        {
            Assert.Throws<InvalidOperationException>(() => BinaryConverterHelper.GetBinaryConverter<decimal>());
            // Asking for one int from offset 1 of a one-element array returns null instead of
            // throwing.
            Assert.Null(BinaryConverterHelper.GetBinaryConverter<int>().GetBytes(new[] { 1 }, 1, 1));
        }
    }
}
