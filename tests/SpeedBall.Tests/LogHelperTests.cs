/*
 * Checks LogHelper's record format. Each WriteLog call appends a four-byte length followed by the
 * UTF-8 line, with every byte bitwise inverted while g_evritra_log_encryped is 1 and left plain
 * when it is 0.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace SpeedBall.Tests
{
    public class LogHelperTests
    {
        [Fact]
        public void WriteLog_AppendsLengthFramedInvertedRecord()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".logdat");
            // LogPath is static, so the old path is saved and put back.
            string old = LogHelper.LogPath;
            LogHelper.LogPath = path;
            LogHelper.g_evritra_log_encryped = 1;
            try
            {
                LogHelper.WriteLog("hello");
                LogHelper.WriteLog("world");
                byte[] data = File.ReadAllBytes(path);
                // BitConverter reads the length in the machine's byte order.
                int len = BitConverter.ToInt32(data, 0);
                byte[] first = new byte[len];
                for (int i = 0; i < len; i++)
                {
                    // ~ inverts each byte, so 'h' (0x68) is stored as 0x97 and turns back here.
                    first[i] = (byte)~data[4 + i];
                }
                string line = Encoding.UTF8.GetString(first);
                // The line is a timestamp with milliseconds, a bracketed number, the message and
                // CRLF.
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\[\d+\] hello\r\n$", line);
                // The file holds more than the first record plus another length prefix, so the
                // second call appended.
                Assert.True(data.Length > 4 + len + 4, "the second record is appended after the first");
            }
            finally
            {
                LogHelper.LogPath = old;
                File.Delete(path);
            }
        }

        [Fact]
        public void GetEncryptionForUTF8_PlainWhenFlagIsZero()
        {
            LogHelper.g_evritra_log_encryped = 0;
            try
            {
                Assert.Equal(new byte[] { 0x41, 0x0D, 0x0A }, LogHelper.GetEncryptionForUTF8("A\r\n"));
            }
            finally
            {
                LogHelper.g_evritra_log_encryped = 1;
            }
        }
    }
}
