using System;

namespace SpeedBall
{
    /// <summary>
    /// 浏览器网站
    /// </summary>
    public class UrlModel
    {
        /// <summary>
        /// 网址
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// get/post 请求参数
        /// </summary>
        public string Parameter { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public string Ico { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 网页标题（前缀），空则不显示
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 头部
        /// </summary>
        public System.Collections.Specialized.NameValueCollection Headext { get; set; }

        /// <summary>
        /// 如果是get则为true  post则为false
        /// </summary>
        public bool IsGetMethod { get; set; } = true;

        /// <summary>
        /// 用于标识点击的是搜索结果的第几项
        /// </summary>
        public int Tag { get; set; }

        /// <summary>
        /// 用于标识点击的是搜索历史的第几项
        /// </summary>
        public int Index { get; set; }
    }
}
