// Stand-in for the maker's analytics library Evritra.BigData: it keeps each event in memory
// (BigDataMethod.Events) and sends nothing.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Evritra.BigData
{
    /// <summary>The named analytics events the program reports.</summary>
    public enum BigDataEvritraWelcomePageEvent
    {
        关闭快速搜索, 关闭悬浮球置顶, 关闭极速模式, 关闭自动贴边, 内存占比Hover, 加速, 右键菜单展示, 在搜索框内输入,
        垃圾清理, 开启快速搜索, 开启悬浮球置顶, 开启极速模式, 开启自动贴边, 快捷标签, 想秀内容展示, 打开百度搜索,
        搜索框回车, 搜索框展示, 搜索框开关, 搜索结果点击, 本次退出, 机型支持游戏设置, 消息提醒展示, 消息提醒自动消失,
        深度加速, 深度加速tips点击深度加速, 深度加速弹窗button, 深度加速弹窗关闭, 添加_关闭, 添加_取消, 添加_确定,
        添加到收藏, 添加网址, 添加软件, 游戏中心, 游戏中心_Hover, 游戏设置, 游戏设置Hover, 点击不再提醒, 点击关闭,
        点击应用标题行, 点击底部收起, 点击想秀内容, 点击搜索框下拉, 点击文档标题行, 点击日历Icon, 点击立即查找,
        点击网址推荐标题行, 皮肤中心, 联想视频, 联想视频_Hover, 语音设置, 语音设置_Hover
    }

    public static class BigDataMethod
    {
        /// <summary>Every event recorded, as "kind id key=value ...".</summary>
        public static readonly List<string> Events = new List<string>();

        public static void Init()
        {
            Record("init", "");
        }

        public static void clickEvent(string id, string k1 = null, string v1 = null, string k2 = null, string v2 = null, string k3 = null, string v3 = null)
        {
            Record("click", id, k1, v1, k2, v2, k3, v3);
        }

        public static void clickEvent(BigDataEvritraWelcomePageEvent id, string k1 = null, string v1 = null, string k2 = null, string v2 = null, string k3 = null, string v3 = null)
        {
            Record("click", id.ToString(), k1, v1, k2, v2, k3, v3);
        }

        public static void showEvent(string id, string k1 = null, string v1 = null, string k2 = null, string v2 = null, string k3 = null, string v3 = null)
        {
            Record("show", id, k1, v1, k2, v2, k3, v3);
        }

        public static void reportEvent(string id, string k1 = null, string v1 = null, string k2 = null, string v2 = null, string k3 = null, string v3 = null)
        {
            Record("report", id, k1, v1, k2, v2, k3, v3);
        }

        public static void reportEvent(BigDataEvritraWelcomePageEvent id, string k1 = null, string v1 = null, string k2 = null, string v2 = null, string k3 = null, string v3 = null)
        {
            Record("report", id.ToString(), k1, v1, k2, v2, k3, v3);
        }

        public static void hoverEvent(BigDataEvritraWelcomePageEvent id, string k1 = null, string v1 = null, string k2 = null, string v2 = null, string k3 = null, string v3 = null)
        {
            Record("hover", id.ToString(), k1, v1, k2, v2, k3, v3);
        }

        public static void businessEvent(BigDataEvritraWelcomePageEvent id, string k1 = null, string v1 = null, string k2 = null, string v2 = null, string k3 = null, string v3 = null)
        {
            Record("business", id.ToString(), k1, v1, k2, v2, k3, v3);
        }

        public static void big_data_report(string content)
        {
            Record("report", content);
        }

        public static void big_data_report_OneWord(string content)
        {
            Record("oneword", content);
        }

        public static void Commit_CmsExposureData(string data)
        {
            Record("cms", data);
        }

        public static void Report_MemoryRate(int rate)
        {
            Record("memory", rate.ToString());
        }

        public static void SetSoftwareEvent_SkinShow()
        {
            Record("skin", "");
        }

        public static void ClickConfirmButton(BigDataEvritraWelcomePageEvent id, string kind, StringBuilder titles)
        {
            Record("click", id.ToString(), "kind", kind, "titles", titles?.ToString());
        }

        public static void AddSoftware(BigDataEvritraWelcomePageEvent id, StringBuilder titles)
        {
            Record("add", id.ToString(), "titles", titles?.ToString());
        }

        private static void Record(string kind, string id, params string[] pairs)
        {
            var text = new StringBuilder(kind).Append(' ').Append(id);
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                if (pairs[i] != null)
                {
                    text.Append(' ').Append(pairs[i]).Append('=').Append(pairs[i + 1]);
                }
            }
            lock (Events)
            {
                Events.Add(text.ToString());
            }
        }
    }
}
