/*
 * Declares plain data types for the login SDK. These are a sequential ANSI struct carrying login
 * parameters, plus enums for SDK result codes, auto-login kinds, callback kinds and callback
 * results.
 */
using System;
using System.Runtime.InteropServices;

namespace LsfSDK
{
    namespace SDKCore
    {
        /* LSF登录策略 */
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct LOGIN_PARAM
        {
            public uint Count;        //参数数量
            public uint valueSize;    //每个参数最大长度
            public uint CurPos;       //当前值指针位置
            /// <summary>
            /// With the struct's ANSI CharSet this field is marshalled as a char pointer placed
            /// after the three uint counters.
            /// </summary>
            public String Param;      //登录参数
        };

        /* LSF SDK接口返回值 */
        public enum LSF_RESULT
        {
            LSF_SUCCESS = 0,			//执行成功
            LSF_FAILED = -1			//执行失败
        };

        /* 自动登录策略 */
        public enum AUTOLOGIN_TYPE
        {
            AUTOLOGIN_NULL = 0,           //无自动登录策略
            AUTOLOGIN_QQ = 1, 			//QQ
            AUTOLOGIN_QZONE = 2,			//QZONE
            AUTOLOGIN_SINAWEIBO = 3,		//新浪-微博  
            AUTOLOGIN_QQWEIBO = 4,		//腾讯-微博
            AUTOLOGIN_RENREN = 5,			//人人
            AUTOLOGIN_DOUBAN = 6,			//豆瓣
            AUTOLOGIN_BAIDU = 7			//百度
        };

        /* 回调类型 */
        public enum CALLBACK_TYPE
        {
            CALLBACK_LOGIN = 1,
            /// <summary>
            /// Implicitly 2, following CALLBACK_LOGIN = 1.
            /// </summary>
            CALLBACK_LOGOUT,
        };

        /* 回调返回结果 */
        public enum CALLBACK_RESULT
        {
            CALLBACK_RESULT_SUCCESS = 0,      //执行成功
            /// <summary>
            /// Implicit values follow SUCCESS = 0: FAILED 1, CANCEL 2, COUNTDOWN_ACTION 3.
            /// </summary>
            CALLBACK_RESULT_FAILED,		//执行失败
            CALLBACK_RESULT_CANCEL,		//用户取消
            CALLBACK_RESULT_COUNTDOWN_ACTION,  //倒计时结束
        };

    }//namespace SDKCore
}
