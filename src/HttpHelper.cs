using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Threading;

namespace SpeedBall
{
    /// <summary>
    /// Plain HTTP requests. Bodies are decoded with the charset the response names, else UTF-8;
    /// posts are sent as UTF-8 form data.
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>The body of a GET with the extra headers given; empty on any failure.</summary>
        public static string SyncGetData(string url, NameValueCollection headers)
        {
            try
            {
                return GetData(url, headers);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SyncGetData " + url + " " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>The body of a form POST of content; empty on any failure.</summary>
        public static string SyncPostData(string url, string content)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
                byte[] data = Encoding.UTF8.GetBytes(content);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                return ReadResponse(request);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SyncPostData " + url + " " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// GETs url on a pool thread and calls back on the calling thread's dispatcher with
        /// (true, body), or (false, the error text).
        /// </summary>
        public static void AsyncUrlData(string url, Action<bool, string> callback)
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            ThreadPool.QueueUserWorkItem(state =>
            {
                bool ok = true;
                string content;
                try
                {
                    content = GetData(url, null);
                }
                catch (Exception ex)
                {
                    ok = false;
                    content = ex.Message;
                }
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => callback(ok, content)));
            });
        }

        private static string GetData(string url, NameValueCollection headers)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            if (headers != null)
            {
                request.Headers.Add(headers);
            }
            return ReadResponse(request);
        }

        private static string ReadResponse(HttpWebRequest request)
        {
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                string type = response.ContentType ?? string.Empty;
                int at = type.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
                Encoding coding = at < 0 ? Encoding.UTF8 : Encoding.GetEncoding(type.Substring(at + 8).Trim('"', ' ', ';'));
                using (var reader = new StreamReader(response.GetResponseStream(), coding))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
