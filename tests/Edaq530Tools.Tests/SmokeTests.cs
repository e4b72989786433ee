using RennoVex.Mathematics;
using Xunit;

namespace Edaq530Tools.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void ComplexMultiplies()
        {
            var c = new Complex(1, 2) * new Complex(3, 4);
            Assert.Equal(-5, c.Real);
        }
    }
}
