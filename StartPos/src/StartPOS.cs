/*
 * Reads and writes INI key/value settings through the Win32 private-profile functions, with every
 * path built from the application's base directory. There are two file locations. CreateIniFile
 * and IniWriteFile work on a named file inside a "BarCode" subfolder. GetIniValue and
 * WriteIniValue use the shared static folder and file name, which default to Config\POS.ini.
 * CreateDicFile replaces that shared folder and name and makes sure the file exists, so calling it
 * first changes where all later static reads and writes go.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace StartPos
{
    public class StartPOS
    {
        #region API函数声明
        /// <summary>
        /// Buffer capacity in characters passed to GetPrivateProfileString; longer stored values
        /// come back truncated to fit.
        /// </summary>
        private const int MAX_LEN = 500;
        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]//返回取得字符串缓冲区的长度
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        #endregion

        #region 默认路径设置
        public static string GetFullPath(string filePath, string fileName)
        {
            // Inserts a backslash between folder and file. For example, base "C:\App\", folder
            // "Config" and file "POS.ini" give "C:\App\Config\POS.ini".
            return GetFilePath(filePath) + "\\" + fileName;
        }
        public static string GetFilePath(params string[] fileName)
        {
            string tempFile = string.Empty;
            // Only the first argument is used; with no arguments or a null array the bare base
            // directory is returned.
            if (fileName != null && fileName.Length > 0)
            {
                tempFile = fileName[0];
            }
            return AppDomain.CurrentDomain.BaseDirectory + tempFile;
        }
        #endregion

        #region 创建Ini文件及写值
        /// <summary>
        /// 创建ini文件
        /// </summary>
        public static string CreateIniFile(string strFileName)
        {
            // The folder is always "BarCode" under the base directory, independent of INiFilePath.
            string strFilePath = GetFilePath("BarCode");
            if (!Directory.Exists(strFilePath))
            {
                Directory.CreateDirectory(strFilePath);
            }
            string strPath = Path.Combine(strFilePath, strFileName);
            FileInfo fi = new FileInfo(strPath);
            // An existing file is left untouched so its settings survive; a missing one is created
            // empty in the system default encoding.
            if (!fi.Exists)
            {
                StreamWriter sw = new StreamWriter(strPath, false, Encoding.Default);
                try
                {
                    sw.Write("");
                    sw.Close();
                }
                catch
                {
                    // Failures while writing are rethrown as ApplicationException, but a failure
                    // in the StreamWriter constructor above propagates unchanged.
                    throw (new ApplicationException("Ini文件不存在"));
                }
            }
            return strPath;
        }

        /// <summary>
        /// 写入INI文件
        /// </summary>
        /// <param name="section">段落</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        /// <param name="strFileName">INI文件名</param>
        public static void IniWriteFile(string section, string key, string value,string strFileName)
        {
            // Ensures the folder and file exist, then uses the returned full path for the write.
            string strPath = CreateIniFile(strFileName);
            WritePrivateProfileString(section, key, value, strPath);
        }
        #endregion

        #region 属性
        /// <summary>
        /// Static, so these values are shared by every caller and instance.
        /// </summary>
        private static string _INiFilePath = "Config";
        private static string _iniFileName = "POS.ini";

        public static string INiFilePath
        {
            get
            {
                return _INiFilePath;
            }
            set
            {
                _INiFilePath = value;
            }
        }

        public static string IniFileName
        {
            get
            {
                return _iniFileName;
            }
            set
            {
                _iniFileName = value;
            }
        }


        #endregion



        #region 方法

        public void CreateDicFile(string iniFilePath, string iniFileName)
        {
            // If either argument is null or empty, nothing happens: the previous folder and name
            // stay in effect and no file is created.
            if ((!string.IsNullOrEmpty(iniFilePath)) && (!string.IsNullOrEmpty(iniFileName)))
            {
                // Set before creation is attempted, so even if creation throws, later GetIniValue
                // and WriteIniValue calls already target the new path.
                INiFilePath = iniFilePath;
                IniFileName = iniFileName;
                try
                {

                    string configPath = GetFilePath(INiFilePath);
                    if (!Directory.Exists(configPath))
                    {
                        Directory.CreateDirectory(configPath);
                    }
                    string iniFileFullPath = GetFullPath(INiFilePath, IniFileName);
                    FileInfo fi = new FileInfo(iniFileFullPath);
                    if (!fi.Exists)
                    {
                        StreamWriter sw = new StreamWriter(iniFileFullPath, false, Encoding.Default);

                        sw.Write("");
                        sw.Close();

                    }
                }
                catch
                {
                    throw (new ApplicationException("无法创建ini文件"));
                }
            }

        }

        /// <summary>
        /// 读取INI文件
        /// </summary>
        /// <param name="section">段落</param>
        /// <param name="key">键</param>
        public static string GetIniValue(string section, string key)
        {
            StringBuilder tempValue = new StringBuilder(MAX_LEN);
            // The empty default makes a missing file, section or key read as an empty string; the
            // API's returned length is ignored.
            GetPrivateProfileString(section, key, "", tempValue, MAX_LEN, GetFullPath(INiFilePath, IniFileName));
            return tempValue.ToString();
        }

        /// <summary>
        /// 写入INI文件
        /// </summary>
        /// <param name="section">段落</param>
        /// <param name="key">键</param>
        /// <param name="Value">值</param>
        public static void WriteIniValue(string section, string key, string Value)
        {
            // Unlike IniWriteFile, this does not create the folder or file first.
            WritePrivateProfileString(section, key, Value, GetFullPath(INiFilePath, IniFileName));
        }
        #endregion
    }
}
