/*
 * Binds the login SDK exported by LsfSdk.dll with the cdecl convention and wraps the calls that
 * need marshalling. Exports come in two parallel families, per realm and by group, covering init,
 * login status, login, login by ST, logout and reading the ST, user name and user id. The
 * LoginOptions overloads of Login and LoginByGroup copy managed options into a LoginOptions_SDK
 * block in unmanaged memory, call the private export, then release the block and its strings. The
 * string getters convert returned char pointers with PtrToStringAnsi.
 */
using System;
using System.Runtime.InteropServices;

namespace LsfSDK
{
    public sealed class LsfNativeMethod
    {
        //0: 未登录
        //1: 已登录
       public static readonly   int LSF_OFFLINE = 0;
       public static readonly   int LSF_ONLINE = 1;
       /// <summary>
       /// No CharSet is given, so string arguments are marshalled as ANSI. The optional parameters
       /// let callers pass only the realm. Any listener delegate passed here must stay referenced
       /// while the DLL can still call it.
       /// </summary>
       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int Init(string realm = "", LOGIN_CALLBACK login_listener = null, LOGOUT_CALLBACK logout_listener = null);

       //0 未登录
       //1 已经登录
       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int GetLoginStatus(string realm);

       /// <summary>
       /// Kept private; the public overloads below pass either IntPtr.Zero or a filled options
       /// block as loginOptions.
       /// </summary>
       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private  static extern int Login(string realm, System.IntPtr parentWindow, LOGIN_CALLBACK callback, System.IntPtr loginOptions);

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int Logout(string realm, LOGOUT_CALLBACK listener);

       /// <summary>
       /// Returns a raw char pointer that GetST converts. EntryPoint lets the managed name differ
       /// in case from the export.
       /// </summary>
       [DllImport("../LsfSdk.dll", EntryPoint = "GetST", CallingConvention = CallingConvention.Cdecl)]
       public  static extern IntPtr getST(string realm);

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       private static extern IntPtr GetLsfUserName(string realm);

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       private static extern IntPtr GetLsfUserId(string realm);

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int LoginBySt(string realm, string st, string loginToken, LOGIN_CALLBACK callback);

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int OpenUserCenter();

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int IsExistLoginUser(string processName = "");

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int CheckAccount(string realm, string password, string account, string st);

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int Close();

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern IntPtr GetLsfLastError();

       //0 未登录
       //1 已经登录
       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int GetLoginStatusByGroup(string realm);

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       private static extern int LoginByGroup(string realm, System.IntPtr parentWindow, LOGIN_CALLBACK listener, System.IntPtr loginOptions);

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int LoginByStAndGroup(string realm, string st, string loginToken, LOGIN_CALLBACK listener);

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int LogoutByGroup(string realm, LOGOUT_CALLBACK listener);
                
       [DllImport("../LsfSdk.dll", EntryPoint = "GetSTByGroup", CallingConvention = CallingConvention.Cdecl)]
       private static extern IntPtr getSTByGroup(string realm, string groupName);

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern IntPtr GetLsfUserNameByGroup(string realm);

       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern IntPtr GetLsfUserIdByGroup(string realm);
                
       [DllImport("../LsfSdk.dll", CallingConvention = CallingConvention.Cdecl)]
       public static extern int ReLogin(string realm, string st, string loginToken, LOGIN_CALLBACK listener);

       /// <summary>
       /// Passes IntPtr.Zero as the options pointer, so no options record is sent.
       /// </summary>
       public static int Login(string realm, System.IntPtr parentWindow, LOGIN_CALLBACK callback)
       {
           return Login(realm, parentWindow, callback, System.IntPtr.Zero);
       }

