/*
 * Checks the app, local file and web search engines. Writing an index file under LocalAppData
 * through WriteLocal makes the app and file engines report their index as ready. Without that file
 * they fall back to the installed app list, or to the folders passed to ReadFolder. The web test
 * points the shared configuration at a LocalHttpServer and checks the keyword passing through
 * InputFilter on its way out and the rows on their way back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SpeedBall.SearchEngine;
using Xunit;

namespace SpeedBall.Tests
{
    public class SearchEngineTests
    {
        [Fact]
        public void IndexedAppsMatchByNameWithoutUninstallers()
        {
            using (var stub = new StubDirectory())
            {
                // Only the file's presence matters here; IsDBInited is true afterwards.
                stub.WriteLocal(@"\evritra\devicecenter\profiles\desktop.db3", "");
                string notepad = stub.Write("apps/Notepad.exe", "");
                stub.Write("apps/Note_uninstall.exe", "");
                stub.Write("apps/Paint.exe", "");

                var engine = new AppSearchEngin();
                var result = new List<SearchItem>();
                // Matching ignores case, and the uninstaller, whose name also starts with "Note",
                // is left out.
                engine.SearchText("NOTE", ref result);

                Assert.True(engine.IsDBInited);
                var item = Assert.Single(result);
                Assert.Equal("Notepad", item.Title);
                Assert.Equal(notepad, item.FilePath);
                // Title drops the .exe, FilePath is the full path and Category is "app".
                Assert.Equal("app", item.Category);
            }
        }

        [Fact]
        public void AKeywordFindsTheAppItStandsForUnderItsTitle()
        {
            using (var stub = new StubDirectory())
            {
                stub.WriteLocal(@"\evritra\devicecenter\profiles\desktop.db3", "");
                string notepad = stub.Write("apps/Notepad.exe", "");
                stub.Write("apps/Paint.exe", "");
                // The keyword file is named by the keyword; its first line is the program's file
                // name and its second the title to show.
                stub.Write("keyword/jsb", "notepad.exe\n记事本\n");

                var result = new List<SearchItem>();
                new AppSearchEngin().SearchText("JSB", ref result);

                var item = Assert.Single(result);
                // Matching "JSB" to the file jsb ignores case, and the row shows the keyword
                // file's title with the path of the app it names.
                Assert.Equal("记事本", item.Title);
                Assert.Equal(notepad, item.FilePath);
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

                // Without the index file IsDBInited stays false, yet the installed apps are still
                // searched.
                Assert.False(engine.IsDBInited);
                Assert.Equal(new[] { "Paint" }, result.Select(x => x.Title));
            }
        }

        [Fact]
        public void FileSearchTakesIndexedDocsThenNtfsWithoutPrograms()
        {
            using (var stub = new StubDirectory())
            {
                // This index file name uses a capital D, unlike the one in the app tests.
                stub.WriteLocal(@"\evritra\devicecenter\profiles\Desktop.db3", "");
                string report = stub.Write("docs/report.docx", "");
                stub.Write("docs/report-setup.exe", "");
                stub.Write("docs/other.txt", "");
                string old = stub.Write("ntfs/report-2019.pdf", "");

                var engine = new LocalFileEngin();
                engine.Initialize();
                var result = new List<SearchItem>();
                engine.SearchText("Report", ref result);

                Assert.True(engine.IsDBInited);
                // Matches come from both the docs and ntfs folders; the .exe and the non-matching
                // text file are left out.
                Assert.Equal(new[] { report, old }, result.Select(x => x.FilePath).OrderBy(x => x));
                Assert.All(result, x => Assert.Equal("file", x.Category));
            }
        }

        [Fact]
        public void WithoutIndexFileSearchTakesTheScannedFolders()
        {
            using (var stub = new StubDirectory())
            {
                string plan = stub.Write("home/plan.docx", "");
                stub.Write("home/notes.txt", "");
                var engine = new LocalFileEngin();
                // Only the top level of home is read.
                engine.ReadFolder(Path.Combine(stub.Root, "home"), SearchOption.TopDirectoryOnly);
                var result = new List<SearchItem>();
                engine.SearchText("PLAN", ref result);

                // With no index file bDB_OK is false, and the scanned folder alone supplies the
                // match.
                Assert.False(engine.bDB_OK);
                Assert.Equal(new[] { plan }, result.Select(x => x.FilePath));
            }
        }

        [Fact]
        public void WebSuggestionsComeFromTheConfiguredUrlThroughTheInputFilter()
        {
            string asked = null;
            using (var server = new LocalHttpServer(c =>
            {
                // Records the wd query value the engine asked for.
                asked = c.Request.QueryString["wd"];
                // The suggestions sit in the s array of a script call.
                byte[] body = Encoding.UTF8.GetBytes("window.baidu.sug({q:\"x\",p:false,s:[\"联想管家下载\",\"联想管家卸载\"]});");
                c.Response.ContentType = "text/javascript; charset=utf-8";
                c.Response.OutputStream.Write(body, 0, body.Length);
            }))
            using (var stub = new StubDirectory())
            {
                // Sets the suggestion and open URLs; $1 in the suggestion URL receives the
                // keyword.
                stub.Write("config/SpeedBall.json", "{\"url_baidu_suggestion\":\"" + server.Url + "su?wd=$1\",\"url_baidu_open\":\"http://127.0.0.1/s?wd=\"}");
                // Re-initialises the shared configuration so WebSearchEngin reads these URLs.
                ConfigFacade.GetInstance().Initialize();

                var result = new List<SearchItem>();
                new WebSearchEngin().SearchText("管家", ref result);

                // The server was asked for the keyword with the same prefix InputFilter adds, and
                // one of the two suggestions was pruned.
                Assert.Equal("联想管家", asked);
                var row = Assert.Single(result);
                Assert.Equal("联想管家下载", row.Title);
                Assert.Equal("web", row.Category);
                // The open link is url_baidu_open followed by the escaped title in lower case.
                Assert.Equal("http://127.0.0.1/s?wd=" + Uri.EscapeDataString("联想管家下载").ToLowerInvariant(), row.UrlPath);
            }
        }

        [Fact]
        public void KeywordLengthWeighsIdeographsDouble()
        {
            // "ab联想" counts 1 for each Latin letter and 2 for each ideograph, 1+1+2+2 = 6; the
            // ellipsis counts 0.
            Assert.Equal(6, KeywordsEngine.GeStringLength("ab联想"));
            Assert.Equal(0, KeywordsEngine.GeStringLength("…"));
        }
    }
}
