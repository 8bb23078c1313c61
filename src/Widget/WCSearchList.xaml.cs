/*
 * Shows search results in one ListBox, grouped into app, file and web sections, each under a
 * header row whose title carries a row count. SetResult routes each category to an updater that
 * removes the category's old rows, adds the section header through List_Insert_Head when none
 * exists, inserts the new rows below it, collapses rows past a display limit and rewrites the
 * header title. Web and CMS rows share the web header and the two counters WEB_RESULT_COUNT and
 * CMS_RESULT_COUNT. When those two counters sum past WEBSITE_SUM_COUNT, rows are trimmed from the
 * end of the list. After each update a delayed pass bolds the typed words in every row, and mouse
 * clicks, MoveNext and RunSelected all end in RunSearchItem, which reports the choice and opens it
 * through the IExecute host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using SpeedBall.Common;

namespace SpeedBall.Widget {
    public partial class WCSearchList: UserControl {
        #region "Init"
        const int DELAY_LOCAL_FILE_QUERY_TIME = 200;
        /// <summary>
        /// Also the threshold for a header's HasMore flag, and the number of rows left visible when
        /// a section is folded in checkBox_Unfold_Checked.
        /// </summary>
        const int NUM_DISPLAY_BASE = 3;//每栏解锁显示个数
        const int HEIGHT_FOR_LIST_ITEM_HEAD = 36;
        const int HEIGHT_FOR_LIST_ITEM_BODY = 34;
        /// <summary>
        /// Category of CMS rows; they live inside the web section, directly under the web header
        /// and above the web rows.
        /// </summary>
        const string cate_CMS = "web_CMS";

        /// <summary>
        /// Reset and recounted by List_Update_CMS; added to WEB_RESULT_COUNT for the web header
        /// title and for the trim check against WEBSITE_SUM_COUNT.
        /// </summary>
        int CMS_RESULT_COUNT = 0;//cms搜索结果数量
        /// <summary>
        /// Reset and recounted by List_Update_Web, and lowered by one for each row that
        /// List_Update_Delete trims.
        /// </summary>
        int WEB_RESULT_COUNT = 0;//网址搜索推荐结果数量
        /* web网站为下拉列表items大于 100个时强制删除*/
        const int WEBSITE_SUM_COUNT = 100;

        public WCSearchList() {
            InitializeComponent();
        }

        /// <summary>
        /// Null until SetExecuteHost runs. Every open call uses ?., so before that a click still
        /// reports but opens nothing.
        /// </summary>
        IExecute uiHost;
        public void SetExecuteHost(IExecute exec) {
            uiHost = exec;
        }
        #endregion

        #region "List show update"
        /// <summary>
        /// Categories other than the three named ones change no rows, but the list/empty-text
        /// visibility is still refreshed. Web rows get a show limit of 500, so in practice they all
        /// start visible. File rows are capped at 20.
        /// </summary>
        internal void SetResult(string cate, List<SearchItem> list ) {
            if (cate == "app") {
                List_Update("app", NUM_DISPLAY_BASE, list);
            } else if (cate == "web") {
                List_Update_Web("web", 500, list);
            } else if (cate == "file") {
                List_Update("file", NUM_DISPLAY_BASE, list, 20);
            }
            // Counts every row, headers and the init row included, so a list holding only an init
            // row still counts as non-empty.
            if (listResult.Items.Count == 0) {
                listResult.Visibility = System.Windows.Visibility.Hidden;
                this.txtNone.Visibility = Visibility.Visible;
            } else {
                listResult.Visibility = System.Windows.Visibility.Visible;
                this.txtNone.Visibility = Visibility.Hidden;
            }            
        }

        /// <summary>
        /// 响应搜索结果鼠标点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lvi_Click(object sender, RoutedEventArgs e) {
            // Only body rows are ClickableListBoxItem with Lvi_Click attached, so the sender
            // carries a result item rather than a header.
            ListBoxItem item = sender as ListBoxItem;
            if (item != null) {
                SearchItem si = item.Content as SearchItem;
                ReportBigData_S0063(si);

                this.RunSearchItem(si);
            }
        }

        /// <summary>
        /// Reports only web, web_shen and CMS rows, as "category+title+url". RunSelected calls it
        /// too, so keyboard and mouse choices are reported alike.
        /// </summary>
        private static void ReportBigData_S0063(SearchItem si) {
            if (si.Category == "web" || si.Category == "web_shen" || si.Category == cate_CMS) {
                Evritra.BigData.BigDataMethod.big_data_report_OneWord(si.Category.ToString() +"+"+ si.Title +"+"+ si.UrlPath);
            }
        }

        /// <summary>
        /// Dispatches on Category: each branch reports first, then opens. Header and init rows, and
        /// any other category, fall through and do nothing.
        /// </summary>
        private void RunSearchItem(SearchItem si) {
            if (si == null) return;
            if (si.Category == "web") {
                Evritra.BigData.BigDataMethod.big_data_report("网页 + " + si.Title +"+"+ si.UrlPath);
                // An empty UrlPath marks a suggestion with no link, so the title is sent to a web
                // search instead of being opened.
                if (si.UrlPath.Length > 0) {
                    uiHost?.OpenWeb(si.UrlPath);
                }
                else {
                    this.RunWebSearch(si.Title);
                }
            }
            else if (si.Category == "web_shen") {
                Evritra.BigData.BigDataMethod.big_data_report("网页 + " + si.Title);
                uiHost?.OpenWeb(si.UrlPath);
            }
            else if (si.Category == cate_CMS) {
                Evritra.BigData.BigDataMethod.big_data_report("CMS + " + si.Title);
                uiHost?.OpenWeb(si.UrlPath);
                // CMS rows also commit exposure data, keyed by the row's FilePath rather than its
                // URL.
                Evritra.BigData.BigDataMethod.Commit_CmsExposureData(si.FilePath);
            }
            else if (si.Category == "app") {
                try {
                    Evritra.BigData.BigDataMethod.big_data_report("应用+ " + si.Title);
                    // Any exception thrown by the host while opening is logged and not rethrown.
                    uiHost?.OpenFile(si.FilePath);
                }
                catch (Exception ae) {
                    LogHelper.WriteLog(ae.Message);
                }
            }else if (si.Category == "file") {
                try {
                    Evritra.BigData.BigDataMethod.big_data_report("文档+ " + si.Title);
                    // FilePath may hold either the full path or only its folder. Example: with
                    // FilePath "C:\docs" and Title "a.txt", the first check fails and
                    // "C:\docs\a.txt" is tried. If neither path exists, nothing is opened and
                    // nothing is logged.
                    string path = si.FilePath;
                    if (!File.Exists(path)) {
                        path = Path.Combine(si.FilePath, si.Title);
                        if (!File.Exists(path)) { //上次取到是 this.FilePath ，有时少了Title.
                            return;
                        }
                    }
                    uiHost?.OpenFile(path);
                }
                catch (Exception ae) {
                    LogHelper.WriteLog("RunSearchItem"+ ae.Message);
                }
            }
        }
        /// <summary>
        /// Appends an "init" row at the end with the header template. The check on the last row
        /// keeps repeated calls to a single init row. List_Insert_Head and List_Update_Delete both
        /// expect this row, when present, to be last.
        /// </summary>
        private void List_AddInitPanel() {
            SearchItem siLast = this.GetLastSearchItem();
            if (siLast != null && siLast.Category == "init")
                return;

            SearchItem si = new SearchItem();
            si.Category = "init";
            ListBoxItem lvi_init = new ListBoxItem();
            lvi_init.Template = this.FindResource("TemplateForHeadItem") as ControlTemplate;
            lvi_init.ContentTemplate = this.FindResource("SearchItemInit") as DataTemplate;
            lvi_init.Content = si;
            this.listResult.Items.Add(lvi_init);
        }

        /// <summary>
        /// Removes the init row only when it is the last row, which is where List_AddInitPanel puts
        /// it.
        /// </summary>
        private void List_RemoveInitPanel() {
            SearchItem siLast = this.GetLastSearchItem();
            if (siLast != null && siLast.Category == "init")
                this.listResult.Items.RemoveAt(this.listResult.Items.Count - 1);
        }

        /// <summary>
        /// Shared updater for app and file sections. Passing count caps how many rows are inserted
        /// and shown in the title; -1 means no cap.
        /// </summary>
        private void List_Update(string cate, int showcount, List<SearchItem> list, int count = -1) {
            this.listResult.BeginInit();

            int insertIndex = -1;
            string headCategory = cate + "head";
            //Remove old
            for (int i = this.listResult.Items.Count - 1; i >= 0; i--) {
                // Every row is assumed to be a ListBoxItem whose Content is a SearchItem. The scan
                // runs bottom-up, removing this category's rows until it reaches the category's
                // header. With no header present it scans the whole list.
                SearchItem si = (this.listResult.Items[i] as ListBoxItem).Content as SearchItem;
                if (si.Category == cate)
                    this.listResult.Items.RemoveAt(i);
                if (si.Category == headCategory) {
                    insertIndex = i;
                    break;
                }
            }

            ListBoxItem lvi_new = null;
            // A new header gets a provisional count, which is overwritten below whenever the list
            // is non-empty.
            if (insertIndex == -1) {
                bool moredata = list.Count > NUM_DISPLAY_BASE;
                insertIndex = this.List_Insert_Head(cate, moredata, out lvi_new);
                var si = lvi_new.Content as SearchItem; si.Title += " (" + ((count == -1) ? list.Count : count).ToString() + ")";
            }

            int insertIndex_Body = insertIndex + 1;
            int num = 0;
            // Rows are inserted at header+1+j, so they keep the list's order. Example: 25 file
            // results with count 20 insert 20 rows, the first 3 visible, under a header titled
            // with (20).
            for (int j = 0; j < list.Count; j++) {
                SearchItem si = list[j];

                ClickableListBoxItem lvi = new ClickableListBoxItem();
                lvi.Template = this.FindResource("TemplateForBodyItem") as ControlTemplate;
                    lvi.ContentTemplate = this.FindResource("SearchItemBody") as DataTemplate;
                lvi.Content = si;
                lvi.Click += new RoutedEventHandler(Lvi_Click);//绑定了顺序很重要，可以让响应更快

                this.listResult.Items.Insert(insertIndex_Body + j, lvi);
                if (j >= showcount) {
                    lvi.Visibility = Visibility.Collapsed;
                }

                num++;
                if (count != -1 && num >= count) {
                    break;
                }
            }

            // An empty result removes the header found or just created, so the whole section
            // disappears.
            if (list.Count == 0) {
                this.listResult.Items.RemoveAt(insertIndex);
            } else {
                SearchItem siHead = (this.listResult.Items[insertIndex] as ListBoxItem).Content as SearchItem;
                siHead.Title = List_GetHeadName(cate) + " (" + num.ToString() + ")";
                // HasMore is judged on the full list length, not on the capped number of rows
                // inserted.
                siHead.HasMore = list.Count > NUM_DISPLAY_BASE;
            }

            this.listResult.EndInit();
            // Row indexes have shifted, so any selection is cleared. The highlight is then
            // rescheduled for the new rows.
            this.listResult.SelectedIndex = -1;
            this.DelayDrawSelectText();
        }

        private int cmsItemCounter(List<SearchItem> list) {
            return list.Count;
        }

        /// <summary>
        /// Trims deleteCount rows from the bottom of the list, lowering WEB_RESULT_COUNT once per
        /// row. The rows removed are web rows only when the web section ends the list, which is
        /// where List_Insert_Head places the web header.
        /// </summary>
        private void List_Update_Delete(int deleteCount, string cate, List<SearchItem> list) {
                //Remove old 头部
            int insertIndex = -1;
            string headCategory = cate + "head";
            for (int i = 0; i < this.listResult.Items.Count; i++) {
                SearchItem si = (this.listResult.Items[i] as ListBoxItem).Content as SearchItem;
                if (si.Category == headCategory) {
                    insertIndex = i;
                    break;
                }
            }
            // Without a web header there is no section to trim, so the method returns before
            // touching the list.
            if (insertIndex == -1) {
                System.Console.WriteLine("&&&&&&&    No Header", insertIndex);
                return;
            }

            this.listResult.BeginInit();
            //移除CMS最后行数
            int remove_index_cms = this.listResult.Items.Count - 1;
            SearchItem si_last = (this.listResult.Items[this.listResult.Items.Count - 1] as ListBoxItem).Content as SearchItem;
            if (si_last.Category == "init") {
                remove_index_cms = this.listResult.Items.Count - 2;
            }
            {
                //末尾的删除逻辑
                int remove_index = remove_index_cms;
                // Example: WEB 95 and CMS 10 sum to 105, so the caller passes 5. The last 5 rows
                // are removed, WEB becomes 90, and the title shows (100).
                for (int i = 0; i < deleteCount; i++) {
                        this.listResult.Items.RemoveAt(remove_index);
                        WEB_RESULT_COUNT--;
                    remove_index--;
                }
                Console.WriteLine($"List_Update_Delete - Web {WEB_RESULT_COUNT} CMS {CMS_RESULT_COUNT} Sum {WEB_RESULT_COUNT+CMS_RESULT_COUNT}");
            }
            
            SearchItem siHead = (this.listResult.Items[insertIndex] as ListBoxItem).Content as SearchItem;
            int webdata = WEB_RESULT_COUNT + CMS_RESULT_COUNT;
            siHead.Title = List_GetHeadName(cate) + " (" + webdata.ToString() + ")";
            siHead.HasMore = ((WEB_RESULT_COUNT + CMS_RESULT_COUNT) > NUM_DISPLAY_BASE);
            this.listResult.EndInit();
        }

        /// <summary>
        /// CMS search
        /// </summary>
        /// <param name="cate"></param>
        /// <param name="cms_cate">web_CMS</param>
        /// <param name="showcount"></param>
        /// <param name="list">Good CMS Search</param>
        /// <param name="count"></param>
        private void List_Update_CMS(string cate, string cms_cate, int showcount, List<SearchItem> list, int count = -1, int insertCount=-1) {
            this.listResult.BeginInit();

            int insertIndex = -1;
            string headCategory = cate + "head";
            //Remove web_CMS 类目的 old
            for (int i = this.listResult.Items.Count - 1; i >= 0; i--) {
                SearchItem si = (this.listResult.Items[i] as ListBoxItem).Content as SearchItem;
                if (si.Category == cms_cate)
                    this.listResult.Items.RemoveAt(i);
                if (si.Category == headCategory) {
                    insertIndex = i;
                    break;
                }
            }

            ListBoxItem lvi_new = null;
            if (insertIndex == -1) {
                bool moredata = list.Count > NUM_DISPLAY_BASE;
                insertIndex = this.List_Insert_Head(cate, moredata, out lvi_new);
                var si = lvi_new.Content as SearchItem; si.Title += " (" + ((count == -1) ? list.Count : count).ToString() + ")";
            }

            int insertIndex_Body = insertIndex + 1;
            // The cap is checked before each insert, so at most count CMS rows are added. The
            // header title counts both kinds of row.
            CMS_RESULT_COUNT = 0;
            for (int j = 0; j < list.Count; j++) {
                if (count != -1 && CMS_RESULT_COUNT >= count) {
                    break;
                }
                SearchItem si = list[j];

                ClickableListBoxItem lvi = new ClickableListBoxItem();
                lvi.Template = this.FindResource("TemplateForBodyItem") as ControlTemplate;
                    lvi.ContentTemplate = this.FindResource("SearchItemBody") as DataTemplate;
                lvi.Content = si;
                lvi.Click += new RoutedEventHandler(Lvi_Click);//绑定了顺序很重要，可以让响应更快

                this.listResult.Items.Insert(insertIndex_Body + j, lvi);
                if (j >= showcount) {
                    lvi.Visibility = Visibility.Collapsed;
                }
                CMS_RESULT_COUNT++;
            }
            int ListCount= WEB_RESULT_COUNT + CMS_RESULT_COUNT;
            // The header is dropped only when neither CMS rows nor web rows remain in the section.
            if ( ListCount == 0) {
                this.listResult.Items.RemoveAt(insertIndex);
            } else {
                SearchItem siHead = (this.listResult.Items[insertIndex] as ListBoxItem).Content as SearchItem;
                siHead.Title = List_GetHeadName(cate) + " (" + ListCount.ToString() + ")";
                // Unlike the other updaters, this one sets HasMore when the sum merely equals
                // NUM_DISPLAY_BASE.
                siHead.HasMore = (WEB_RESULT_COUNT + CMS_RESULT_COUNT) >= NUM_DISPLAY_BASE ;
            }

            this.listResult.EndInit();

            //清除多余的网址搜索结果
            if (WEB_RESULT_COUNT + CMS_RESULT_COUNT > WEBSITE_SUM_COUNT) {
                    this.List_Update_Delete(WEB_RESULT_COUNT + CMS_RESULT_COUNT-WEBSITE_SUM_COUNT,"web",list);
                }

            this.listResult.SelectedIndex = -1;
            this.DelayDrawSelectText();
        }

        /// <summary>
        /// Replaces the web rows of the section while keeping its CMS rows.
        /// </summary>
        private void List_Update_Web(string cate, int showcount, List<SearchItem> list, int count = -1) {
            this.listResult.BeginInit();

            int insertIndex = -1;
            string headCategory = cate + "head";
            //Remove old
            for (int i = this.listResult.Items.Count - 1; i >= 0; i--) {
                SearchItem si = (listResult.Items[i] as ListBoxItem).Content as SearchItem;
                if (si.Category == cate)
                    this.listResult.Items.RemoveAt(i);
                // The bottom-up scan stops at the last CMS row or at the header, so new web rows
                // follow the CMS rows. Example: [webhead, cms1, cms2, web1] loses web1, stops at
                // index 2, and inserts new rows from index 3.
                if (si.Category == cate_CMS || si.Category == headCategory) {
                    insertIndex = i;
                    break;
                }
            }

            ListBoxItem lvi_new = null;
            if (insertIndex == -1) {
                bool moredata = list.Count > NUM_DISPLAY_BASE;
                insertIndex = this.List_Insert_Head(cate, moredata, out lvi_new);
                var si = lvi_new.Content as SearchItem; si.Title += " (" + ((count == -1) ? list.Count : count).ToString() + ")";
            }

            int insertIndex_Body = insertIndex + 1;
            int num = 0;
            // Reset before counting, so the counter reflects only this call's rows plus any later
            // trims.
            WEB_RESULT_COUNT = 0;
            for (int j = 0; j < list.Count; j++) {
                SearchItem si = list[j];

                ClickableListBoxItem lvi = new ClickableListBoxItem();
                lvi.Template = this.FindResource("TemplateForBodyItem") as ControlTemplate;
                    lvi.ContentTemplate = this.FindResource("SearchItemBody_New") as DataTemplate;
                lvi.Content = si;
                lvi.Click += new RoutedEventHandler(Lvi_Click);//绑定了顺序很重要，可以让响应更快

                this.listResult.Items.Insert(insertIndex_Body + j, lvi);
                if (j >= showcount) {
                    lvi.Visibility = Visibility.Collapsed;
                }

                num++;
                WEB_RESULT_COUNT++;
                if (count != -1 && num > count) {
                    break;
                }
            }

            // The insert point may be the last CMS row; the header sits above the CMS rows.
            int headIndex = insertIndex;
            // Walks upward from the insert point to the web header. The loop has no lower bound,
            // so it relies on a header sitting above the insert point.
            while (((this.listResult.Items[headIndex] as ListBoxItem).Content as SearchItem).Category != headCategory) {
                headIndex--;
            }
            if (WEB_RESULT_COUNT + CMS_RESULT_COUNT == 0) {
                this.listResult.Items.RemoveAt(headIndex);
            } else {
                SearchItem siHead = (this.listResult.Items[headIndex] as ListBoxItem).Content as SearchItem;
                // SetResult always passes "web" here; the other branch titles the header with the
                // web row count alone.
                if (cate != "web")
                {
                    siHead.Title = List_GetHeadName(cate) + " (" + num.ToString() + ")";
                }
                else
                {
                    siHead.Title = List_GetHeadName(cate) + " (" + (WEB_RESULT_COUNT + CMS_RESULT_COUNT)+ ")";
                    System.Console.WriteLine(string.Format("List_Update_Web - Web {0} CMS {1} Sum {2}", WEB_RESULT_COUNT, CMS_RESULT_COUNT, (WEB_RESULT_COUNT + CMS_RESULT_COUNT)));
                }

                // HasMore looks only at the web list's length, not at the CMS rows.
                siHead.HasMore = list.Count > NUM_DISPLAY_BASE;
            }

            this.listResult.EndInit();

            //清除多余的网址搜索结果
            if (WEB_RESULT_COUNT + CMS_RESULT_COUNT > WEBSITE_SUM_COUNT) {
                this.List_Update_Delete(WEB_RESULT_COUNT + CMS_RESULT_COUNT - WEBSITE_SUM_COUNT, "web", list);
            }

            this.listResult.SelectedIndex = -1;
            this.DelayDrawSelectText();
        }
        #endregion

        #region helper
        /// <summary>
        /// Depth-first and lazy: each matching child is yielded before its own descendants. A null
        /// root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj)
          where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        private TextBlock GetTextBlockFromItem(DependencyObject depObj)
        {
            // Takes the first TextBlock in the row's visual tree, which is the one that gets
            // highlighted. It returns null when the row's template has produced no TextBlock.
            return FindVisualChildren<TextBlock>(depObj).FirstOrDefault();
        }

        /// <summary>
        /// Picks the index of a new header, inserts it and returns that index along with the new
        /// row. App headers go first. File headers go before the web header, else before a trailing
        /// init row, else last. Web headers go before a trailing init row, else last.
        /// </summary>
        private int List_Insert_Head(string cate, bool moredata, out ListBoxItem lvi)
        {
            int index = -1;
            if (cate == "app") {
                index = 0; //置顶
            }else if (cate == "file") {
                //如果有网页头，插入第一个位置
                for (int i = 0; i < this.listResult.Items.Count; i++) {
                    SearchItem si = (this.listResult.Items[i] as ListBoxItem).Content as SearchItem;
                    if (si.Category == "webhead") {
                        index = i;
                        break;
                    }
                }

                //否则插在最后个
                if (index == -1 && this.listResult.Items.Count > 0) {
                    SearchItem si = (listResult.Items[listResult.Items.Count - 1] as ListBoxItem).Content as SearchItem;
                    if (si.Category == "init")
                        index = listResult.Items.Count - 1;
                }
            } else if (cate == "web") {
                if (listResult.Items.Count > 0) {
                    SearchItem si = (listResult.Items[listResult.Items.Count - 1] as ListBoxItem).Content as SearchItem;
                    if (si.Category == "init")
                        index = listResult.Items.Count - 1;
                }
            }

            if (index == -1)
                index = this.listResult.Items.Count;

            string headCategory = cate + "head";
            SearchItem si_head = new SearchItem();
            si_head.Title = List_GetHeadName(cate);
            si_head.Category = headCategory;
            si_head.HasMore = moredata;
            lvi = new ListBoxItem();
            lvi.Template = this.FindResource("TemplateForHeadItem") as ControlTemplate;
            lvi.ContentTemplate = this.FindResource("SearchItemHead") as DataTemplate;
            lvi.Content = si_head;
            this.listResult.Items.Insert(index, lvi);

            return index;
        }

        /// <summary>
        /// Any category other than app and web gets the document heading.
        /// </summary>
        private string List_GetHeadName(string cate) {
            if (cate == "app")
                return "应用";
            if (cate == "web")
                return "搜索推荐";
            if (cate == "file")
                return "文档";
            return "文档";
        }

        /// <summary>
        /// Headers are categories ending in "head", plus the init row. These rows are skipped by
        /// highlighting, keyboard navigation and RunSelected, and they mark where a section's body
        /// ends.
        /// </summary>
        private bool IsHeaderItem(SearchItem si) {
            if (si == null)
                return false;
            return (si.Category.EndsWith("head") || si.Category == "init");
        }

        private bool IsHeaderItem(ListBoxItem lvi) {
            if (lvi == null)
                return false;

            // A direct cast, so any Content that is not a SearchItem throws here instead of
            // returning null.
            SearchItem si = (SearchItem)lvi.Content;
            return IsHeaderItem(si);
        }

        private SearchItem GetSearchItem(ListBoxItem lvi) {
            SearchItem si = (SearchItem)lvi.Content;
            return si;
        }

        /// <summary>
        /// Returns null for an empty list, which List_AddInitPanel and List_RemoveInitPanel treat
        /// as "no init row".
        /// </summary>
        private SearchItem GetLastSearchItem() {
            if (listResult.Items.Count == 0)
                return null;
            return GetSearchItem((ListBoxItem)listResult.Items[listResult.Items.Count - 1]);
        }
        #endregion

        #region SearchBitem


        /// <summary>
        /// URL-encodes the word and appends it to the configured search URL. The result is opened
        /// through EvritraBusiness.RunCommand rather than uiHost, and logged and reported.
        /// </summary>
        private void RunWebSearch(string word) {
            string words = HttpUtility.UrlEncode(word);
            string url = EvritraBusiness.GetConfig_BaiduSearchUrl() + words;
            EvritraBusiness.RunCommand("cmd_web", url);
            LogHelper.WriteLog("Open url:" + url);
            Evritra.BigData.BigDataMethod.reportEvent(Evritra.BigData.BigDataEvritraWelcomePageEvent.打开百度搜索, "content", word, "channel", "搜索");
        }

        #endregion

        #region

        private void DelayDrawSelectText()
        {
            // Runs HighLightSelectText later through DelayWorker, passing WEBSITE_SUM_COUNT as the
            // delay argument. Every list update schedules one such call.
            Action action = HighLightSelectText;
            DelayWorker.DelayInvoke(WEBSITE_SUM_COUNT, action);
        }

        /// <summary>
        /// For every non-header row, rebuilds the Inlines of its first TextBlock so that parts
        /// matching any typed word are bold. Blank input leaves every row unchanged.
        /// </summary>
        private void HighLightSelectText()
        {
            string input = WTextSearchView.GetInstance().GetInputText();
            if (String.IsNullOrWhiteSpace(input))
                return;

            // Typed words are split on spaces. Each word becomes an escaped, captured alternative,
            // so regex metacharacters are matched literally and a repeat is captured whole.
            // Example: input "ab c" gives "((?:ab)+)|((?:c)+)".
            var strs = input.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder sb = new StringBuilder();
            foreach (var str in strs)
            {
                sb.AppendFormat("((?:{0})+)|", Regex.Escape(str));
            }

            Regex reg = null;
            try
            {
                // TrimEnd drops the last "|" appended by the loop. If the pattern fails to build,
                // the error is logged and no row is changed.
                reg = new Regex(sb.ToString().TrimEnd('|'), RegexOptions.IgnoreCase);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(String.Format("Regex Error: {0}", e.Message));
                return;
            }

            foreach (ListBoxItem lvi in listResult.Items) {
                SearchItem si = lvi.Content as SearchItem;
                if (IsHeaderItem(si))
                    continue;

                TextBlock txt = GetTextBlockFromItem(lvi);

                if (txt == null)
                    continue;
                // The groups in the pattern make Split keep the matched text as separate pieces.
                // Example: "abcab" with input "ab" gives "", "ab", "c", "ab", "", and only the two
                // "ab" pieces match and are bolded.
                string[] splites = reg.Split(txt.Text);

                txt.Inlines.Clear();
                foreach (var v in splites) {
                    if (reg.Match(v).Success) {
                        Run run = new Run(v);
                        run.FontWeight = FontWeights.Bold;
                        txt.Inlines.Add(run);
                    } else {
                        txt.Inlines.Add(v);
                    }
                }
            }
        }
        #endregion

        #region Button
        private void checkBox_Unfold_Checked(object sender, RoutedEventArgs e) {
            CheckBox ckb = (sender as CheckBox);
            // The checkbox sits one to four visual levels below its header row, depending on the
            // template, so parents are climbed up to four times to find the ListBoxItem.
            DependencyObject parent = VisualTreeHelper.GetParent((sender as FrameworkElement));
            if (!(parent is ListBoxItem)) {
                parent = VisualTreeHelper.GetParent(parent);
                if (!(parent is ListBoxItem)) {
                    parent = VisualTreeHelper.GetParent(parent);
                    if (!(parent is ListBoxItem)) {//网页推荐上移了一层 有时不会显示？
                        parent = VisualTreeHelper.GetParent(parent);
                    }
                }
            }
            ListBoxItem lvi_head = parent as ListBoxItem;
            SearchItem si = GetSearchItem(lvi_head);
            if (si == null)
                return;
            // Reports which section's header was clicked; init and unknown headers are not
            // reported.
            switch (si.Category) {
                case "apphead":
                    Evritra.BigData.BigDataMethod.clickEvent(Evritra.BigData.BigDataEvritraWelcomePageEvent.点击应用标题行);
                    break;
                case "filehead":
                    Evritra.BigData.BigDataMethod.clickEvent(Evritra.BigData.BigDataEvritraWelcomePageEvent.点击文档标题行);
                    break;
                case "webhead":
                    Evritra.BigData.BigDataMethod.clickEvent(Evritra.BigData.BigDataEvritraWelcomePageEvent.点击网址推荐标题行);
                    break;
            }

            // When checked, every body row of the section is shown. When unchecked, only the first
            // NUM_DISPLAY_BASE are, even for web rows that SetResult inserted with a limit of 500.
            bool isCheck = ckb.IsChecked.Value;
            int NUM_DISPLAY = NUM_DISPLAY_BASE;
            int startPos = this.listResult.Items.IndexOf(lvi_head) + 1;
            for (int i = startPos, num = 0; i < this.listResult.Items.Count; i++) {
                ListBoxItem lvi_body = (ListBoxItem)this.listResult.Items[i];
                SearchItem si_body = lvi_body.Content as SearchItem;
                // The section ends at the next header or init row, or at the end of the list.
                if (si_body == null || IsHeaderItem(si_body))
                    break;

                if (!isCheck && num >= NUM_DISPLAY) {
                    lvi_body.Visibility = Visibility.Collapsed;
                } else {
                    lvi_body.Visibility = Visibility.Visible;
                }
                num++;
            }
        }

        private void btnOpendir_Click(object sender, RoutedEventArgs e) {
            // The button's Tag carries the path that is passed to OpenDirectory.
            string fileName = (sender as Button).Tag.ToString();
            uiHost?.OpenDirectory(fileName);
            e.Handled = true;//让此级不再执行被父级的打开文档的事件
        }
        #endregion

        #region "Command handle"
        private void listResult_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        /// <summary>
        /// The arrows are handled by the input box, so focus goes back there.
        /// </summary>
        private void listResult_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Up || e.Key == Key.Down) {
                WTextSearchView.GetInstance().ucTextInput.txtInput.Focus();
            }
        }

        /// <summary>
        /// Moves the selection down (or up) to the next visible row that is not a header; when
        /// there is none, the selection stays. Moving up stops at row 1, since row 0 is a header.
        /// </summary>
        internal void MoveNext(bool next) {
            int step = next ? 1 : -1;
            // Example: with rows [apphead, a1, a2, filehead, f1] and a2 selected, Down starts at
            // 3, skips the header and selects 4. Up from 4 starts at 3 and selects 2. On an empty
            // list the loop never runs and nothing changes.
            int selectedIndex = next ? Math.Min(listResult.Items.Count - 1, listResult.SelectedIndex + 1) : Math.Max(1, listResult.SelectedIndex - 1);
            for (; selectedIndex >= 0 && selectedIndex < listResult.Items.Count; selectedIndex += step) {
                ListBoxItem listBoxItem = (ListBoxItem)listResult.Items[selectedIndex];
                if (listBoxItem.Visibility != Visibility.Collapsed && !IsHeaderItem(listBoxItem)) {
                    break;
                }
            }
            if (0 <= selectedIndex && selectedIndex < listResult.Items.Count) {
                listResult.SelectedIndex = selectedIndex;
                listResult.ScrollIntoView(listResult.SelectedItem);
            }
        }

        /// <summary>
        /// Runs the selected row; false when no row, or a header, is selected.
        /// </summary>
        internal bool RunSelected() {
            // With nothing selected, si stays null and false is returned. Otherwise the selection
            // is reported and run the same way as a mouse click.
            SearchItem si = listResult.SelectedIndex == -1 ? null : GetSearchItem((ListBoxItem)listResult.SelectedItem);
            if (si == null || IsHeaderItem(si)) {
                return false;
            }
            ReportBigData_S0063(si);
            RunSearchItem(si);
            return true;
        }
        #endregion
    }
}
