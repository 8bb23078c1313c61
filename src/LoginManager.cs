using System;
using LsfSDK;

namespace SpeedBall
{
    /// <summary>
    /// The user's sign-in, over the single sign-on SDK (LsfSdk.dll). Every query answers as
    /// "not signed in" when the SDK cannot be reached.
    /// </summary>
    public class LoginManager
    {
        private const string REALM = "SpeedBall";

        private static LoginManager _instance;

        // Held here because the SDK keeps calling them after Init returns.
        private LOGIN_CALLBACK onLogin;
        private LOGOUT_CALLBACK onLogout;

        public static LoginManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new LoginManager();
            }
            return _instance;
        }

        public void Initialize()
        {
            onLogin = result => LogHelper.WriteLog("login result " + result);
            onLogout = result => LogHelper.WriteLog("logout result " + result);
            try
            {
                LsfNativeMethod.Init(REALM, onLogin, onLogout);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("LoginManager.Initialize " + ex.Message);
            }
        }

        public bool IsLogined
        {
            get { return Query(() => LsfNativeMethod.GetLoginStatus(REALM) == LsfNativeMethod.LSF_ONLINE, false); }
        }

        public string GetST()
        {
            return Query(() => LsfNativeMethod.GetST(REALM), string.Empty);
        }

        public string GetUserId()
        {
            return Query(() => LsfNativeMethod.GetUserId(REALM), string.Empty);
        }

        public string GetUserName()
        {
            return Query(() => LsfNativeMethod.GetUserName(REALM), string.Empty);
        }

        /// <summary>The user name with all but its first and last characters masked.</summary>
        public string GetDesensitiveUserName()
        {
            string name = GetUserName();
            if (string.IsNullOrEmpty(name) || name.Length < 3)
            {
                return name;
            }
            return name[0] + new string('*', name.Length - 2) + name[name.Length - 1];
        }

        /// <summary>The SDK gives no avatar, so there is no icon path.</summary>
        public string GetIconPath()
        {
            return string.Empty;
        }

        private static T Query<T>(Func<T> call, T offline)
        {
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("LoginManager " + ex.Message);
                return offline;
            }
        }
    }
}
