/*
 * Runs HttpHelper's synchronous get and post and its asynchronous get against a LocalHttpServer on
 * 127.0.0.1. Reply writes each answer, and the handlers echo what the request carried so one
 * assertion checks both directions. The failure test disposes its server before calling, so the
 * port refuses connections.
 */
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace SpeedBall.Tests
{
    public class HttpHelperTests
    {
        /// <summary>
        /// With no charset the body is UTF-8 under a bare application/json type; otherwise it is
        /// encoded in the named charset and that charset is declared in Content-Type.
        /// </summary>
        private static void Reply(HttpListenerContext context, string body, string charset)
        {
            Encoding coding = charset == null ? Encoding.UTF8 : Encoding.GetEncoding(charset);
            context.Response.ContentType = charset == null ? "application/json" : "text/plain; charset=" + charset;
            byte[] data = coding.GetBytes(body);
            context.Response.OutputStream.Write(data, 0, data.Length);
        }

        [Fact]
        public void GetSendsHeadersAndDecodesNamedCharsetElseUtf8()
        {
            using (var server = new LocalHttpServer(c =>
            {
                // Only the /gbk path answers in gb2312, so the two calls show the reply is decoded
                // by its declared charset and falls back to UTF-8 when none is named.
                string charset = c.Request.Url.AbsolutePath == "/gbk" ? "gb2312" : null;
                Reply(c, "天气 " + c.Request.Headers["X-Test"], charset);
            }))
            {
                var headers = new NameValueCollection { { "X-Test", "ok" } };
                Assert.Equal("天气 ok", HttpHelper.SyncGetData(server.Url + "gbk", headers));
                // Null headers are accepted; the missing X-Test header echoes as nothing, leaving
                // the trailing space.
                Assert.Equal("天气 ", HttpHelper.SyncGetData(server.Url + "utf8", null));
            }
        }

        [Fact]
        public void PostSendsUtf8FormBody()
        {
            using (var server = new LocalHttpServer(c =>
            {
                // The body is read as UTF-8, so the echoed text matches only if the post sent
                // UTF-8.
                string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
                Reply(c, c.Request.HttpMethod + " " + c.Request.ContentType + " " + body, null);
            }))
            {
                string echo = HttpHelper.SyncPostData(server.Url, "data=联想;");
                Assert.StartsWith("POST application/x-www-form-urlencoded", echo);
                // The form body arrives unescaped, exactly as it was passed.
                Assert.EndsWith(" data=联想;", echo);
            }
        }

        [Fact]
        public void FailuresGiveEmptyOrErrorText()
        {
            string url;
            // Disposing at once leaves a port nothing listens on.
            using (var server = new LocalHttpServer(c => { }))
            {
                url = server.Url;
            }
            // Both synchronous calls give an empty string on failure rather than throwing.
            Assert.Equal(string.Empty, HttpHelper.SyncGetData(url, null));
            Assert.Equal(string.Empty, HttpHelper.SyncPostData(url, "x"));

            bool? state = null;
            string content = null;
            HttpHelper.AsyncUrlData(url, (ok, text) => { state = ok; content = text; });
            // PumpUntil runs the dispatcher until the callback fires; on failure it reports false
            // with non-empty text.
            Assert.True(TestDispatcher.PumpUntil(() => state.HasValue));
            Assert.False(state.Value);
            Assert.False(string.IsNullOrEmpty(content));
        }

        [Fact]
        public void AsyncCallsBackOnCallingThreadWithBody()
        {
            using (var server = new LocalHttpServer(c => Reply(c, "{\"message\":\"success\"}", null)))
            {
                int caller = System.Threading.Thread.CurrentThread.ManagedThreadId;
                int calledOn = 0;
                string content = null;
                HttpHelper.AsyncUrlData(server.Url, (ok, text) =>
                {
                    Assert.True(ok);
                    content = text;
                    calledOn = System.Threading.Thread.CurrentThread.ManagedThreadId;
                });
                Assert.True(TestDispatcher.PumpUntil(() => content != null));
                Assert.Equal("{\"message\":\"success\"}", content);
                // The callback runs on the thread that made the call, not on a worker thread.
                Assert.Equal(caller, calledOn);
            }
        }
    }
}
