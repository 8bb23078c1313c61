using System.Linq;
using SpeedBall.ViewModel;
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

            Assert.Contains("$1", config.BaiduSuggestionUrl);
            Assert.NotEmpty(config.GetUnionSearchUrlList());
            Assert.Equal("cmd_speed", config.GetMenuBigItem().First().Command);
            Assert.NotEmpty(config.GetMenuSmallItem());
            Assert.Empty(config.GetSuggectionUrlList());
            Assert.Null(config.GetSuggestionPostUrl());
            Assert.Equal(80, config.display_percent);
        }

        [Fact]
        public void DelegateCommandRunsItsActionWithTheParameter()
        {
            object seen = null;
            var command = new DelegateCommand(p => seen = p);
            Assert.True(command.CanExecute(null));
            command.Execute("x");
            Assert.Equal("x", seen);
        }
    }
}
