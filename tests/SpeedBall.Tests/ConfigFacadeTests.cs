/*
 * Checks where ConfigFacade.Initialize takes its values: the shipped configuration when no
 * StubDirectory is open, a SpeedBall.json in the StubDirectory's config folder ahead of it, and
 * the three-number GetSpeedBallAPI.txt after that file.
 */
using System.Linq;
using Xunit;

namespace SpeedBall.Tests
{
    public class ConfigFacadeTests
    {
        [Fact]
        public void InitializeReadsTheShippedConfiguration()
        {
            var config = new ConfigFacade();
            config.Initialize();

            // "$1" marks where the keyword goes, as the web suggestion test in SearchEngineTests
            // shows.
            Assert.Contains("$1", config.BaiduSuggestionUrl);
            Assert.NotEmpty(config.GetUnionSearchUrlList());
            Assert.Equal("cmd_speed", config.GetMenuBigItem().First().Command);
            Assert.NotEmpty(config.GetMenuSmallItem());
            Assert.Empty(config.GetSuggectionUrlList());
            Assert.Null(config.GetSuggestionPostUrl());
            Assert.Equal(80, config.display_percent);
        }

        [Fact]
        public void TheSuiteConfigurationServiceComesFirst()
        {
            using (var stub = new StubDirectory())
            {
                // With this file present the menus and union list come only from it: "pop" is
                // empty and no union list is given, so the big menu is null and the union list
                // empty instead of the shipped ones.
                stub.Write("config/SpeedBall.json", "{\"url_baidu_suggestion\":\"http://127.0.0.1:1/su?wd=$1\",\"display_percent\":70,\"pop\":[]}");
                var config = new ConfigFacade();
                config.Initialize();

                Assert.Equal("http://127.0.0.1:1/su?wd=$1", config.BaiduSuggestionUrl);
                Assert.Equal(70, config.display_percent);
                Assert.Null(config.GetMenuBigItem());
                Assert.Empty(config.GetUnionSearchUrlList());
            }
        }

        [Fact]
        public void TheSuiteSpeedBallSettingsComeAfterTheConfiguration()
        {
            using (var stub = new StubDirectory())
            {
                stub.Write("config/SpeedBall.json", "{\"display_time\":5,\"display_percent\":70}");
                // The third number becomes display_time (12 beats the 5 in the JSON), while
                // display_percent keeps the JSON's 70.
                stub.Write("config/GetSpeedBallAPI.txt", "3 60 12");
                var config = new ConfigFacade();
                config.Initialize();

                Assert.Equal(12, config.display_time);
                Assert.Equal(70, config.display_percent);
            }
        }
    }
}
