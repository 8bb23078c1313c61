/*
 * Looks up keyword suggestions over HTTP for search text of a suitable measured length and turns
 * each returned JSON entry into a SearchItem. SearchText measures the text with GeStringLength,
 * and only text that measures within the length bounds reaches GetSuggestion. GetSuggestion builds
 * the query from the URL-encoded text plus the user and device values from GetWebParam. All state
 * is constant; nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Web;
using SpeedBall.Common;

namespace SpeedBall.SearchEngine
{
    class KeywordsEngine: ISearchEngin
    {
        /// <summary>
        /// Bounds are inclusive and use GeStringLength's measure, so "ab" (2) is skipped, two CJK
        /// ideographs (4) are sent and six of them (12) are skipped.
        /// </summary>
        const int minLengthCmsKeyword = 4;
        const int maxLengthCmsKeyword = 10;
        private const string URL = "https://dsp.example/ad/bid?positionId=50204&clientType=api&keywords={0}";
        private const string ErrorCode = "902";
        private const string SuccessCode = "100";

        /// <summary>
        /// Reports true at all times, and Initialize does no work, so no setup is needed before
        /// SearchText.
        /// </summary>
        public bool IsDBInited
        {

            get
            {
                return true;
            }


        }

        public void Initialize()
        {

        }
        /// <summary>
        /// Counts each char in the ASCII range as 1 and each in U+4E00–U+9FA5 as 2; any other char
        /// adds 0. For example "ab中文" gives 1+1+2+2 = 6.
        /// </summary>
        public static int GeStringLength(string str)
        {
            int length = str.Length;
            int wordLength = 0;

            foreach (int code in str.ToCharArray())
            {
                if (code >= 0 && code <= 127)
                {
                    wordLength += 1;
                }
                else if (code >= 0x4e00 && code <= 0x9FA5)
                {
                    wordLength += 2;
                }


            }
            return wordLength;
        }

        public void SearchText(string text, ref List<SearchItem> result)
        {

            // text must not be null, since Trim is called on it; whitespace-only text returns with
            // result unchanged.
            if (String.IsNullOrEmpty(text.Trim()))
            {
                return;

            }

            // The length is taken on the untrimmed text, so surrounding spaces each count 1.
            int wordLength = GeStringLength(text);

            if ((wordLength >= minLengthCmsKeyword) && (wordLength <= maxLengthCmsKeyword))
            {

                GetSuggestion(text, result);
                LogHelper.WriteLog("CMS Request" + text);
            }


        }

        /// <summary>
        /// Any exception from the request, the read or the parse is caught and dropped, so result
        /// keeps only the items added before the failure.
        /// </summary>
        public static void GetSuggestion(string text, List<SearchItem> result)
        {
            try
            {
                if (String.IsNullOrEmpty(text))
                {
                    return;

                }


                string url = "";

                 // The keyword is URL-encoded into the template, then the user and device query
                 // string is appended; an empty string from GetWebParam leaves just the keyword
                 // query.
                 url = string.Format(URL, HttpUtility.UrlEncode(text)) + GetWebParam();
                LogHelper.WriteLog(String.Format("keyword url {0}", url));
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Credentials = CredentialCache.DefaultCredentials;
                request.UserAgent = @"Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1 )";
                using WebResponse response = request.GetResponse();
                using StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string jsonString = reader.ReadToEnd();


                JObject jo = null;

                jo = JObject.Parse(jsonString);



               

                // Items are added only when the response's "code" field equals SuccessCode and
                // "data" is a JSON array; any other reply adds nothing.
                if ((jo != null) && (string)jo["code"] == SuccessCode)
                {
                    var jsonItem = jo["data"] as JArray;
                    if (jsonItem != null)
                    {
                        for (int i = 0; i < jsonItem.Count; i++)
                        {
                            var item = new SearchItem();
                            item.Title = (string)jsonItem[i]["name"];
                            item.UrlPath = (string)jsonItem[i]["adUrl"];
                            item.FilePath = (string)jsonItem[i]["nurl"];
                            // Each added item is tagged with the same fixed category string,
                            // whatever the response holds.
                            item.Category = "web_CMS";

                            result.Add(item);
                        }
                    }


                }




            }
            catch (Exception ex)
            {



            }





        }

        /// <summary>
        /// If reading any of the four values throws, the error is logged and an empty string is
        /// returned, so the request still goes out without these parameters.
        /// </summary>
        private static string GetWebParam()
        {
            try
            {

                string userid = LoginManager.GetInstance().GetUserId();
                string uname= LoginManager.GetInstance().GetUserName();
                string mac = EvritraBusiness.GetMac();
                string sn = EvritraBusiness.GetSN();
                    string param = string.Format("&evritraId={0}&uname={1}&mac={2}&sn={3}", userid,uname,   mac,sn);
                    return param;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("KeywordsEngine.GetWebParam" + ex.Message);
            }


            return "";


        }
    }
}
