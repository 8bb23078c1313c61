/*
 * Supplies hot words from a JSON web endpoint, with a file cache under the user's local app data
 * folder as the fallback. The single instance is built on the first GetInstance call. It fetches
 * once, saves any non-empty result to the file, falls back to the file if the fetch gave nothing,
 * and starts a timer only if UseHotWord was true at that moment. Each timer tick refreshes the
 * list, preferring the web over the file and otherwise clearing it. GetAHotWord hands out the
 * words in rotation.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Threading;

namespace SpeedBall
{
    internal class HotWords
    {
        private string _appdata_path;

        private const string URL_HotWord = "http://dsp.hotword.example/ad/bid?positionId=50239&clientType=api";
        public const string hotWordFileName = "hotWord.data";
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so the
        /// web request made in each refresh blocks that thread until it completes.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        private static HotWords _instance;
        private List<string> HotWordsList { get; set; }
        private bool errorWeb = false;
        /// <summary>
        /// Read once in Initialize. Later changes to AppContext.UseHotWord neither start the timer
        /// nor re-enable GetAHotWord.
        /// </summary>
        private bool usingHotWord = false;

        private HotWords()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            this.usingHotWord = AppContext.GetInstance().UseHotWord;

            this.HotWordsList = GetHotWordsFromWeb();
            // SaveHotwordDatToFile ignores a null or empty list, so a failed fetch leaves the
            // existing file untouched. That file is then read by UpdateHotWordList, which first
            // tries the web once more.
            this.SaveHotwordDatToFile(this.HotWordsList);
            // A failed fetch or an empty list falls back to the words saved in the file.
            if (this.HotWordsList == null || this.HotWordsList.Count == 0)
            {
                this.errorWeb = true;
                this.UpdateHotWordList();
            }
            int hotWordTimeInterval = EvritraBusiness.GetHotWordTimeInterval();
            // The configured value is a whole number of hours; for example, 6 gives a tick every
            // six hours.
            this.timer.Interval = TimeSpan.FromHours(hotWordTimeInterval);
            LogHelper.Info(string.Format("HotWord 更新周期{0}小时", hotWordTimeInterval));
            this.timer.Tick += this.Timer_Tick;
            if (this.usingHotWord)
            {
                this.timer.Start();
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            this.UpdateHotWordList();
            LogHelper.Info("UpdateHotWordList tick tick tick ");
        }

        private List<string> GetHotwordFromFile()
        {
            return this.LoadHotwordDataFromFile();
        }

        public static HotWords GetInstance()
        {
            if (_instance == null)
            {
                _instance = new HotWords();
            }
            return _instance;
        }

        /// <summary>
        /// Expects a JSON object whose "data" array holds objects with a "word" field. For example,
        /// {"data":[{"word":"a"},{"word":"b"}]} gives ["a","b"]. A missing "data" array returns
        /// null, and an empty one returns an empty list. Network failures, bad JSON or an entry
        /// without "word" are caught, logged, and turned into null.
        /// </summary>
        public static List<string> GetHotWordsFromWeb()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(new Uri(URL_HotWord));
                string body;
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    body = reader.ReadToEnd();
                }
                var jsoninfo = JObject.Parse(body);
                if (jsoninfo == null)
                {
                    return null;
                }

                var data = jsoninfo["data"] as JArray;
                if (data == null)
                {
                    return null;
                }
                var webword = new List<string>();
                for (var i = 0; i < data.Count; i++)
                {
                    webword.Add(data[i]["word"].ToString());
                }

                return webword;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("parse HotWord Json Error maybe json issue maybe web issue:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Overwrites the file with {"time":..., "data":[...]}, where the words are stored as plain
        /// strings. File.WriteAllText does not create missing folders, so the profiles directory
        /// must already exist.
        /// </summary>
        public void SaveHotwordDatToFile(List<string> hotWordData)
        {
            if (hotWordData == null || hotWordData.Count == 0)
            {
                return;
            }
            string hotwordfilename = this.getHotWordFile();
            LogHelper.Info("Save Hotword Data to " + hotwordfilename);
            JObject jobject = new JObject();
            jobject.Add("time", DateTime.Now.ToString("HH:mm:ssss"));
            jobject.Add("data", new JArray(hotWordData.ToArray()));
            File.WriteAllText(hotwordfilename, jobject.ToString());
            return;
        }

        /// <summary>
        /// Reads only the "data" array and ignores "time". It returns null for a missing file or
        /// for a missing or empty array. A JSON parse failure throws to the caller, and
        /// UpdateHotWordList catches it.
        /// </summary>
        public List<string> LoadHotwordDataFromFile()
        {
            string hotfile = this.getHotWordFile();
            LogHelper.Info("Load Hotword Data from " + hotfile);
            if (!File.Exists(hotfile))
            {
                return null;
            }
            StreamReader sr = new StreamReader(hotfile);
            string text = sr.ReadToEnd();
            sr.Close();
            JObject jobject = JObject.Parse(text);
            if (jobject == null)
            {
                return null;
            }
            JArray data = jobject["data"] as JArray;
            if (data == null || data.Count == 0)
            {
                return null;
            }
            List<string> list = new List<string>();
            for (int index = 0; index < data.Count; index++)
            {
                list.Add(data[index].ToString());
            }
            return list;
        }

        private string getHotWordFile()
        {
            return getLocalPath() + hotWordFileName;
        }

        /// <summary>
        /// Cached after the first call. The path ends with a backslash so getHotWordFile can append
        /// the file name directly.
        /// </summary>
        private string getLocalPath()
        {
            if (string.IsNullOrEmpty(this._appdata_path))
            {
                this._appdata_path = Environment.GetEnvironmentVariable("LocalAppData");
                this._appdata_path += @"\evritra\devicecenter\profiles\";

            }
            return this._appdata_path;
        }

        private void UpdateHotWordList()
        {
            // Chooses a source in this order: a non-empty web list, which is also saved to the
            // file; otherwise a non-empty file list; otherwise null. After either successful
            // choice the index is reset to 0, so the rotation restarts and cannot point past the
            // end of a shorter new list. Any exception also leaves the list null, which makes
            // GetAHotWord return an empty string.
            bool updateFromWeb = true;
            bool updateFromLocal = true;
            try
            {
                List<string> hlist = GetHotWordsFromWeb();
                if (hlist == null)
                {
                    LogHelper.WriteLog("wordList 为 null");
                }
                else if (hlist.Count == 0)
                {
                    LogHelper.WriteLog("wordList 为 0");
                }
                else
                {
                    LogHelper.WriteLog(string.Format("wordList 为 {0}", hlist.Count));
                }
                if (hlist == null || hlist.Count == 0 )
                {
                    updateFromWeb = false;
                    LogHelper.WriteLog("updateFromWeb = false;");

                }
                List<string> hlocal = GetHotwordFromFile();
                if (hlocal == null || hlocal.Count == 0)
                {
                    updateFromLocal = false;
                    LogHelper.WriteLog("updateFromLocal = false;");
                    
                }
                if (updateFromWeb == true)
                {
                    LogHelper.Info("更新 hotwordlist From web");
                    if (this.HotWordsList != null)
                    {
                        this.HotWordsList.Clear();
                    }
                    this.HotWordsList = hlist;
                    this.SaveHotwordDatToFile(this.HotWordsList);
                    this.wordIndes = 0;
                }
                else if (updateFromLocal == true)
                {
                    LogHelper.Info("更新 hotwordlist From local");
                    this.HotWordsList =hlocal;
                    this.wordIndes = 0;
                }
                else
                {
                    LogHelper.Info("为获取到 hotwordlist 显示主人....");
                    HotWordsList = null;
                }

            }
            catch (Exception Ex)
            {
                LogHelper.Error(Ex);
                HotWordsList = null;
            }
        }


        private int wordIndes = 0;

        /// <summary>
        /// Returns words in turn and wraps back to the start; for example, [a,b,c] yields a, b, c,
        /// a, and so on. It returns an empty string when hot words were disabled at creation or
        /// when no list is loaded.
        /// </summary>
        public string GetAHotWord()
        {
            
            if (!usingHotWord)
            {
                return "";
            }
            if (HotWordsList == null || HotWordsList.Count < 1)
            {
                return "";
            }

            string word = HotWordsList[wordIndes];
            wordIndes ++;
            if (wordIndes >= this.HotWordsList.Count)
            {
                wordIndes = 0;
            }
            return word;
        }
    }
}
