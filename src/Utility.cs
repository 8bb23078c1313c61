using System;

namespace SpeedBall
{
    public static class Utility
    {
        /// <summary>
        /// Reads a value from the 64-bit view of the hive named ("HKEY_LOCAL_MACHINE" or
        /// "HKEY_CURRENT_USER"); null when the key cannot be opened.
        /// </summary>
        public static string Get64BitRegistryKey(string hive, string keyName, string propertyName)
        {
            UIntPtr root = hive == "HKEY_CURRENT_USER" ? RegHive.HKEY_CURRENT_USER : RegHive.HKEY_LOCAL_MACHINE;
            return RegistryWOW6432.GetRegKey64(root, keyName, propertyName);
        }
    }
}
