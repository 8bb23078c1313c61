/*
 * Builds and keeps the shortcut strip of a search panel, made of system buttons taken from
 * AppContext, user favourites stored as JSON under LocalAppData, one add button and an optional
 * settings button. GetDisplayList joins these in a fixed order and caps them at MAX_FAV slots. The
 * single instance comes from GetIntance, and its constructor must load resource names before
 * display data, because the icon check in loadData searches them. AddNew, DeleteItem and
 * UpdateIntem change _lsdisplay, rewrite link_fav.data through saveData and, except UpdateIntem,
 * raise OnDisplayItemChanged. Installed software for suggestions is fetched once through
 * APIWraper, then deduplicated, ranked and filtered, and system buttons the user hid are listed in
 * link_del.data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SpeedBall.Common;

namespace SpeedBall
{
    /// <summary>
    /// One shared instance owns all strip lists, and callers read them through GetDisplayList or
    /// the public list fields.
    /// </summary>
    public class FavManager
    {
        /// <summary>
        /// Null until GetRecommSoftware first runs; after that it caches the processed
        /// installed-software list, so later installs are not seen until the field is set back to
        /// null.
        /// </summary>
        public  List<ItemInfo> _lssoft = null;

        /// <summary>
        /// Keys of the assembly's packed resources, filled in InitData before loadData runs;
        /// DisplayResourceValidty matches icon paths against them.
        /// </summary>
        private List<string> resourceList;
        /// <summary>
        /// 事件
        /// </summary>
        public event Action OnDisplayItemChanged;

        /// <summary>
        /// Rebuilt from AppContext.PopButtons by loadData_ReloadSystemBtn; these items always come
        /// first in GetDisplayList and are never written to link_fav.data.
        /// </summary>
        public List<ItemInfo> _lssystembtn = new List<ItemInfo>() { } ;
        /// <summary>
        /// User favourites in display order; saveData writes only the items whose Category counts
        /// as non-system in IsSystemItemInfo.
        /// </summary>
        public List<ItemInfo> _lsdisplay = new List<ItemInfo>() { };
        /// <summary>
        /// Holds the single add button built in loadData; GetDisplayList shows it only while there
        /// are free slots.
        /// </summary>
        public List<ItemInfo> _lsaddbtns = new List<ItemInfo>() { };
        /// <summary>
        /// Holds zero or one settings button, and GetDisplayList always places it last.
        /// </summary>
        public List<ItemInfo> _lssetbtns = new List<ItemInfo>() { };
        /// <summary>
        /// Recommended sites from link_recom.data, or a built-in default list that replaces this
        /// list object when the file yields nothing.
        /// </summary>
        public List<ItemInfo> _lsRecommen = new List<ItemInfo>() { };

        /// <summary>
        /// Total slot count of the strip; it is also reused as the Id of one default
        /// recommendation, where the value 12 sits between ids 11 and 13.
        /// </summary>
        public const int MAX_FAV = 12;

        /// <summary>
        /// Created on the first GetIntance call and kept for the life of the process.
        /// </summary>
        private static FavManager _manger = null;

        /// <summary>
        /// Private so that GetIntance is the only way to obtain the instance; construction reads
        /// files at once.
        /// </summary>
        private FavManager()
        {
            InitData();
        }

        /// <summary>
        /// resourceList must be filled before loadData, since loadData calls
        /// DisplayResourceValidty, which searches it; recommendations load last and are independent
        /// of the display list.
        /// </summary>
        private void InitData()
        {
            //获取资源文件
            resourceList = GetResourceNames();
            loadData();
            loadRecommondData();
        }

        /// <summary>
        /// 获取资源路径列表
        /// </summary>
        /// <returns></returns>
        private List<string> GetResourceNames()
        {
            // WPF packs XAML and image resources into a manifest stream named after the assembly
            // plus ".g.resources".
            var assm = Assembly.GetExecutingAssembly();
            var name = assm.GetName().Name + ".g.resources";
            using (var stream = assm.GetManifestResourceStream(name))
            using (var reader = new ResourceReader(stream))
            {
                // Only keys are kept: they are the resource paths that DisplayResourceValidty
                // compares with lower-cased icon paths.
                return reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToList();
            }
        }

        /// <summary>
        /// Order is system buttons, then as many favourites as fit, then the add button when room
        /// is left, then settings. Example: 2 system, 1 settings and 15 favourites give 12-2-1=9
        /// favourites and no add button, 12 items in all; with 5 favourites, all 5 show and the add
        /// button is included, 9 items.
        /// </summary>
        public List<ItemInfo> GetDisplayList()
        {
           List<ItemInfo> ls = new List<ItemInfo>();
           ls.AddRange(_lssystembtn);
           // Negative when system and settings buttons alone exceed MAX_FAV; the loop then adds no
           // favourites.
           int i = MAX_FAV - _lssystembtn.Count - _lssetbtns.Count;
           i = Math.Min(i, _lsdisplay.Count);
           for (int idx = 0;idx < i;idx++)
           {
               ls.Add(_lsdisplay[idx]);
           }
            
           //可以增加设置项
           if(_lssystembtn.Count + _lsdisplay.Count + _lssetbtns.Count < MAX_FAV)
           {
               // The room check above counts every favourite, including any not shown because of
               // the cap, so a full list hides the add button.
               ls.AddRange(_lsaddbtns);
           }
           ls.AddRange(_lssetbtns);
           return ls;
        }


        /// <summary>
        /// Excludes the add button. It goes negative when _lsdisplay holds more items than fit, for
        /// example -3 with 2 system, 1 settings and 12 favourites.
        /// </summary>
        public int GetLeftSpaceCount()
        {
            return MAX_FAV - _lssystembtn.Count - _lsdisplay.Count - _lssetbtns.Count;
        }

        /// <summary>
        /// Unlike GetLeftSpaceCount, this counts the add button and every stored favourite, even
        /// those GetDisplayList leaves out.
        /// </summary>
        internal int GetFavCount()
        {
            return _lssystembtn.Count() + _lsdisplay.Count() + _lsaddbtns.Count() + _lssetbtns.Count();
        }

        /// <summary>
        /// 按常用软件排序的
        /// </summary>
        /// <returns></returns>
        public List<ItemInfo> GetRecommendList()
        {
            // Gives copies, with Id -1, of the recommendations whose command or extension address
            // is not already among the favourites.
            return FitlerWith(_lsRecommen, _lsdisplay);
        }
        /// <summary>
        /// 主题搜索已安装的软件
        /// </summary>
        /// <returns></returns>
        public List<ItemInfo> GetRecommSoftware()
        {
            // First-call pipeline: duplicates are removed before ranking, and the icon refresh
            // runs before SortFilterWith drops non-executable entries.
            if (_lssoft == null)
            {
                _lssoft = GetSoftListData();
                DeleteDuplicat(_lssoft);               
                SortByKeyWords(_lssoft);
                RefreshAppIcon(_lssoft);
                SortFilterWith(_lssoft);
            }
            // Filtering against the current favourites runs on every call, so an app added through
            // AddNew drops out of later results.
            var v = FitlerWith(_lssoft, _lsdisplay);
            // When the game-center system button is present, installed apps with the matching
            // title prefix are hidden so the same target is not offered twice; the video check
            // below does the same.
            if (_lssystembtn.Exists(x => x.Command =="cmd_gamecenter"))
            {
                v.RemoveAll(x => x.Title.StartsWith("联想游戏中心"));
            }
            if (_lssystembtn.Exists(x => x.Command == "cmd_video"))
            {
                v.RemoveAll(x => x.Title.StartsWith("联想视频"));
            }
            return v;
        }

        /// <summary>
        /// Only the first item whose title has the game-center prefix gets its icon refreshed; the
        /// method returns right after it.
        /// </summary>
        private void RefreshAppIcon(List<ItemInfo> _lssoft)
        {
            foreach (var d in _lssoft)
            {
                if (d.Title.StartsWith("联想游戏中心"))
                {
                    string outIcon = "";
                    // The out value is either the original path, a regenerated icon path or the
                    // default application icon, depending on the icon's age and the native call.
                    TryRefreshAppIconCache(d.Ico, d.Command, out outIcon);
                    d.Ico = outIcon;
                    return;
                }
            }
        }

        /// <summary>
        /// Removes items from the end until at most max(count, 0) remain. Example: 7 items and
        /// count 3 remove indices 6, 5, 4 and 3, leaving 3; a negative count empties the list.
        /// </summary>
        private void TrimEndTo(List<ItemInfo> ls, int count)
        {
            for (int i = ls.Count - 1; i >= Math.Max(count, 0); i--)
            {
                ls.RemoveAt(i);
            }
        }

        /// <summary>
        /// Two passes, each keeping the first occurrence: first by exact, case-sensitive Title,
        /// then by lower-cased Command, so "C:\A.exe" and "c:\a.exe" count as one.
        /// </summary>
        private void DeleteDuplicat(List<ItemInfo> _lssoft)
        {
            // Used as a set; only the keys matter.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            for (int i = 0; i < _lssoft.Count; i++)
            {
                var key = _lssoft[i].Title;
                if (dic.ContainsKey(key))
                {
                    _lssoft.RemoveAt(i);
                    // The next item shifts into index i after RemoveAt, so i is stepped back to
                    // examine it instead of skipping it.
                    i--;
                    continue;
                }
                dic.Add(key, key);
            }
            // Cleared so that title keys from the first pass cannot collide with command keys in
            // the second.
            dic.Clear();
            for (int i = 0; i < _lssoft.Count; i++)
            {
                var key = _lssoft[i].Command.ToLower();
                if (dic.ContainsKey(key))
                {
                    _lssoft.RemoveAt(i);
                    i--;
                    continue;
                }
                dic.Add(key, key);
            }
        }
        /// <summary>
        /// 过滤推荐网站
        /// </summary>
        /// <param name="_lsRecommen"></param>
        /// <param name="_lsdisplay"></param>
        /// <returns></returns>
        private List<ItemInfo> FitlerWith(List<ItemInfo> _lsRecommen, List<ItemInfo> _lsdisplay)
        {
            //数据源
            Dictionary<string, string> dicdisplay = new Dictionary<string, string>();
            for (int i = 0; i < _lsdisplay.Count; i++)
            {
                var cmd = _lsdisplay[i].Command;
                // Favourites without a command add no key and so exclude nothing.
                if (!string.IsNullOrEmpty(cmd))
                {
                    string key = cmd.ToLower();//命令转换成小写，map去重
                    if (key == "cmd_webext")
                    {
                        key = _lsdisplay[i].Param.ToLower();
                    }
                    if (!dicdisplay.ContainsKey(key))
                    {
                        dicdisplay.Add(key, key);
                    }
                }
            }
            //剔除重复
            var retlist = new List<ItemInfo>();
            for (int i = 0; i < _lsRecommen.Count; i++)
            {
                ItemInfo item = _lsRecommen[i];
                string key = item.Command.ToLower();
                if (key == "cmd_webext")
                {
                    key = item.Param.ToLower();
                }
                if (!dicdisplay.ContainsKey(key))
                {
                    // A fresh object is returned so that callers changing or adding it do not
                    // alter the cached source list; Order and IcoHover are not copied.
                    var newitem = new ItemInfo
                    {
                        Title = item.Title,
                        Category = item.Category,
                        Ico = item.Ico,
                        Command = item.Command,
                        Param = item.Param,
                        Id = -1
                    };
                    retlist.Add(newitem);
                }
            }
            return retlist;
        }

        /// <summary>
        /// 更新自定义命令项
        /// </summary>
        /// <param name="ii"></param>
        /// <returns></returns>
        public bool UpdateIntem(ItemInfo ii)
        {
            // Locks on this instance; the other methods that change the lists take no lock.
            lock (this)
            {
                int index = -1;
                for (index = 0; index < _lsdisplay.Count; index++)
                {
                    if (_lsdisplay[index].Id == ii.Id)
                        break;
                }
                if (index > -1 && index < _lsdisplay.Count)
                {
                    _lsdisplay[index] = ii;
                    saveData();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 增加自定义命令
        /// </summary>
        /// <param name="list"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public bool AddNew(List<ItemInfo> list, out FailReason reason)
        {
            if (list.Count == 0)
            {
                reason = FailReason.Empty;
                return false;
            }
            foreach (var ii in list)
            {
               // Web-extension items are duplicates when their Param exactly matches that of an
               // existing favourite.
               if ( ii.Category == "p_webext")
                {
                    if (_lsdisplay.Exists(x => ii.Param == x.Param))
                    {
                        reason = FailReason.ItemExist;
                        return false;
                    }
                }
                else
                {
                    //去除载网址后面的/
                    ii.Command = ii.Command.TrimEnd('/');
                    if (_lsdisplay.Exists(x => ii.Command == x.Command))
                    {
                        reason = FailReason.ItemExist;
                        return false;
                    }
                    // An application must exist on disk and end in ".exe", in any case; an
                    // existing file of another type gives UrlPathError.
                    if (ii.Category == "p_app")
                    {
                        if (!File.Exists(ii.Command))
                        {
                            reason = FailReason.FileNotExist;
                            return false;
                        }
                        if (ii.Command.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        else
                        {
                            reason = FailReason.UrlPathError;
                            return false;
                        }
                    }
                    else if (ii.Category == "p_web")
                    {
                        string http, www, com;
                        if (!IsWebMatch(ii.Command, out http, out www, out com))
                        {
                            reason = FailReason.UrlPathError;
                            return false;
                        }
                        // Anchored at both ends: it accepts the listed names or any two word
                        // characters, so "cn" and "uk" pass while "xyz" fails.
                        Regex reg = new Regex(@"^(com|net|gov|org|edu|int|cn|mil|biz|cc|club|tv|info|name|mobi|travel|\w{2})$", RegexOptions.IgnoreCase);
                        // The captured group includes the leading dot, which the whole-string
                        // regex would otherwise reject.
                        com = com.TrimStart('.');
                        if (!reg.IsMatch(com))
                        {
                            reason = FailReason.UrlPathError;
                            return false;
                        }
                    }
                }
            }

            foreach (var ii in list)
            {
                LogHelper.WriteLog(string.Format("添加:t:{0} ico:{1} cat:{2} cmd:{3}",
                    ii.Title, ii.Ico, ii.Category, ii.Command));
                // NewId reads the current favourites, and each added item raises the maximum, so
                // ids within one batch go up by one. Items skipped with continue below take an Id
                // but are not added.
                ii.Id = NewId();
                if (ii.Category == "p_web")
                {
                    ii.Title = TrimBeginHttp(ii.Title);
                    // The placeholder shows at once; GetWebFavitor either swaps in a cached
                    // favicon now or downloads one and updates the item later.
                    if (ii.Ico == null)
                    {
                        ii.Ico = "../SkinImage/Search/website.png";
                        GetWebFavitor(ii);
                    }
                    _lsdisplay.Add(ii);
                }
                else if (ii.Category == "p_app")
                {
                    // An app with the game-center title prefix is not stored as a favourite: its
                    // system button is removed from link_del.data, pop buttons are reloaded and
                    // _lssystembtn is rebuilt so the button shows again.
                    if (ii.Title.StartsWith("联想游戏中心"))
                    {
                        DeleteBtn_Restore("cmd_gamecenter");
                        EvritraBusiness.LoadPopButton();
                        EvritraBusiness.CheckButton();
                        loadData_ReloadSystemBtn();
                        
                        continue;
                    }
                    if (ii.Title.StartsWith("联想视频"))
                    {
                        DeleteBtn_Restore("cmd_video");
                        EvritraBusiness.LoadPopButton();
                        EvritraBusiness.CheckButton();
                        loadData_ReloadSystemBtn();

                        continue;
                    }
                    // If extracting the system icon throws, the error is logged and Ico stays
                    // null.
                    if (ii.Ico == null)
                    {
                        try
                        {
                            ii.Ico = FileIconHelper.GetFileIconFromSys(ii.Command);
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteLog(e.Message);
                        }
                    }
                    _lsdisplay.Add(ii);

                }
                else
                {
                    // Other categories, such as web extensions, are added with no extra
                    // processing.
                    _lsdisplay.Add(ii);
                }
            }

            // One save and one event cover the whole batch.
            saveData();
            if (OnDisplayItemChanged != null)
                OnDisplayItemChanged();
            reason = FailReason.None;
            return true;
        }

        private string TrimBeginHttp(string title)
        {
            if (title == null)
                return string.Empty;
            if (title.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0)
            {
                int i = title.IndexOf('/');
                if (i > -1)
                {
                    title = title.Substring(i + 2);
                }
            }
            return title;
        }

        /// <summary>
        /// One more than the largest Id, or 0 when there are no favourites. Example: ids 1, 2, 5
        /// give 6; if only the inserted ids -1024 and -1023 remain, the next Id is -1022.
        /// </summary>
        private int NewId()
        {
            if (_lsdisplay.Count == 0)
                return 0;
            return _lsdisplay.Max(t => t.Id)+1;
        }

        private static bool IsWebMatch(string url, out string http, out string www, out string com)
        {
            string pattern = @"^(?=^.{3,255}$)(https?:\/\/)?(www\.|[-;:&=\+\$,\w]+\.)?[a-zA-Z0-9][-a-zA-Z0-9]{0,62}(\.[a-zA-Z0-9][-a-zA-Z0-9]{0,62})+(:\d+)*(\/\w+\.\w+)*";
            Regex reg = new Regex(pattern);
            var m = reg.Match(url);
            if (!m.Success)
            {
                http = www = com = null;
                return false;
            }
            if (m.Groups.Count < 4)
            {
                http = www = com = null;
                return false;
            }
            http = m.Groups[1].Value;
            www = m.Groups[2].Value;
            com = m.Groups[3].Value;
            return true;
        }

        private bool GetWebFavitor(ItemInfo ii)
        {

            string url = ii.Command;
            try
            {
                string http, www, com;

                //增加www，http前缀
                if (IsWebMatch(url, out http, out www, out com))
                {
                    if(http == string.Empty && www ==string.Empty)
                    {
                        url = "www."+url;
                        ii.Command = url;
                    }
                }
                if (!url.StartsWith("http"))
                {
                    url = "http://" + url;
                }

                // A malformed address throws here and ends in the catch below, leaving the
                // placeholder icon.
                var u = new Uri(url);
                var host = u.Host;
                var icourl = u.Scheme + "://" + host + "/favicon.ico";
                var localfile = GetLocatCacheIco(ii);
                if (File.Exists(localfile))
                {
                    ii.Ico = localfile;
                }
                else
                {
                    WebClient wc = new WebClient();
                    wc.DownloadFileCompleted += Wc_DownloadFileCompleted;
                    // The item goes in as UserState so that the completion handler knows which
                    // favourite the file belongs to.
                    wc.DownloadFileAsync(new Uri(icourl), localfile, ii);
                }
                return true;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("GetWebFavitor"+e.Message);
            }
            return true;
        }

        /// <summary>
        /// The cache folder sits under LocalAppData and is created on every call, which does
        /// nothing if it already exists; the file name is the cleaned Command plus ".ico".
        /// </summary>
        private string GetLocatCacheIco(ItemInfo ii)
        {
            var url = ii.Command;
            string indirectory = string.Empty;
            if (string.IsNullOrEmpty(indirectory))
            {
                indirectory = Environment.GetEnvironmentVariable("LocalAppdata");
                indirectory += "\\evritra\\devicecenter\\DisplayIcons\\";
                Directory.CreateDirectory(indirectory);
            }
            string purlUrl = getPurlUrl(url);
            return indirectory + purlUrl + ".ico";
        }

        private string getPurlUrl(string url)
        {
            string retUrl;
            if (url.StartsWith("http"))
            {
                int istart = url.IndexOf('/');

            }
            retUrl = url;
            retUrl = retUrl.Replace('\\', '_');
            retUrl = retUrl.Replace('/', '_');
            retUrl = retUrl.Replace('?', '_');
            retUrl = retUrl.Replace(':', '_');
            retUrl = retUrl.Replace('*', '_');
            retUrl = retUrl.Replace('>', '_');
            retUrl = retUrl.Replace('<', '_');
            retUrl = retUrl.Replace('|', '_');
            return retUrl;
        }

        /// <summary>
        /// On a download error the item keeps its placeholder icon. On success the item points at
        /// the cached file, the full list is saved, and the event is raised through the application
        /// Dispatcher so that handlers run on the UI thread.
        /// </summary>
        private void Wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
                return;
            try
            {
                var ii = e.UserState as ItemInfo;
                if (ii == null)
                    return;
                ii.Ico = GetLocatCacheIco(ii);
                saveData();
                System.Windows.Application.Current.Dispatcher.BeginInvoke(OnDisplayItemChanged);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
        }

        /// <summary>
        /// 删除自定义命令项
        /// </summary>
        /// <param name="ii"></param>
        /// <returns></returns>
        public bool DeleteItem(ItemInfo ii)
        {
            if (ii.Command == "cmd_gamecenter"
                || ii.Command == "cmd_video")
            {
                _lssystembtn.Remove(ii);
                AppendDeleteBtn(ii);
                if (OnDisplayItemChanged != null)
                    OnDisplayItemChanged();
                return true;
            }
            int index = -1;
            for (index = 0; index < _lsdisplay.Count; index++)
            {
                if (_lsdisplay[index].Id == ii.Id)
                    break;
            }
            if (index > -1 && index < _lsdisplay.Count)
            {
                var i = _lsdisplay[index];
                _lsdisplay.RemoveAt(index);
                saveData();
                if (OnDisplayItemChanged != null)
                    OnDisplayItemChanged();

                return true;
            }
            return false;
        }

        /// <summary>
        /// The first call builds the instance and reads every data file; there is no locking around
        /// this creation.
        /// </summary>
        public static FavManager GetIntance()
        {
            if (_manger == null)
                _manger = new FavManager();
            return _manger;
        }
        /// <summary>
        /// 用户可添加的项（应用程序，网页，网页扩展）不属于系统项
        /// </summary>
        /// <param name="ii"></param>
        /// <returns></returns>
        public static bool IsSystemItemInfo(ItemInfo ii)
        {
            if (
                   ii.Category == null
                || ii.Category == "p_app"
                || ii.Category == "p_web"
                || ii.Category == "p_webext"
                )
                return false;
            return true;
        }

        //restore restore to display button
        private static bool DeleteBtn_Restore(string key)
        {
            try
            {
                var indirectory = Environment.GetEnvironmentVariable("LocalAppData");
                indirectory += "\\evritra\\devicecenter\\profiles\\link_del.data";
                if (!File.Exists(indirectory))
                    return false;
                JArray ja = JArray.Parse(File.ReadAllText(indirectory));
                if (ja == null)
                    return false;
                int index = 0;
                for (index = 0; index < ja.Count; index++)
                {
                    if (ja[index].ToString() == key)
                    {
                        break;
                    }
                }
                if (index < ja.Count)
                {
                    ja.RemoveAt(index);
                    File.WriteAllText(indirectory, ja.ToString());
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("DeleteBtn_Restore " + e.Message);
                return false;
            }
        }

        //delete to no display button
        public static bool IsDeleteBtn(ItemInfo ii)
        {
            try
            {
                var cmd = ii.Command;
                var indirectory = Environment.GetEnvironmentVariable("LocalAppData");
                indirectory += "\\evritra\\devicecenter\\profiles\\link_del.data";
                if (!File.Exists(indirectory))
                    return false;
                JArray ja = JArray.Parse(File.ReadAllText(indirectory));
                if (ja == null)
                    return false;
                foreach (var i in ja)
                {
                    if ((string)i == cmd)
                        return true;
                }
                return false;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("DeleteBtnExist " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// A missing or unparsable file is treated as an empty array. Returns false without writing
        /// when the command is already listed, and false when writing fails.
        /// </summary>
        private bool AppendDeleteBtn(ItemInfo ii)
        {
            try
            {
                var cmd = ii.Command;
                var indirectory = Environment.GetEnvironmentVariable("LocalAppData");
                indirectory += "\\evritra\\devicecenter\\profiles\\link_del.data";
                string jsonfile = "[]";
                JObject j = new JObject();
                if (File.Exists(indirectory))
                {
                    jsonfile = File.ReadAllText(indirectory);
                }
                JArray ja = null;
                try
                {
                    ja = JArray.Parse(jsonfile);
                }
                catch (Exception)
                {
                    ja = JArray.Parse("[]");            
                }

                foreach (var i in ja)
                {
                    if ((string)i == cmd)
                        return false;
                }
                ja.Add(cmd);
                File.WriteAllText(indirectory, ja.ToString());
                return true;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("AppendDeleteBtn " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs only when link_fav.data exists. For versions 40 and 50 it removes favourites with
        /// the titles of the two built-in web-extension items (ids -1023 and -1024) and puts those
        /// items at the front; other versions insert nothing. The list is then written as is,
        /// without the filtering done by saveData.
        /// </summary>
        private void InsertData(List<ItemInfo> displayList, int Version)
        {
            var indirectory = Environment.GetEnvironmentVariable("LocalAppData");
            indirectory += "\\evritra\\devicecenter\\profiles\\link_fav.data";
            if (File.Exists(indirectory) && displayList != null)
            {
                List<ItemInfo> ls = new List<ItemInfo>();

                //其他版本本地保存的数据文件，增加的icon不会显示，需要额外再增加icon数据
                switch (Version)
                {
                    case 40:
                        var ii3 = new ItemInfo { Id = -1024, Title = "新闻热点", Category = "p_webext", Command = "cmd_webext", Param = EvritraBusiness.URL_xiangxiu, Ico = "../SkinImage/Search/xiangxiu.png" };
                        var ii2 = new ItemInfo { Id = -1023, Title = "日历", Category = "p_webext", Command = "cmd_webext", Param = EvritraBusiness.URL_Calender, Ico = "../SkinImage/Search/calender.png" };

                        ls.Add(ii2);
                        ls.Add(ii3);
                        break;
                    case 50:
                        var ii0 = new ItemInfo { Id = -1024, Title = "新闻热点", Category = "p_webext", Command = "cmd_webext", Param = EvritraBusiness.URL_xiangxiu, Ico = "../SkinImage/Search/xiangxiu.png" };
                        var ii1 = new ItemInfo { Id = -1023, Title = "日历", Category = "p_webext", Command = "cmd_webext", Param = EvritraBusiness.URL_Calender, Ico = "../SkinImage/Search/calender.png" };

                        ls.Add(ii1);
                        ls.Add(ii0);
                        break;
                    default:
                        break;
                }

                foreach (var e in ls)
                {
                    for (int i = displayList.Count - 1; i >= 0; i--)
                    {
                        if (displayList[i].Title == e.Title)
                        {
                            displayList.RemoveAt(i);
                        }
                    }
                }
                // ls holds the Id -1023 item first, and each is inserted at index 0, so the Id
                // -1024 item ends up first.
                foreach (var e in ls)
                {
                    displayList.Insert(0, e);
                }

                JObject j = new JObject();
                j["items"] = JToken.FromObject(displayList);

                try
                {
                    File.WriteAllText(indirectory, j.ToString());
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog("saveData " + e.Message);
                }
            }

        }

        /// <summary>
        /// Replaces the whole file with {"items":[...]}, holding user-category favourites only; the
        /// folder is created when missing, and write errors are logged, not thrown.
        /// </summary>
        private void saveData()
        {
            if (_lsdisplay == null)
                return;
            List<ItemInfo> ls = new List<ItemInfo>();
            foreach (var i in _lsdisplay)
            {
                if (!FavManager.IsSystemItemInfo(i))
                    ls.Add(i);
            }
            JObject j = new JObject();
            j["items"] = JToken.FromObject(ls);

            var indirectory = Environment.GetEnvironmentVariable("LocalAppData");
            indirectory += "\\evritra\\devicecenter\\profiles\\link_fav.data";
            try
            {
                var dir = System.IO.Path.GetDirectoryName(indirectory);
                if(!System.IO.Directory.Exists(dir))
                {
                    System.IO.Directory.CreateDirectory(dir);
                }
                File.WriteAllText(indirectory, j.ToString());
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("saveData " + e.Message);
            }
        }

        /// <summary>
        /// Only null or empty icons get the default; set icons are left alone.
        /// </summary>
        private void fillDefaultIco(List<ItemInfo> ll)
        {
            foreach (var i in ll)
            {
                if (string.IsNullOrEmpty(i.Ico))
                {
                    i.Ico = "../SkinImage/Search/web_default.png";
                }
            }
        }

        /// <summary>
        /// Clears and rebuilds all four strip lists: system buttons from AppContext, the add
        /// button, a settings button only in independent-search mode opened from the search panel,
        /// then favourites from link_fav.data.
        /// </summary>
        private void loadData()
        {
            _lsdisplay.Clear();
            _lssystembtn.Clear();
            _lsaddbtns.Clear();
            _lssetbtns.Clear();

            loadData_ReloadSystemBtn();

            //添加按钮
            {
                _lsaddbtns.Add(new ItemInfo()
                {
                    Title = "添加收藏",
                    Category = "p_add",
                    Command = "cmd_add",
                    Ico = "../SkinImage/Search/add.png",
                    IcoHover = "../SkinImage/Search/add_hover.png"
                }); ;
            }

            if (AppContext.GetInstance().UseIndependSearch
                && AppContext.GetInstance().EntrancePoint == EmEntrance.SearchPanel)
            {
                //设置-独立搜索
                _lssetbtns.Add(new ItemInfo()
                {
                    Title = "设置",
                    Category = "p_setting",
                    Command = "cmd_pcmsetting",
                    Ico = "../SkinImage/Search/setting.png",
                    IcoHover = "../SkinImage/Search/setting_hover.png"
                });
            }

            string indirectory = Environment.GetEnvironmentVariable("LocalAppData");
            indirectory += "\\evritra\\devicecenter\\profiles\\link_fav.data";
            bool needload = false;
            try
            {
                if (File.Exists(indirectory))
                {
                    string jsonfile = File.ReadAllText(indirectory);
                    ParserToList(jsonfile, _lsdisplay);
                    // One-time update: after inserting the built-in items the flag is cleared and
                    // icon version 50 is saved, so later loads skip this step.
                    if (AppContext.GetInstance().InsertIcon)
                    {
                        InsertData(_lsdisplay, 50);
                        AppContext.GetInstance().InsertIcon = false;
                        EvritraBusiness.SaveIconVersion(50);
                    }
                    // An item with this title has its Command replaced on every load by the home
                    // address read from configuration.
                    var bdh = _lsdisplay.Find(x => x.Title == "百度");
                    if (bdh != null)
                    {
                        bdh.Command = EvritraBusiness.GetConfig_BaiduHome();
                    }
                    // Runs after the update above, so inserted items are also dropped if their
                    // icons cannot be found.
                    DisplayResourceValidty();
                }
                else
                {
                    //load default
                    needload = true;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("loadData " + e.Message);
                // A file that cannot be parsed gives the defaults, as a missing one does.
                needload = _lsdisplay.Count == 0;
            }
            // Defaults are used only when the file is missing, or when reading failed before any
            // favourite was loaded.
            if (needload)
            {
                List<ItemInfo> ls = new List<ItemInfo>();

                ls.Add(new ItemInfo()
                {
                    Id = 1,
                    Title = "新闻热点",
                    Category = "p_webext",
                    Command = "cmd_webext",
                    Param = EvritraBusiness.URL_xiangxiu,
                    Ico = "../SkinImage/Search/xiangxiu.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 2,
                    Title = "日历",
                    Category = "p_webext",
                    Command = "cmd_webext",
                    Param = EvritraBusiness.URL_Calender,
                    Ico = "../SkinImage/Search/calender.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 4,
                    Title = "腾讯",
                    Category = "p_web",
                    Command = "https://www.qq.com",
                    Ico = "../SkinImage/Search/tencent.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 5,
                    Title = "网易",
                    Category = "p_web",
                    Command = "https://www.163.com",
                    Ico = "../SkinImage/Search/netease.png"
                });

                _lsdisplay.AddRange(ls);
                // Room for defaults is counted against a 6-slot strip, not MAX_FAV. Example: 2
                // system buttons and 1 add button leave 3, so only the first three defaults are
                // kept; these defaults are not saved until a later saveData.
                int remainSlot = 6 - _lssystembtn.Count - _lsaddbtns.Count - _lssetbtns.Count;
                TrimEndTo(_lsdisplay, remainSlot);
            }
            // Also covers favourites read from the file that had no icon.
            fillDefaultIco(_lsdisplay);
        }

       /// <summary>
       /// 检查资源包中图标资源是否存在，不存在则将它剔除
       /// </summary>
        private void DisplayResourceValidty()
        {
            // Runs backwards so that removals do not shift items that have not been checked yet.
            for (int i = _lsdisplay.Count- 1; i >=0; i--)
            {
                string filePath = _lsdisplay[i].Ico.ToLower().Replace("../", "");
                string fileinList = resourceList.Find(x => x.Equals(filePath));

                bool exsit = File.Exists(_lsdisplay[i].Ico);
                if (fileinList == null && !exsit)
                {
                    _lsdisplay.Remove(_lsdisplay[i]);
                }
            }
        }

        /// <summary>
        /// Copies AppContext.PopButtons in order, giving four categories fixed skin icons. ItemInfo
        /// is a reference type, so the icon change also shows on the objects in AppContext's list.
        /// </summary>
        private void loadData_ReloadSystemBtn()
        {
            _lssystembtn.Clear();
            var lspp = AppContext.GetInstance().PopButtons;
            var c = lspp.Count;

            for (int i = 0; i < c; i++)
            {
                var ii = lspp[i];
                if (ii.Category == "p_gamesetting")
                {
                    ii.Ico = "../SkinImage/Search/gamesettings.png";
                }
                else if (ii.Category == "p_video")
                {
                    ii.Ico = "../SkinImage/Search/video.png";
                }
                else if (ii.Category == "p_gamecenter")
                {
                    ii.Ico = "../SkinImage/Search/gamecenter.png";
                }
                else if (ii.Category == "p_lva")
                {
                    ii.Ico = "../SkinImage/Search/voice.png";
                }
                // The list was just cleared and i counts up from 0, so inserting at i appends.
                _lssystembtn.Insert(i, ii);
            }
        }

        /// <summary>
        /// Rebuilds every strip list from AppContext and disk, then notifies listeners.
        /// </summary>
        public void RefreshUI()
        {

            loadData();
            //刷新界面
            if (OnDisplayItemChanged != null)
                OnDisplayItemChanged();
        }

        /// <summary>
        /// Items read from link_recom.data are added to the existing list. If none result, whether
        /// the file is missing, empty or bad, the 15 built-in defaults replace it; these are not
        /// written to disk.
        /// </summary>
        private void loadRecommondData()
        {
            var indirectory = Environment.GetEnvironmentVariable("LocalAppData");
            indirectory += "\\evritra\\devicecenter\\profiles\\link_recom.data";
            try
            {
                if (File.Exists(indirectory))
                {
                    string jsonfile = File.ReadAllText(indirectory);
                    ParserToList(jsonfile, _lsRecommen);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("loadRecommondData " + e.Message);
            }
            //load default
            if (_lsRecommen.Count == 0)
            {
                List<ItemInfo> ls = new List<ItemInfo>();

                ls.Add(new ItemInfo()
                {
                    Id = 1,
                    Title = "新闻热点",
                    Category = "p_webext",
                    Command = "cmd_webext",
                    Param = EvritraBusiness.URL_xiangxiu,
                    Ico = "../SkinImage/Search/xiangxiu.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 2,
                    Title = "日历",
                    Category = "p_webext",
                    Command = "cmd_webext",
                    Param = EvritraBusiness.URL_Calender,
                    Ico = "../SkinImage/Search/calender.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 4,
                    Title = "腾讯",
                    Category = "p_web",
                    Command = "https://www.qq.com",
                    Ico = "../SkinImage/Search/tencent.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 5,
                    Title = "网易",
                    Category = "p_web",
                    Command = "https://www.163.com",
                    Ico = "../SkinImage/Search/netease.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 6,
                    Title = "新浪",
                    Category = "p_web",
                    Command = "https://www.sina.com.cn",
                    Ico = "../SkinImage/Search/sina.png"
                });
                ls.Add(new ItemInfo()
                {
                    Id = 7,
                    Title = "中华网",
                    Category = "p_web",
                    Command = "https://toutiao.china.com",
                    Ico = "../SkinImage/Search/china.png"
                });
                ls.Add(new ItemInfo()
                {
                    Id = 8,
                    Title = "联想视频",
                    Category = "p_web",
                    Command = "https://funweb.video.example/#/?channelId=325",
                    Ico = "../SkinImage/Search/lvideo.png"
                });
                ls.Add(new ItemInfo()
                {
                    Id = 9,
                    Title = "联想直播",
                    Category = "p_web",
                    Command = "https://pitf.video.example/live/livemenu?plf=game3 ",
                    Ico = "../SkinImage/Search/llive2.png"
                });
                ls.Add(new ItemInfo()
                {
                    Id = 10,
                    Title = "联想游戏",
                    Category = "p_web",
                    Command = "http://play.games.example/#/?plf=game3",
                    Ico = "../SkinImage/Search/lgame.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 11,
                    Title = "腾讯视频",
                    Category = "p_web",
                    Command = "https://v.qq.com",
                    Ico = "../SkinImage/Search/vqq.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = MAX_FAV,
                    Title = "优酷",
                    Category = "p_web",
                    Command = "https://www.youku.com",
                    Ico = "../SkinImage/Search/youku.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 13,
                    Title = "bilibili",
                    Category = "p_web",
                    Command = "https://www.bilibili.com",
                    Ico = "../SkinImage/Search/bilibili.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 14,
                    Title = "QQ音乐",
                    Category = "p_web",
                    Command = "https://y.qq.com",
                    Ico = "../SkinImage/Search/qqmusic.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 15,
                    Title = "喜马拉雅",
                    Category = "p_web",
                    Command = "https://www.ximalaya.com",
                    Ico = "../SkinImage/Search/ximalaya.png"
                });

                ls.Add(new ItemInfo()
                {
                    Id = 16,
                    Title = "翻译",
                    Category = "p_web",
                    Command = "http://fanyi.qq.com",
                    Ico = "../SkinImage/Search/translate.png"
                });
                _lsRecommen = ls;
            }
            fillDefaultIco(_lsRecommen);
        }

        /// <summary>
        /// Expects {"items":[...]} and appends to the given list without clearing it. Absent fields
        /// keep their defaults, and IcoHover and Order are not read. Parse errors, or a missing
        /// "items" key that makes the loop fail on null, reach the caller's catch, and items added
        /// before the failure stay in the list.
        /// </summary>
        private void ParserToList(string jsonsrc, List<ItemInfo> _lsdisplay)
        {
            var o = JObject.Parse(jsonsrc);
            var items = o["items"];
            foreach (var i in items)
            {
                var ii = new ItemInfo();
                if (i["Id"] != null)
                    ii.Id = i["Id"].Value<int>();
                if (i["Title"] != null)
                    ii.Title = i["Title"].Value<string>();
                if (i["Category"] != null)
                    ii.Category = i["Category"].Value<string>();
                if (i["Command"] != null)
                    ii.Command = i["Command"].Value<string>();
                if (i["Param"] != null)
                    ii.Param = i["Param"].Value<string>();
                if (i["Ico"] != null)
                    ii.Ico = i["Ico"].Value<string>();
                _lsdisplay.Add(ii);
            }
        }

        /// <summary>
        /// Reads the same file format as loadRecommondData but appends parsed items to _lsdisplay.
        /// The file read is outside the try, so a missing file throws to the caller, while parse
        /// errors are logged.
        /// </summary>
        private void loadRecommonData()
        {
            var jsonfile = File.ReadAllText(Environment.GetEnvironmentVariable("LocalAppData") + "\\evritra\\devicecenter\\profiles\\link_recom.data");
            try
            {
                var o = JObject.Parse(jsonfile);
                var i = o["items"];
                foreach (var item in i)
                {
                    var ii = new ItemInfo();
                    if (item["Id"] != null)
                        ii.Id = item["Id"].Value<int>();
                    if (item["Title"] != null)
                        ii.Title = item["Title"].Value<string>();
                    if (item["Category"] != null)
                        ii.Category = item["Category"].Value<string>();
                    if (item["Command"] != null)
                        ii.Command = item["Command"].Value<string>();
                    if (item["Param"] != null)
                        ii.Param = item["Param"].Value<string>();
                    if (item["Ico"] != null)
                        ii.Ico = item["Ico"].Value<string>();
                    _lsdisplay.Add(ii);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("loadRecommonData " + e.Message);
            }
        }

        /// <summary>
        /// Asks the native API for a JSON array of installed programs and turns each named entry
        /// into a p_app item. The install path is made into a full executable path where possible.
        /// Any failure to get or parse the data gives an empty list.
        /// </summary>
        public static List<ItemInfo> GetSoftListData()
        {
            var ll = new List<ItemInfo>();
            StringBuilder sb = new StringBuilder(100000);
            int datasize = 100000;
            LogHelper.WriteLog("1111");
            LogHelper.WriteLog("获取软件列表");
            // Stays -4 when the native call throws, and then no retry is made.
            int ret = -4;
            try
            {
                ret = APIWraper.GetInstallSoftwareInfo(sb, ref datasize);

            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e.Message);
            }

            LogHelper.WriteLog("获取软件列表end");

            switch (ret)
            {
                case (int)API_ERROR_CODE.CIP_APPMGR_ERROR_BUFFER_TOO_SMALL:
                    // datasize now holds the size the API needs; the buffer is grown past it and
                    // the call is made once more.
                    sb.Length = datasize + 1;
                    ret = APIWraper.GetInstallSoftwareInfo(sb, ref datasize);
                    break;
                case (int)API_ERROR_CODE.CIP_APPMGR_ERROR_NULL_BUFFER:
                    break;
                case (int)API_ERROR_CODE.CIP_APPMGR_ERROR_INVALID_ARGUMENT:
                    break;
            }
            // If both calls failed, the text is not valid JSON, so parsing below fails and an
            // empty list is returned.
            string msg = sb.ToString();
            sb = null;
            // The API returns a bare array, and JObject.Parse needs an object, so the array is
            // wrapped under the key "array".
            msg = "{\"array\":" + msg + "}";//数据需要包含一层包装才能解析
            JObject bigJO = null;
            try
            {
                bigJO = JObject.Parse(msg);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("获取进程信息ex " + e.Message);
                return ll;
            }
            LogHelper.WriteLog(msg);
            JArray arrayJO = (JArray)bigJO["array"];
            if (arrayJO != null)
            {
                for (var i = 0; i < arrayJO.Count; i++)
                {
                    // Entries with an empty name are skipped.
                    if ((string)arrayJO[i]["name"] == "")
                        continue;
                    ItemInfo ii = new ItemInfo();
                    ii.Category = "app";
                    ii.Title = (string)arrayJO[i]["name"];
                    ii.Command = (string)arrayJO[i]["installPath"];
                    // An icon path with no file name part gets the default application icon.
                    if (string.IsNullOrEmpty(Path.GetFileName((string)arrayJO[i]["iconPath"])))
                    {
                        ii.Ico = "../SkinImage/Search/defaultAPP.png";
                    }
                    else
                    {
                        ii.Ico = (string)arrayJO[i]["iconPath"];
                    }
                    //上面返回的Key有可能没有包含exe的完整路径，需要拼接一下
                    if (!ii.Command.EndsWith(".exe"))
                    {
                        //尝试用加入路径名的方法，
                        var exename = Path.GetFileNameWithoutExtension(ii.Ico);
                        // Quotes around the install folder are removed before paths are joined.
                        ii.Command = ii.Command.Trim('"');
                        // The executable name is guessed from the icon file name without its
                        // extension: an icon named Foo.exe.png would give installPath\Foo.exe,
                        // then installPath\bin\Foo.exe. If neither exists, Command stays a folder
                        // and SortFilterWith later drops the item.
                        var fsp = Path.Combine(ii.Command, exename);

                        if (File.Exists(fsp))
                        {
                            ii.Command = fsp;
                        }
                        else
                        {//再尝试bin下
                            fsp = Path.Combine(ii.Command, "bin\\" + exename);
                            if (File.Exists(fsp))
                            {
                                ii.Command = fsp;
                            }
                        }

                    }

                    // The temporary "app" category is replaced, so every returned item has
                    // category p_app.
                    ii.Category = "p_app";
                    ll.Add(ii);
                }
            }
            return ll;

        }

        /// <summary>
        /// The default icon is returned unchanged. An icon file created at least a day ago is
        /// deleted and rebuilt through CreateFileIcon, falling back to the default on failure.
        /// Example: an icon made 30 hours ago has TotalDays 1.25 and is rebuilt, while one made 2
        /// hours ago is kept. The callers here use only the out value.
        /// </summary>
        private int TryRefreshAppIconCache(string iconPath, string filePath, out string newIconPath)
        {
            if (iconPath == "../SkinImage/Search/defaultAPP.png")
            {
                newIconPath = "../SkinImage/Search/defaultAPP.png";
                return (int)API_ERROR_CODE.CIP_APPMGR_ERROR_FILE_CREATED;
            }
            DateTime dt = File.GetCreationTime(iconPath);
            if ((DateTime.Now - dt).TotalDays >= 1)
            {
                File.Delete(iconPath);


                StringBuilder sb = new StringBuilder(512);
                int length = 512;
                // The native call writes the new icon path into a 512-character buffer.
                int ret = APIWraper.CreateFileIcon(filePath, sb, ref length);
                if (ret != (int)API_ERROR_CODE.CIP_APPMGR_SUCCESS)
                {
                    newIconPath = "../SkinImage/Search/defaultAPP.png";
                    return (int)API_ERROR_CODE.CIP_APPMGR_ERROR_FILE_CREATED;
                }
                newIconPath = sb.ToString();
                return (int)API_ERROR_CODE.CIP_APPMGR_SUCCESS;
            }
            else
            {
                newIconPath = iconPath;
                return (int)API_ERROR_CODE.CIP_APPMGR_ERROR_FILENAME_INVALID;
            }
        }
        /// <summary>
        /// Order values are key indices or 10000, so the difference cannot overflow. List.Sort is
        /// not stable, so items with equal Order, such as all unranked ones, may change their
        /// relative order.
        /// </summary>
        private static int ItemInfoSort(ItemInfo ii1,ItemInfo ii2)
        {
            return Math.Sign(ii1.Order - ii2.Order);
        }
        /// <summary>
        /// 去除子串
        /// </summary>
        /// <param name="list"></param>
        private void SortFilterWith(List<ItemInfo> list)
        {
            string[] begins = {
                "Microsoft Visual C++"
            };

            list.RemoveAll(x => begins.Any(y => x.Title.StartsWith(y)));

            string[] midles = {
                "驱动程序包"
            };
            list.RemoveAll(x => midles.Any(y => x.Title.Contains(y)));

            list.RemoveAll(x => !x.Command.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
            list.RemoveAll(x => x.Command.EndsWith("uninstall.exe",StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 按关键字排序
        /// </summary>
        private void SortByKeyWords(List<ItemInfo> _lssoft)
        {
            string[] keys = {
                "联想游戏","联想视频",
                "WeChat","QQ","Aliwangwang","阿里旺旺","YY语音","搜狗输入法","讯飞输入法","微软输入法","百度输入法",
                "谷歌浏览器","Chrome","IE浏览器","edge","QQ浏览器","UC浏览器","firefox浏览器",
                "WPS","PDF阅读器","微信","钉钉","网易有道词典",
                "QQ游戏","绝地求生","英雄联盟","穿越火线","地下城与勇士",
                "爱奇艺","暴风影音","优酷","腾讯视频","PPTV",
                "酷狗音乐","酷我音乐","网易云音乐","QQ音乐",
            };

            foreach (var i in _lssoft)
            {
                bool found = false;
                for (int k = 0; k < keys.Length; k++)
                {
                    if (i.Title.Contains(keys[k]))
                    {
                        i.Order = k;
                        found = true;
                        break;
                    }
                }
                if (!found)
                    i.Order = 10000;
            }
            _lssoft.Sort(ItemInfoSort);
        }

        /// <summary>
        /// Only logs when the instance is finalized.
        /// </summary>
        ~FavManager()
        {
            LogHelper.WriteLog("~FavManager()");
        }
    }
}
