/*
 * Console walkthrough of the barcode-scale flow. It exports three sample items in the old and new
 * DJ layouts and in the layout of the first enum type, printing BarCode\BarCode.txt after each. It
 * then pushes data to one scale whose IP comes from the first argument. The DJComm path polls
 * isDownIng until it clears. The DHDownLoad path writes the scale list file, reads it back through
 * BarCodeAll and starts the download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DrasaRia.BarCodeComm;
using DrasaRia.Common;
using DrasaRia.ItemManage.Entity;
using Newtonsoft.Json;

namespace BarCodeExample
{
    /// <summary>
    /// 示例: 导出商品给大华与顶尖条码秤, 配置一台秤 (参数为其 IP), 经大华与顶尖两条路径下发
    /// </summary>
    class Program
    {
        /// <summary>
        /// The export files are read back as GB2312 text so the Chinese item names decode.
        /// </summary>
        private static readonly Encoding Gb2312 = Encoding.GetEncoding("GB2312");

        static void Main(string[] args)
        {
            // With no argument, the scale address defaults to 127.0.0.1.
            string ip = args.Length > 0 ? args[0] : "127.0.0.1";
            List<ItemMaster> items = new List<ItemMaster>()
            {
                new ItemMaster() { ItemCode = "100001", ItemName = "苹果", FullName = "红富士苹果", RetailPrice = 12.34m, MeasureFlag = "Z", ValidityDays = 7, UnitName = "公斤", LineNo = 1 },
                new ItemMaster() { ItemCode = "100002", ItemName = "面包", FullName = "全麦面包", RetailPrice = 5.5m, MeasureFlag = "", ValidityDays = 3, UnitName = "个", LineNo = 2 },
                new ItemMaster() { ItemCode = "100003", ElecPLU = "88", ItemName = "香蕉", FullName = "进口香蕉", RetailPrice = 6.8m, MeasureFlag = "Z", ValidityDays = 5, UnitName = "千克", LineNo = 3 }
            };
            string barCodeDir = Path.Combine(Application.StartupPath, "BarCode");
            Directory.CreateDirectory(barCodeDir);
            BarCodeAll barCodeAll = BarCodeAll.GetInstance();

            #region 顶尖: 旧格式、新格式导出, 经 AclasSDK 下发
            Export(barCodeAll, BarCodesCaleType.正泰条码秤, NewAndOldType.旧DJ, items, "顶尖旧格式");
            Export(barCodeAll, BarCodesCaleType.正泰条码秤, NewAndOldType.新DJ, items, "顶尖新格式");
            Console.WriteLine("HotKey.txt:\n" + File.ReadAllText(Path.Combine(barCodeDir, "HotKey.txt"), Gb2312));

            BarList aclasScale = new BarList() { IP = ip, Name = "顶尖秤" };
            DJComm djComm = DJComm.GetInstance();
            djComm.LoadAclasSDK();
            // isDownIng is set true first, so the wait loop below keeps running until something
            // clears it.
            djComm.isDownIng = true;
            djComm.FrmProgressDownShown(aclasScale, true);
            // Polls every 100 ms for at most 300 rounds, so the wait ends when isDownIng turns
            // false or after about 30 seconds.
            for (int i = 0; i < 300 && djComm.isDownIng; i++) Thread.Sleep(100);
            Console.WriteLine("顶尖下发: {0}, isDownIng={1}, 地址 {2}", aclasScale.Completion, djComm.isDownIng, DJComm.MakeDWordToHost(aclasScale.IAddr));
            string elecLog = Path.Combine(Application.StartupPath, "Log", DateTime.Now.ToString("yyyy-MM-dd") + "_Elec.txt");
            Console.WriteLine("电子秤日志最后一行: " + File.ReadLines(elecLog).Last());
            #endregion

            #region 大华: 导出, 秤列表, dhip.ini, 下发
            Export(barCodeAll, BarCodesCaleType.大华条码秤, NewAndOldType.新DJ, items, "大华");
            List<BarCodeSetData> scales = new List<BarCodeSetData>() { new BarCodeSetData() { IP = ip, IPName = "前台秤", Brand = "大华", PLUType = "3", PLUTypeName = "TMA_07年新版条码秤PLU" } };
            // Enum ToString gives the member name, so the file is BarCode\ followed by that name
            // and _IPelecPLUType.ini, holding the one-scale list as JSON.
            File.WriteAllText(Path.Combine(barCodeDir, BarCodesCaleType.大华条码秤 + "_IPelecPLUType.ini"), JsonConvert.SerializeObject(scales));
            Console.WriteLine("LoadIpElecPLUType: " + JsonConvert.SerializeObject(barCodeAll.LoadIpElecPLUType(BarCodesCaleType.大华条码秤)));
            Console.WriteLine("LoadScales: " + JsonConvert.SerializeObject(barCodeAll.LoadScales()));
            // Index 0 is the single scale configured just above.
            BarList dhScale = barCodeAll.GetBarCodeSetDataToList(barCodeAll.LoadScales())[0];

            DHDownLoad dhDownLoad = DHDownLoad.GetInstance();
            Console.WriteLine("CreateDhPluIp: {0} {1}", dhDownLoad.CreateDhPluIp(dhScale, out string msg), msg);
            Console.WriteLine("RunDHExec: " + dhDownLoad.RunDHExec());
            Console.WriteLine("GetDhInitPluIP: " + JsonConvert.SerializeObject(dhDownLoad.GetDhInitPluIP()));
            dhDownLoad.StartDhDown();
            // Main returns 3 seconds after StartDhDown, which leaves that long for the download
            // before the program ends.
            Thread.Sleep(3000);
            #endregion
        }

        private static void Export(BarCodeAll barCodeAll, BarCodesCaleType type, NewAndOldType layout, List<ItemMaster> items, string name)
        {
            bool ok = barCodeAll.GetBarCodeForTxt(type, layout, ProcessType.PLU, items, AclassDataType.PLU);
            // Each export is followed by reading BarCode\BarCode.txt, so the printout shows
            // whatever the latest GetBarCodeForTxt call left there.
            Console.WriteLine("{0}导出 {1}: BarCode\\BarCode.txt\n{2}", name, ok ? "成功" : "失败", File.ReadAllText(Path.Combine(Application.StartupPath, "BarCode", "BarCode.txt"), Gb2312));
        }
    }
}
