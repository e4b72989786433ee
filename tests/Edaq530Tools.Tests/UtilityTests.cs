/*
 * Tests the shared helpers: decimal parsing, case and file-name string helpers, XML type names,
 * exception reports and the ring buffer.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RennoVex;
using RennoVex.SignalAnalysis;
using Xunit;

namespace Edaq530Tools.Tests
{
    public class UtilityTests
    {
        // a decimal comma or a decimal point, whichever the text has.
        [Theory]
        [InlineData("-2.25", true, -2.25)]
        [InlineData("volt", false, double.NaN)]
        public void RobustParserReadsCommaAndPointDecimals(string text, bool parsed, double value)
        {
            double result;
            Assert.Equal(parsed, RobustParser.TryParse(text, out result));
            // A failed parse leaves NaN in the out value. Assert.Equal passes here because
            // double.Equals treats NaN as equal to itself.
            Assert.Equal(value, result);
        }

        // words joined with capitals; extensions kept from the last one; a type written to XML and read back.
        [Fact]
        public void StringTypeAndFileNameHelpers()
        {
            // Runs of spaces count as one separator. The first word is lower-cased even when
            // written with a capital, and a leading space is ignored.
            Assert.Equal("movingAverageFilter", "moving average  filter".Camelise());
            Assert.Equal("movingAverage", " Moving Average".Camelise());
            Assert.Equal("MovingAverageFilter", "moving average filter".Pascalise());

            // A plain string converts to the file-name type implicitly.
            MultipleExtensionFileName name = "/data/run.tar.gz";
            // Extensions are listed from the last one backwards.
            Assert.Equal(new[] { "gz", "tar" }, name.Extensions);
            Assert.True(name.ContainsExtension("tar", "gz"));
            // Index 0 is the last extension, so gz becomes bz2.
            name[0] = "bz2";
            Assert.Equal("/data/run.tar.bz2", (string) name);

            var info = TypeServices.GetXmlTypeInfo(new XmlDocument(), typeof(List<ScaleByBounds>));
            // The slim name keeps each assembly's short name only, for both the generic argument
            // and the list type.
            Assert.Equal("System.Collections.Generic.List`1[[RennoVex.SignalAnalysis.ScaleByBounds, Edaq530Tools]], mscorlib", info[TypeServices.SlimNameElement].InnerText);
            Assert.Equal(typeof(List<ScaleByBounds>), TypeServices.GetType(info));
            // The generic arity suffix `1 is removed.
            Assert.Equal("List", TypeServices.GetGenericStrippedTypeName(typeof(List<int>)));
        }

        // the report of an exception thrown by the library, with a Data entry added.
        [Fact]
        public void ExceptionReporterReportsMessageSourceMethodAndData()
        {
            var e = Assert.Throws<InvalidOperationException>(() => ScaledSignal.Average(new ScaledSignal[0]));
            e.Data.Add("Start index", 7);
            string nl = Environment.NewLine;
            // Sections are separated by "* * *" lines. Data entries appear as "key: value".
            string report = "Message: The list of signals is empty." + nl + "* * *" + nl + "Source: Edaq530Tools" + nl
                + "* * *" + nl + "Method: " + e.TargetSite + nl + "* * *" + nl + "Data:" + nl + "Start index: 7" + nl;
            Assert.Equal(report, ExceptionReporter.Report(e));
            // Passing true adds the stack trace as a final section.
            Assert.Equal(report + "* * *" + nl + "Stack trace: " + e.StackTrace + nl, ExceptionReporter.Report(e, true));
            Assert.Contains("Average", e.TargetSite.Name);
        }

        // 1..5 into 4 places keeps 2 3 4 5; adding 6 overwrites the oldest.
        [Fact]
        public void RingBufferKeepsTheLastValuesInOrder()
        {
            var buffer = new RingBuffer<double>(4);
            // With four places, 1 to 5 leaves 2, 3, 4, 5; adding 6 then leaves 3, 4, 5, 6.
            buffer.AddRange(new double[] { 1, 2, 3, 4, 5 });
            buffer.Add(6);
            Assert.Equal(new double[] { 4, 5, 6 }, buffer.GetLastPoints(3));
            // Asking for 10 returns only the four values held.
            Assert.Equal(new double[] { 3, 4, 5, 6 }, buffer.GetLastPoints(10));
            // Shrinking the capacity to 2 keeps the newest two, 5 and 6.
            buffer.Capacity = 2;
            Assert.Equal(new double[] { 5, 6 }, buffer.GetOrderedArray(0, 2));
        }

        // Asking for more items than there are from startIndex on gives the existing ones, then zeros.
        [Theory]
        [InlineData(3, 2, new double[] { 3, 0, 0 })]
        [InlineData(6, 2, new double[] { 5, 6, 0, 0 })]
        public void RingBufferOrderedArrayStopsAtTheNewestItem(int added, int startIndex, double[] expected)
        {
            var buffer = new RingBuffer<double>(4);
            for (int i = 1; i <= added; i++)
                buffer.Add(i);
            // For 3 added, the buffer holds 1, 2, 3, so index 2 gives 3 and then zeros. For 6
            // added, it holds 3, 4, 5, 6, so index 2 gives 5, 6 and then zeros.
            Assert.Equal(expected, buffer.GetOrderedArray(startIndex, expected.Length));
        }
    }
}
