/*
 * Reads install information from HKLM and reads and writes per-user settings as values under one
 * HKCU configuration key. RegistryWOW6432 calls the native registry API to read values and
 * enumerate subkeys in a chosen 32- or 64-bit view. Several HKCU getters seed a default when their
 * value is missing, so a first call both writes and returns the default. Per-day settings store
 * the date as an eight-digit yyyyMMdd string and compare it as an integer with today's. Failures
 * are usually caught and either logged through LogHelper or turned into an empty or false result.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace SpeedBall
{
    /// <summary>
    /// Registry access for install information under HKLM and for per-user settings under HKCU
    /// SOFTWARE\Evritra\PcManager\Configs.
    /// </summary>
    public static class ReadRegistry
    {
        #region read from LVCBaseComp32.exe or LVCBaseComp64.exe
        /// <summary>
        /// Returns the HKLM value read through Utility.Get64BitRegistryKey and echoes it to the
        /// console, or returns an empty string if that call throws.
        /// </summary>
        public static string GetEvritraType()
        {
            string strOut = string.Empty;
            try
            {
                string inHive = "HKEY_LOCAL_MACHINE";
                string inKeyName = @"SOFTWARE\Evritra\SmartHome";
                string inPropertyName = "EnableSmarthome";
                strOut = Utility.Get64BitRegistryKey(inHive, inKeyName, inPropertyName);
                Console.WriteLine("The Value is: {0}", strOut);
            }
            catch
            { }

            return strOut;
        }
        /// <summary>
        /// Reads InstallLocation from an uninstall entry under WOW6432Node, the 32-bit view's path;
        /// an exception leaves the result empty.
        /// </summary>
        public static string GetEvritraInstallLocation()
        {
            string strOut = "";
            try
            {
                string inHive = "HKEY_LOCAL_MACHINE";
                string inKeyName = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A9861883-31C5-4324-BD9A-DC9527EEB675}_is1";
                string inPropertyName = "InstallLocation";
                strOut = Utility.Get64BitRegistryKey(inHive, inKeyName, inPropertyName);
            }
            catch { }

            return strOut;
        }

        /// <summary>
        /// Writes topSpeed as topspeedmode only when that value already exists, then returns true
        /// for either value. If the subkey is missing, nothing is written and the result is false.
        /// </summary>
        public static bool SetEvritraTopspeedMode(bool topSpeed)
        {
            string strOut = "";
            using RegistryKey Key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\PcManager\Configs", true);

            try
            {
                if (Key != null)
                {
                    // GetValue returns null when topspeedmode is absent, so ToString throws and
                    // control goes to the catch below. A null Key skips this and leaves strOut
                    // empty.
                    strOut = Key.GetValue("topspeedmode").ToString();
                }
            }
            catch
            {
                // Seeds the value with 1 when it is absent. strOut stays empty, so this call
                // returns false, and topSpeed is not applied until the next call.
                SetConfigsValue("topspeedmode", "1", RegistryValueKind.DWord);
            }
            if (strOut != "")
            {
                if (topSpeed)
                {
                    SetConfigsValue("topspeedmode", "1", RegistryValueKind.DWord);
                    return true;
                }
                else
                {
                    SetConfigsValue("topspeedmode", "0", RegistryValueKind.DWord);
                    return true;
                }
            }
            else
            {
                return false;
            }


        }
        public static bool GetEvritraTopspeedMode()
        {
            bool isMode = false;
            using RegistryKey Key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\PcManager\Configs", true);

            try
            {
                if (Key != null)
                {

                    // A DWord 1 converts to the text "1", so only that value gives true. 0, any
                    // other value or a null Key gives false, and a missing value makes ToString
                    // throw, which the empty catch also turns into false.
                    if (Key.GetValue("topspeedmode").ToString() == "1")
                    {
                        isMode = true;
                    }
                    else
                    {
                        isMode = false;
                    }
                }
                else
                {
                    isMode = false;
                }
            }
            catch
            {
            }

            return isMode;
        }

        /// <summary>
        /// Looks for DisplayVersion first under the native uninstall path and then under
        /// WOW6432Node, so an entry in either registry view counts. True means a non-empty version
        /// was found.
        /// </summary>
        public static bool GetIsLvaInstalled()
        {
            string key = "HKEY_LOCAL_MACHINE";
            string regPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{48965890-800B-4F49-B999-73CB55D82936}";
            string verStr = Utility.Get64BitRegistryKey(key, regPath, "DisplayVersion");
            if (string.IsNullOrEmpty(verStr))
            {
                regPath = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{48965890-800B-4F49-B999-73CB55D82936}";
                verStr = Utility.Get64BitRegistryKey(key, regPath, "DisplayVersion");
            }

            if (string.IsNullOrEmpty(verStr))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion read from LVCBaseComp32.exe or LVCBaseComp64.exe

        #region read and write from PcManager
        /// <summary>
        /// Writes one value under the PcManager Configs key, creating the key if needed, and
        /// closes it again.
        /// </summary>
        private static void SetConfigsValue(string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey configs = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Evritra\PcManager\Configs"))
            {
                // CreateSubKey opens the key if it exists and creates it otherwise, so callers
                // need not check for it. With RegistryValueKind.DWord, SetValue converts a string
                // such as "1" to the integer 1 and throws if the text is not numeric. Errors are
                // not caught here.
                configs.SetValue(name, value, kind);
            }
        }

        public static bool SetFirstShowTips(int value = 0)
        {
            try
            {
                // The value is stored as text, so GetFirstShowTips parses it back with int.Parse.
                // The default 0 is what that getter writes when the value is missing.
                SetConfigsValue("first_showTips", string.Format("{0}", value), RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
            return true;
        }
        public static bool GetFirstShowTips()
        {
            string ret = "";
            using RegistryKey Key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\PcManager\Configs", true);
            try
            {
                if (Key != null)
                {
                    ret = Key.GetValue("first_showTips")?.ToString() ?? "";
                    // A missing or empty value is seeded with 0, and the method falls through to
                    // return false.
                    if (string.IsNullOrEmpty(ret))
                    {
                        if (!SetFirstShowTips())
                            return false;
                    }
                    else
                    {
                        // Only a stored 1 gives true and any other number gives false. Non-numeric
                        // text makes int.Parse throw, which is logged and also returns false.
                        if (int.Parse(ret) == 1)
                            return true;
                        else
                            return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return false;
        }

        public static bool SetTodayShowCount(int value = 0)
        {
            // Stores the current date as eight digits, a semicolon, then the count, so a count of
            // 3 is written after the date as ";3". Registry exceptions are not caught here, so
            // true is returned only after the write succeeds.
            SetConfigsValue("today_showCount", string.Format("{0};{1}", DateTime.Now.ToString("yyyyMMdd"), value), RegistryValueKind.String);
            return true;
        }
        public static int GetTodayShowCount()
        {
            string ret = "";
            using RegistryKey Key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\PcManager\Configs", true);
            int currShowCount = 0;
            try
            {
                if (Key != null)
                {
                    ret = Key.GetValue("today_showCount")?.ToString() ?? "";
                    // A missing value is initialised to today with count 0, and 0 is returned.
                    if (string.IsNullOrEmpty(ret))
                    {
                        SetTodayShowCount();
                    }
                    else
                    {
                        // subStr[0] is the stored date and subStr[1] the count. Text without a
                        // semicolon has no subStr[1], so on a matching date that index throws and
                        // the catch returns 0.
                        string[] subStr = ret.Split(new char[] { ';' });
                        int lastDate = 0;
                        // An eight-digit yyyyMMdd value is at most 99,991,231, well inside int
                        // range, so equal dates compare as equal integers.
                        int currDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
                        if (int.TryParse(subStr[0], out lastDate) && currDate - lastDate == 0)
                        {
                            // A count that is not a number leaves currShowCount at 0.
                            int.TryParse(subStr[1], out currShowCount);
                        }
                        else
                        {
                            // A stored date from another day, or one that is not a number, resets
                            // the value to today with 0, so the count restarts each day.
                            SetTodayShowCount();
                            currShowCount = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return currShowCount;
        }
        public static bool SetOneDayReportDate()
        {
            try
            {
                SetConfigsValue("oneday_report", DateTime.Now.ToString("yyyyMMdd") ?? "", RegistryValueKind.String);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return false;
        }
        /// <summary>
        /// 每天是否只执行一次
        /// </summary>
        /// <returns></returns>
        public static bool IsShouldOnDayReport()
        {
            // Gives true on the first call of each day and false on later calls that day, because
            // a true result records today's date. A null Key also gives true without recording
            // anything, and an exception is logged and gives true.
            string ret = "";
            using RegistryKey Key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\PcManager\Configs", true);
            try
            {
                if (Key != null)
                {
                    ret = Key.GetValue("oneday_report")?.ToString() ?? "";
                    if (string.IsNullOrEmpty(ret))
                    {
                        SetOneDayReportDate();
                        LogHelper.Info("IsShouldOnDayReport registData  is null, should do task");
                    }
                    else
                    {
                        LogHelper.Info("IsShouldOnDayReport registData = " + ret);
                        int noUseDate = 0;
                        int currDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
                        // Equal integers mean the report already ran today. A stored value that is
                        // not a number is treated like an older date and overwritten.
                        if (int.TryParse(ret, out noUseDate) && currDate - noUseDate == 0)
                        {
                            return false;
                        }
                        else
                        {
                            SetOneDayReportDate();//写入当日日期
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return true;
        }

        public static bool IsMemDynamicAdjustmentOpen()
        {

            //HKCU\Software\Evritra\PcManager\Configs MemDynamicAdjustment

            bool isDynamicMemoryOpen = false;
            try
            {
                string registryPath = @"Software\Evritra\PcManager\Configs";
                using (RegistryKey rootKey = Registry.CurrentUser)
                {
                    using (RegistryKey key = rootKey.OpenSubKey(registryPath))
                    {
                        if (key != null)
                        {
                            object value = key.GetValue("MemDynamicAdjustment");
                            // Only a value read back as int, as a DWord is, can count. A string
                            // "1", a QWord 1, a missing value or a missing key gives false.
                            if (value is int)
                            {
                                int intValue = (int)value;
                                isDynamicMemoryOpen = intValue == 1;
                            }
                            else
                            {
                                isDynamicMemoryOpen = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return isDynamicMemoryOpen;
        }
        #endregion read and write from PcManager
    }

    /// <summary>
    /// These are the Windows predefined handle values for the two hives, passed to RegOpenKeyEx as
    /// the parent key.
    /// </summary>
    public static class RegHive
    {
        public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
        public static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
    }

    /// <summary>
    /// Calls the native registry API directly, so a RegSAM value OR-ed into each access mask can
    /// select the 32- or 64-bit registry view.
    /// </summary>
    public static class RegistryWOW6432
    {
        /// <summary>
        /// Windows limits key names to 255 characters; buffers get one more for the terminating
        /// null.
        /// </summary>
        const int MAX_REG_KEYNAME_SIZE = 255;
        [DllImport("Advapi32.dll")]
        static extern uint RegOpenKeyEx(
          UIntPtr hKey,
          string lpSubKey,
          uint ulOptions,
          int samDesired,
          out UIntPtr phkResult);

        [DllImport("Advapi32.dll")]
        static extern uint RegCloseKey(
           UIntPtr hKey);

        [DllImport("advapi32.dll")]
        public static extern int RegQueryValueEx(
    UIntPtr hKey,
    string lpValueName,
    int lpReserved,
    ref uint lpType,
    StringBuilder lpData,
    ref uint lpcbData);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern uint RegEnumValue(
             UIntPtr hKey,
             uint dwIndex,
             StringBuilder lpValueName,
             ref uint lpcValueName,
             IntPtr lpReserved,
             IntPtr lpType,
             IntPtr lpData,
             IntPtr lpcbData);
        [DllImport("advapi32.dll")]
        private static extern int RegEnumKeyEx(
            UIntPtr hkey, uint index,
            StringBuilder lpName, ref uint lpcbName,
            IntPtr reserved, IntPtr lpClass,
            IntPtr lpcbClass, out long lpftLastWriteTime);

        [DllImport("advapi32.dll")]
        public static extern int RegQueryInfoKey(
    UIntPtr hKey,
    [Out]
        StringBuilder lpClass,
    IntPtr lpcchClass,
    IntPtr lpReserved,
    out uint lpcSubkey,
    out uint lpcchMaxSubkeyLen,
    out uint lpcchMaxClassLen,
    out uint lpcValues,
    out uint lpcchMaxValueNameLen,
    out uint lpcbMaxValueLen,
    IntPtr lpSecurityDescriptor,
    IntPtr lpftLastWriteTime);

        public static List<string> EnumSubKeys32(UIntPtr inHive, string inKeyName)
        {
            return EnumSubKeysSam(inHive, inKeyName, RegSAM.WOW64_32Key);
        }
        public static List<string> EnumSubKeys64(UIntPtr inHive, string inKeyName)
        {
            return EnumSubKeysSam(inHive, inKeyName, RegSAM.WOW64_64Key);

        }

        /// <summary>
        /// Opens the key with KEY_READ plus the view flag, asks RegQueryInfoKey for the subkey
        /// count, then reads names by index from 0. It stops at the first index that does not
        /// return ERROR_SUCCESS, so the list may be shorter than the count. The finally closes the
        /// handle whenever one was opened.
        /// </summary>
        public static List<string> EnumSubKeysSam(UIntPtr inHive, string inKeyName, RegSAM sam)
        {
            List<string> keys = new List<string>();
            UIntPtr sh = UIntPtr.Zero;
            try
            {
                RegOpenKeyEx(inHive, inKeyName, 0,
                (int)KEY_READ | (int)sam, out sh);


                RegQueryInfoKey(sh, null, IntPtr.Zero, IntPtr.Zero, out uint cSabKeys, out uint MaxSubKey, out uint MaxClassLen, out uint Vals, out uint cMaxValueName, out uint MaxValueName, IntPtr.Zero, IntPtr.Zero);

                long ft;
                uint len = MAX_REG_KEYNAME_SIZE + 1;
                StringBuilder sbuilder = new StringBuilder(MAX_REG_KEYNAME_SIZE + 1);
                for (uint index = 0; index < cSabKeys; index++)
                {
                    int ret = RegEnumKeyEx(sh, index, sbuilder, ref len, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out ft);
                    if (ret != ERROR_SUCCESS)
                        break;
                    // RegEnumKeyEx overwrites len with the length of the name it returned.
                    // Resetting it restores the full buffer size; without this, a later, longer
                    // name would not fit and would end the loop.
                    len = MAX_REG_KEYNAME_SIZE + 1;
                    keys.Add(sbuilder.ToString());
                }

            }
            finally
            {
                if (sh != UIntPtr.Zero)
                {
                    RegCloseKey(sh);
                }
            }

            return keys;
        }

        const uint ERROR_SUCCESS = 0;
        const uint KEY_READ = 0x20019;
        const uint KEY_QUERY_VALUE = 0x0001;

        public static string GetRegKey64(UIntPtr inHive, string inKeyName, string inPropertyName)
        {
            return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_64Key, inPropertyName);
        }
        public static string GetRegKey32(UIntPtr inHive, string inKeyName, string inPropertyName)
        {
            // Same as GetRegKey64 but with the 32-bit view. The view comes from the RegSAM
            // argument, not from the overload's name.
            return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_32Key, inPropertyName);
        }
        public static string GetRegKey64(UIntPtr inHive, string inKeyName, RegSAM in32or64key, string inPropertyName)
        {
            UIntPtr sh = UIntPtr.Zero;
            try
            {


                uint lResult = RegOpenKeyEx(inHive, inKeyName, 0,
                    (int)KEY_QUERY_VALUE | (int)in32or64key, out sh);
                // A key that cannot be opened returns null; the finally still runs before the
                // method returns.
                if (lResult != ERROR_SUCCESS) return null;

                uint Type = 0;

                uint size = 1024;
                StringBuilder sb = new StringBuilder((int)size);
                // A value that cannot be read leaves the builder empty, so a missing value returns
                // an empty string while a missing key returns null.
                RegQueryValueEx(sh, inPropertyName, 0, ref Type, sb, ref size);

                return sb.ToString();
            }
            finally
            {
                if (UIntPtr.Zero != sh)
                    RegCloseKey(sh);
            }
        }
    }
}
