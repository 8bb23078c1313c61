/*
 * Finds installed applications for a search text. It uses a native database when that database
 * holds app entries, and otherwise a list of installed programs read once when the engine is
 * built. The constructor runs Initialize, which sets bDB_OK and then either fills
 * InstallSoftwarelist or loads keyword aliases into keywordMap; SearchText branches on that flag.
 * On the database path the query may be rewritten through keywordMap, results come from QueryApps
 * and, when IsWindows8 holds, QueryWinApps, and are then sorted by tag; on the list path
 * SearchList matches titles and file names. Both paths end by dropping blank titles and listed
 * helper executables, and every native result arrives as TFileInfo structs copied out of an
 * unmanaged buffer that the reading method frees itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace SpeedBall.SearchEngine
{
    public class AppSearchEngin : ISearchEngin
    {
        #region Application


        /// <summary>
        /// Fallback source for SearchText when the database is not ready. LoadInstalledApp fills it
        /// and skips any entry whose title or path is already present.
        /// </summary>
        List<SearchItem> InstallSoftwarelist = new List<SearchItem>();
        /// <summary>
        /// Maps a lowercased query to a TKeyWord. Its expand value replaces the query, and its
        /// title, when non-empty, renames matching results. It is loaded only when the database is
        /// ready.
        /// </summary>
        Dictionary<string, APIWraper.TKeyWord> keywordMap = new Dictionary<string, APIWraper.TKeyWord>();
        public AppSearchEngin()
        {
            // Construction does the native loading at once, so the cost and any logged failures
            // land on whoever first creates the engine.
            Initialize();
        }

        /// <summary>
        /// Capacity of the native buffers in QueryApps and QueryWinApps, and the match count at
        /// which SearchList stops.
        /// </summary>
        private const int ResultCount = 10;
        /// <summary>
        /// Set only at the end of Initialize; SearchText returns nothing until then.
        /// </summary>
        private bool isInited = false;
        /// <summary>
        /// SearchText branches on this cached value and never refreshes it, whereas IsDBInited runs
        /// a fresh check on every read.
        /// </summary>
        private bool bDB_OK = false;
        public void Initialize()
        {
            bDB_OK = CheckDatabase();
            if (!bDB_OK)
            {
                // Only one source is loaded: without the database keywordMap stays empty, and with
                // it InstallSoftwarelist stays empty.
                LoadInstalledApp();
            }
            else
            {
                LoadKeyword(ref keywordMap);
            }

            isInited = true;
        }

        /// <summary>
        /// 获取数据库的路径
        /// </summary>
        /// <returns></returns>
        public string GetDbPath()
        {
            // If LocalAppData is unset, this returns null and the concatenation below leaves just
            // the relative suffix.
            string path = Environment.GetEnvironmentVariable("LocalAppData");
            path += @"\evritra\devicecenter\profiles\desktop.db3";
            return path;
        }

        public bool IsDBInited
        {
            // Runs CheckDatabase on every read, including a file check and a native count query,
            // so it can differ from bDB_OK.
            get { return CheckDatabase(); }
        }

        /// <summary>
        /// 检查数据库文件是否存在，以及是否准备好
        /// </summary>
        /// <returns></returns>
        private bool CheckDatabase()
        {
            // A missing file short-circuits before any native call.
            if (!File.Exists(GetDbPath()))
            {
                return false;
            }
            try
            {

                int cnt = 0;
                // Ready means the native row count for the apps table is above zero. An empty
                // table counts as not ready, and any exception is logged and treated as not ready.
                APIWraper.QueryFileTable("apps", ref cnt);
                return cnt > 0;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("数据库未准备好" + e.Message);
                return false;
            }
        }
        private bool LoadKeyword(ref Dictionary<string, APIWraper.TKeyWord> kwMap)
        {
            if (!File.Exists(GetDbPath()))
            {
                return false;
            }
            try
            {
                // Buffer capacity in TKeyWord entries, passed by ref. After the call the loop
                // takes resultCnt as the number of entries actually written.
                int resultCnt = 30;
                APIWraper.TKeyWord tkeyword = new APIWraper.TKeyWord();// local file
                // Size of one marshalled struct; entry i is read from result + i * Tsize, so entry
                // 2 starts two struct sizes in.
                int Tsize = Marshal.SizeOf(typeof(APIWraper.TKeyWord));
                IntPtr result = Marshal.AllocHGlobal(Tsize * resultCnt);
                int ret = APIWraper.QueryKeyword(result, ref resultCnt);
                if (ret != 0)
                {
                    // The buffer is freed on this early return as well as after the loop.
                    Marshal.FreeHGlobal(result);
                    return false;
                }

                for (Int32 index = 0; index < resultCnt; index++)
                {
                    tkeyword = (APIWraper.TKeyWord)Marshal.PtrToStructure(result + index * Tsize, typeof(APIWraper.TKeyWord));
                    // The first occurrence of a keyword wins; later duplicates are skipped so Add
                    // does not throw.
                    if (!kwMap.ContainsKey(tkeyword.keywd))
                    {
                        kwMap.Add(tkeyword.keywd, tkeyword);

                    }
                }

                Marshal.FreeHGlobal(result);
                return true;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("LoadKeyword" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 加载本地应用
        /// </summary>
        /// <returns></returns>
        public int LoadInstalledApp()
        {
            // Capacity of 100 TFileInfo entries. GetInstallApps gets it by ref and sets the count
            // that the loop reads back.
            int resultCnt = 100;
            int sizeUnsafeIcon = 512;
            StringBuilder unsafeIcon = new StringBuilder(512);
            APIWraper.TFileInfo tFileInfo = new APIWraper.TFileInfo();// local file
            int Tsize = Marshal.SizeOf(typeof(APIWraper.TFileInfo));
            IntPtr result = Marshal.AllocHGlobal(Tsize * resultCnt);
            int ret = -1;
            try
            {
                // An exception here is logged and leaves ret at -1, so the buffer is freed and the
                // method returns -1.
                ret = APIWraper.GetInstallApps(result, ref resultCnt);
            }
            catch (Exception e) { LogHelper.WriteLog(e.Message); }
            if (ret != 0)
            {
                Marshal.FreeHGlobal(result);
                return -1;
            }

            for (Int32 index = 0; index < resultCnt; index++)
            {
                tFileInfo = (APIWraper.TFileInfo)Marshal.PtrToStructure(result + index * Tsize, typeof(APIWraper.TFileInfo));
                SearchItem sItem = new SearchItem();
                sItem.Category = "app";
                // The title prefers the description and falls back to the file name when the
                // description is null or empty.
                sItem.Title = tFileInfo.fdesc;
                if (string.IsNullOrEmpty(sItem.Title))
                {
                    sItem.Title = tFileInfo.fname;
                }

                sItem.FilePath = tFileInfo.fpath;
                bool filter = false;
                // Linear duplicate check against entries already kept: a matching title or a
                // matching path skips the new entry. For example, two different programs sharing
                // one description keep only the first.
                foreach (SearchItem si in InstallSoftwarelist)
                {
                    if (si.Title == sItem.Title || si.FilePath == sItem.FilePath)
                    {
                        filter = true;
                        break;
                    }
                }
                if (filter)
                {
                    continue;
                }

                // Reset before every call because CreateFileIcon takes the size by ref and may
                // change it; the StringBuilder is reused across entries.
                sizeUnsafeIcon = 512;
                // A non-zero return leaves ICO unset; on success the icon string is whatever the
                // native call wrote into the builder.
                ret = APIWraper.CreateFileIcon(sItem.FilePath, unsafeIcon, ref sizeUnsafeIcon);
                if (ret == 0)
                {
                    sItem.ICO = unsafeIcon.ToString();
                }

                // These two executables are dropped after their icon was already requested, so
                // they never reach the list.
                if (sItem.FilePath.EndsWith("EvritraDRS.exe", StringComparison.OrdinalIgnoreCase)
                    || sItem.FilePath.EndsWith("BugReport.exe", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Entries whose path does not exist on disk are dropped without logging.
                if (File.Exists(sItem.FilePath))
                {
                    InstallSoftwarelist.Add(sItem);
                }

            }

            Marshal.FreeHGlobal(result);
            // Returns 0 once the native call succeeded, even when no entry was added.
            return 0;
        }

        public void SearchText(string text, ref List<SearchItem> result)
        {
            // Blank or whitespace-only text returns with result untouched; a null text raises
            // NullReferenceException from Trim.
            if (string.IsNullOrEmpty(text.Trim()))
            {
                return;
            }
            // Nothing is searched before Initialize has finished.
            if (!isInited)
            {
                return;
            }

            try
            {
                bool renameResult = false;
                string renameTitle = null;
                // The alias lookup uses the lowercased text. For example, Foo looks up foo, and on
                // a hit keywd becomes that entry's expand value, which then drives both the
                // queries and the rename match.
                string keywd = text.ToLower();
                if (keywordMap.ContainsKey(keywd))
                {
                    if (!string.IsNullOrEmpty(keywordMap[keywd].title))
                    {
                        renameResult = true;
                        renameTitle = keywordMap[keywd].title;
                    }
                    // The expanded text replaces the query even when the title is empty; only
                    // renaming depends on the title.
                    keywd = keywordMap[keywd].expand;
                }
                if (bDB_OK)//use db
                {
                    // QueryApps appends to the caller's list and skips items that duplicate ones
                    // already in it.
                    QueryApps(keywd, ref result);

                    // The single & evaluates both operands, but both are plain bools, so the
                    // outcome matches &&.
                    if (result.Count > 0 & renameResult) //重命名
                    {
                        // Renames only those results whose lowercased file name equals keywd
                        // exactly. With expand app.exe, a result at C:\X\App.exe is renamed but
                        // App2.exe is not.
                        result.ForEach(x => { if (Path.GetFileName(x.FilePath).ToLower() == keywd) { x.Title = renameTitle; } });
                    }
                    else if (result.Count < 1) //查询原始查询
                    {
                        // Retries with the raw text when the first query found nothing. Without an
                        // alias this repeats the same query with the text's original casing.
                        QueryApps(text, ref result);
                    }

                    //windows应用查询
                    List<SearchItem> winresult = new List<SearchItem>();
                    // Returns -1 and leaves winresult empty unless IsWindows8 holds. Its duplicate
                    // check sees only winresult, not the items already in result.
                    QueryWinApps(keywd, ref winresult);
                    if (winresult.Count > 0)
                    {
                        // Every Windows-app result gets this same fixed icon path instead of a
                        // per-file icon.
                        winresult.ForEach(x => { x.ICO = "../SkinImage/Search/winappsicon.png"; });
                    }
                    // Appended before sorting, so both sources are ordered together by tag.
                    result.AddRange(winresult);

                    // Sorts by tag, highest first; equal tags compare as 0, and the order of ties
                    // is not fixed.
                    result.Sort((x, y) =>
                    {
                        if (x == null || y == null)
                        {
                            return 1;
                        }
                        return y.tag.CompareTo(x.tag);
                    });

                }
                else //without db
                {
                    // Without the database the expanded query is matched against
                    // InstallSoftwarelist, with the raw text as a retry when nothing matches; this
                    // path does no sorting.
                    SearchList(keywd, ref this.InstallSoftwarelist, ref result);
                    if (result.Count <= 0)
                    {
                        SearchList(text, ref this.InstallSoftwarelist, ref result);
                    }
                } //end of db

                // Final filter for both paths: it drops blank titles, shortcut paths, and a fixed
                // set of executable names matched case-insensitively at the end of the path.
                // Because this is a suffix match, a file named myservice.exe is removed as well.
                result.RemoveAll(x => x.Title.Trim().Length == 0
                    || x.FilePath.EndsWith("EvritraDRS.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("BugReport.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("uninstall.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("uninst.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("service.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("7zwrap.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("Appvant.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("EvritraAppupdate.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("EvritraCrashRpt.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("EvritraMessage.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("EvritraMgrBbs.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("EvritraMonitorManager.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("EvritraPrivilege.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("QMDL.exe", StringComparison.OrdinalIgnoreCase)
                    || x.FilePath.EndsWith("StartupManager.exe", StringComparison.OrdinalIgnoreCase)
                );
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed; result keeps whatever was appended before
                // the failure.
                LogHelper.WriteLog("Search App" + e.Message);
            }
        }
        private void SearchList(string text, ref List<SearchItem> slist, ref List<SearchItem> result)
        {
            // Counts only the matches this call adds, so up to ResultCount items are appended on
            // top of whatever result already holds.
            Int32 rcount = 0;
            foreach (SearchItem si in slist)
            {
                if (!string.IsNullOrEmpty(si.FilePath))
                {
                    // A title hit adds the item, and the file name is tested only when the title
                    // misses, so each item is added at most once per call.
                    if (si.Title.IndexOf(text, StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        result.Add(si);
                        rcount++;

                    }
                    else if (!string.IsNullOrEmpty(si.FilePath))
                    {
                        string filename = Path.GetFileName(si.FilePath);
                        if (!string.IsNullOrEmpty(filename))
                        {
                            if (filename.IndexOf(text, StringComparison.OrdinalIgnoreCase) > -1)
                            {
                                result.Add(si);
                                rcount++;
                            }
                        }
                    }
                    // Checked after every item that has a path. With ResultCount 10, the tenth
                    // match ends the scan.
                    if (rcount >= ResultCount)
                    {
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// 判断操作系统是否为Windows 8
        /// </summary>
        /// <returns></returns>
        public static bool IsWindows8()
        {
            // True only for NT major 6, minor 2; any other version, such as 6.1 or 6.3, returns
            // false.
            return Environment.OSVersion.Platform == PlatformID.Win32NT
                && Environment.OSVersion.Version.Major == 6
                && Environment.OSVersion.Version.Minor == 2;
        }

        private int QueryWinApps(string text, ref List<SearchItem> result)
        {
            // Both the buffer capacity in entries and, after the native call, the number of
            // entries filled.
            int resultCnt = ResultCount;
            // On other systems it returns before allocating anything.
            if (!AppSearchEngin.IsWindows8())
            {
                return -1;
            }

            APIWraper.TFileInfo tFileInfo = new APIWraper.TFileInfo();// local file
            int Tsize = Marshal.SizeOf(typeof(APIWraper.TFileInfo));
            IntPtr retFileinfos = Marshal.AllocHGlobal(Tsize * resultCnt);
            // Queries the winapps source with the text. A non-zero return frees the buffer and
            // yields -1 with result untouched.
            int ret = APIWraper.QueryWinApps("winapps", text, retFileinfos, ref resultCnt);
            if (ret != 0)
            {
                Marshal.FreeHGlobal(retFileinfos);
                return -1;
            }

            for (Int32 index = 0; index < resultCnt; index++)
            {
                tFileInfo = (APIWraper.TFileInfo)Marshal.PtrToStructure(retFileinfos + index * Tsize, typeof(APIWraper.TFileInfo));
                SearchItem sItem = new SearchItem();
                sItem.Category = "app";
                sItem.Title = tFileInfo.fdesc;
                if (string.IsNullOrEmpty(sItem.Title))
                {
                    sItem.Title = tFileInfo.fname;
                }

                sItem.FilePath = tFileInfo.fpath;
                // The tag is copied so that SearchText can sort on it.
                sItem.tag = tFileInfo.tag;
                bool filter = false;
                foreach (SearchItem si in result)
                {   // 多个start menu中都能搜索到同一个应用的情况
                    if (si.Title == sItem.Title || si.FilePath == sItem.FilePath)
                    {
                        filter = true;
                        break;
                    }
                }
                if (filter)
                {
                    continue;
                }

                // No icon is created here and existence on disk is not checked; SearchText assigns
                // the icon afterwards.
                result.Add(sItem);
            }

            Marshal.FreeHGlobal(retFileinfos);

            return 0;
        }

        private int QueryApps(string text, ref List<SearchItem> result)
        {
            int resultCnt = ResultCount;
            // Database paths that no longer exist are gathered here and purged from the apps table
            // only after the buffer is freed.
            List<string> s_delitems = new List<string>(resultCnt);
            int sizeUnsafeIcon = 512;
            StringBuilder unsafeIcon = new StringBuilder(512);
            APIWraper.TFileInfo tFileInfo = new APIWraper.TFileInfo();// local file
            int Tsize = Marshal.SizeOf(typeof(APIWraper.TFileInfo));
            IntPtr retFileinfos = Marshal.AllocHGlobal(Tsize * resultCnt);
            // Searches the apps table; resultCnt goes in as capacity ResultCount and comes back as
            // the count filled.
            int ret = APIWraper.QueryAppDocs("apps", text, retFileinfos, ref resultCnt);
            if (ret != 0)
            {
                Marshal.FreeHGlobal(retFileinfos);
                return -1;
            }

            for (Int32 index = 0; index < resultCnt; index++)
            {
                tFileInfo = (APIWraper.TFileInfo)Marshal.PtrToStructure(retFileinfos + index * Tsize, typeof(APIWraper.TFileInfo));
                SearchItem sItem = new SearchItem();
                sItem.Category = "app";
                sItem.Title = tFileInfo.fdesc;
                if (string.IsNullOrEmpty(sItem.Title))
                {
                    sItem.Title = tFileInfo.fname;
                }

                sItem.FilePath = tFileInfo.fpath;
                // The tag is copied so that SearchText can sort on it.
                sItem.tag = tFileInfo.tag;
                bool filter = false;
                foreach (SearchItem si in result)
                {   // 多个start menu中都能搜索到同一个应用的情况
                    if (si.Title == sItem.Title || si.FilePath == sItem.FilePath)
                    {
                        filter = true;
                        break;
                    }
                }
                if (filter)
                {
                    continue;
                }

                sizeUnsafeIcon = 512;
                ret = APIWraper.CreateFileIcon(sItem.FilePath, unsafeIcon, ref sizeUnsafeIcon);
                if (ret == 0)
                {
                    sItem.ICO = unsafeIcon.ToString();
                }
                // Existing files are returned. Missing ones are left out and purged below, so a
                // stale row does not come back on later searches.
                if (File.Exists(sItem.FilePath))
                {
                    result.Add(sItem);
                }
                else
                {
                    s_delitems.Add(sItem.FilePath);
                }

            }

            Marshal.FreeHGlobal(retFileinfos);

            foreach (string s in s_delitems)
            {
                // Each stale path is deleted separately; a failure is logged inside
                // DeleteFileFromDatabase and does not stop the loop or change the return value.
                DeleteFileFromDatabase("apps", s);
            }
            return 0;
        }
        private bool DeleteFileFromDatabase(string tab, string path)
        {
            // Returns false without a native call when the database file is missing.
            if (!File.Exists(GetDbPath()))
            {
                return false;
            }
            try
            {
                // True means only that this call did not throw; its native return value is not
                // read.
                APIWraper.DeleteFileFromDatabase(tab, path);
                return true;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("DeleteFileFromDatabase" + e.Message);
                return false;
            }
        }
        #endregion
    }
}
