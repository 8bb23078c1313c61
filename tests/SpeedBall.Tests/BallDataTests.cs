using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SpeedBall.Model;
using SpeedBall.ViewModel;
using Xunit;

namespace SpeedBall.Tests
{
    public class BallDataTests
    {
        // The share of memory in use as /proc/meminfo gives it: MemTotal less MemAvailable.
        private static int MeminfoRatio()
        {
            var kb = File.ReadAllLines("/proc/meminfo").Select(l => l.Split(':'))
                .ToDictionary(p => p[0], p => long.Parse(p[1].Trim().Split(' ')[0]));
            return (int)((kb["MemTotal"] - kb["MemAvailable"]) * 100 / kb["MemTotal"]);
        }

        [Fact]
        public void PollingReadsTheMachinesMemoryRatio()
        {
            WraperData data = WraperData.GetInstance();
            int before = data.MemoryRatio;
            try
            {
                data.MemoryRatio = 0;
                Assert.Equal("--", data.MemoryRatioString);

                Assert.True(data.updateData());
                int expected = MeminfoRatio();
                Assert.InRange(data.MemoryRatio, expected - 1, expected + 1);
                Assert.Equal(data.MemoryRatio.ToString(), data.MemoryRatioString);
            }
            finally
            {
                data.MemoryRatio = before;
            }
        }

        [Fact]
        public void SpeedsAreFormattedInTheUnitsOfTheirInterface()
        {
            WraperData data = WraperData.GetInstance();
            AppManager manager = AppManager.GetInstance();
            bool oldInterface = manager.UseOldNetSpeedInterface;
            int up = data.upspeed, down = data.downspeed;
            try
            {
                manager.UseOldNetSpeedInterface = true;
                data.upspeed = 512;
                data.downspeed = 2048;
                Assert.Equal("512 K/s", data.upspeedString);
                Assert.Equal("2.0  M/s", data.downspeedString);

                manager.UseOldNetSpeedInterface = false;
                data.upspeed = 5;
                data.downspeed = 1536;
                Assert.Equal("5   B/s", data.upspeedString);
                Assert.Equal("1.5 K/s", data.downspeedString);
                data.downspeed = 1048576;
                Assert.Equal("1.0  M/s", data.downspeedString);
            }
            finally
            {
                manager.UseOldNetSpeedInterface = oldInterface;
                data.upspeed = up;
                data.downspeed = down;
            }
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
        }
    }
}
