using System.Collections.Generic;
using System.Linq;
using SpeedBall.SearchEngine;
using Xunit;

namespace SpeedBall.Tests
{
    public class AppSearchEnginTests
    {
        [Fact]
        public void IndexedAppsMatchByNameWithoutUninstallers()
        {
            using (var stub = new StubDirectory())
            {
                stub.WriteLocal(@"\evritra\devicecenter\profiles\desktop.db3", "");
                string notepad = stub.Write("apps/Notepad.exe", "");
                stub.Write("apps/Note_uninstall.exe", "");
                stub.Write("apps/Paint.exe", "");

                var engine = new AppSearchEngin();
                var result = new List<SearchItem>();
                engine.SearchText("NOTE", ref result);

                Assert.True(engine.IsDBInited);
                var item = Assert.Single(result);
                Assert.Equal("Notepad", item.Title);
                Assert.Equal(notepad, item.FilePath);
                Assert.Equal("app", item.Category);
            }
        }

        [Fact]
        public void WithoutIndexTheInstalledAppListIsSearched()
        {
            using (var stub = new StubDirectory())
            {
                stub.Write("apps/Notepad.exe", "");
                stub.Write("apps/Paint.exe", "");

                var engine = new AppSearchEngin();
                var result = new List<SearchItem>();
                engine.SearchText("paint", ref result);

                Assert.False(engine.IsDBInited);
                Assert.Equal(new[] { "Paint" }, result.Select(x => x.Title));
            }
        }
    }
}
