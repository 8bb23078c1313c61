/*
 * Checks three CommonHelper utilities: the machine type read from config/MachineType.txt under a
 * StubDirectory, directory creation for a nested absolute path and a bare relative name, and
 * semicolon-separated wildcard matching.
 */
using System.IO;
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
                // The target matches when any pattern in the list matches, so the second pattern
                // succeeds here while the first alone fails.
                Assert.True(CommonHelper.MatchString("ThinkPad*;Legion*", type));
                Assert.False(CommonHelper.MatchString("ThinkPad*", type));
            }
        }

        [Fact]
        public void CreateDirectoryMakesMissingParentsAndASingleRelativeName()
        {
            string name = "speedball-" + System.Guid.NewGuid().ToString("N");
            string nested = Path.Combine(Path.GetTempPath(), name, "a", "b");
            try
            {
                CommonHelper.CreateDirectory(nested);
                // A bare name is created relative to the current directory, which is why the
                // finally block deletes it separately.
                CommonHelper.CreateDirectory(name);
                Assert.True(Directory.Exists(nested));
                Assert.True(Directory.Exists(name));
            }
            finally
            {
                Directory.Delete(Path.Combine(Path.GetTempPath(), name), true);
                Directory.Delete(name);
            }
        }

        /// <summary>
        /// The cases show a pattern without '*' must equal the whole target, a leading '*' ties the
        /// rest to the end ("*cd" fails on "cdab"), empty segments are skipped and an empty list
        /// matches nothing.
        /// </summary>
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
