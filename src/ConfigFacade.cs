using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace SpeedBall
{
    /// <summary>
    /// The program's settings: the timing constants, and the values of the SpeedBall
    /// configuration (the suite's configuration service, else the embedded config.js).
    /// </summary>
    public class ConfigFacade
    {
        /// <summary>Milliseconds a ball that was pulled off its edge waits before docking again.</summary>
        public const int BALL_LEAVE_TIE_SIDE_TIME = 2000;
        /// <summary>Milliseconds a first-run tip beside the docked ball stays up.</summary>
        public const int BALL_NET_TIE_SIDE_TIME = 4000;
        /// <summary>Milliseconds of hover over the ball before the search view opens.</summary>
        public const int BALL_HOVER_SEARCHVIEW = 500;
        /// <summary>Milliseconds after the pointer leaves before the search view hides.</summary>
        public const int BALL_LEAVE_TEXTVIEW_HIDE_TIME = 2000;
        /// <summary>Minutes a reminder stays up; the office watcher sleeps as long.</summary>
        public const int MSG_DISPLAY_TIMEOUT = 1;
        /// <summary>Days of "don't remind me".</summary>
        public const int MSG_NO_DISTURB_DAY = 1;
        /// <summary>Milliseconds a hidden search view keeps its text and results.</summary>
        public const int SEARCH_RESERVE_TIME = 60000;

        private static ConfigFacade _instance;

        private JObject config = new JObject();

        /// <summary>Seconds the deep-clean tip stays up.</summary>
        public int display_time = 10;

        /// <summary>Memory use, in percent, at or above which the deep-clean tip shows.</summary>
        public int display_percent = 80;

        public static ConfigFacade GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ConfigFacade();
            }
            return _instance;
        }

        /// <summary>
        /// The SpeedBall configuration document. When the configuration service returns
        /// nothing, the embedded "SpeedBall.config.js" resource is used; if that is also
        /// missing, the result is empty.
        /// </summary>
        internal static string ReadConfig()
        {
            string json = CommonHelper.GetConfig("SpeedBall");
            if (String.IsNullOrEmpty(json))
            {   //无法获取配置
                //读取本地资源
                var assm = Assembly.GetExecutingAssembly();
                LogHelper.WriteLog("no cfg.dll config ,then read assm");
                Stream resStream = assm.GetManifestResourceStream("SpeedBall.config.js");
                if (resStream != null)
                {
                    StreamReader sr = new StreamReader(resStream);
                    json = sr.ReadToEnd();
                    sr.Close();
                }
            }
            return json;
        }

        /// <summary>
        /// Loads the configuration; the tip's time and threshold come from it, then from the
        /// suite's GetSpeedBallAPI, which leaves a value it does not set unchanged.
        /// </summary>
        public void Initialize()
        {
            try
            {
                config = JObject.Parse(ReadConfig());
                display_time = (int?)config["display_time"] ?? display_time;
                display_percent = (int?)config["display_percent"] ?? display_percent;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ConfigFacade json err:" + ex.Message);
            }
            try
            {
                int day_showtimes = 0;
                int interval_time = 0;
                APIWraper.GetSpeedBallAPI(ref day_showtimes, ref interval_time, ref display_time, ref display_percent);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GetSpeedBallAPI err:" + ex.Message);
            }
        }

        /// <summary>The suggestion URL; "$1" stands for the typed text.</summary>
        public string BaiduSuggestionUrl
        {
            get { return (string)config["url_baidu_suggestion"]; }
        }

        /// <summary>The search URL a suggestion opens, with the encoded suggestion appended.</summary>
        public string BaiduOpenResultUrl
        {
            get { return (string)config["url_baidu_open"]; }
        }

        public string GetHomeUrl()
        {
            return (string)config["url_home"];
        }

        public string GetWeatherUrl()
        {
            return (string)config["url_weather"];
        }

        public List<UrlModel> GetSuggectionUrlList()
        {
            return config["url_suggestion"]?.ToObject<List<UrlModel>>();
        }

        public UrlModel GetSuggestionPostUrl()
        {
            return config["url_suggestion_post"]?.ToObject<UrlModel>();
        }

        /// <summary>The search URLs that Enter opens, each with the keyword appended.</summary>
        public List<UrlModel> GetUnionSearchUrlList()
        {
            return config["url_union_search"]?.ToObject<List<UrlModel>>() ?? new List<UrlModel>();
        }

        public List<ItemInfo> GetMenuBigItem()
        {
            return config["menu_big"]?.ToObject<List<ItemInfo>>();
        }

        public List<ItemInfo> GetMenuSmallItem()
        {
            return config["menu_small"]?.ToObject<List<ItemInfo>>();
        }
    }
}
