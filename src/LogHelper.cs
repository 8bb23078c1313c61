/*
 * Writes timestamped log lines to one file in the program's ProgramData logs folder. InitLog reads
 * an ini flag to choose between a plain .txt file and a .logdat file, and clears the chosen file
 * if it exceeds 1 MiB; it must run before anything is written. The .logdat records are
 * length-prefixed with every byte inverted. Debug, Info and Error format their input and pass it
 * to WriteLog, which takes the shared lock, trims an oversized file, encodes the line with
 * GetEncryptionForUTF8 and appends it.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace SpeedBall
{
    /// <summary>
    /// Static file logger. Every write goes through WriteLog, which serializes on logLock and reopens
    /// the file for each line. LogPath is set only by InitLog, so lines logged before it are
    /// dropped by the catch.
    /// </summary>
    public class LogHelper
    {

        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName);
        public static string _logPath = string.Empty;
        public static StreamWriter streamwriter = null;
        public static object logLock = new object();
        /// <summary>
        /// 1 selects the length-prefixed, inverted encoding; 0 selects plain UTF-8. InitLog
        /// overwrites this from the ini file and keeps the current value as the default when the
        /// key is absent.
        /// </summary>
        public static int g_evritra_log_encryped = 1;
        public static string g_inconfig = @"c:\config.ini";
        public static string LogPath
        {
            get;
            set;
        }

        public static void Debug(string msg, params object[] data)
        {
            // With no arguments msg is written unformatted, so literal braces in it are kept. With
            // arguments, a format string that does not match them throws from string.Format before
            // WriteLog's catch is reached.
            if (data.Length > 0)
                WriteLog(string.Format(msg, data));
            else
                WriteLog(msg);
        }

        public static void Info(Exception ex)
        {
            WriteLog("Error:" + ex.Message + ex.StackTrace);
        }
        public static void Info(string msg, params object[] data)
        {
            if (data.Length > 0)
                WriteLog(string.Format(msg, data));
            else
                WriteLog(msg);
        }
        public static void WriteLog(string msg)
        {
            WriteLog(msg, null);
        }

        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="message">消息</param>
        public static void WriteLog(string message, StackTrace st)
        {

            // Taken before the try so the finally only releases a lock that was acquired.
            // Concurrent writers are serialized, so their lines do not interleave.
            Monitor.Enter(logLock);
            try
            {
                // Runs before each append, so once the file passes 1 MiB it is deleted and the
                // next line starts a new file. The file can therefore pass the limit by one line.
                LogCheckMaxSize();
                var buffer = GetEncryptionForUTF8(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}[{1}] {2}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, message) + "\r\n");
                FileStream fileStream = new FileStream(LogPath, FileMode.OpenOrCreate);
                // OpenOrCreate alone would write from offset 0; moving to the end keeps the
                // existing lines.
                fileStream.Position = fileStream.Length;
                fileStream.Write(buffer, 0, buffer.Length);
                fileStream.Close();
            }
            catch (Exception e)
            {
                
            }
            finally
            {
                Monitor.Exit(logLock);
            }

        }

        internal static void Error(Exception ex)
        {
            Info(ex);
        }

        public static void DebugConsoleWriteLog(string msg, string param1 = null, string param2 = null, string param3 = null)
        {
        }
        public static void Close()
        {
            try
            {
                if (streamwriter != null)
                {
                    streamwriter.Close();
                }

            }
            catch
            {

            }
        }

        public static void InitLog(string LogFileName = "SpeedBall_Log")
        {
            string _logFolderPath = Environment.ExpandEnvironmentVariables("%PROGRAMDATA%") + "\\Evritra\\devicecenter\\logs";
            string _logPath = Path.Combine(_logFolderPath, LogFileName + ".txt");
            string _logDatPath = Path.Combine(_logFolderPath, LogFileName + ".logdat");

            //1.检查文件夹是否存在，如果不存在先创建
            if (!Directory.Exists(_logFolderPath))
            {
                Directory.CreateDirectory(_logFolderPath);
            }
            // InitLog treats any value other than 1 as plain and uses the .txt path, while
            // GetEncryptionForUTF8 skips encoding only for exactly 0.
            g_evritra_log_encryped = GetPrivateProfileInt("config", "g_evritra_log_encryped", g_evritra_log_encryped, g_inconfig);
            if (g_evritra_log_encryped == 1)
            {
                if (System.IO.File.Exists(_logPath))
                {
                    System.IO.File.Delete(_logPath);
                }
            }
            else
            {
                _logDatPath = _logPath;
            }

            if (System.IO.File.Exists(_logDatPath))
            {
                FileInfo file = new FileInfo(_logDatPath);
                // 1024 * 1024 = 1,048,576 bytes; a larger file from an earlier run is deleted
                // rather than appended to.
                if (file.Length > 1024 * 1024)
                {
                    System.IO.File.Delete(_logDatPath);

                }
            }
            LogPath = _logDatPath;
        }

        public static byte[] GetEncryptionForUTF8(string log)
        {
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(log);
            if (g_evritra_log_encryped == 0)
            {
                return buf;
            }
            // The 4-byte prefix holds the UTF-8 byte count, least significant byte first, and does
            // not count itself. For a 300-byte line, 300 = 0x12C gives 2C 01 00 00.
            byte[] lenBuf = new byte[4];
            int length = buf.Length;
            lenBuf[3] = (byte)((length >> 24) & 0x000000ff);
            lenBuf[2] = (byte)((length >> 16) & 0x000000ff);
            lenBuf[1] = (byte)((length >> 8) & 0x000000ff);
            lenBuf[0] = (byte)(length & 0x000000ff);

            byte[] resultBuff = new byte[4 + length];
            for (int i = 0; i < buf.Length; i++)
            {
                // Each byte is complemented, so inverting again restores the text. For example, 41
                // 42 0D 0A becomes BE BD F2 F5.
                buf[i] = (byte)~buf[i];
            }
            System.Buffer.BlockCopy(lenBuf, 0, resultBuff, 0, 4);
            System.Buffer.BlockCopy(buf, 0, resultBuff, 4, length);

            return resultBuff;
        }

        public static void LogCheckMaxSize()
        {
            if (System.IO.File.Exists(LogPath))
            {
                FileInfo file = new FileInfo(LogPath);
                if (file.Length > 1024 * 1024)
                {
                    File.Delete(LogPath);

                }
            }
        }
    }
}
