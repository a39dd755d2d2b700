/*
 * Writes item-master lists into label-scale import files and loads the configured scales from JSON
 * files in the BarCode folder under the startup path. GetBarCodeForTxt picks a writer from the
 * scale type. WriteFile builds fixed-width lines, while DJWriteFile writes tab-separated rows (new
 * format) or comma-separated rows (old format) to the same BarCode.txt and then a HotKey.txt, all
 * encoded as GB2312. LoadIpElecPLUType reads one type's "<enum name>_IPelecPLUType.ini", and
 * LoadScales merges three of them through GetScale. The shared instance reads LabelValue once when
 * it is built; the other settings are read again on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using DrasaRia.TLog;
using DrasaRia.ItemManage.Entity;
using DrasaRia.Common;
using AiManager.CommonFile;

namespace DrasaRia.BarCodeComm
{
    /// <summary>
    /// 支持秤的格式化对象
    /// </summary>
    public class BarCodeAll
    {
        /// <summary>
        /// Built by the first GetInstance call and handed out from then on, so every caller shares
        /// one instance and one LabelValue.
        /// </summary>
        private static BarCodeAll instance;
        /// <summary>
        /// Taken from the config when the single instance is built and written into each old-format
        /// row by AclasOldExport, so later config changes are not seen for the life of the process.
        /// </summary>
        private int LabelValue { get; set; } = SysConfig.GetInstance().SysINIData.LabelValue;
        public static BarCodeAll GetInstance()
        {
            if (instance == null)
            {
                instance = new BarCodeAll();
            }
            return instance;
        }
        /// <summary>
        /// 获取标签类型
        /// </summary>
        /// <returns></returns>
        public DrasaRia.Common.BarCodesCaleType GetBarCodeType()
        {
            // The model setting is looked up under "POS" and is expected as a number, a full-width
            // colon '：' and a name; only the number decides the type.
            string strType = AiPosINI.GetIniValue("POS", INIType.标签秤型号.ToString());
            // An unset value falls back to a text whose number part is 0, so the result is enum
            // value 0.
            strType = string.IsNullOrEmpty(strType) ? "0：大华条码秤" : strType;
            string[] strs = strType.Split('：');
            int iType = 0;
            // If the part before the first '：' is not an integer, TryParse leaves 0, so bad values
            // also give type 0; a bare "2" with no colon still parses to 2. The cast below does
            // not check that the number names a defined member.
            int.TryParse(strs[0], out iType);
            return (DrasaRia.Common.BarCodesCaleType)iType;
        }
        /// <summary>
        /// TXT格式
        /// </summary>
        public bool GetBarCodeForTxt(DrasaRia.Common.BarCodesCaleType strCodeType, NewAndOldType newAndOldType, ProcessType processType, List<ItemMaster> itemMasters, AclassDataType aclassDataType)
        {
            bool bFlag = false;
            string strMsg = "";
            #region 导出商品信息
            // A null or empty list writes no file and the method returns false.
            if (itemMasters != null && itemMasters.Count > 0)
            {
                // DH output goes to BarCode.txt with brand "DHTM_A", prefix "21" and a price ratio
                // of 1, so weighed and counted items get the same cents value.
                if (strCodeType == BarCodesCaleType.大华条码秤) strMsg = this.WriteFile(itemMasters, strBarCodeFileName, "DHTM_A", "21", 1) ? "大华条码秤导出成功" : "大华条码秤导出失败";
                // The DJ branch writes the same BarCode.txt path, replacing any earlier export; a
                // scale type not tested here leaves strMsg empty and yields false.
                if (strCodeType == BarCodesCaleType.正泰条码秤) strMsg = this.DJWriteFile(itemMasters, strBarCodeFileName, newAndOldType, aclassDataType) ? "顶尖条码导出成功" : "顶尖条码导出失败";
            }
            #endregion
            // Success is read back from the message text, so the messages and this check must
            // change together: only the success texts contain "成功".
            if (!string.IsNullOrEmpty(strMsg) && strMsg.Contains("成功"))
                bFlag = true;
            return bFlag;

        }
        /// <summary>
        /// 读取文件中的IP电子秤对象
        /// </summary>
        /// <returns></returns>
        public List<BarCodeSetData> LoadIpElecPLUType(DrasaRia.Common.BarCodesCaleType barCodesCaleType)
        {
            
            List<BarCodeSetData> barCodeSetDataList = null;
            // Each scale type keeps its own JSON list, named from the enum member name, so
            // renaming a member loses track of its saved file.
            string ipElecPlUTypePath = strDicBarCode + "\\" + barCodesCaleType.ToString() + "_IPelecPLUType.ini";
            if (barCodesCaleType == BarCodesCaleType.大华条码秤)
            {
                // For the DH type only, a single legacy IPelecPLUType.ini is moved into the
                // per-type name: copied with overwrite, then deleted.
                string ipElecPlU = strDicBarCode + "\\IPelecPLUType.ini";
                if (File.Exists(ipElecPlU))
                {
                    try
                    {
                        File.Copy(ipElecPlU, ipElecPlUTypePath, true);
                        // Errors are swallowed; if the delete fails, the next call copies the
                        // legacy file over the per-type file again.
                        File.Delete(ipElecPlU);
                    }
                    catch { }
                }
            }
            if (File.Exists(ipElecPlUTypePath)) //指定路径是否存在
            {
                try
                {
                    //初始化FileStream对象
                    using (System.IO.FileStream aFileStream = new System.IO.FileStream(ipElecPlUTypePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        //存储读取出来的字符串
                        //定义一个byte数组用来存储文件的内容，长度为文件的长度，将文件读取出来
                        byte[] aBuffer = new byte[aFileStream.Length];
                        aFileStream.Read(aBuffer, 0, aBuffer.Length);
                        //将缓存器中的数据转换为字符串输出
                        string sFileContent = System.Text.Encoding.Default.GetString(aBuffer);
                        JsonFile<List<BarCodeSetData>> jsonFile = new JsonFile<List<BarCodeSetData>>();
                        // Any exception while reading or parsing is caught below and leaves the
                        // list null, which triggers the fallback.
                        barCodeSetDataList = jsonFile.GetInstanceByStr(sFileContent);
                    }

                }
                catch { }
            }
            // An existing file holding an empty JSON array is not null and is returned as is; only
            // a missing or unreadable file falls back. The DH type then parses dhip.ini, and every
            // other type gets an empty list, so the result is never null.
            if (barCodeSetDataList == null)
            {
                if (barCodesCaleType == BarCodesCaleType.大华条码秤) barCodeSetDataList = DHDownLoad.GetInstance().GetDhInitPluIP();
                else barCodeSetDataList = new List<BarCodeSetData>();
            }
            return barCodeSetDataList;
        }

        /// <summary>
        /// 将电子秤对象转为列表对象
        /// </summary>
        /// <param name="BarSetData"></param>
        public List<DrasaRia.Common.BarList> GetBarCodeSetDataToList(List<DrasaRia.Common.BarCodeSetData> BarSetData)
        {
            // Produces one BarList per scale in input order, with SortNo counting from 0 and
            // Completion preset to a "checking" message; a null argument throws.
            List<DrasaRia.Common.BarList> barListList = new List<DrasaRia.Common.BarList>();
            int SortNo = 0;
            foreach (DrasaRia.Common.BarCodeSetData item in BarSetData)
            {
                DrasaRia.Common.BarList barList = new DrasaRia.Common.BarList();
                barList.Brand = item.Brand;
                barList.SortNo = SortNo;
                barList.IP = item.IP;
                barList.Name = item.IPName;
                barList.Type = item.PLUType;
                barList.Completion = string.Format("设备{0}检查中,请稍后...", item.IPName);
                barListList.Add(barList);
                SortNo += 1;
            }
            return barListList;
        }
        #region GW 2400 条码秤的文件路径和名称
        /// <summary>
        /// 条码秤data文件夹
        /// </summary>
        private string strDicBarCode = Application.StartupPath + "\\BarCode";
        /// <summary>
        /// 从后台软件导出文件的地址
        /// </summary>
        private string strBarCodeFileName = Application.StartupPath + "\\BarCode\\BarCode.txt";
        /// <summary>
        /// 正泰快捷键Aclas格式
        /// </summary>
        private string strAclasHotKeyFileName = Application.StartupPath + "\\BarCode\\HotKey.txt";
        /// <summary>
        /// 顶尖快捷键AiBao
        /// </summary>
        private string strDrasaRiaHotKeyFileName = Application.StartupPath + "\\BarCode\\DrasaRiaHotKey.txt";
        #endregion

        #region Digi 条码秤和快捷键的文件路径和名称

        /// <summary>
        /// 从后台软件导出Digi文件的地址
        /// </summary>
        private string strSGBarCode = Application.StartupPath + "\\BarCode\\Digicon";
        /// <summary>
        /// 条码秤导出文件的地址
        /// </summary>
        private string strSGFileName = Application.StartupPath + "\\BarCode\\Digicon\\plu_import.csv";
        private string strSGFolder = Application.StartupPath + "\\BarCode\\Digicon";
        private string strSGHotKeyName = Application.StartupPath + "\\BarCode\\Digicon\\kas_import.csv";
        #endregion

        /// <summary>
        /// 大华文件格式
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="strFileName"></param>
        private bool WriteFile(List<ItemMaster> lst, string strFileName, string brand, string txtElecPrefixItem, int RatioData)
        {
            // Writes one line per item only when brand is "DHTM_A"; any other brand leaves an
            // empty, freshly truncated file and still returns true. FileMode.Create replaces any
            // earlier content.
            try
            {
                using (FileStream fs = new FileStream(strFileName, FileMode.Create, FileAccess.Write))
                {
                    // GB2312 is requested through Encoding.GetEncoding; if the runtime cannot
                    // supply it, the exception lands in the catch and the method returns false.
                    using (StreamWriter file = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))
                    {
                        string strElecPLU;
                        #region DH
                        if (!string.IsNullOrEmpty(brand) && brand.Equals("DHTM_A"))
                        {
                            foreach (ItemMaster itemMaster in lst)
                            {
                                // Every line starts with "1P", followed by fixed-width,
                                // zero-padded fields in the order appended below.
                                StringBuilder strTMAPlu = new StringBuilder("1P");
                                //---------------------------------------------------------
                                strElecPLU = itemMaster.ItemCode;
                                //如果商品资料存在PLU编码时，取出作为电子秤的PLU编码
                                if (!string.IsNullOrEmpty(itemMaster.ElecPLU))
                                    strElecPLU = itemMaster.ElecPLU;
                                // PLU field: ElecPLU when set, otherwise ItemCode, cut or padded
                                // to 4 digits, e.g. "12" gives "0012" and "123456" gives "3456".
                                strTMAPlu.Append(GetLengthString(strElecPLU, 4));
                                //-----------------------------------------------------------------
                                strTMAPlu.Append('A');
                                // The prefix is appended again later in the line; the item code is
                                // fitted to 5 digits.
                                strTMAPlu.Append(txtElecPrefixItem);
                                strTMAPlu.Append(GetLengthString(itemMaster.ItemCode, 5));
                                // Weighed ("Z") items use RatioData instead of 1.00.
                                decimal dRatio = itemMaster.MeasureFlag.Equals("Z") ? RatioData : 1.00m;
                                // Price in cents times the ratio, rounded with decimal.Round's
                                // default round-half-to-even and fitted to 6 digits: 12.345 gives
                                // 1234.5, rounded to 1234, written "001234"; prices of 10000.00 or
                                // more lose leading digits.
                                strTMAPlu.Append(GetLengthString(decimal.Round(itemMaster.RetailPrice * 100 * dRatio).ToString(), 6));
                                //-----------------------------------------------------------------
                                strTMAPlu.Append(itemMaster.MeasureFlag.Equals("Z") ? '0' : '1');
                                // Weighed ("Z") items got '0' on the line above and all others
                                // '1'; the filler here and further down is the same for every
                                // item.
                                strTMAPlu.Append("000000");
                                // Fitted to 3 digits with the same cut or padding rule as the other
                                // fixed-width fields, e.g. 7 becomes "007"; 1000 or more days lose
                                // their leading digits.
                                string strValidDate = GetLengthString(itemMaster.ValidityDays.ToString(), 3);
                                strTMAPlu.Append(strValidDate);
                                //-----------------------------------------------------------------
                                strTMAPlu.Append(txtElecPrefixItem);
                                //-----------------------------------------------------------------
                                strTMAPlu.Append("00");
                                strTMAPlu.Append("0000000000000");
                                strTMAPlu.Append("00000");
                                strTMAPlu.Append("00");
                                strTMAPlu.Append("00");
                                strTMAPlu.Append("010610071220131830192440");
                                // Names are delimited by "##" and the line closes with "##", so
                                // both names are written without padding or truncation.
                                strTMAPlu.Append("##");
                                strTMAPlu.Append(itemMaster.ItemName);
                                strTMAPlu.Append("##");
                                strTMAPlu.Append(itemMaster.FullName);
                                strTMAPlu.Append("##");
                                // WriteLine ends each record with the writer's NewLine, unlike
                                // AclasNewExport and the hot-key loop, which append "\r\n"
                                // themselves.
                                file.WriteLine(strTMAPlu);
                            }
                        }
                        #endregion
                    }
                }
            }
            catch
            {
                // Any failure returns false; lines written before the error may remain in the
                // truncated file.
                return false;
            }
            return true;
        }
        /// <summary>
        /// 在字符串前补字符
        /// </summary>
        /// <param name="src"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private string GetLengthString(string src, int len)
        {
            // Fits src to exactly len characters: longer values keep their rightmost len
            // characters, shorter ones are left-padded with '0', e.g. ("7", 3) gives "007" and
            // ("123456", 4) gives "3456". A null src throws.
            if (src.Length == len)
            {
                return src;
            }
            else if (src.Length < len)
            {
                return src.PadLeft(len, '0');
            }
            else
            {
                return src.Substring(src.Length - len, len);
            }
        }
       
        #region 顶尖设备
        /// <summary>
        /// Writes the PLU file first and the hot-key file second; if the first step throws,
        /// HotKey.txt is not rewritten and false is returned. Both files are opened with
        /// FileMode.Create, so old content is replaced.
        /// </summary>
        private bool DJWriteFile(List<ItemMaster> lst, string strFileName, DrasaRia.Common.NewAndOldType newAndOldType, DrasaRia.Common.AclassDataType aclassDataType)
        {


            try
            {
                using (FileStream fs = new FileStream(strFileName, FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter pluStream = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))
                    {
                        // Only 新DJ selects the tab-separated format; every other value takes the
                        // old comma format with a non-TLV2 scale type, so the TLV2 unit rule in
                        // AclasOldExport does not apply on this path.
                        if (newAndOldType == NewAndOldType.新DJ)
                            this.AclasNewExport(lst, pluStream);
                        else
                            this.AclasOldExport(lst, pluStream, Common.BarCodesCaleType.正泰条码秤);

                    }
                }
                using (FileStream fs = new FileStream(strAclasHotKeyFileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    using (StreamWriter hotKeyStream = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))
                    {
                        StringBuilder hotKeyHB = new StringBuilder();
                        // The header builder is written once, then replaced by a fresh builder for
                        // each item so rows do not accumulate.
                        hotKeyStream.Write(GetAclasHotKeyHeaderLine(hotKeyHB));
                        foreach (ItemMaster item in lst)
                        {
                            hotKeyHB = new StringBuilder();
                            string strPlu = item.ItemCode;
                            if (!string.IsNullOrEmpty(item.ElecPLU))
                                strPlu = item.ElecPLU;
                            int pluNo = 0;
                            // Only a code that does not parse as int is rejected here (zero and
                            // negatives pass), and the error line quotes ElecPLU, which is empty
                            // or null when the code came from ItemCode.
                            if (!int.TryParse(strPlu, out pluNo))
                            {
                                hotKeyHB.Append(item.ElecPLU + "不正确\r\n");
                                hotKeyStream.Write(hotKeyHB);
                                continue;
                            }
                            // Both columns hold the parsed number, so leading zeros drop: "0015"
                            // becomes "15\t15".
                            hotKeyHB.Append(pluNo);
                            hotKeyHB.Append('\t');
                            hotKeyHB.Append(pluNo);
                            hotKeyHB.Append("\r\n");
                            hotKeyStream.Write(hotKeyHB);
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 正泰电子秤新格式
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="pluStream"></param>
        private void AclasNewExport(List<ItemMaster> lst, StreamWriter pluStream)
        {
            // A non-empty, non-numeric cut-weight setting makes int.Parse throw, which
            // DJWriteFile's catch turns into false; an empty setting means 0.
            string strCutWeight = AiPosINI.GetIniValue("POS", DrasaRia.Common.INIType.标签条码切重位数.ToString());
            int CutWeight = string.IsNullOrEmpty(strCutWeight) ? 0 : int.Parse(strCutWeight);
            StringBuilder sb = new StringBuilder();
            // Each row below has the header's 11 tab-separated columns in the same order,
            // including the trailing tab.
            pluStream.Write(GetAclasBarCodeHeaderLine(sb));
            foreach (ItemMaster item in lst)
            {
                sb = new StringBuilder();
                string strPlu = item.ItemCode;
                if (!string.IsNullOrEmpty(item.ElecPLU))
                    strPlu = item.ElecPLU;
                int pluNo = 0;
                int.TryParse(strPlu, out pluNo);
                // Zero and negative numbers are rejected as well as non-numeric codes, unlike the
                // hot-key loop; the rejected item gets a text line instead of a row.
                if (pluNo <= 0)
                {
                    sb.Append(item.ElecPLU + "不正确\r\n");
                    pluStream.Write(sb);
                    continue;
                }
                sb.Append(pluNo);
                sb.Append('\t');
                sb.Append(GetLengthString(item.ItemCode, 5));
                sb.Append('\t');
                sb.Append(SysConfig.ElecPrefixItem);
                sb.Append('\t');
                sb.Append(item.ItemName);
                sb.Append('\t');
                decimal dRatio = item.MeasureFlag.Equals("Z") ? SysConfig.GetInstance().SysINIData.RatioPrice : 1.00m;
                // Price stays in currency units, not cents, and is neither rounded nor padded.
                // Decimal multiplication keeps both scales, so 12.50 * 1.00 prints "12.5000"
                // (formatted in the current culture).
                sb.Append((item.RetailPrice * dRatio).ToString());
                sb.Append('\t');
                // Weighed items whose unit is 公斤, 千克, kg, * or empty (case-insensitive) get unit
                // code "4", other weighed units "7", and counted items "10".
                string defUnit = string.Compare(item.UnitName, "公斤", true) == 0 || string.Compare(item.UnitName, "千克", true) == 0 ||
                    string.Compare(item.UnitName, "kg", true) == 0 || string.Compare(item.UnitName, "*", true) == 0 || string.IsNullOrEmpty(item.UnitName) ? "4" : "7";
                string unitUD = item.MeasureFlag.Equals("Z") ? defUnit : "10";
                sb.Append(unitUD);
                sb.Append('\t');
                string barRule = "2";
                // ElecBarRule is compared case-insensitively against three patterns; any other
                // rule, including an empty one, keeps code "2".
                if (string.Compare(SysConfig.ElecBarRule, "FFWWWWWNNNNNC", true) == 0) barRule = "7";
                if (string.Compare(SysConfig.ElecBarRule, "FFWWWWWNNNNNEEEEEC", true) == 0) barRule = "87";
                if (string.Compare(SysConfig.ElecBarRule, "FFWWWWWEEEEENNNNNC", true) == 0) barRule = "94";
                sb.Append(barRule);
                sb.Append('\t');
                // By position this value sits under the Label1ID header column.
                sb.Append(CutWeight);
                sb.Append('\t');
                sb.Append(item.ValidityDays.ToString());
                sb.Append('\t');
                // Flag1 and Flag2 get the constants 60 and 240 for every row.
                sb.Append(60);
                sb.Append('\t');
                sb.Append(240);
                sb.Append('\t');
                // Rows end with a tab and then "\r\n" written through Write, matching the header
                // line.
                sb.Append("\r\n");
                pluStream.Write(sb);
            }
        }

        /// <summary>
        /// Appends the 11 column names, each followed by a tab, and then CRLF to the given builder
        /// and returns the same builder; a null builder is returned unchanged.
        /// </summary>
        private StringBuilder GetAclasBarCodeHeaderLine(StringBuilder stringBuilder)
        {
            if (stringBuilder != null)
            {
                stringBuilder.Append( "ID");
                stringBuilder.Append( '\t');
                stringBuilder.Append( "ItemCode");
                stringBuilder.Append('\t');
                stringBuilder.Append( "DepartmentID");
                stringBuilder.Append( '\t');
                stringBuilder.Append("Name1");
                stringBuilder.Append( '\t');
                stringBuilder.Append("Price");
                stringBuilder.Append( '\t');
                stringBuilder.Append("UnitID");
                stringBuilder.Append( '\t');
                stringBuilder.Append("BarcodeType1");
                stringBuilder.Append( '\t');
                stringBuilder.Append("Label1ID");
                stringBuilder.Append( '\t');
                stringBuilder.Append("ValidDate");
                stringBuilder.Append( '\t');
                stringBuilder.Append("Flag1");
                stringBuilder.Append( '\t');
                stringBuilder.Append("Flag2");
                stringBuilder.Append( '\t');

                stringBuilder.Append("\r\n");
            }
            return stringBuilder;
        }
        /// <summary>
        /// 正泰电子秤旧格式
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="pluStream"></param>
        private void AclasOldExport(List<ItemMaster> lst, StreamWriter pluStream, BarCodesCaleType caleType)
        {
            // Writes one comma-separated line per item with no header; fields are not quoted, so a
            // comma in ItemName shifts later columns.
            string strPlu;
            foreach (ItemMaster item in lst)
            {
                StringBuilder sb = new StringBuilder();
                // The first column is the item's LineNo, not the PLU.
                sb.Append(item.LineNo);
                sb.Append(',');
                sb.Append(item.ItemName);
                sb.Append(',');
                // Unlike the other writers, ElecPLU is ignored here and the PLU always comes from
                // ItemCode.
                strPlu = item.ItemCode;
                sb.Append(GetLengthString(strPlu, 4)); //PLU编码，只保留后4位
                sb.Append(',');
                sb.Append(GetLengthString(item.ItemCode, 5));
                sb.Append(',');
                string barRule = "2";
                if (string.Compare(SysConfig.ElecBarRule, "FFWWWWWNNNNNC", true) == 0) barRule = "7";
                if (string.Compare(SysConfig.ElecBarRule, "FFWWWWWNNNNNEEEEEC", true) == 0) barRule = "87";
                if (string.Compare(SysConfig.ElecBarRule, "FFWWWWWEEEEENNNNNC", true) == 0) barRule = "94";
                sb.Append(barRule);
                sb.Append(',');
                decimal dRatio = item.MeasureFlag.Equals("Z") ? SysConfig.GetInstance().SysINIData.RatioPrice : 1.00m;
                // Price in cents, rounded half-to-even as in WriteFile, but unpadded and using the
                // configured RatioPrice for weighed items: 3.456 with ratio 1 gives 345.6, written
                // "346".
                sb.Append(decimal.Round(item.RetailPrice * 100 * dRatio).ToString());
                sb.Append(',');
                string defUnit = string.Compare(item.UnitName, "公斤", true) == 0 || string.Compare(item.UnitName, "千克", true) == 0 ||
                    string.Compare(item.UnitName, "kg", true) == 0 || string.Compare(item.UnitName, "*", true) == 0 || string.IsNullOrEmpty(item.UnitName) ? "4" : "7";
                string unitUD = item.MeasureFlag.Equals("Z") ? defUnit : "10";
                // TLV2 replaces the counted-item code "10" with "A"; weighed items keep "4" or
                // "7".
                if (caleType == BarCodesCaleType.TLV2) unitUD = item.MeasureFlag.Equals("Z") ? defUnit : "A";
                sb.Append(unitUD);
                sb.Append(',');
                sb.Append(SysConfig.ElecPrefixItem);
                sb.Append(',');
                // The remaining columns are constants, apart from ValidityDays and LabelValue.
                sb.Append('0');
                sb.Append(',');
                sb.Append(item.ValidityDays.ToString());
                sb.Append(',');
                sb.Append('0');
                sb.Append(',');
                sb.Append('0');
                sb.Append(',');
                sb.Append('5');
                sb.Append(',');
                sb.Append('0');
                sb.Append(',');
                sb.Append('0');
                sb.Append(',');
                sb.Append(LabelValue);
                sb.Append(',');
                sb.Append('0');
                sb.Append(',');
                sb.Append('0');
                sb.Append(',');
                sb.Append('0');
                pluStream.WriteLine(sb);
            }
        }

        /// <summary>
        /// 新快捷键的头部Line
        /// </summary>
        /// <param name="stringBuilder"></param>
        /// <returns></returns>
        private StringBuilder GetAclasHotKeyHeaderLine(StringBuilder stringBuilder)
        {
            // Appends two tab-separated column names and CRLF; a null builder is returned
            // unchanged.
            if (stringBuilder != null)
            {
                stringBuilder.Append("ButtonIndex");
                stringBuilder.Append('\t');
                stringBuilder.Append("ButtonValue");
                stringBuilder.Append("\r\n");
            }
            return stringBuilder;
        }
        #endregion

        /// <summary>
        /// 获取储蒙文件中的已经配置的电子秤数据
        /// </summary>
        /// <returns></returns>
        public List<BarCodeSetData> LoadScales()
        {
            // Reads the DH, DJ and TLD files (the three BarCodesCaleType members) in that order, so
            // the merged list keeps that vendor order. Missing files are skipped.
            List<BarCodeSetData> lstScale = new List<BarCodeSetData>();
            #region 读取文本中的IP电子秤信息到LIST(uiGridViewScale)

            //从文本中读取电子秤
            #region 读取大华电子秤
            // The same file names as LoadIpElecPLUType writes and reads: the enum member name
            // plus "_IPelecPLUType.ini".
            string strPath = strDicBarCode + "\\" + BarCodesCaleType.大华条码秤 + "_IPelecPLUType.ini";
            GetScale(lstScale, strPath);
            #endregion
            #region 读取DJ电子秤
            strPath = strDicBarCode + "\\" + BarCodesCaleType.正泰条码秤 + "_IPelecPLUType.ini";
            GetScale(lstScale, strPath);
            #endregion
            #region 读取TLD电子秤
            strPath = strDicBarCode + "\\" + BarCodesCaleType.TLV2 + "_IPelecPLUType.ini";
            GetScale(lstScale, strPath);
            #endregion
            #endregion
            return lstScale;
        }

        /// <summary>
        /// 逐个供应商的电子秤
        /// </summary>
        /// <param name="lstScale"></param>
        /// <param name="strPath"></param>
        private void GetScale(List<BarCodeSetData> lstScale, string strPath)
        {
            // Appends the JSON list from one file to lstScale; a missing file adds nothing. Unlike
            // LoadIpElecPLUType there is no try/catch, legacy-file move or dhip.ini fallback, so
            // any exception raised while reading or parsing propagates out of LoadScales.
            List<BarCodeSetData> dataList = null;
            if (File.Exists(strPath))
            {
                using (System.IO.FileStream aFileStream = new System.IO.FileStream(strPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    byte[] aBuffer = new byte[aFileStream.Length];
                    aFileStream.Read(aBuffer, 0, aBuffer.Length);
                    //将缓存器中的数据转换为字符串输出
                    string sFileContent = System.Text.Encoding.Default.GetString(aBuffer);
                    JsonFile<List<BarCodeSetData>> jsonFile = new JsonFile<List<BarCodeSetData>>();
                    dataList = jsonFile.GetInstanceByStr(sFileContent);
                    // A null or empty parse result adds nothing.
                    if (dataList != null && dataList.Count > 0)
                        lstScale.AddRange(dataList);
                }
            }
        }
    }
}
