/*
 * Static helpers over the native APIWraper and the .NET runtime. Machine type, CPU name and config
 * values are read into StringBuilder buffers, and exceptions are logged and turned into fallback
 * values. The class also creates directory chains, checks whether the process runs as an
 * Administrator, and matches a target string against a semicolon-separated list of wildcard
 * patterns.
 */
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.Text;

namespace SpeedBall
{
    public class CommonHelper
    {
        /// <summary>
        /// Reads into a 255-character buffer; any exception is logged and yields an empty string.
        /// </summary>
        public static string GetMachineType()
        {
            try
            {
                StringBuilder type = new StringBuilder(255);
                APIWraper.GetMachineType(type, type.Capacity);
                return type.ToString();
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(ex.Message, null);
                return "";
            }
        }
        /// <summary>
        /// Creates missing ancestors first by recursing on the parent path until an existing
        /// directory or a root with no parent is reached.
        /// </summary>
        internal static void CreateDirectory(string dir)
        {
            if (Directory.Exists(dir))
                return;
            var parent = Path.GetDirectoryName(dir);
            if (!string.IsNullOrEmpty(parent) && !Directory.Exists(parent))
                CreateDirectory(parent);
            Directory.CreateDirectory(dir);
        }

        public static string GetCPUVersion()
        {
            // Returned unchanged when the native call throws or gives a negative code; only nRet
            // >= 0 replaces it with the buffer. The StackTrace is captured before the try so the
            // exception log carries the calling frames.
            string cpuVersion = "Intel Core i7-6580HK";
            var sf = new StackTrace(true);
            try
            {
                StringBuilder sbCpuBuf = new StringBuilder(1024);

                int nRet = APIWraper.GetCPUVersion(sbCpuBuf, sbCpuBuf.Capacity);
                if (nRet >= 0) { cpuVersion = sbCpuBuf.ToString(); }
                LogHelper.WriteLog($"GetCPUVersion : {cpuVersion}   nRet : {nRet}");
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), sf);
            }
            return cpuVersion;
        }

        ///分号分隔。　任一有效命中则InEffective
        public static bool MatchString(string mts, string target)
        {
            // "abc" must equal the target, "*abc" must end it, "abc*" must start it, and "*abc*"
            // may appear anywhere. Matching is case-sensitive and the first hit stops the loop; an
            // empty list returns false. Example: "*.exe;note*" against "note.txt" fails on ".exe",
            // then finds "note" at index 0 and returns true.
            char[] split = { ';' };
            string[] mt = mts.Split(split, System.StringSplitOptions.RemoveEmptyEntries);
            bool retCode = false;
            foreach (string strCtrl in mt)
            {

                int nMatchType = 1;
                int nCtrlSize = strCtrl.Length;

                if (nCtrlSize == 0) continue;

                string strCharpExe;
                if (strCtrl[0] == '*')
                {
                    if (strCtrl[nCtrlSize - 1] == '*')
                    {
                        nMatchType = 4;
                        // A lone "*" or "**" reduces to the empty string through Max(0, ...).
                        // Because IndexOf("") is 0, such a pattern matches every target.
                        strCharpExe = strCtrl.Substring(1, System.Math.Max(0, nCtrlSize - 2));
                    }
                    else
                    {
                        nMatchType = 2;
                        strCharpExe = strCtrl.Substring(1, System.Math.Max(0, nCtrlSize - 1));
                    }   //	endof if( cMatchRep[nCtrlSize-1] == '*'){else}
                }
                else
                {
                    if (strCtrl[nCtrlSize - 1] == '*')
                    {
                        nMatchType = 3;
                        strCharpExe = strCtrl.Substring(0, System.Math.Max(0, nCtrlSize - 1));
                    }
                    else
                    {
                        nMatchType = 1;
                        strCharpExe = strCtrl;
                    }   //	endof if( cMatchRep[nCtrlSize-1] == '*'){else}
                }   //	endof if( cMatchRep[0] == '*'){else}

                int nMatch = target.IndexOf(strCharpExe);

                //匹配2类型时需要匹配最后出现的位置
                if (nMatchType == 2 && -1 != nMatch)
                {
                    // Walks forward to the last occurrence so the suffix test still works when the
                    // text also appears earlier. Example: "*ab" on "abxab" finds index 0, then 3,
                    // and 3 == 5 - 2 matches.
                    int nMatchNew = target.IndexOf(strCharpExe, nMatch + 1);
                    while (-1 != nMatchNew)
                    {
                        nMatch = nMatchNew;

                        nMatchNew = target.IndexOf(strCharpExe, nMatch + 1);
                    }   //	endof while( -1 != nMatchNew)
                }   //	endof if( 2 == nMatchType && -1 != nMatch)


                if (nMatch > -1)
                {
                    if (nMatchType == 1)
                    {
                        //完全匹配
                        if (target.Length != strCharpExe.Length)
                        {
                            continue;
                        }
                        else
                        {
                            retCode = true;
                            break;
                        }
                    }   //	endof if( 1 ==nMatchType)
                    else if (nMatchType == 2)
                    {
                        //匹配右侧
                        if (nMatch != (target.Length - strCharpExe.Length))
                        {
                            continue;
                        }
                        else
                        {
                            retCode = true;
                            break;
                        }
                    }   //	endof if( 2 == nMatchType)
                    else if (nMatchType == 3)
                    {
                        //匹配左侧
                        if (0 != nMatch)
                        {
                            continue;
                        }
                        else
                        {
                            retCode = true;
                            break;
                        }
                    }   //	endof if( nMatchType == 3) 
                    else //全部匹配，即*****全匹配
                    {
                        retCode = true;
                        break;
                    }
                }   //	endof if( nMatch > -1 )
            }//foreach
            return retCode;
        }

        internal static string GetConfig(string v)
        {
            // Tries capacities 2048, 4096, 8192 and 16384, doubling only while the native call
            // returns -1. After a fourth -1, or after an exception that is logged, whatever is in
            // the buffer is returned.
            var sb = new StringBuilder(2048);
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    var value = APIWraper.GetConfig(v, sb, sb.Capacity);
                    if (value != -1) break;
                    sb.Capacity = sb.Capacity * 2;
                }

            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(ex.Message, null);
            }
            return sb.ToString();
        }
        internal static string GetConfigByKey(string model, string k)
        {
            // Uses the same capacity-doubling retry as GetConfig, looked up by model and key.
            var sb = new StringBuilder(2048);
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    var value = APIWraper.GetConfigByKey(model, k, sb, sb.Capacity);
                    if (value != -1) break;
                    sb.Capacity = sb.Capacity * 2;
                }

            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(ex.Message, null);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Checks the current Windows token against the built-in Administrators role; under UAC a
        /// non-elevated administrator process gets false.
        /// </summary>
        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
