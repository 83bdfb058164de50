/***************************************************/
// LogClass.cs
// 功能：日志，按时间追加写入运行目录下的日志文件
/***************************************************/
using System;
using System.IO;

namespace SYS_Library
{
    public class LogClass
    {
        /// <summary>
        /// Static, so one lock serializes appends from every LogClass instance and thread in the
        /// process.
        /// </summary>
        private static object m_objLock = new object();

        /// <summary>
        /// 写日志（实例方法）
        /// </summary>
        public void WriteLogFile(string strLog)
        {
            // Forwards to the static writer, so instance and static calls share the same file and
            // lock.
            G_WriteLogFile(strLog);
        }

        /// <summary>
        /// 写日志：追加一行 “时间 内容” 到 CallManageSYS.log
        /// </summary>
        public static void G_WriteLogFile(string strLog)
        {
            // Exceptions such as a locked or read-only file are swallowed, so a logging failure
            // does not reach the caller.
            try
            {
                string strLogFile = string.Format("{0}\\CallManageSYS.log", CSysCfg.GetModePath());
                // Local time to the second, then a space and the text; the newline is added here,
                // so strLog needs none.
                string strLine = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, strLog, Environment.NewLine);
                lock (m_objLock)
                {
                    // AppendAllText creates the file if it does not exist yet.
                    File.AppendAllText(strLogFile, strLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
