/*
 * Tests the barcode-scale module. It exports item lists to BarCode\BarCode.txt in the Dahua
 * fixed-width layout and in the new and old Aclas layouts, and reads scale lists from the
 * per-brand IPelecPLUType.ini files and from dhip.ini. It also drives downloads through DHDownLoad
 * and DJComm. The constructor deletes the brand files, dhip.ini and Return.txt, so no test sees
 * another test's configuration. Download tests export first, because BarCode.txt is the file that
 * gets sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using AiManager.CommonFile;
using DrasaRia.BarCodeComm;
using DrasaRia.Common;
using DrasaRia.ItemManage.Entity;
using Newtonsoft.Json;
using Xunit;

namespace PosTests
{
    /// <summary>
    /// 条码秤: 导出文件、秤列表、大华与顶尖下发 (经 stubs 中的替身)
    /// </summary>
    public class BarCodeTests
    {
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string BarCodeDir = Path.Combine(BaseDir, "BarCode");
        private static readonly string DhIp = Path.Combine(BaseDir, "dhip.ini");
        private static readonly string DhPluPath = Path.Combine(BaseDir, "dhplupathname.ini");
        /// <summary>
        /// The export files are read as GB2312 so the Chinese names compare correctly.
        /// </summary>
        private static readonly Encoding Gb2312 = Encoding.GetEncoding("GB2312");
        private readonly BarCodeAll barCodeAll = BarCodeAll.GetInstance();

        public BarCodeTests()
        {
            Directory.CreateDirectory(BarCodeDir);
            // File.Delete does not throw for a missing file, so this works on a clean directory
            // too.
            foreach (string file in Directory.GetFiles(BarCodeDir, "*IPelecPLUType.ini").Concat(new[] { DhIp, Path.Combine(BaseDir, "Return.txt") }))
            {
                File.Delete(file);
            }
        }

        private static readonly ItemMaster Apple = new ItemMaster() { ItemCode = "12345", ItemName = "苹果", FullName = "红富士", RetailPrice = 12.34m, MeasureFlag = "Z", ValidityDays = 7, UnitName = "公斤", LineNo = 1 };
        private static readonly ItemMaster Bread = new ItemMaster() { ItemCode = "7", ItemName = "面包", FullName = "全麦面包", RetailPrice = 5.5m, MeasureFlag = "", ValidityDays = 3, UnitName = "个", LineNo = 2 };
        /// <summary>
        /// Banana has ElecPLU 88, which replaces the item code as PLU in some fields but not in
        /// others.
        /// </summary>
        private static readonly ItemMaster Banana = new ItemMaster() { ItemCode = "100003", ElecPLU = "88", ItemName = "香蕉", FullName = "进口香蕉", RetailPrice = 6.8m, MeasureFlag = "Z", ValidityDays = 5, UnitName = "袋", LineNo = 3 };

        private string[] Export(BarCodesCaleType type, NewAndOldType layout, params ItemMaster[] items)
        {
            // Every export overwrites the same BarCode.txt, so the file holds only the latest
            // call's lines.
            Assert.True(barCodeAll.GetBarCodeForTxt(type, layout, ProcessType.PLU, items.ToList(), AclassDataType.PLU));
            return File.ReadAllText(Path.Combine(BarCodeDir, "BarCode.txt"), Gb2312).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static BarList Scale(string ip)
        {
            return new BarList() { IP = ip, Name = "秤1", Type = "3" };
        }

        #region 9-10 导出
        [Fact]
        public void DahuaExportWritesFixedWidthLinesWithPriceInCents()
        {
            // Traced for Apple: PLU 2345 is the last four digits of 12345 and the code field is
            // 12345. The price 12.34 becomes 001234 in cents. Bread pads to 0007/00007. Banana
            // takes PLU 0088 from ElecPLU and code 00003 from the last five digits of 100003. The
            // digit after the price is 1 only for Bread, whose MeasureFlag is empty.
            Assert.Equal(new[]
            {
                "1P2345A2112345001234000000000721000000000000000000000000010610071220131830192440##苹果##红富士##",
                "1P0007A2100007000550100000000321000000000000000000000000010610071220131830192440##面包##全麦面包##",
                "1P0088A2100003000680000000000521000000000000000000000000010610071220131830192440##香蕉##进口香蕉##"
            }, Export(BarCodesCaleType.大华条码秤, NewAndOldType.新DJ, Apple, Bread, Banana));
        }

        [Fact]
        public void AclasExportWritesNewAndOldLayoutsAndHotKeys()
        {
            // In the new layout ID is 12345, 7 or ElecPLU 88, and ItemCode is padded to five
            // digits. UnitID follows the unit name: 公斤→4, 个→10, 袋→7. Price text differs per item
            // (12.34, 5.500, 6.8).
            Assert.Equal(new[]
            {
                "ID\tItemCode\tDepartmentID\tName1\tPrice\tUnitID\tBarcodeType1\tLabel1ID\tValidDate\tFlag1\tFlag2\t",
                "12345\t12345\t21\t苹果\t12.34\t4\t7\t0\t7\t60\t240\t",
                "7\t00007\t21\t面包\t5.500\t10\t7\t0\t3\t60\t240\t",
                "88\t00003\t21\t香蕉\t6.8\t7\t7\t0\t5\t60\t240\t"
            }, Export(BarCodesCaleType.正泰条码秤, NewAndOldType.新DJ, Apple, Bread, Banana));
            // HotKey.txt pairs each ID column value with itself.
            Assert.Equal("ButtonIndex\tButtonValue\r\n12345\t12345\r\n7\t7\r\n88\t88\r\n", File.ReadAllText(Path.Combine(BarCodeDir, "HotKey.txt"), Gb2312));

            // The old layout starts with LineNo and gives the price in cents. Its PLU is 0003 for
            // Banana, so ElecPLU is not used here.
            Assert.Equal(new[]
            {
                "1,苹果,2345,12345,7,1234,4,21,0,7,0,0,5,0,0,1,0,0,0",
                "2,面包,0007,00007,7,550,10,21,0,3,0,0,5,0,0,1,0,0,0",
                "3,香蕉,0003,00003,7,680,7,21,0,5,0,0,5,0,0,1,0,0,0"
            }, Export(BarCodesCaleType.正泰条码秤, NewAndOldType.旧DJ, Apple, Bread, Banana));
        }

        [Fact]
        public void AclasNewLayoutWritesErrorLineForNonNumericPlu()
        {
            ItemMaster bad = new ItemMaster() { ItemCode = "A1", ElecPLU = "AB", ItemName = "错误", MeasureFlag = "Z" };
            string[] lines = Export(BarCodesCaleType.正泰条码秤, NewAndOldType.新DJ, bad, Bread);
            // A non-numeric ElecPLU writes an error line in place of the record, and the next item
            // is still exported.
            Assert.Equal("AB不正确", lines[1]);
            Assert.StartsWith("7\t00007\t", lines[2]);
            Assert.Contains("AB不正确", File.ReadAllText(Path.Combine(BarCodeDir, "HotKey.txt"), Gb2312));
        }

        [Fact]
        public void ExportFailsForEmptyListAndUnsupportedType()
        {
            // An empty list, a null list and an unsupported type all return false.
            Assert.False(barCodeAll.GetBarCodeForTxt(BarCodesCaleType.大华条码秤, NewAndOldType.新DJ, ProcessType.PLU, new List<ItemMaster>(), AclassDataType.PLU));
            Assert.False(barCodeAll.GetBarCodeForTxt(BarCodesCaleType.大华条码秤, NewAndOldType.新DJ, ProcessType.PLU, null, AclassDataType.PLU));
            Assert.False(barCodeAll.GetBarCodeForTxt(BarCodesCaleType.TLV2, NewAndOldType.新DJ, ProcessType.PLU, new List<ItemMaster>() { Apple }, AclassDataType.PLU));
        }
        #endregion

        #region 11 秤列表
        [Fact]
        public void ScaleListIsReadBackAndTurnedIntoBarList()
        {
            List<BarCodeSetData> scales = new List<BarCodeSetData>()
            {
                new BarCodeSetData() { IP = "127.0.0.1", IPName = "前台秤", Brand = "大华", PLUType = "3" },
                new BarCodeSetData() { IP = "127.0.0.2", IPName = "后台秤", Brand = "大华", PLUType = "1" }
            };
            // Each brand has its own file, named with the brand prefix.
            File.WriteAllText(Path.Combine(BarCodeDir, "大华条码秤_IPelecPLUType.ini"), JsonConvert.SerializeObject(scales));
            File.WriteAllText(Path.Combine(BarCodeDir, "正泰条码秤_IPelecPLUType.ini"), JsonConvert.SerializeObject(new[] { new BarCodeSetData() { IP = "127.0.0.3" } }));

            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, barCodeAll.LoadIpElecPLUType(BarCodesCaleType.大华条码秤).Select(s => s.IP));
            // LoadScales joins all brands' files, Dahua entries first in this case.
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2", "127.0.0.3" }, barCodeAll.LoadScales().Select(s => s.IP));
            List<BarList> barList = barCodeAll.GetBarCodeSetDataToList(scales);
            // SortNo is the zero-based list position; Name comes from IPName, Type from PLUType,
            // and Completion holds a checking message.
            Assert.Equal(new[] { 0, 1 }, barList.Select(b => b.SortNo));
            Assert.Equal("后台秤", barList[1].Name);
            Assert.Equal("1", barList[1].Type);
            Assert.Equal("设备后台秤检查中,请稍后...", barList[1].Completion);
        }

        [Fact]
        public void ScaleListMovesOldFileAndFallsBackToDhIp()
        {
            string oldFile = Path.Combine(BarCodeDir, "IPelecPLUType.ini");
            File.WriteAllText(oldFile, JsonConvert.SerializeObject(new[] { new BarCodeSetData() { IP = "127.0.0.5" } }));
            // A legacy file without a brand prefix is loaded as Dahua and moved to the Dahua brand
            // file.
            Assert.Equal("127.0.0.5", barCodeAll.LoadIpElecPLUType(BarCodesCaleType.大华条码秤).Single().IP);
            Assert.False(File.Exists(oldFile));
            Assert.True(File.Exists(Path.Combine(BarCodeDir, "大华条码秤_IPelecPLUType.ini")));

            File.Delete(Path.Combine(BarCodeDir, "大华条码秤_IPelecPLUType.ini"));
            DHDownLoad.GetInstance().CreateDhPluIp(Scale("127.0.0.6"), out string msg);
            // With no Dahua file present, the list falls back to dhip.ini written by
            // CreateDhPluIp, and type "3" is named TMA_07年新版条码秤PLU.
            BarCodeSetData fromDhIp = barCodeAll.LoadIpElecPLUType(BarCodesCaleType.大华条码秤).Single();
            Assert.Equal("127.0.0.6", fromDhIp.IP);
            Assert.Equal("TMA_07年新版条码秤PLU", fromDhIp.PLUTypeName);
            // Aclas has no such fallback and gives an empty list.
            Assert.Empty(barCodeAll.LoadIpElecPLUType(BarCodesCaleType.正泰条码秤));
        }

        [Fact]
        public void BarCodeTypeDefaultsAndSplitsOnFullWidthColon()
        {
            // The ini value is shared, so it is saved and restored in finally.
            string saved = AiPosINI.GetIniValue("POS", "标签秤型号");
            try
            {
                AiPosINI.WriteIniValue("POS", "标签秤型号", "");
                Assert.Equal(BarCodesCaleType.大华条码秤, barCodeAll.GetBarCodeType());
                // Only the full-width colon splits off the name; with an ASCII colon the value is
                // not recognized and the type falls back to Dahua, as with an empty value.
                AiPosINI.WriteIniValue("POS", "标签秤型号", "1：正泰条码秤");
                Assert.Equal(BarCodesCaleType.正泰条码秤, barCodeAll.GetBarCodeType());
                AiPosINI.WriteIniValue("POS", "标签秤型号", "1:正泰条码秤");
                Assert.Equal(BarCodesCaleType.大华条码秤, barCodeAll.GetBarCodeType());
            }
            finally
            {
                AiPosINI.WriteIniValue("POS", "标签秤型号", saved);
            }
        }
        #endregion

        #region 12 大华下发
        [Fact]
        public void DahuaDownloadWritesDhIpAndReportsTheScaleResult()
        {
            Export(BarCodesCaleType.大华条码秤, NewAndOldType.新DJ, Apple);
            DHDownLoad dh = DHDownLoad.GetInstance();
            Assert.True(dh.CreateDhPluIp(Scale("127.0.0.1"), out string msg));
            Assert.Equal("", msg);
            Assert.Equal("下载成功", dh.RunDHExec());
            // Return.txt's first line holds the IP and result code 0, tab-separated.
            Assert.Equal("127.0.0.1\t0", File.ReadAllLines(Path.Combine(BaseDir, "Return.txt"))[0]);
            Assert.Equal("127.0.0.1", dh.GetDhInitPluIP().Single().IP);

            File.Delete(Path.Combine(BaseDir, "Return.txt"));
            dh.StartDhDown();
            // StartDhDown returns before the download finishes, so the test polls for up to 10
            // seconds for Return.txt.
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(BaseDir, "Return.txt")); i++) Thread.Sleep(100);
            Assert.True(File.Exists(Path.Combine(BaseDir, "Return.txt")));
        }

        [Fact]
        public void DahuaDownloadReportsConfigurationErrors()
        {
            DHDownLoad dh = DHDownLoad.GetInstance();
            Assert.False(dh.CreateDhPluIp(null, out string msg));
            Assert.Equal("请选择要下载的条码秤", msg);
            // The constructor deleted dhip.ini and the null scale wrote nothing, so RunDHExec
            // reports an empty dhip.ini.
            Assert.Equal("dhip.ini为空或者设置错误", dh.RunDHExec());

            dh.CreateDhPluIp(Scale("127.0.0.1"), out msg);
            // The path file is restored in finally because later downloads read it.
            string savedPath = File.ReadAllText(DhPluPath);
            try
            {
                File.Delete(DhPluPath);
                Assert.Equal("dhplupathname.ini为空或设置错误", dh.RunDHExec());
                // The file named here does not exist under the base directory, which triggers the
                // third message.
                File.WriteAllText(DhPluPath, "BarCode\\NoSuch.txt");
                Assert.Equal("dhplupathname.ini中读取的Plu路径不对,所指向的Plu文件不存在", dh.RunDHExec());
            }
            finally
            {
                File.WriteAllText(DhPluPath, savedPath);
            }
        }

        [Fact]
        public void DhIpSkipsTheSixHelpLines()
        {
            File.WriteAllLines(DhIp, new[] { "秤型说明:\t1", "127.0.0.9\t1", "", "", "", "IP地址\t\t秤型", "127.0.0.1\t1", "127.0.0.2\t2", "127.0.0.3\t9" });
            List<BarCodeSetData> scales = DHDownLoad.GetInstance().GetDhInitPluIP();
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2", "127.0.0.3" }, scales.Select(s => s.IP));
            // Type 1 and type 2 map to the 5-digit and 6-digit price names; unknown type 9 gives
            // an empty name.
            Assert.Equal(new[] { "TMBZ_5位单价条码秤PLU", "TMBZ_6位单价条码秤PLU", "" }, scales.Select(s => s.PLUTypeName));
        }
        #endregion

        #region 13 顶尖下发
        [Fact]
        public void AclasDownloadRunsToCompletion()
        {
            Export(BarCodesCaleType.正泰条码秤, NewAndOldType.新DJ, Apple, Bread);
            // Download results go to a per-day log file under Log.
            string elecLog = Path.Combine(BaseDir, "Log", DateTime.Now.ToString("yyyy-MM-dd") + "_Elec.txt");
            File.Delete(elecLog);
            DJComm dj = DJComm.GetInstance();
            dj.LoadAclasSDK();
            // The test sets the busy flag itself, and FrmProgressDownShown clears it when it
            // finishes; the loop then waits up to 10 seconds.
            dj.isDownIng = true;
            BarList scale = Scale("127.0.0.1");
            dj.FrmProgressDownShown(scale, true);
            for (int i = 0; i < 100 && dj.isDownIng; i++) Thread.Sleep(100);
            Assert.False(dj.isDownIng);
            Assert.True(scale.State);
            Assert.Equal("初始化设备127.0.0.1成功", scale.Completion);
            Assert.Contains("下发成功！", File.ReadAllText(elecLog));
        }

        [Fact]
        public void AclasDownloadErrorClearsBusyFlagAndIsLogged()
        {
            string elecLog = Path.Combine(BaseDir, "Log", DateTime.Now.ToString("yyyy-MM-dd") + "_Elec.txt");
            File.Delete(elecLog);
            DJComm dj = DJComm.GetInstance();
            dj.LoadAclasSDK();
            dj.isDownIng = true;
            // A missing PLU file still clears the busy flag, and the error code 257 is logged.
            dj.FrmProgressDownShown(Scale("127.0.0.1"), true, Path.Combine(BarCodeDir, "NoSuch.txt"));
            for (int i = 0; i < 100 && dj.isDownIng; i++) Thread.Sleep(100);
            Assert.False(dj.isDownIng);
            Assert.Contains("下发失败！错误代码:257", File.ReadAllText(elecLog));
        }

        [Fact]
        public void HostAddressConvertsBothWaysAndRejectsBadAddress()
        {
            DJComm dj = DJComm.GetInstance();
            uint host = dj.MakeHostToDWord(Scale("192.168.1.20"));
            Assert.Equal(0xC0A80114u, host);
            Assert.Equal("192.168.1.20", DJComm.MakeDWordToHost(host));
            // Three octets or an octet above 255 both give 0.
            Assert.Equal(0u, dj.MakeHostToDWord(Scale("192.168.1")));
            Assert.Equal(0u, dj.MakeHostToDWord(Scale("192.168.1.256")));
        }
        #endregion
    }
}
