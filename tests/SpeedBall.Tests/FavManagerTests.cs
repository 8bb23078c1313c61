/*
 * Checks how FavManager assembles the shown favourites from its system, stored, add and settings
 * lists, trims lists, keeps deletions across reloads and lists installed programs. Objects are
 * built without running a constructor and their lists are set by hand, so each test controls every
 * entry. Private methods are reached by reflection through Call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace SpeedBall.Tests
{
    public class FavManagerTests
    {
        /// <summary>
        /// File under LocalAppData that the delete test reads back after DeleteItem has written it.
        /// </summary>
        private const string FavFile = @"\evritra\devicecenter\profiles\link_fav.data";

        // FavManager's loading asks EvritraBusiness, whose WPF brushes Mono cannot load, so the
        // lists are set here the way loadData sets them.
        private static FavManager Create(int stored)
        {
            // GetUninitializedObject skips every constructor and field initialiser, so any field
            // not set below stays null or zero.
            var fav = (FavManager)FormatterServices.GetUninitializedObject(typeof(FavManager));
            fav._lssystembtn = new List<ItemInfo>
            {
                new ItemInfo { Title = "游戏中心", Category = "p_gamecenter", Command = "cmd_gamecenter" },
                new ItemInfo { Title = "联想视频", Category = "p_video", Command = "cmd_video" }
            };
            fav._lsaddbtns = new List<ItemInfo> { new ItemInfo { Title = "添加收藏", Category = "p_add", Command = "cmd_add" } };
            fav._lssetbtns = new List<ItemInfo> { new ItemInfo { Title = "设置", Category = "p_setting", Command = "cmd_pcmsetting" } };
            // Stored sites get ids 1..stored and titles site1, site2 and so on, so a test can pick
            // one by id or title.
            fav._lsdisplay = Enumerable.Range(1, stored)
                .Select(i => new ItemInfo { Id = i, Title = "site" + i, Category = "p_web", Command = "https://site" + i + ".example" })
                .ToList();
            fav._lsRecommen = new List<ItemInfo>();
            return fav;
        }

        /// <summary>
        /// Looks up a non-public instance method by name and invokes it, passing the args array as
        /// its parameter list.
        /// </summary>
        private static object Call(FavManager fav, string name, params object[] args)
        {
            return typeof(FavManager).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fav, args);
        }

        [Fact]
        public void DisplayListPutsSystemFirstAndAddOnlyWhileThereIsRoom()
        {
            FavManager few = Create(3);
            // With three sites the list runs system buttons, sites, the add button, then settings,
            // and six slots remain free.
            Assert.Equal(new[] { "游戏中心", "联想视频", "site1", "site2", "site3", "添加收藏", "设置" }, few.GetDisplayList().Select(x => x.Title));
            Assert.Equal(6, few.GetLeftSpaceCount());

            FavManager full = Create(10);
            List<ItemInfo> shown = full.GetDisplayList();
            // With ten sites the list is cut to MAX_FAV, still ends with settings and drops the
            // add button; the free count goes to -1 rather than stopping at zero.
            Assert.Equal(FavManager.MAX_FAV, shown.Count);
            Assert.Equal("site9", shown[10].Title);
            Assert.Equal("设置", shown.Last().Title);
            Assert.DoesNotContain(shown, x => x.Category == "p_add");
            Assert.Equal(-1, full.GetLeftSpaceCount());
        }

        [Fact]
        public void DefaultsAreCutToTheFreeSlotsAndANegativeCountEmpties()
        {
            FavManager fav = Create(4);
            // TrimEndTo leaves 3 of the 4 entries; a negative count empties the list instead of
            // throwing.
            Call(fav, "TrimEndTo", fav._lsdisplay, 3);
            Assert.Equal(3, fav._lsdisplay.Count);
            Call(fav, "TrimEndTo", fav._lsdisplay, -1);
            Assert.Empty(fav._lsdisplay);
        }

        [Fact]
        public void DeletedFavouritesAndSystemButtonsStayDeletedOnReload()
        {
            using (new StubDirectory())
            {
                FavManager fav = Create(3);
                // Deleting site2 succeeds, while an item whose Id matches no entry returns false.
                Assert.True(fav.DeleteItem(fav._lsdisplay[1]));
                Assert.False(fav.DeleteItem(new ItemInfo { Id = 99 }));

                var reloaded = new List<ItemInfo>();
                // The saved file is parsed again, and only the two remaining sites come back.
                Call(fav, "ParserToList", File.ReadAllText(System.Environment.GetEnvironmentVariable("LocalAppData") + FavFile), reloaded);
                Assert.Equal(new[] { "site1", "site3" }, reloaded.Select(x => x.Title));

                ItemInfo video = fav._lssystembtn[1];
                Assert.False(FavManager.IsDeleteBtn(video));
                // Deleting a system button removes it from its list; afterwards IsDeleteBtn is
                // true for any item with the same command, even a new one, while the untouched
                // first button stays false.
                Assert.True(fav.DeleteItem(video));
                Assert.DoesNotContain(video, fav._lssystembtn);
                Assert.True(FavManager.IsDeleteBtn(new ItemInfo { Command = "cmd_video" }));
                Assert.False(FavManager.IsDeleteBtn(fav._lssystembtn[0]));
            }
        }

        [Fact]
        public void InstalledSoftwareComesFromTheSuite()
        {
            using (var stub = new StubDirectory())
            {
                // Each .exe in the StubDirectory's apps folder becomes one entry titled by its
                // file name without extension, quotes kept, with the full path as command and the
                // default app icon.
                string notepad = stub.Write("apps/Notepad.exe", "");
                stub.Write("apps/Say \"Hi\".exe", "");
                List<ItemInfo> soft = FavManager.GetSoftListData();
                Assert.Equal(new[] { "Notepad", "Say \"Hi\"" }, soft.Select(x => x.Title).OrderBy(x => x));
                ItemInfo item = soft.Single(x => x.Title == "Notepad");
                Assert.Equal("Notepad", item.Title);
                Assert.Equal(notepad, item.Command);
                Assert.Equal("p_app", item.Category);
                Assert.Equal("../SkinImage/Search/defaultAPP.png", item.Ico);
            }
        }
    }
}
