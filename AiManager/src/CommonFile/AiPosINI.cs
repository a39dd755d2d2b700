/*
 * Reads and writes INI settings through the Win32 profile-string functions, first creating the
 * folder and an empty file when they are missing. Paths are built from the application base
 * directory: the helpers whose names end in "s" append their argument directly, while the others
 * insert an extra backslash. The static INiFilePath and IniFileName, which default to Config and
 * POS.INI, choose the file used by GetIniValue and WriteIniValue. CreateDicFile changes them for
 * every later caller, whereas IniWriteFile always writes to a named file inside the base
 * directory's Config folder.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AiManager.CommonFile
{
    public class AiPosINI
    {

        #region API操作INI函数
        /// <summary>
        /// Buffer size, in characters, for GetIniValue; longer values come back cut to fit.
        /// </summary>
        private const int MAX_LEN = 500;
        /// <summary>
        /// 写INI文件
        /// </summary>
        /// <param name="section">INI文件中的段落</param>
        /// <param name="key">INI文件中的关键字</param>
        /// <param name="val">INI文件中关键字的数值</param>
        /// <param name="filePath">INI文件路径</param>
        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        /// <summary>
        /// 读INI文件
        /// </summary>
        /// <param name="section">INI文件中的段落</param>
        /// <param name="key">INI文件中的关键字</param>
        /// <param name="def">默认值</param>
        /// <param name="retVal">INI文件中关键字的数值</param>
        /// <param name="size">缓冲区大小</param>
        /// <param name="filePath">INI文件路径</param>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// 获取指定文件的完整路径
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <returns>filePath下fileName文件的路径</returns>
        public static string GetFullPath(string filePath, string fileName)
        {
            // With INiFilePath "Config" and IniFileName "POS.INI", this yields the base directory,
            // a backslash, Config, a backslash and POS.INI.
            return GetFilePath(filePath) + @"\" + fileName;
        }

        /// <summary>
        /// 返回当前路径下某一特定文件或文件夹路径
        /// </summary>
        /// <param name="fileName">路径</param>
        /// <returns></returns>
        public static string GetFilePath(params string[] fileName)
        {
            string filePath = string.Empty;
            if (fileName != null && fileName.Length > 0)
                filePath = fileName[0];

            // Only the first argument is used. With none, the result is the base directory
            // followed by a backslash.
            return AppDomain.CurrentDomain.BaseDirectory + "\\" + filePath;
        }
        /// <summary>
        /// 获取指定文件的完整路径
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <returns>filePath下fileName文件的路径</returns>
        public static string GetFullPaths(string filePath, string fileName)
        {
            return GetFilePaths(filePath) + @"\" + fileName;
        }

        /// <summary>
        /// 返回当前路径下某一特定文件或文件夹路径
        /// </summary>
        /// <param name="fileName">路径</param>
        /// <returns></returns>
        public static string GetFilePaths(params string[] fileName)
        {
            string filePath = string.Empty;
            if (fileName != null && fileName.Length > 0)
                filePath = fileName[0];

            // Same as GetFilePath, except the argument is appended straight to BaseDirectory with
            // no separator added.
            return AppDomain.CurrentDomain.BaseDirectory + filePath;
        }

        /// <summary>
        /// 寻找当前路径下指定的INI文件路径名,如果不存在则创建
        /// </summary>
        /// <param name="strFileName">文件名</param>
        /// <returns></returns>
        public static string CreateIniFile(string strFileName)
        {
            // Config always goes under the base directory, whatever INiFilePath holds.
            string configPath = GetFilePath("Config");
            if (!Directory.Exists(configPath))
                Directory.CreateDirectory(configPath);

            // Path.Combine returns strFileName unchanged when it is already rooted. That is how
            // GetIniValue and WriteIniValue reach the file named by INiFilePath, while this method
            // still creates the Config folder.
            string iniFilePath = Path.Combine(configPath, strFileName);


            FileInfo fi = new FileInfo(iniFilePath);
            if (!fi.Exists)
            {
                // Constructing the writer creates the empty file. Only the Write and Close that
                // follow are inside the try, and a failure there is rethrown as
                // ApplicationException.
                StreamWriter sw = new StreamWriter(iniFilePath, false, Encoding.Default);

                try
                {
                    sw.Write("");
                    sw.Close();
                }
                catch
                {
                    throw new ApplicationException("Ini文件不存在");
                }
            }
            return iniFilePath;
        }

        /// <summary>
        /// 寻找当前路径下指定的INI文件路径名,如果不存在则创建
        /// </summary>
        /// <param name="strFileName">文件名</param>
        /// <returns></returns>
        public static string CreateIniFiles(string strFileName)
        {
            // Differs from CreateIniFile only in building the Config folder path with
            // GetFilePaths.
            string configPath = GetFilePaths("Config");
            if (!Directory.Exists(configPath))
                Directory.CreateDirectory(configPath);

            string iniFilePath = Path.Combine(configPath, strFileName);


            FileInfo fi = new FileInfo(iniFilePath);
            if (!fi.Exists)
            {
                StreamWriter sw = new StreamWriter(iniFilePath, false, Encoding.Default);

                try
                {
                    sw.Write("");
                    sw.Close();
                }
                catch
                {
                    throw new ApplicationException("Ini文件不存在");
                }
            }
            return iniFilePath;
        }

        /// <summary>
        /// 新建INI文件
        /// </summary>
        /// <param name="section">INI文件中的段落</param>
        /// <param name="key">INI文件中的关键字</param>
        /// <param name="value">INI文件中关键字的数值</param>
        /// <param name="strFileName">文件名称</param>
        public static void IniWriteFile(string section, string key, string value, string strFileName)
        {
            // Targets Config\strFileName under the base directory, independently of INiFilePath
            // and IniFileName.
            string filePath = CreateIniFile(strFileName);
            WritePrivateProfileString(section, key, value, filePath);
        }
        #endregion 操作INI函数
        /// <summary>
        /// Relative to the application base directory. Both fields are static, so every caller
        /// shares them.
        /// </summary>
        static string _INiFilePath = @"Config";
        static string _iniFileName = "POS.INI";


        /// <summary>
        /// 读写INI文件的路径
        /// </summary>
        public static string INiFilePath
        {
            get { return _INiFilePath; }
            set { _INiFilePath = value; }
        }

        /// <summary>
        /// INI文件名称
        /// </summary>
        public static string IniFileName
        {
            get { return _iniFileName; }
            set { _iniFileName = value; }
        }

        /// <summary>
        /// 新建INI文件
        /// </summary>
        /// <param name="iniFilePath">INI文件的路径</param>
        /// <param name="iniFileName">INI文件名称</param>
        public void CreateDicFile(string iniFilePath, string iniFileName)
        {
            // A null or empty argument leaves the current file settings untouched and creates
            // nothing.
            if (!string.IsNullOrEmpty(iniFilePath) && !string.IsNullOrEmpty(iniFileName))
            {
                // Changing these static fields redirects every later GetIniValue and WriteIniValue
                // call.
                INiFilePath = iniFilePath;
                IniFileName = iniFileName;
                try
                {
                    string configPath = GetFilePath(INiFilePath);
                    if (!Directory.Exists(configPath))
                        Directory.CreateDirectory(configPath);

                    string iniFileFullPath = GetFullPath(INiFilePath, IniFileName);

                    FileInfo fi = new FileInfo(iniFileFullPath);
                    if (!fi.Exists)
                    {
                        StreamWriter sw = new StreamWriter(iniFileFullPath, false, Encoding.Default);

                        try
                        {
                            sw.Write("");
                            sw.Close();
                        }
                        catch
                        {
                            throw new ApplicationException("Ini文件不存在");
                        }
                    }

                }
                catch
                {
                    // Any failure, including the inner ApplicationException, surfaces as this
                    // exception, without the original one attached.
                    throw new ApplicationException("无法创建ini文件");
                }
            }
        }

        /// <summary>
        /// 读INI文件
        /// </summary>
        /// <param name="section">INI文件中的段落</param>
        /// <param name="key">INI文件中的关键字</param>
        /// <returns>INI文件中关键字的数值</returns>
        public static string GetIniValue(string section, string key)
        {
            StringBuilder sb = new StringBuilder(MAX_LEN);
            // Also creates the file empty when it is missing, so reading a key never fails for
            // lack of a file.
            string iniFilePath = CreateIniFile(GetFullPaths(INiFilePath, IniFileName));
            // A missing section or key leaves the default "", so an absent setting reads the same
            // as an empty one.
            GetPrivateProfileString(section, key, "", sb, MAX_LEN, iniFilePath);

            return sb.ToString();
        }

        public static void WriteIniValue(string section, string key, string Value)
        {
            string iniFilePath = CreateIniFile(GetFullPath(INiFilePath, IniFileName));
            // WritePrivateProfileString adds the section and key when they are not yet in the
            // file.
            WritePrivateProfileString(section, key, Value, iniFilePath);
        }
    }
}
