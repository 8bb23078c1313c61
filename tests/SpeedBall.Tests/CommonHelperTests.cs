using Xunit;

namespace SpeedBall.Tests
{
    public class CommonHelperTests
    {
        [Fact]
        public void MachineTypeComesFromTheSuiteAndPicksItsPopRow()
        {
            using (var stub = new StubDirectory())
            {
                stub.Write("config/MachineType.txt", "Legion Y7000P");
                string type = CommonHelper.GetMachineType();
                Assert.Equal("Legion Y7000P", type);
                Assert.True(CommonHelper.MatchString("ThinkPad*;Legion*", type));
                Assert.False(CommonHelper.MatchString("ThinkPad*", type));
            }
        }

        [Theory]
        [InlineData("*", "anything", true)]
        [InlineData("abc", "abcd", false)]
        [InlineData("*cd", "cdab", false)]
        [InlineData("*cd", "cdxcd", true)]
        [InlineData("*bc*", "abcd", true)]
        [InlineData(";;x;", "x", true)]
        [InlineData("", "x", false)]
        public void MatchStringPatterns(string patterns, string target, bool expected)
        {
            Assert.Equal(expected, CommonHelper.MatchString(patterns, target));
        }
    }
}
