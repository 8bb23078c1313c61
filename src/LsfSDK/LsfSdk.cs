using System;
using System.Runtime.InteropServices;

namespace LsfSDK
{
    /// <summary>
    /// Blittable mirror of LoginOptions passed to native login calls; string fields hold BSTR
    /// pointers, and field order and sizes define the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct LoginOptions_SDK
    {
        public Int32 Portal;
        /// <summary>
        /// Pointer fields change size between 32-bit and 64-bit processes, so the struct size
        /// depends on the process bitness.
        /// </summary>
        public System.IntPtr CustomPhotoFullPath;
        public System.IntPtr LoginTxt;
        public System.IntPtr RealmImg;
        public System.IntPtr MainColor;
        public System.IntPtr Hideqq;
        public System.IntPtr Hidesina;
        public System.IntPtr UserType;
        public System.IntPtr UAgreementTxt;
        public System.IntPtr UAgreementUrl;
        public Int32 countdown;
        public Int32 countdown_default_action;
        public Int32 lang;
        public Int32 version;
        public System.IntPtr preserve1;
        public System.IntPtr preserve2;
        public System.IntPtr preserve3;
    }

    /// <summary>
    /// Managed options copied field by field into LoginOptions_SDK by LsfNativeMethod; a new field
    /// here must be added in both places.
    /// </summary>
    public class LoginOptions
    {
        /// <summary>
        /// 登录页面类型: qq = 1, 新浪微博 = 2, 腾讯微博 = 4,手机登录 = 8,免费注册 = 16, 支付宝扫码登录 = 32, 登录界面禁止显示第三方账号登录图标 = 64
        /// </summary>
        public Int32 Portal { get; set; }
        /// <summary>
        /// 用户头像完整路径
        /// </summary>
        public string CustomPhotoFullPath { get; set; }
        /// <summary>
        /// 自定义文字提示
        /// </summary>
        public string LoginTxt { get; set; }

        /// <summary>
        /// 自定义领域图标
        /// </summary>
        public string RealmImg { get; set; }

        /// <summary>
        /// 主题颜色: 只有为绿色时, EvritraId 文字才为白色; 默认值为 #FFFFFF - 白色
        /// </summary>
        public string MainColor { get; set; }

        /// <summary>
        /// 是否禁止qq登录:和上面的Portal=64 效果一样
        /// </summary>
        public string Hideqq { get; set; }

        /// <summary>
        /// 是否禁止新浪微博登录
        /// </summary>
        public string Hidesina { get; set; }

        /// <summary>
        /// 	输入用户名和密码的账号类型: userTypeRightPassword = 0, userTypeShowPassword = 1, userTypeHidePassword = 2, 手机号登录 = 3
        /// </summary>
        public string UserType { get; set; }

        /// <summary>
        /// 用户协议内容
        /// </summary>
        public string UAgreementTxt { get; set; }

        /// <summary>
        /// 用户协议链接
        /// </summary>
        public string UAgreementUrl { get; set; }

        /// <summary>
        /// 倒计时时间
        /// </summary>
        public Int32 countdown { get; set; }

        /// <summary>
        /// 倒计时默认操作
        /// </summary>
        public Int32 countdown_default_action { get; set; }

        /// <summary>
        /// 语言: chinese = 0, english = 1
        /// </summary>
        public Int32 lang { get; set; }

        /// <summary>
        /// Passed through unchanged to the native struct.
        /// </summary>
        public Int32 version { get; set; }

        /// <summary>
        /// The three reserved pointers are copied as raw pointers with no marshalling.
        /// </summary>
        public System.IntPtr preserve1 { get; set; }

        public System.IntPtr preserve2 { get; set; }

        public System.IntPtr preserve3 { get; set; }
    }
}
