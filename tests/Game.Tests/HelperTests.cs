using Game;
using Xunit;

namespace Game.Tests
{
    public class HelperTests
    {
        [Fact]
        public void ToCountStringShortensTenThousandsAndHundredMillions()
        {
            Assert.Equal("9999", LogicUtilTool.ToCountString(9999));
            Assert.Equal("12.35万", LogicUtilTool.ToCountString(123456));
            Assert.Equal("2.50亿", LogicUtilTool.ToCountString(250000000));
        }
    }
}
