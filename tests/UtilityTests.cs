using Autodesk.ProcessPower.Common;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void FeetInchesFormsPositiveNegativeAndZero()
        {
            Assert.Equal("1'-2\"", FeetInches.FeetInchesFromDouble(14, 4));
            Assert.Equal("-1'-2\"", FeetInches.FeetInchesFromDouble(-14, 4));
            Assert.Equal("-1/2\"", FeetInches.FeetInchesFromDouble(-0.5, 4));
            Assert.Equal("3'-2 1/16\"", FeetInches.FeetInchesFromDouble(38.0625, 4));
            Assert.Equal("1'-0 1/2\"", FeetInches.FeetInchesFromDouble(12.5, 4));
            Assert.Equal("1'", FeetInches.FeetInchesFromDouble(11.99, 4));
            Assert.Equal("0\"", FeetInches.FeetInchesFromDouble(-1e-9, 4));
        }
    }
}
