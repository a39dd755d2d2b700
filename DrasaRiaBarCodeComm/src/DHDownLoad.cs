/*
 * Controls scale downloads through external tools. StartDhDown launches DhPluDownload.exe, and
 * CreateDhPluIp writes dhip.ini in the startup folder for one scale. RunDHExec calls the native
 * dhSendPluDefault and turns its return code into a message, and GetDhInitPluIP reads dhip.ini
 * back into BarCodeSetData items. CreateDhPluIp and GetDhInitPluIP share one layout: six lines of
 * help text and header, then one tab-separated IP-and-type line per scale. One shared instance is
 * created lazily by GetInstance.
 */
using DrasaRia.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using DrasaRia.TLog;
namespace DrasaRia.BarCodeComm
{
    public class DHDownLoad
    {
        private static DHDownLoad instance;

        public static DHDownLoad GetInstance()
        {
            if (instance == null)
            {
                instance = new DHDownLoad();
            }
            return instance;
        }
        #region 大华电子秤数据下载
        /// <summary>
        /// 调用大华程序下载商品数据.
        /// </summary>
        public void StartDhDown()
        {
            // Starts the program from the application base directory without waiting for it; a
            // missing file or a start failure is only logged.
            try
            {
                System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo();
                start.FileName = System.AppDomain.CurrentDomain.BaseDirectory + "DhPluDownload.exe";//启动程序路径 与所有件同目录
                System.Diagnostics.Process.Start(start);
            }
            catch (Exception ex)
            {
                DrasaRia.TLog.Log.SaveLogByElec("条码秤下载数据：" + ex.Message);
            }
        }

        /// <summary>
        /// 创建大华电子秤的通讯文件:dhip.ini
        /// </summary>
        /// <param name="barCodeItem"></param>
        /// <param name="strMsg"></param>
        /// <returns></returns>
        public bool CreateDhPluIp(BarList barCodeItem, out string strMsg)
        {
            strMsg = "";
            string appDir = Application.StartupPath;

            strMsg = "";
            // With no scale given the existing file is kept; otherwise it is deleted before writing.
            if (barCodeItem == null)
            {
                strMsg = "请选择要下载的条码秤";
                return false;
            }
            // The file is deleted before the try block, so a delete failure propagates to the
            // caller instead of returning false.
            string strAppFile = appDir + @"\dhip.ini";
            if (File.Exists(strAppFile))
                File.Delete(strAppFile);
            try
            {
                using (StreamWriter writer = new StreamWriter(strAppFile, false, Encoding.Default))
                {
                    // The help block is five lines and the header one, so the scale line lands at
                    // index 6, the first index GetDhInitPluIP reads.
                    List<string> strList = new List<string>()
                {
                    #region 帮助说明信息
                    "秤型说明:\t1 代表\tTMBZ_5位单价条码秤",
                    "\t\t2 代表\tTMBZ_6位单价条码秤",
                    "\t\t3 代表\tTMA_07年新版条码秤",
                    "每个IP地址后面的对应该秤秤型,以空格或Tab格开",
                    "",
                    #endregion
                    "IP地址\t\t秤型",
                   
                };
                    // Only the selected scale is written, so after each call the file lists
                    // exactly one scale.
                    strList.Add(barCodeItem.IP + "\t"
                        + barCodeItem.Type);
                    foreach (string str in strList)
                    {
                        writer.WriteLine(str);
                    }
                    writer.Close();
                }
                return true;
            }
            catch
            {
                // Any write error is reported as this configuration message together with false.
                strMsg = "请先配置下载终端程序：dhip.ini";
                return false;
            }
        }

