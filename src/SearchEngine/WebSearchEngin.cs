/*
 * A web-based ISearchEngin that turns typed text into SearchItem suggestions appended to the
 * caller's list. SearchText rejects blank input, cleans the keyword with an InputFilter, fetches
 * Baidu suggestions through GetSuggestion_DirectToBaidu and then hands the list back to the
 * filter. GetSuggestion_JalneRia instead sends the text to every configured suggestion URL through
 * MultiTaskMng and joins the raw responses into one form post. It then parses the JSON reply into
 * items carrying their category icon. The Baidu request and the JSON parsing log exceptions
 * instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SpeedBall.Model;
using System.Collections.Specialized;
using Newtonsoft.Json.Linq;
using System.Net;
using System.IO;
using System.Web;
using SpeedBall.Common;

namespace SpeedBall.SearchEngine
{
    public class WebSearchEngin : ISearchEngin
    {
        InputFilter ifilter = new InputFilter();
        /// <summary>
        /// One suggestion request. Run fetches url with the extra headers and stores the body in
        /// response, which GetSuggestion_JalneRia reads after RunWait.
        /// </summary>
        class innerPostData : IMTask
        {
            public string url
            {
                get;
                set;
            }
            //重新定义请求头
            public NameValueCollection Headext
            {
                get;
                set;
            }

            public MTaskState State
            {
                get;
                set;
            }

            public string response;

            public void Run()
            {
                string resp = HttpHelper.SyncGetData(url, Headext);
                this.response = resp;
            }
        }

        /// <summary>
        /// Reused across calls and rebuilt only when the number of configured URLs changes, so the
        /// manager always wraps the current array.
        /// </summary>
        innerPostData[] postworks;
        MultiTaskMng multiworkmng;
        /// <summary>
        /// Web search needs no setup, and IsDBInited reports ready unconditionally.
        /// </summary>
        public void Initialize()
        {
        }

        public bool IsDBInited
        {
            get { return true; }
        }

        //////////--------这部分是web搜索

        public void SearchText(string text, ref List<SearchItem> result)
        {
            //Input filter
            if (string.IsNullOrEmpty(text.Trim()))//去掉空格字符串
            {
                return;
            }
            // Whitespace-only text has already returned without touching result, and a null text
            // throws at Trim. The filtered keyword, not the raw text, is what reaches the Baidu
            // URL.
            text = ifilter.GetWebRightKeyword(text);  //由于网络变量，需过虑输入项。
            GetSuggestion_DirectToBaidu(text, result);

            // The filter receives the whole list, including any items the caller put in it before
            // this call.
            ifilter.DeleteResult(result);
        }

        //所有内容建议搜索
        public void GetSuggestion_JalneRia(string txt, List<SearchItem> result)
        {
            // Only null or empty text returns here. Whitespace-only text is still sent on.
            if (string.IsNullOrEmpty(txt))
            {
                return;
            }
            List<UrlModel> suggestURLs = ConfigFacade.GetInstance().GetSuggectionUrlList();
            if (suggestURLs == null || suggestURLs.Count == 0)
            { 
                return;
            }

            int templength = suggestURLs.Count;

            // With three configured URLs and an existing array of three, the same workers and
            // manager are kept. A change to four builds four new workers and a new MultiTaskMng.
            if (this.postworks == null || postworks.Length != suggestURLs.Count)
            {
                postworks = new innerPostData[suggestURLs.Count];
                for (int i = 0; i < postworks.Length; i++)
                {
                    postworks[i] = new innerPostData();
                }
                multiworkmng = new MultiTaskMng(postworks);
            }
          
            for (int i = 0; i < suggestURLs.Count; i++)
            {
                UrlModel temp = suggestURLs[i];
                // "$1" in each configured URL is replaced by the text without URL-encoding.
                // Clearing response means a worker whose Run does not set it contributes an empty
                // entry rather than the previous call's body.
                postworks[i].url = temp.Url.Replace("$1", txt);
                postworks[i].Headext = temp.Headext;  
                postworks[i].response = "";
            }
            this.multiworkmng.RunWait(5000);

            //构造提交链接
            string postContent = "data=";
            // Builds "data=" followed by each URL-encoded response and a ';' in configured order,
            // so two responses give "data=r1;r2;". Encoding stops a ';' or '&' inside a response
            // from splitting the form value.
            for (int i = 0; i < templength; i++)
            {
                string post = postworks[i].response;
              post=  HttpUtility.UrlEncode(post);
                postContent += post + ";";
            }
            ////提交数据-字符集问题
            string json= HttpHelper.SyncPostData(ConfigFacade.GetInstance().GetSuggestionPostUrl().Url, postContent);
            result.AddRange(Parser_LinkData(json));
        }
         
        /// <summary>
        /// Expects {code:0, data:[{category:{ico}, links:[{title, link}]}]}. A missing or nonzero
        /// code yields an empty list. A parse error or missing field is logged, and the items
        /// collected before it are still returned.
        /// </summary>
        private IEnumerable<SearchItem> Parser_LinkData(string shencontent)
        {
            List<SearchItem> result=new List<SearchItem>();
            try
            {
                JObject jr = JObject.Parse(shencontent);
                if(jr==null||jr["code"]==null||jr["code"].Value<int>()!=0)
                {
                    return result;
                }
               
                foreach(JToken category in jr["data"])
                {
                    //取分类图标
                    string ICO = category["category"]["ico"].Value<string>();
                    foreach(JToken link in category["links"])
                    {
                        SearchItem si = new SearchItem();
                        si.Title = link["title"].Value<string>();
                        si.UrlPath = link["link"].Value<string>();
                        si.Category = "web";
                        si.ICO=ICO;
                        result.Add(si);
                    }
                }
               
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }

            return result;
        }
        //百度建议搜索
        //百度搜索时按打开百度，其它全部按打开百度。
        public void GetSuggestion_DirectToBaidu(string txt, List<SearchItem> result)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return;
            }
            // The text is put into the configured suggestion URL unencoded. Each resulting link is
            // BaiduOpenResultUrl plus the URL-encoded suggestion title.
            string url = ConfigFacade.GetInstance().BaiduSuggestionUrl.Replace("$1", txt);
            string searchurl = ConfigFacade.GetInstance().BaiduOpenResultUrl;
            try
            {
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
                req.Credentials = CredentialCache.DefaultCredentials;
                req.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1 )";
                using HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                Stream revStream = resp.GetResponseStream();
                Encoding coding = Encoding.UTF8;
                // Decodes with the charset declared by the response when there is one, and with
                // UTF-8 otherwise.
                if (!string.IsNullOrEmpty(resp.CharacterSet))
                {
                    coding = Encoding.GetEncoding(resp.CharacterSet);
                }
                StreamReader sreader = new StreamReader(revStream, coding);
                string revcontent = sreader.ReadToEnd();
                // The reply is scanned as text rather than parsed. Everything between the ",s:[\""
                // marker and the first "]});" is split on commas. For example, ,s:["a","b"]});
                // gives "a" and "b". index + 4 lands on the opening quote, which Trim('"')
                // removes.
                int index = revcontent.IndexOf(",s:[\"");
                if (index != -1)
                {
                  int endindex = revcontent.IndexOf("]});");
                  if (endindex != -1)
                  {
                      string[] valaues = revcontent.Substring(index + 4, endindex - (index + 4)).Split(',');
                      foreach (string s in valaues)
                      {
                          SearchItem si = new SearchItem();
                          si.Title = s.Trim('"');
                          si.Category = "web";
                          si.UrlPath = searchurl +  HttpUtility.UrlEncode(si.Title);
                          result.Add(si);
                      }
                  }
                }
                // On success the stream is closed here. When an exception occurs after
                // GetResponse, the using declaration still disposes the response.
                revStream.Close();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
        }

       
    }
}