       /// <summary>
       /// loginOptions must be non-null because its properties are read first. The nine string
       /// fields become BSTRs, while Portal, countdown, countdown_default_action, lang, version and
       /// the three preserve pointers are copied by value.
       /// </summary>
       public static int Login(string realm, System.IntPtr parentWindow, LOGIN_CALLBACK callback , LoginOptions loginOptions)
       { 
            LoginOptions_SDK temp = new LoginOptions_SDK();

            temp.Portal = loginOptions.Portal;
            temp.CustomPhotoFullPath = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.CustomPhotoFullPath);
            temp.LoginTxt = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.LoginTxt);
            temp.RealmImg = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.RealmImg);
            temp.MainColor = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.MainColor);
            temp.Hideqq = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.Hideqq);
            temp.Hidesina = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.Hidesina);
            temp.UserType = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.UserType);
            temp.UAgreementTxt = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.UAgreementTxt);
            temp.UAgreementUrl = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.UAgreementUrl);
            temp.countdown = loginOptions.countdown;
            temp.countdown_default_action = loginOptions.countdown_default_action;
            temp.lang = loginOptions.lang;
            temp.version = loginOptions.version;
            temp.preserve1 = loginOptions.preserve1;
            temp.preserve2 = loginOptions.preserve2;
            temp.preserve3 = loginOptions.preserve3;

            // The block is sized with Marshal.SizeOf of the sequential struct so its layout
            // matches what the export reads. Only its address is passed, and it is freed right
            // after the call returns, so the DLL must not keep it.
            System.IntPtr memptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(LoginOptions_SDK)));
            System.Runtime.InteropServices.Marshal.StructureToPtr(temp, memptr, true);
            int ret = Login(realm, parentWindow, callback, memptr);

            // The struct block and the BSTRs it points to are released here.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(memptr);
            foreach (System.IntPtr bstr in new[] { temp.CustomPhotoFullPath, temp.LoginTxt, temp.RealmImg, temp.MainColor, temp.Hideqq, temp.Hidesina, temp.UserType, temp.UAgreementTxt, temp.UAgreementUrl })
                System.Runtime.InteropServices.Marshal.FreeBSTR(bstr);
            return ret;
       }

       #region  Support
       /// <summary>
       /// PtrToStringAnsi gives null when the export returns a zero pointer. Nothing here frees the
       /// memory the export returned.
       /// </summary>
       public static string GetST(string realm)
       {
           return Marshal.PtrToStringAnsi(getST(realm));
       }

       public static string GetUserName(string realm)
       {
           return Marshal.PtrToStringAnsi(GetLsfUserName(realm));
       }

       public static string GetUserId(string realm)
       {
           return Marshal.PtrToStringAnsi(GetLsfUserId(realm));
       }

       public static string GetLastError()
       {
           return Marshal.PtrToStringAnsi(GetLsfLastError());
       }

       /// <summary>
       /// Group counterpart of the options-free Login.
       /// </summary>
       public static int LoginByGroup(string realm, System.IntPtr parentWindow, LOGIN_CALLBACK callback)
       {
           return LoginByGroup(realm, parentWindow, callback, System.IntPtr.Zero);
       }

       /// <summary>
       /// Same copy-call-free sequence as the LoginOptions overload of Login, routed to the group
       /// export.
       /// </summary>
       public static int LoginByGroup(string realm, System.IntPtr parentWindow, LOGIN_CALLBACK callback , LoginOptions loginOptions)
       { 
            LoginOptions_SDK temp = new LoginOptions_SDK();

            temp.Portal = loginOptions.Portal;
            temp.CustomPhotoFullPath = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.CustomPhotoFullPath);
            temp.LoginTxt = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.LoginTxt);
            temp.RealmImg = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.RealmImg);
            temp.MainColor = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.MainColor);
            temp.Hideqq = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.Hideqq);
            temp.Hidesina = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.Hidesina);
            temp.UserType = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.UserType);
            temp.UAgreementTxt = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.UAgreementTxt);
            temp.UAgreementUrl = System.Runtime.InteropServices.Marshal.StringToBSTR(loginOptions.UAgreementUrl);
            temp.countdown = loginOptions.countdown;
            temp.countdown_default_action = loginOptions.countdown_default_action;
            temp.lang = loginOptions.lang;
            temp.version = loginOptions.version;
            temp.preserve1 = loginOptions.preserve1;
            temp.preserve2 = loginOptions.preserve2;
            temp.preserve3 = loginOptions.preserve3;

            System.IntPtr memptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(LoginOptions_SDK)));
            System.Runtime.InteropServices.Marshal.StructureToPtr(temp, memptr, true);
            int ret = LoginByGroup(realm, parentWindow, callback, memptr);

            System.Runtime.InteropServices.Marshal.FreeHGlobal(memptr);
            foreach (System.IntPtr bstr in new[] { temp.CustomPhotoFullPath, temp.LoginTxt, temp.RealmImg, temp.MainColor, temp.Hideqq, temp.Hidesina, temp.UserType, temp.UAgreementTxt, temp.UAgreementUrl })
                System.Runtime.InteropServices.Marshal.FreeBSTR(bstr);
            return ret;
       }

       /// <summary>
       /// The only group accessor that takes a group name; the group user-name and user-id getters
       /// take just the realm.
       /// </summary>
       public static string GetSTByGroup(string realm, string groupName)
       {
           return Marshal.PtrToStringAnsi(getSTByGroup(realm, groupName));
       }
       public static string GetUserNameByGroup(string realm)
       {
           return Marshal.PtrToStringAnsi(GetLsfUserNameByGroup(realm));
       }

       public static string GetUserIdByGroup(string realm)
       {
           return Marshal.PtrToStringAnsi(GetLsfUserIdByGroup(realm));
       }
       #endregion
    }
}
