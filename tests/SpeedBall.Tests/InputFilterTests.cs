/*
 * Checks InputFilter's rewriting of keywords for web search and its pruning of suggestion rows.
 */
using System.Collections.Generic;
using SpeedBall.SearchEngine;
using Xunit;

namespace SpeedBall.Tests
{
    public class InputFilterTests
    {
        [Fact]
        public void ShortFormGetsPrefixAndNextResultsLoseUninstallRows()
        {
            var filter = new InputFilter();
            // This short keyword comes back with a prefix added.
            Assert.Equal("联想管家", filter.GetWebRightKeyword("管家"));
            var result = new List<SearchItem>
            {
                new SearchItem { Title = "联想管家下载" },
                new SearchItem { Title = "联想管家卸载" },
                new SearchItem { Title = "删除联想管家" }
            };
            // The first call after the rewrite leaves one of the three rows; the second call
            // removes nothing, not even the new row.
            filter.DeleteResult(result);
            Assert.Single(result);

            result.Add(new SearchItem { Title = "卸载" });
            filter.DeleteResult(result);
            Assert.Equal(2, result.Count);
        }

        [Fact]
        public void MarkerWordFlagsWithoutPrefix()
        {
            var filter = new InputFilter();
            // This marker word comes back unchanged but sets isEvritraActive; an ordinary word on
            // a fresh filter also comes back unchanged.
            Assert.Equal("智慧屏", filter.GetWebRightKeyword("智慧屏"));
            Assert.True(filter.isEvritraActive);
            Assert.Equal("天气", new InputFilter().GetWebRightKeyword("天气"));
        }
    }
}
