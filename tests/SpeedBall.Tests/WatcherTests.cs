/*
 * Tests the long-work watcher, the Office watcher and AppManager's message building. WatcherLTWork
 * is driven with chosen timestamps and idle spans rather than the real clock. WatcherOffice sees a
 * real process named WINWORD, made by copying /bin/sleep. The private MessageCreateInfo is reached
 * through reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

namespace SpeedBall.Tests
{
    public class WatcherTests
    {
        [Fact]
        public void LongWorkNotifiesAfterThresholdAndRestResetsTheCount()
        {
            var watcher = new WatcherLTWork();
            int notices = 0;
            watcher.OnNeedRestNotify += () => notices++;
            DateTime start = DateTime.Now;
            // The first Check, at start with zero idle time, sets where the work count begins.
            watcher.Check(start, TimeSpan.Zero);

            watcher.Check(start.AddMinutes(WatcherLTWork.LONG_WORK_MINUTES - 1), TimeSpan.FromMinutes(1));
            Assert.Equal(0, notices);
            // At LONG_WORK_MINUTES - 1 minutes no notice comes. At LONG_WORK_MINUTES + 1 minutes
            // exactly one notice comes.
            watcher.Check(start.AddMinutes(WatcherLTWork.LONG_WORK_MINUTES + 1), TimeSpan.Zero);
            Assert.Equal(1, notices);

            // A break of REST_MINUTES without input starts the count again.
            DateTime rested = start.AddMinutes(100);
            // An idle span equal to REST_MINUTES counts as a rest and restarts the count from
            // rested. After that, no notice comes at LONG_WORK_MINUTES - 1 minutes, and the second
            // notice comes at exactly LONG_WORK_MINUTES minutes.
            watcher.Check(rested, TimeSpan.FromMinutes(WatcherLTWork.REST_MINUTES));
            watcher.Check(rested.AddMinutes(WatcherLTWork.LONG_WORK_MINUTES - 1), TimeSpan.Zero);
            Assert.Equal(1, notices);
            watcher.Check(rested.AddMinutes(WatcherLTWork.LONG_WORK_MINUTES), TimeSpan.Zero);
            Assert.Equal(2, notices);
        }

        [Fact]
        public void OfficeStartIsRaisedOnceAndNotWhileAsleep()
        {
            string fake = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "WINWORD");
            Directory.CreateDirectory(Path.GetDirectoryName(fake));
            // Gives a long-running process with a Word-like name. The "30" argument keeps it alive
            // for 30 seconds, and it is killed early in the finally blocks.
            File.Copy("/bin/sleep", fake);
            var watcher = new WatcherOffice();
            int opened = 0;
            watcher.OnOfficeOpend += () => opened++;

            watcher.Check();
            Assert.Equal(0, opened);
            using (Process word = Process.Start(fake, "30"))
            {
                try
                {
                    watcher.Check();
                    // A second Check while the same process is still running must not raise the
                    // event again.
                    watcher.Check();
                    Assert.Equal(1, opened);
                }
                finally
                {
                    word.Kill();
                    word.WaitForExit();
                }
            }
            // This Check runs after the process has exited, so the next launch would count as a
            // new start. That is what makes the unchanged count in the sleeping case meaningful.
            watcher.Check();

            // While sleeping, a new launch must raise nothing, and Status reports the sleep.
            watcher.SleepMinutes(10);
            using (Process word = Process.Start(fake, "30"))
            {
                try
                {
                    watcher.Check();
                    Assert.Equal(1, opened);
                    Assert.StartsWith("sleeping", watcher.Status);
                }
                finally
                {
                    word.Kill();
                    word.WaitForExit();
                }
            }
            Directory.Delete(Path.GetDirectoryName(fake), true);
        }

        [Fact]
        public void EachWatcherEventGetsItsOwnMessage()
        {
            // The method is found by its name as a string, so renaming it breaks this test at run
            // time rather than at compile time.
            MethodInfo create = typeof(AppManager).GetMethod("MessageCreateInfo", BindingFlags.Instance | BindingFlags.NonPublic);
            var office = (MessageInfo)create.Invoke(AppManager.GetInstance(), new object[] { EmMessage.OfficeFind });
            var rest = (MessageInfo)create.Invoke(AppManager.GetInstance(), new object[] { EmMessage.LongTimeWork });

            Assert.Equal(EmMessage.OfficeFind, office.MessageType);
            // The button titles, texts and image paths are compared exactly, so any change to the
            // shown wording or resource paths fails the test.
            Assert.Equal("立即查找", office.ButtonTitle);
            Assert.StartsWith("写文档的时候", office.Info);
            Assert.Equal("../SkinImage/WidgetIcon/icon_office.png", office.IcoImage);
            Assert.Equal(EmMessage.LongTimeWork, rest.MessageType);
            Assert.Equal("好的", rest.ButtonTitle);
            Assert.StartsWith("在电脑前太久", rest.Info);
            Assert.Equal("../SkinImage/WidgetIcon/bubble_common.png", rest.BackgroundImage);
        }
    }
}