        /// <summary>
        ///获取返回结果
        /// </summary>
        /// <returns></returns>
        public string RunDHExec()
        {
            string MessageStr = string.Empty;
            try
            {
                // Failures to load or call the native library, such as a missing DLL, are caught
                // by the outer catch and their message is returned.
                int iReturnCode = DHCommand.dhSendPluDefault();

                // Codes 0 to -5 map to fixed texts, -6 is resolved through Return.txt, and any
                // other code returns an empty string.
                switch (iReturnCode)
                {
                    case 0:
                        MessageStr = "操作成功";
                        return "操作成功";
                    case -1:
                        MessageStr = "dhip.ini为空或者设置错误";
                        return "dhip.ini为空或者设置错误";
                    case -2:
                        MessageStr = "dhpluversion.int为空或设置错误";
                        return "dhpluversion.int为空或设置错误";
                    case -3:
                        MessageStr = "dhplupathname.ini为空或设置错误";
                        return "dhplupathname.ini为空或设置错误";
                    case -4:
                        MessageStr = "dhplupathname.ini中读取的Plu路径不对,所指向的Plu文件不存在";
                        return "dhplupathname.ini中读取的Plu路径不对,所指向的Plu文件不存在";
                    case -5:
                        MessageStr = "Plu文本为空或者设置错误(如:Plu版本与Plu文本内容不一致等)";
                        return "Plu文本为空或者设置错误(如:Plu版本与Plu文本内容不一致等)";
                    case -6:
                        StreamReader sr = null;
                        try
                        {
                            // Return.txt is a relative path, so it is resolved against the current
                            // working directory rather than the startup folder. Its first line
                            // must hold two tab-separated fields; the second is the scale's result
                            // code.
                            sr = new StreamReader("Return.txt", Encoding.Default);
                            string parameterValue = sr.ReadLine();
                            string[] returnArray = parameterValue.Split('\t');
                            // Any other field count leaves MessageStr empty, and that is returned.
                            // A non-numeric code throws, is rethrown, and the outer catch returns
                            // its message; an empty file gives a null line and ends the same way.
                            if (returnArray.Length == 2)
                            {
                                string mycode = returnArray[1];
                                switch (Convert.ToInt32(mycode))
                                {
                                    case 0:
                                        MessageStr = "下载成功";
                                        break;
                                    case -1:
                                        MessageStr = "连接失败";
                                        break;
                                    case -2:
                                        MessageStr = "发送后,未收到返回信息";
                                        break;
                                    case -3:
                                        MessageStr = "读缓冲区失败";
                                        break;
                                    case -4:
                                        MessageStr = "ip地址转换失败";
                                        break;
                                    case -10:
                                        MessageStr = "发送后未收到正确返回信息(0d,0a,03结束标志)";
                                        break;
                                    default:
                                        MessageStr = "其他异常";
                                        break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {
                            if (sr != null)
                                sr.Close();
                        }
                        return MessageStr;
                    default:
                        return string.Empty;
                }

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }


        /// <summary>
        /// 获取dhip文件的秤IP信息
        /// </summary>
        /// <returns></returns>
        public List<BarCodeSetData> GetDhInitPluIP()
        {
            // Always returns a list: empty when dhip.ini is missing, and holding the lines parsed
            // so far when reading fails midway.
            List<BarCodeSetData> barCodeSetDataList = new List<BarCodeSetData>();
            string str = string.Empty;
            string strAppFile = Application.StartupPath + @"\dhip.ini";
            int iLine = 0;
            if (File.Exists(strAppFile))
            {
                try
                {
                    // FileShare.ReadWrite lets the file be read while another process holds it
                    // open for writing.
                    using (System.IO.FileStream aFileStream = new System.IO.FileStream(strAppFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        //定义一个StreamReder对象
                        StreamReader reader = new StreamReader(aFileStream, Encoding.Default);
                        while ((str = reader.ReadLine()) != null)
                        {
                            str = str.Trim();
                            // Lines are trimmed, then split on tab only; a scale line separated by
                            // spaces yields one field and is skipped.
                            string[] strArray = str.Split(new String[] { "\t" }, StringSplitOptions.None);
                            if (strArray.Count() > 1)
                            {
                                // The counter advances on every physical line, blank and
                                // single-field ones included. Trimmed help lines such as "2
                                // 代表\tTMBZ_6位单价条码秤" have two fields and are kept out only by this
                                // index test.
                                if (iLine >= 6) //因为文件内容前6行为帮助描述
                                {
                                    string strPluName = "";
                                    #region//秤型说明
                                    // Type codes 1 to 3 get a display name; any other code leaves
                                    // PLUTypeName empty, but the scale is still added.
                                    if (strArray[1].Equals("1")) strPluName = "TMBZ_5位单价条码秤PLU";
                                    if (strArray[1].Equals("2")) strPluName = "TMBZ_6位单价条码秤PLU";
                                    if (strArray[1].Equals("3")) strPluName = "TMA_07年新版条码秤PLU";
                                    #endregion
                                    barCodeSetDataList.Add(new BarCodeSetData() { IP = strArray[0], PLUType = strArray[1], PLUTypeName = strPluName });
                                }
                            }
                            iLine++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Read errors are logged through the scale log rather than thrown.
                    DrasaRia.TLog.Log.SaveLogByElec("读取dhip.ini失败：" + ex.Message);
                }
            }
            return barCodeSetDataList;
        }
        #endregion
    }
}
