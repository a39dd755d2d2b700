/*
 * Appends timestamped lines to a per-day text file under Log\, with one file per log type, so
 * Error and Elec entries from the same day land in separate files.
 */
using System;
using System.IO;

namespace DrasaRia.TLog
{
    /// <summary>
    /// 文本日志: 写入程序目录 Log\ 下按日期命名的文件
    /// </summary>
    public class Log
    {
        private static readonly object LockLog = new object();

        /// <summary>
        /// 电子秤日志 Log\yyyy-MM-dd_Elec.txt
        /// </summary>
        public static void SaveLogByElec(string msg)
        {
            SaveLog("Elec", msg);
        }

        /// <summary>
        /// 错误日志 Log\yyyy-MM-dd_Error.txt
        /// </summary>
        public static void SaveLogByError(string msg)
        {
            SaveLog("Error", msg);
        }

        private static void SaveLog(string logType, string msg)
        {
            // A single lock across all log types serializes writes from different threads.
            lock (LockLog)
            {
                try
                {
                    string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                    Directory.CreateDirectory(logPath);
                    // The name combines the current date and the type, as in <date>_Error.txt, so
                    // each day starts a new file.
                    string logFile = Path.Combine(logPath, DateTime.Now.ToString("yyyy-MM-dd") + "_" + logType + ".txt");
                    File.AppendAllText(logFile, DateTime.Now.ToString("HH:mm:ss ") + msg + Environment.NewLine);
                }
                catch
                {
                    //日志写不了时不影响业务
                }
            }
        }
    }
}
