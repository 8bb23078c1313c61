using System.Collections.ObjectModel;
using SpeedBall.Model;
using SpeedBall.ViewModel;
using Xunit;

namespace SpeedBall.Tests
{
    public class BallDataTests
    {
        [Fact]
        public void PollingReadsTheMachinesMemoryRatio()
        {
            WraperData data = WraperData.GetInstance();
            data.MemoryRatio = 0;
            Assert.Equal("--", data.MemoryRatioString);

            Assert.True(data.updateData());
            Assert.InRange(data.MemoryRatio, 1, 100);
            Assert.Equal(data.MemoryRatio.ToString(), data.MemoryRatioString);
        }

        [Fact]
        public void SpeedsAreFormattedInTheUnitsOfTheirInterface()
        {
            WraperData data = WraperData.GetInstance();
            AppManager.GetInstance().UseOldNetSpeedInterface = true;
            data.upspeed = 512;
            data.downspeed = 2048;
            Assert.Equal("512 K/s", data.upspeedString);
            Assert.Equal("2.0  M/s", data.downspeedString);

            AppManager.GetInstance().UseOldNetSpeedInterface = false;
            data.upspeed = 5;
            data.downspeed = 1536;
            Assert.Equal("5   B/s", data.upspeedString);
            Assert.Equal("1.5 K/s", data.downspeedString);
            data.downspeed = 1048576;
            Assert.Equal("1.0  M/s", data.downspeedString);
        }

        [Fact]
        public void FreeableMemoryIsSummedInMegabytes()
        {
            var view = new ProcessViewModel();
            view.ProcessList = new ObservableCollection<ProcessModel>
            {
                new ProcessModel { Size = "2.50", SizeUnit = "MB" },
                new ProcessModel { Size = "512.00", SizeUnit = "KB" }
            };
            Assert.Equal(3.0, view.GetMemorySummary(), 3);
            Assert.NotNull(new KilledProcessListModel().KilledProcesses);
        }
    }
}
