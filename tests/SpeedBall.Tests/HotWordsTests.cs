/*
 * Round-trips hot words through the save file and checks that GetAHotWord hands them out in turn.
 * The object is made without its constructor, and only usingHotWord is set.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace SpeedBall.Tests
{
    public class HotWordsTests
    {
        // The constructor asks EvritraBusiness for the refresh interval, and EvritraBusiness holds
        // WPF brushes that Mono cannot load, so the object is made without it.
        private static HotWords Create()
        {
            var words = (HotWords)FormatterServices.GetUninitializedObject(typeof(HotWords));
            typeof(HotWords).GetField("usingHotWord", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(words, true);
            return words;
        }

        [Fact]
        public void SavedWordsLoadBackAndAreGivenInTurn()
        {
            using (new StubDirectory())
            {
                HotWords words = Create();
                // Before any save, and after saving an empty list, loading gives null rather than
                // an empty list.
                Assert.Null(words.LoadHotwordDataFromFile());
                words.SaveHotwordDatToFile(new List<string>());
                Assert.Null(words.LoadHotwordDataFromFile());

                words.SaveHotwordDatToFile(new List<string> { "天气", "新闻", "股票" });
                List<string> loaded = words.LoadHotwordDataFromFile();
                // The round trip keeps the order.
                Assert.Equal(new[] { "天气", "新闻", "股票" }, loaded);

                // HotWordsList is a private property, set by reflection so GetAHotWord works on
                // the loaded words.
                typeof(HotWords).GetProperty("HotWordsList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(words, loaded);
                // Four calls over three words give the first word again, so the turn wraps after
                // the last.
                Assert.Equal(new[] { "天气", "新闻", "股票", "天气" }, new[] { words.GetAHotWord(), words.GetAHotWord(), words.GetAHotWord(), words.GetAHotWord() });
            }
        }
    }
}
